/*
 * Semi-automatic one-handed weapon: each BeginUse arms a single shot, fired by the next Use once
 * 0.3 s have passed since the last shot. Each shot deals 8 damage and spends one round.
 */
using UnityEngine;

public class Pistol : Weapon
{
    public const float WeaponReloadTime = 0.3f;

    private float _weaponReloadCheckTime = 0f;
    /// <summary>
    /// -10 keeps RecentlyUsed false at start: fixedTime minus -10 is at least 10, which is not
    /// under 6.
    /// </summary>
    private float _lastUseTime = -10f;
    private bool _pistolUsable = false;

    public override WeaponType WeaponType
    {
        get
        {
            return WeaponType.OneHanded;
        }
    }

    public override WeaponId WeaponId
    {
        get
        {
            return WeaponId.Pistol;
        }
    }

    public override void BeginUse()
    {
        _pistolUsable = true;
    }

    public override void EndUse()
    {
    }

    void FixedUpdate()
    {
        _weaponReloadCheckTime += Time.fixedDeltaTime;
        // Stays true for 6 s of physics time after the last shot.
        RecentlyUsed = Time.fixedTime - _lastUseTime < 6f;
    }

    public override bool Use()
    {
        // Returns true once the cooldown has passed, even if no shot was fired because ammo ran
        // out or the trigger was not re-armed; returns false while cooling down.
        if (_weaponReloadCheckTime > WeaponReloadTime)
        {
            if (AmmoCount > 0 && _pistolUsable)
            {
                // The offset vector is scaled as a whole, so the bullet starts 1.5 units along the
                // aim and BulletOffset × 1.5 = 1.8 units above the holder.
                GameObject bullet = (GameObject)Instantiate(PrefabManager.Bullet, Holder.transform.position + new Vector3(BulletDirection.x, BulletOffset, BulletDirection.y) * 1.5f, Quaternion.identity);
                bullet.GetComponent<Bullet>().Owner = Holder;
                bullet.GetComponent<Bullet>().Direction = BulletDirection;
                bullet.GetComponent<Bullet>().Damage = 8f;
                _lastUseTime = Time.fixedTime;

                AudioManager.PlayPistolAudio(Holder);

                _weaponReloadCheckTime = 0f;

                --AmmoCount;
                // Disarms until the next BeginUse, so holding the trigger fires only once.
                _pistolUsable = false;
            }

            return true;
        }

        return false;
    }
}
