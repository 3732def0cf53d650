/*
 * When a Player enters its trigger, ends the current mission and starts the fade to SceneToLoad.
 * That name also selects the Mission component OnMissionLoad adds, falling back to NoMission.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    public string SceneToLoad = string.Empty;

    void OnTriggerEnter(Collider collider)
    {
        Player pickingCharacter = collider.GetComponent<Player>();
        if (pickingCharacter != null)
        {
            GameManager.EndMissionAndLoadNextMission(SceneToLoad);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
