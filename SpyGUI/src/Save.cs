/*
 * Plain data records for saving: CharacterData holds one character's health, stamina, owned
 * weapons and ammo, and GameData maps string keys to those records, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterData
{
    public float HealthPoint { get; set; }
    public float Stamina { get; set; }
    public bool HasPistol { get; set; }
    public bool HasSmg { get; set; }
    public bool HasShotgun { get; set; }
    public int PistolAmmo { get; set; }
    public int SmgAmmo { get; set; }
    public int ShotgunAmmo { get; set; }
}

public class GameData 
{
    public Dictionary<string, CharacterData> AvailableCharacterDatas { get; set; }

    public GameData()
    {
        AvailableCharacterDatas = new Dictionary<string, CharacterData>();
    }
}
