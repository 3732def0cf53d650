/*
 * Draws a red 0.3-unit cube at this object in the scene view. It also draws a line to the parent
 * when the parent has this component too, which makes a chain of these objects read as a bone
 * tree.
 */
using UnityEngine;

public class GizmoCube : MonoBehaviour
{
	void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position, new Vector3(0.3f, 0.3f, 0.3f));

        if(transform.parent != null && transform.parent.GetComponent<GizmoCube>() != null)
        {
            Gizmos.DrawLine(transform.position, transform.parent.position);
        }
    }
}
