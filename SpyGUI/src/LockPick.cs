/*
 * Runs a door lockpicking minigame. When a player-team character enters the trigger, it rolls four
 * digits from 1 to 9 and outlines the door; pressing E inside shows them. Update then waits for
 * the matching numeric keypad keys in order, turning each digit green as it is entered. After the
 * fourth, the door gets its own materials back and swings from From to To over two seconds.
 * Leaving the trigger resets the progress, and the digits are rolled again on each entry.
 */
using UnityEngine;

public class LockPick : MonoBehaviour
{
    private bool inside;
    private bool showGUI;
    private bool first;
    private bool second;
    private bool third;
    private bool fourth;
    private bool open;
    private bool ready;
    private bool hint;
    /// <summary>
    /// Label markup for each digit: orange while pending, green once entered.
    /// </summary>
    private string[] letters;
    /// <summary>
    /// Index n-1 holds the keypad key for digit n.
    /// </summary>
    private KeyCode[] kcode;
    /// <summary>
    /// The four code digits, each from 1 to 9, so nums[i] - 1 is always a valid kcode index.
    /// </summary>
    private int[] nums;
    /// <summary>
    /// Seconds since the door started opening.
    /// </summary>
    private float t;
    /// <summary>
    /// The door's own materials, restored when the player leaves or the code is completed.
    /// </summary>
    private Material main;
    private Material mainSub;

    public Material Outlined;
    public Material OutlinedSub;
    public float From;
    public float To;
    public GameObject Door;
    public GameObject DoorSub;

    void Start()
    {
        // Captured before any outline material is applied.
        main = Door.renderer.material;
        mainSub = DoorSub.renderer.material;
        hint = false;
        inside = false;
        showGUI = false;
        open = false;
        ready = false;
        t = 0.0f;
        letters = new string[4];
        nums = new int[4];
        kcode = new KeyCode[9];
        kcode[0] = KeyCode.Keypad1;
        kcode[1] = KeyCode.Keypad2;
        kcode[2] = KeyCode.Keypad3;
        kcode[3] = KeyCode.Keypad4;
        kcode[4] = KeyCode.Keypad5;
        kcode[5] = KeyCode.Keypad6;
        kcode[6] = KeyCode.Keypad7;
        kcode[7] = KeyCode.Keypad8;
        kcode[8] = KeyCode.Keypad9;
    }

    void Update()
    {
        if (inside && showGUI && !open && ready)
        {
            // Only the step whose flag is set can advance, so a wrong key does nothing. The
            // else-if chain allows one step per frame, so a repeated digit needs a second key
            // press.
            if (Input.GetKeyUp(kcode[nums[0] - 1]) && first)
            {
                first = false;
                second = true;
                letters[0] = "<size=50><color=#008000ff>" + nums[0].ToString() + "</color></size>";
            }
            else if (Input.GetKeyUp(kcode[nums[1] - 1]) && second)
            {
                second = false;
                third = true;
                letters[1] = "<size=50><color=#008000ff>" + nums[1].ToString() + "</color></size>";
            }
            else if (Input.GetKeyUp(kcode[nums[2] - 1]) && third)
            {
                third = false;
                fourth = true;
                letters[2] = "<size=50><color=#008000ff>" + nums[2].ToString() + "</color></size>";
            }
            else if (Input.GetKeyUp(kcode[nums[3] - 1]) && fourth)
            {
                fourth = false;
                open = true;
                letters[3] = "<size=50><color=#008000ff>" + nums[3].ToString() + "</color></size>";
                Door.renderer.material = main;
                DoorSub.renderer.material = mainSub;
            }
        }
        else if (open && t * 0.5f < 1.0f)
        {
            // t * 0.5 stretches the Lerp fraction over two seconds; after 1 s the angle is halfway
            // between From and To.
            Door.transform.localEulerAngles = new Vector3(270.0f, Mathf.Lerp(From, To, t * 0.5f), 0.0f);
            t += Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only player-team characters count, and only while the player is alive.
        if (!GameManager.PlayerDied && other.GetComponent<Character>().Team == Team.PlayerTeam)
        {
            inside = true;
            // New digits are rolled on every entry, even after the door is open.
            GenerateLetters();
            if (!open)
            {
                hint = true;
                Door.renderer.material = Outlined;
                DoorSub.renderer.material = OutlinedSub;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        // E must be released while standing inside. Setting first starts the sequence at digit
        // one.
        if (!GameManager.PlayerDied && other.GetComponent<Character>().Team == Team.PlayerTeam &&
            inside && Input.GetKeyUp(KeyCode.E) && !open)
        {
            showGUI = true;
            first = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!GameManager.PlayerDied && other.GetComponent<Character>().Team == Team.PlayerTeam)
        {
            // Clears all progress, so leaving midway means starting over with new digits on the
            // next entry.
            inside = false;
            hint = false;
            showGUI = false;
            first = false;
            second = false;
            third = false;
            fourth = false;
            ready = false;
            Door.renderer.material = main;
            DoorSub.renderer.material = mainSub;
        }
    }

    void GenerateLetters()
    {
        for (int i = 0; i < 4; i++)
        {
            // Int Range (1, 10) excludes 10, giving 1 to 9.
            nums[i] = Random.Range(1, 10);
            letters[i] = "<size=50><color=#ffa500ff>" + nums[i].ToString() + "</color></size>";
        }
        // Update's key checks wait for this flag.
        ready = true;
    }

    void OnGUI()
    {
        if (showGUI)
        {
            // Draws the four digits 50 px apart at fixed screen positions.
            GUI.Label(new Rect(50.0f, 150.0f, 40.0f, 80.0f), letters[0]);
            GUI.Label(new Rect(100.0f, 150.0f, 40.0f, 80.0f), letters[1]);
            GUI.Label(new Rect(150.0f, 150.0f, 40.0f, 80.0f), letters[2]);
            GUI.Label(new Rect(200.0f, 150.0f, 40.0f, 80.0f), letters[3]);
        }
        if (hint)
        {
            // Draws a 300-px-wide hint centred near the top of the screen.
            GUI.Label(new Rect(Screen.width / 2 - 150, 30.0f, 300.0f, 40.0f), "<size=30><color=#c0c0c0ff>Press <color=#ffa500ff><b>E</b></color> to Lockpick</color></size>");
        }
    }
}
