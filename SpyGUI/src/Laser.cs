using UnityEngine;

public class Laser : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (!GameManager.PlayerDied)
        {
            Character character = other.GetComponent<Character>();
            // Only the player team sets off the alarm, and once set it stays set. A collider
            // without a Character is ignored.
            if (character != null && character.Team == Team.PlayerTeam)
            {
                GameManager.AlarmTriggered = true;
            }
        }

    }
}
