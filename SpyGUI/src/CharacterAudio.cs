/*
 * Plays footstep, death and weapon-change sounds through AudioManager for the Character on the
 * same object. Each frame it checks whether the character has died and whether enough time has
 * passed for the next footstep.
 */
using UnityEngine;

/**
 * Audio controller for Spy Gameplay
 * 
 */
[RequireComponent(typeof(Character))]
public class CharacterAudio : MonoBehaviour
{
    private Character _character;
    private float _lastCharacterMoveTime;
    /// <summary>
    /// Makes sure the death sound plays once, on the first frame the character is no longer living.
    /// </summary>
    private bool _deathPlayed;
    
    void Awake()
    {
        _character = GetComponent<Character>();
    }
    
    void Update()
    {
        // The timer also grows while standing still, so the first step after stopping plays at
        // once. Running uses 0.3 s between steps, walking 0.5 s and crouching 0.65 s; the timer
        // must be strictly greater than this.
        _lastCharacterMoveTime += Time.deltaTime;
        if (!_character.IsLiving && !_deathPlayed)
        {
             _deathPlayed = true;
             AudioManager.PlayDeathAudio(_character);
        }
        
        if(_character.CurrentlyMoving && _character.IsLiving)
        {
            float walkTime = 0.5f;
            if (_character.CrouchMode)
                walkTime = 0.65f;
            else if (_character.CurrentlyRunning)
                walkTime = 0.3f;
            
            if(_lastCharacterMoveTime > walkTime)
            {
                AudioManager.PlayCharacterWalkAudio(_character);
                _lastCharacterMoveTime = 0f;
            }
        }
    }
    
    void OnWeaponChange(Weapon weapon)
    {
        AudioManager.PlayWeaponChangeAudio(_character);
    }
}
