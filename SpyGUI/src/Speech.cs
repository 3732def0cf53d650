/*
 * Reveals a fixed text letter by letter. Update lerps the shown length from 0 to the full length
 * over about 3.3 seconds of game time, and OnGUI draws it.
 */
using UnityEngine;

public class Speech : MonoBehaviour {
 float shownLength;
    string shownText = string.Empty;
	
    string fullText ="Labels have no <b>user interaction</b>, do not catch \nmouse clicks and are always rendered in normal style.";

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		 shownLength = Mathf.Lerp (0, fullText.Length, Time.time * 0.3f);
		shownText = fullText.Substring(0, (int)shownLength);
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(300, 20, 700,50),shownText);
	}
}
