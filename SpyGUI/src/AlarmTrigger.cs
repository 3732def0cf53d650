/*
 * Toggles GameManager.AlarmTriggered on each OnUseItem message, so a second use switches the alarm
 * back off; a UsableObject is required and cached.
 */
using UnityEngine;

[RequireComponent(typeof(UsableObject))]
public class AlarmTrigger : MonoBehaviour 
{
    public UsableObject UsableGameObject { get; private set; }

    void Awake()
    {
        UsableGameObject = GetComponent<UsableObject>();
    }

    void OnUseItem(Character character)
    {
        Debug.Log(character + " used AlarmTrigger");
        GameManager.AlarmTriggered = !GameManager.AlarmTriggered;
    }
}
