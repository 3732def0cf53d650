/*
 * Holds a map file as a TextAsset set in the inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class SpyMap : MonoBehaviour
{
    public TextAsset MapFile;
}
