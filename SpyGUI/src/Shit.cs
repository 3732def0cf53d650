/*
 * Shows a short random speech label at this object's screen position. In each four-second cycle it
 * picks a state from 1 to 3 during the fourth second, and OnGUI draws the matching text. State 0
 * shows nothing.
 */
using UnityEngine;

public class Shit : MonoBehaviour
{
	private float _timePassed = 0.0f;
	private int _currentState = 0;
	private string currentText = string.Empty;

	void Update ()
	{
		_timePassed += Time.deltaTime;
	
		if (_timePassed >= 3.0f && _timePassed < 4.0f)
		{
			if (_currentState == 0)
			{
				// Range (1, 4) gives 1, 2 or 3, and state 3 falls to the default text.
				_currentState = Random.Range (1,4);
			}
		}
		else if(_timePassed >= 4.0f)
		{
			_currentState = 0;
			_timePassed = 0.0f;
		}
	}

	void OnGUI()
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
		// Screen y counts up from the bottom while GUI y counts down from the top, so the value is
		// flipped.
		float invertedScreenY = Screen.height - screenPoint.y;

		string currentStateText = GetStateText();
		if(currentStateText != string.Empty)
		{
			GUI.Label(new Rect(screenPoint.x, invertedScreenY, 100, 30), currentStateText);
		}
	}

	string GetStateText()
	{
		string currentStateText = string.Empty;
		switch(_currentState)
		{
			case 0:
				currentStateText = string.Empty;
				break;
			case 1:
				currentStateText = "BOK!";
				break;
			case 2:
				currentStateText = "bok bok";
				break;
			default:
				currentStateText = "BoK?";
				break;
		}
		return currentStateText;
	}
}
