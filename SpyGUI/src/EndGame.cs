/*
 * Ends the game via GameManager when a collider carrying Player enters this trigger; a green gizmo
 * cube shows its volume.
 */
using UnityEngine;

public class EndGame : MonoBehaviour 
{
    void OnTriggerEnter(Collider collider)
    {
        Player player = collider.GetComponent<Player>();
        if(player != null)
        {
            GameManager.EndGame();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
