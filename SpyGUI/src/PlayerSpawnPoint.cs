/*
 * Marks where GameManager spawns the player; the editor draws it as a blue cube.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
