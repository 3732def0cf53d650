/*
 * Holds prefab references set in the inspector and exposes them through static properties. The
 * statics read GameManager.PrefabManager, which the first GameManager's Awake sets from a
 * component on its own object.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
    /// <summary>
    /// For the statics below to work, this component must sit on the same GameObject as that first
    /// GameManager.
    /// </summary>
    public GameObject PistolPrefab;
    public GameObject SmgPrefab;
    public GameObject ShotgunPrefab;
    public GameObject SniperPrefab;
    public GameObject NPCPrefab;
    public GameObject PlayerPrefab;
    public GameObject BulletPrefab;
    public GameObject PlayerCameraPrefab;

    public static GameObject NPC { get { return GameManager.PrefabManager.NPCPrefab; } }
    public static GameObject Player { get { return GameManager.PrefabManager.PlayerPrefab; } }
    public static GameObject Bullet { get { return GameManager.PrefabManager.BulletPrefab; } }
    public static GameObject Pistol { get { return GameManager.PrefabManager.PistolPrefab; } }
    public static GameObject Smg { get { return GameManager.PrefabManager.SmgPrefab; } }
    public static GameObject Shotgun { get { return GameManager.PrefabManager.ShotgunPrefab; } }
    public static GameObject Sniper { get { return GameManager.PrefabManager.SniperPrefab; } }
    public static GameObject PlayerCamera { get { return GameManager.PrefabManager.PlayerCameraPrefab; } }
}
