/*
 * Receives PickableObject's OnObjectPick message and gives the picking character the weapon type
 * chosen by Id, with AmmoCount rounds. The defaults give a pistol with 20 rounds. Id values
 * without a case give nothing.
 */
using UnityEngine;

public class PickableWeapon : MonoBehaviour
{
    public WeaponId Id = WeaponId.Pistol;
    public int AmmoCount = 20;
    void OnObjectPick(Character character)
    {
        switch (Id)
        {
            case WeaponId.Pistol:
                character.AddWeapon<Pistol>(AmmoCount);
                break;
            case WeaponId.Smg:
                character.AddWeapon<Smg>(AmmoCount);
                break;
            case WeaponId.Shotgun:
                character.AddWeapon<Shotgun>(AmmoCount);
                break;
            case WeaponId.Sniper:
                character.AddWeapon<Sniper>(AmmoCount);
                break;
            default:
                break;
        }
    }
}
