/*
 * A two-handed weapon whose use does nothing: BeginUse and EndUse are empty, and Use returns true
 * without firing or spending ammo.
 */
using UnityEngine;

public class Sniper : Weapon
{
    public override WeaponType WeaponType
    {
        get
        {
            return WeaponType.TwoHanded;
        }
    }

    public override WeaponId WeaponId
    {
        get
        {
            return WeaponId.Sniper;
        }
    }

    public override void BeginUse()
    {
    }

    public override void EndUse()
    {
    }

    public override bool Use()
    {
        return true;
    }
}
