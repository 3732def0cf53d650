/*
 * Kills any character entering its trigger by setting its current health to zero.
 */
using UnityEngine;

public class OnTouchKillCharacter : MonoBehaviour {

    void OnTriggerEnter(Collider collider)
    {
        Character character = collider.GetComponent<Character>();
        if (character != null)
        {
            character.CurrentHealth = 0.0f;
        }
    }
}
