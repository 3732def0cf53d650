/*
 * Sets up a character model: Awake hides every Equipment object and looks for the hand joint named
 * by weaponPointName. Update keeps searching until the joint is found. CharacterGraphics parents
 * weapon models to the WeaponPoint found here.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterModel : MonoBehaviour
{
    private const string weaponPointName = "jntWeaponR";

    public List<GameObject> Equipment;

    public Transform WeaponPoint;

    void Awake()
    {
        for (int i = 0; i < Equipment.Count; ++i)
        {
            Equipment[i].SetActive(false);
        }

        CheckPoints();
    }

    void Update()
    {
        CheckPoints();
    }

    /// <summary>
    /// Searches only while WeaponPoint is null, so once it is found, later frames cost one null
    /// check.
    /// </summary>
    private void CheckPoints()
    {
        if (WeaponPoint == null)
        {
            WeaponPoint = FindRecursively(transform, weaponPointName);

            if (WeaponPoint == null)
            {
                Debug.Log("could not find WeaponPoint");
            }
        }
    }

    /// <summary>
    /// Checks all direct children by name first, then recurses into each child in order. A match
    /// one level down therefore wins over a deeper one. The parent itself is never matched, and
    /// null means no descendant has the name.
    /// </summary>
    public static Transform FindRecursively(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);

            if (t.gameObject.name == name)
            {
                return t;
            }
        }

        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            Transform result = FindRecursively(t, name);

            if (result != null)
            {
                return result;
            }
        }

        return null;
    }
}
