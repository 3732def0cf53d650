/*
 * Marks a patrol position in the editor with a half-unit red cube.
 */
using UnityEngine;

public class PatrolPoint : MonoBehaviour {
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position, new Vector3(0.5f,0.5f,0.5f));
    }
}
