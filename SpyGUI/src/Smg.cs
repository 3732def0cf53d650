/*
 * Automatic two-handed weapon. After BeginUse, the first Use that sees more than 0.3 s elapsed
 * ends the start delay. From then on, each Use fires an 8-damage bullet whenever more than 0.2 s
 * have passed since the last reset. EndUse skips the delay on later calls until the next BeginUse.
 */
using UnityEngine;

public class Smg : Weapon
{
    public const float WeaponReloadTime = 0.2f;
    private const float _startDelayTime = 0.3f;

    private float _weaponReloadCheckTime = 0f;
    private bool _firstUse = false;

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
            return WeaponId.Smg;
        }
    }

    void FixedUpdate()
    {
        _weaponReloadCheckTime += Time.fixedDeltaTime;
    }

    public override void BeginUse()
    {
        // Resetting here makes the start delay count from the trigger press.
        _weaponReloadCheckTime = 0f;
        _firstUse = true;
    }

    public override void EndUse()
    {
        _firstUse = false;
    }

    public override bool Use()
    {
        if(AmmoCount <= 0)
        {
            return true;
        }

        if(_firstUse == true)
        {
            // Ends the delay without firing and restarts the timer. So the first bullet needs a
            // further 0.2 s, arriving just over 0.5 s after BeginUse.
            if(_weaponReloadCheckTime > _startDelayTime)
            {
                _firstUse = false;
                _weaponReloadCheckTime = 0f;
            }
        }
        else
        {
            if (_weaponReloadCheckTime > WeaponReloadTime)
            {
                GameObject bullet = (GameObject)Instantiate(PrefabManager.Bullet, Holder.transform.position + new Vector3(BulletDirection.x, BulletOffset, BulletDirection.y) * 1.5f, Quaternion.identity);
                bullet.GetComponent<Bullet>().Owner = Holder;
                bullet.GetComponent<Bullet>().Direction = BulletDirection;
                bullet.GetComponent<Bullet>().Damage = 8f;

                // Uses the pistol sound; no SMG-specific sound is played.
                AudioManager.PlayPistolAudio(Holder);

                --AmmoCount;

                _weaponReloadCheckTime = 0f;
            }
        }

        // Returns false even after firing; only an empty magazine returns true.
        return false;
    }
}
