/*
 * Registers itself in the UsableObjectList of each character entering its trigger and removes
 * itself when that character leaves.
 */
using UnityEngine;

public class UsableObject : MonoBehaviour {
    void OnTriggerEnter(Collider collider)
    {
        Character character = collider.GetComponent<Character>();
        if (character != null)
        {
            character.UsableObjectList.Add(this);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        Character character = collider.GetComponent<Character>();
        if (character != null && character.UsableObjectList.Contains(this))
        {
            character.UsableObjectList.Remove(this);
        }
    }
}
