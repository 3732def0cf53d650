/*
 * Draws the in-mission HUD, a death message or the mission end message, depending on GameManager
 * state. Pressing Escape during a live mission stops the game instead of drawing the HUD that
 * frame.
 */
using UnityEngine;

public class PlayerStatsGUI : MonoBehaviour {
	
	public PlayerStatsGUI()
	{
	
	}
	
	void OnGUI()
	{
		if (GameManager.MissionStarted)
		{
			if (GameManager.PlayerDied)
			{
				ShowCharacterDeadGUI();
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					GameManager.StopGame();	
				}
				else
				{
					Character playerCharacter = GameManager.PlayerObject.GetComponent<Character>();
					// Labels use rich text size and colour tags. Values are shown with two
					// decimals, and the weapon label shows the weapon's type name.
					GUI.Label(new Rect(10,10,250,40),"<size=30><color=#c0c0c0ff>Health: </color></size><size=30><color=#00cc00ff>" + playerCharacter.CurrentHealth.ToString("0.00") + "</color></size>");
					GUI.Label(new Rect(10,50,250,40),"<size=30><color=#c0c0c0ff>Stamina: </color></size><size=30><color=#ffa500ff>" + playerCharacter.CurrentStamina.ToString("0.00") + "</color></size>");
					if (playerCharacter.CurrentWeapon != null)
					{
						GUI.Label(new Rect(10,90,650,40),"<size=30><color=#c0c0c0ff>Current Weapon: </color></size><size=30><color=#ffa500ff>" + playerCharacter.CurrentWeapon.GetType() + "</color><color=#c0c0c0ff> - Ammo: </color><color=#ffa500ff>" + playerCharacter.CurrentWeapon.AmmoCount + "</color></size>");	
					}
				}
			}
		}
		else if (GameManager.MissionLoadingState == MissionLoadState.EndScreen)
		{
			ShowMissionEndScreen();
		}
	}
	
	private void ShowCharacterDeadGUI()
	{
		float width = 400;
		float height = 60;
		// Centred box: on a 1024-wide screen, x is (1024 - 400) * 0.5 = 312.
		GUI.Box(new Rect((Screen.width - width) * 0.5f,(Screen.height - height) * 0.5f,width,height), "You have died, Press space to restart mission");
	}
	
	private void ShowMissionEndScreen()
	{
		float width = 400;
		float height = 60;
		GUI.Box(new Rect((Screen.width - width) * 0.5f,(Screen.height - height) * 0.5f,width,height), "Mission is over! Press space to start next mission");
	}
}
