/*
 * Checks colliders entering its trigger for a Player component, and in the editor draws a green
 * cube sized by its scale.
 */
using UnityEngine;

public class MissionEndPoint : MonoBehaviour {

    void OnTriggerEnter(Collider collider)
    {
        Player player = collider.GetComponent<Player>();
        if (player != null)
        {
            
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
