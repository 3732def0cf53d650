/*
 * On OnObjectPick, adds Health to the character's current health and clamps it at MaxHealth, so
 * any excess is lost.
 */
using UnityEngine;

public class HealthPack : MonoBehaviour 
{
    public int Health = 20;

    void OnObjectPick(Character character)
    {
        character.CurrentHealth += Health;

        if(character.CurrentHealth > character.MaxHealth)
        {
            character.CurrentHealth = character.MaxHealth;
        }
    }
}
