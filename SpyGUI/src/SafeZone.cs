/*
 * Sets OnSafeZone on characters of the configured team when they enter the trigger and clears it
 * when they leave; characters of other teams are ignored. The editor draws the zone as a gray
 * cube.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour {

	public Team Team = Team.PlayerTeam;

	void OnTriggerEnter(Collider collider)
	{
		Character c = collider.GetComponent<Character> ();

        if (c != null && c.Team == Team)
        {
        	Debug.Log("entered wohoo");
            c.OnSafeZone = true;
        }
	}

	void OnTriggerExit(Collider collider)
	{
		Character c = collider.GetComponent<Character>();

		if (c != null && c.Team == Team)
        {
			c.OnSafeZone = false;
        }
	}

	void OnDrawGizmos()
    {
        Gizmos.color = Color.gray;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
