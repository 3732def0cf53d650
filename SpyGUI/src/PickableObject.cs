/*
 * When a Player enters the trigger, sends OnObjectPick with its Character to this object's
 * components, then destroys the object.
 */
using UnityEngine;

public class PickableObject : MonoBehaviour {
    void OnTriggerEnter(Collider collider)
    {
        Player pickingCharacter = collider.GetComponent<Player>();
        if (pickingCharacter != null)
        {
            SendMessage("OnObjectPick", collider.GetComponent<Character>(), SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
    }
}
