/*
 * Semi-automatic two-handed weapon: each BeginUse arms one 50-damage shot, fired by the next Use
 * once 0.6 s have passed since the last shot. Unlike Pistol, it never updates RecentlyUsed.
 */
using UnityEngine;

public class Shotgun : Weapon
{
    public const float WeaponReloadTime = 0.6f;

    private float _weaponReloadCheckTime = 0f;
    private bool _shotgunUsable = false;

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
            return WeaponId.Shotgun;
        }
    }

    public override void BeginUse()
    {
        _shotgunUsable = true;
    }

    public override void EndUse()
    {
    }

    void FixedUpdate()
    {
        _weaponReloadCheckTime += Time.fixedDeltaTime;
    }

    public override bool Use()
    {
        // Returns true after the 0.6 s cooldown whether or not a shot went out; false while
        // cooling down.
        if (_weaponReloadCheckTime > WeaponReloadTime)
        {
            if (AmmoCount > 0 && _shotgunUsable)
            {
                // Fires one bullet per shot, using the same spawn offset as Pistol: 1.5 units
                // ahead and 1.8 up.
                GameObject bullet = (GameObject)Instantiate(PrefabManager.Bullet, Holder.transform.position + new Vector3(BulletDirection.x, BulletOffset, BulletDirection.y) * 1.5f, Quaternion.identity);
                bullet.GetComponent<Bullet>().Owner = Holder;
                bullet.GetComponent<Bullet>().Direction = BulletDirection;
                bullet.GetComponent<Bullet>().Damage = 50f;

                AudioManager.PlayShotgunAudio(Holder);

                _weaponReloadCheckTime = 0f;

                --AmmoCount;
                _shotgunUsable = false;
            }

            return true;
        }

        return false;
    }
}
