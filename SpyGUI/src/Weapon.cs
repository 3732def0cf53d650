/*
 * Base class for held weapons. Subclasses report their type and id and implement BeginUse, Use and
 * EndUse. Ammo count and the holder that fired it are shared state that subclasses read when
 * spawning bullets.
 */
using System;
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    /// <summary>
    /// Subclasses use this as the vertical part of the spawn offset before scaling it by 1.5.
    /// </summary>
    public const float BulletOffset = 1.2f;

    public int AmmoCount { get; set; }

    public bool IsInfinityAmmo { get; set; }

    public Character Holder { get; set; }

    public bool RecentlyUsed { get; protected set; }

    public Vector2 BulletDirection
    {
        get
        {
            // Every read draws a new random spread. The angle is converted to radians and limited
            // to ± half of AimErrorInAngle, so a 10° error gives up to ±5°, about ±0.087 rad.
            return SpyMath.TurnVector2(Holder.CurrentDirection, UnityEngine.Random.Range(-Holder.AimErrorInAngle * Mathf.Deg2Rad * 0.5f, Holder.AimErrorInAngle * Mathf.Deg2Rad * 0.5f));
        }
    }

    public abstract WeaponType WeaponType
    {
        get;
    }

    public abstract WeaponId WeaponId
    {
        get;
    }

    public abstract bool Use();
    public abstract void BeginUse();
    public abstract void EndUse();
}
