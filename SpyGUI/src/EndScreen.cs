/*
 * Shows a timed sequence of centred captions measured from Start, using real time so that
 * Time.timeScale does not affect it. Update maps elapsed time to _introState, and OnGUI draws the
 * caption for that state plus a hint to press Q. After 14 s the main menu loads and the state
 * becomes 9, which stops both the Q check and the hint.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour
{
    private int _introState = 0;

    private float startTime;

    void Start()
    {
        // realtimeSinceStartup keeps counting regardless of timeScale, so the timing holds even if
        // the game is paused.
        startTime = Time.realtimeSinceStartup;
    }
	
	void Update ()
    {
        // Q works in every state except 9, the state set once the menu load has already been
        // requested.
        if(_introState != 9)
        {
            if (Input.GetKey(KeyCode.Q))
            {
                Application.LoadLevel("MainMenu");
            }
        }


        // Elapsed seconds select the state. For example, 5 s fails < 2.5 and < 3.5 but passes < 6,
        // giving state 2 and the text "...I escaped prison in one piece".
        float localTime = Time.realtimeSinceStartup - startTime;

        if(localTime < 2.5f)  /*"At last..."*/
        {
            _introState = 0;
        }
        else if (localTime < 3.5f)
        {
            _introState = 1;
        }
        else if (localTime < 6f) /*"I've escaped prison in one piece..."*/
        {
            _introState = 2;
        }  
        else if (localTime < 7f)
        {
            _introState = 3;
        }
        else if (localTime < 9.5f) /*"and I must find somewhere safe."*/
        {
            _introState = 4;
        }
        else if (localTime < 8f)
        {
            _introState = 5;
        }
        else if (localTime < 10.5f) /*"What is this smell?"*/
        {
            _introState = 6;
        }
        else if (localTime < 11.5f)
        {
            _introState = 7;
        }
        else if (localTime < 14f)  /*"Smell of FREEDOM."*/
        {
            _introState = 8;
        }
        else
        {
            Application.LoadLevel("MainMenu");
            _introState = 9;
        }
	}

    void OnGUI()
    {
        string content = GetStateText(_introState);
        // Odd states map to an empty string, so those gaps between captions draw nothing.
        if(content != null && content != string.Empty)
        {
            float width = 300f;
            float height = 50f;

            // A 300x50 label centred on the screen: its origin is half the leftover width and
            // height.
            GUI.Label(new Rect((Screen.width - width) * 0.5f, (Screen.height - height) * 0.5f, width, height),
                content);
        }

        if(_introState != 9)
        {
            float width = 150f;
            float height = 50f;

            // The hint is centred horizontally, with its top 100 pixels (two heights) above the
            // bottom edge.
            GUI.Label(new Rect((Screen.width - width) * 0.5f, Screen.height - 2f * height, width, height),
                "Press \"Q\" to return to main menu...");
        }
    }

    /// <summary>
    /// Only states 0, 2, 4, 6 and 8 have text; any other value returns an empty string.
    /// </summary>
    private static string GetStateText(int introState)
    {
        string content = string.Empty;

        switch(introState)
        {
            case 0:
                content = "At last...";
                break;
            case 2:
                content = "...I escaped prison in one piece";
                break;
            case 4:
                content = "...and I must find somewhere safe.";
                break;
            case 6:
                content = "What is this smell?";
                break;
            case 8:
                content = "Smell of FREEDOM!";
                break;
        }

        return content;
    }
}
