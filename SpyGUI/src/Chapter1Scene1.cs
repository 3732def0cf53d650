/*
 * Runs the opening mission's timed intro. PrepareMission records a real-time start, and
 * GameManager then calls UpdateIntro every frame. UpdateIntro maps the elapsed seconds to an intro
 * state and returns false once the intro is over or Q is held. OnGUI shows the caption for the
 * current state and a skip prompt until the state reaches 9. Real time keeps advancing while
 * GameManager holds Time.timeScale at zero during the intro.
 */
using UnityEngine;

public class Chapter1Scene1 : Mission
{
    private float _missionStartTimer = 0.0f;
    /// <summary>
    /// Intro step from 0 to 9. State 9 means finished or skipped, and it also hides the skip
    /// prompt.
    /// </summary>
    private int _introState = 0;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public override void PrepareMission()
    {
        // Must run before the first UpdateIntro, because every threshold there is measured from
        // this timestamp.
        _missionStartTimer = Time.realtimeSinceStartup;
    }

    public override bool UpdateIntro()
    {
        // Holding Q jumps straight to state 9 and ends the intro. The state check stops this
        // branch from firing again once the intro is finished.
        if(_introState != 9 && Input.GetKey(KeyCode.Q))
        {
            _introState = 9;
            return false;
        }

        // The thresholds are cumulative. For example, 5 seconds in fails the 2.5 and 3.5 checks
        // and passes the 6.0 check, giving state 2. The odd states are blank pauses between
        // captions.
        if (Time.realtimeSinceStartup - _missionStartTimer < 2.5f)
        {
            _introState = 0;
            return true;
        }

        if(Time.realtimeSinceStartup - _missionStartTimer < 3.5f)
        {
            _introState = 1;
            return true;
        }

        if(Time.realtimeSinceStartup - _missionStartTimer < 6.0f)
        {
            _introState = 2;
            return true;
        } 

        if(Time.realtimeSinceStartup - _missionStartTimer < 7.0f)
        {
            _introState = 3;
            return true;
        }

        if (Time.realtimeSinceStartup - _missionStartTimer < 9.5f)
        {
            _introState = 4;
            return true;
        }

        if (Time.realtimeSinceStartup - _missionStartTimer < 10.5f)
        {
            _introState = 5;
            return true;
        }

        if (Time.realtimeSinceStartup - _missionStartTimer < 13.0f)
        {
            _introState = 6;
            return true;
        }

		if (Time.realtimeSinceStartup - _missionStartTimer < 14.0f)
		{
			_introState = 7;
			return true;
		}

        if (Time.realtimeSinceStartup - _missionStartTimer < 16.5f)
        {
            _introState = 8;
            return true;
        }

        // Past 16.5 seconds the intro is over and GameManager moves on to its fade-in.
        _introState = 9;
        return false;
    }

    private void OnGUI()
    {
        string currentIntroString = GetStateText(_introState);
        if (currentIntroString != null && currentIntroString != string.Empty)
        {            
			// Centres a 200x50 label; on a 1280x720 screen it sits at x 540, y 335.
			GUI.Label(new Rect((Screen.width - 200.0f) * 0.5f, (Screen.height - 50.0f) * 0.5f, 200.0f, 50.0f), currentIntroString);
        }

        if (_introState != 9)
        {
            GUI.Label(new Rect((Screen.width - 150.0f) * 0.5f, Screen.height - 100.0f, 150.0f, 50.0f), "Press \"Q\" to leave intro...");
        }
    }

    public override bool HasIntro
    {
        get { return true; }
    }

    public override string SceneName
    {
        get
        {
            return Application.loadedLevelName;
        }
    }

    /// <summary>
    /// Only the even states 0 to 8 have text. Every other state returns empty, so OnGUI draws no
    /// caption.
    /// </summary>
    private static string GetStateText(int introState)
    {
        string result = string.Empty;
        switch (introState)
        {
            case 0: result = "All you remember is you have been captured."; break;
            case 2: result = "You must get out of from your cell."; break;
            case 4: result = "Luckily, there is a security problem in prison."; break;
            case 6: result = "All prison cell gates are open!"; break;
            case 8: result = "Good luck..."; break;
            default:
                break;
        }
        return result;
    }
}
