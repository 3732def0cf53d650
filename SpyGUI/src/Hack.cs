/*
 * A hacking terminal that guards Laser. While a player-team character is inside the trigger,
 * pressing E shows NumberCount random digits and starts a countdown. Typing each digit in order on
 * the numeric keypad turns the laser off, while letting the countdown reach HackTimer raises the
 * alarm. With Reactivate set, the laser returns after ReactivateTimer and the next attempt gets
 * new digits. The trigger callbacks set the flags that Update and OnGUI read.
 */
using UnityEngine;

public class Hack : MonoBehaviour
{

    private bool inside;
    private bool showGUI;
    private bool first;
    private bool second;
    private bool third;
    private bool fourth;

    private bool open;
    private bool ready;
    private bool startTimer;
    private bool hint;

    private string[] letters;
    private KeyCode[] kcode;
    private int[] nums;

    private float t;
    public float HackTimer;
	private float timer;
	private float openTimer;

    /// <summary>
    /// The original material, restored on exit after the outline material has been swapped in.
    /// </summary>
    private Material main;

    private int screenX;
    private int screenY;
    private int point;

    /// <summary>
    /// Marks the position of the digit expected next.
    /// </summary>
    private bool[] pointer;
	public Material Outlined;

    public GameObject Laser;
    public float ReactivateTimer;
    public bool Reactivate; 

    public int NumberCount;

    void Start()
    {
        main = GetComponentInChildren<SkinnedMeshRenderer>().material;

        hint = false;

        inside = false;
        showGUI = false;
        open = false;
        ready = false;
        startTimer = false;

        t = 0;
        timer = 0;
        openTimer = 0;

        screenX = 50;
        screenY = 150;

        point = 0;

        letters = new string[NumberCount];
        nums = new int[NumberCount];        
        pointer = new bool[NumberCount];

        // Digit d maps to kcode[d - 1], so the table covers exactly the 1 to 9 range that
        // GenerateLetters produces.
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
		if(inside)
		{
			if(showGUI)
			{
				if(!open)
				{
					if(ready)
					{
						// Only releasing the key for the expected digit advances; wrong keys are
						// ignored with no penalty. Example with NumberCount 2 and digits 3, 7:
						// Keypad3 then Keypad7 bring point to 2, and the lock opens.
						if(Input.GetKeyUp(kcode[nums[point]-1]) && pointer[point])
						{
                            for (int i = 0; i < NumberCount; i++)
                                pointer[i] = false;

                            letters[point] = "<size=50><color=#008000ff>" + nums[point] + "</color></size>";                            
							point++;

                            if (point != NumberCount)
                            {
                                pointer[point] = true;
                            }

							if(point == NumberCount)
							{
                                open = true;
                                Laser.SetActive(false);
                                startTimer = false;
                                openTimer = 0.0f;
                                point = 0;
							}
						}
					}
				}
			}
		}


		// Leaving the trigger does not stop the countdown; only finishing or firing the alarm
		// does, and the alarm fires once per start.
		if(startTimer == true)
		{
			if(timer >= HackTimer)
			{
                GameManager.AlarmTriggered = true;
				startTimer = false;
			}

			timer += Time.deltaTime;
		}

        if(open)
        {
            if (Reactivate)
            {
                // openTimer restarts from zero at each completion. Resetting timer here makes the
                // next E press generate fresh digits. Without Reactivate the lock stays open.
                if(openTimer >= ReactivateTimer)
                {
                    open = false;
                    showGUI = false;
                    Laser.SetActive(true);
                    timer = 0;
                }

                openTimer += Time.deltaTime;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!GameManager.PlayerDied)
        {
            Character character = other.GetComponent<Character>();
            // A collider without a Character, such as a bullet, is ignored.
            if (character != null && character.Team == Team.PlayerTeam)
            {
                inside = true;
                if (!open)
                {
                    GetComponentInChildren<SkinnedMeshRenderer>().material = Outlined;
                    hint = true;
                }
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (!GameManager.PlayerDied)
        {
            Character character = other.GetComponent<Character>();
            if (character != null && character.Team == Team.PlayerTeam)
            {
                if (inside == true)
                {
                    if (Input.GetKeyUp(KeyCode.E) && !open)
                    {
                        // New digits are generated only on a fresh attempt. After leaving and
                        // returning, the same digits are shown again and take input again.
                        if (timer == 0.0f)
                            GenerateLetters();

                        showGUI = true;
                        pointer[0] = true;
                        ready = true;

                        // The countdown resumes from the current timer value rather than starting
                        // over.
                        startTimer = true;
                    }
                }
            }
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (!GameManager.PlayerDied)
        {
            Character character = other.GetComponent<Character>();
            if (character != null && character.Team == Team.PlayerTeam)
            {
                inside = false;
                showGUI = false;
                hint = false;
                // Leaving drops input progress back to the first digit but keeps the digits and
                // the running timer.
                point = 0;
                for (int i = 0; i < NumberCount; i++)
                    pointer[i] = false;

                ready = false;
                GetComponentInChildren<SkinnedMeshRenderer>().material = main;
            }
        }
    }

    void GenerateLetters()
    {
        for (int i = 0; i < NumberCount; i++)
        {
            // The int overload excludes the upper bound, so digits run from 1 to 9.
            nums[i] = Random.Range(1, 10);
            letters[i] = "<size=50><color=#ffa500ff>" + nums[i] + "</color></size>";
        }

        ready = true;
    }


    void OnGUI()
    {

        if (showGUI)
        {
            for (int i = 0; i < NumberCount; i++)
            {
                GUI.Label(new Rect(screenX + i * 50, screenY, 40, 80), letters[i]);
            }

            // The countdown sits right of the digits. With NumberCount 4 the digits span x 50 to
            // 240, and the timer starts at 50 * 6 = 300.
            GUI.Label(new Rect(screenX * (NumberCount + 2), screenY, 80, 80), "<size=50><color=#aa0000ff>" + (HackTimer - timer).ToString("F1") + "</color></size>");
        }

        if(hint)
        {
            // Centred horizontally: a box 250 wide that starts 125 left of the middle.
            GUI.Label(new Rect(Screen.width / 2 - 125, 30 , 250, 40), "<size=30><color=#c0c0c0ff>Press <color=#ffa500ff><b>E</b></color> to Hack</color></size>");
        }
    }
}
