/*
 * Drives one character on each physics step. It drains or regenerates stamina, turns
 * CurrentDirection toward TargetDirection at a capped rate, moves only when facing close to the
 * requested heading, and fires the current weapon once aim is ready. Callers steer through
 * SetMoveDirection, SetDirection, StopMoving and FireMode, and FixedUpdate applies those requests
 * to the rigidbody. Weapons are added as components on the same GameObject and tracked in Weapons,
 * and the first one added becomes CurrentWeapon. Save and Load copy health, stamina and per-type
 * weapon ownership and ammo to and from CharacterData.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour {
	
	public Team Team;
	public float AimErrorInAngle;
	public float WeaponReloadTime = 0.3f;
	
	public float NormalSpeed = 3f;
	public float RunSpeed = 10f;
	public float CrouchSpeed = 1.5f;
	public float MaxStamina = 20f;
	public float MaxHealth = 50f;
		
	private bool _onSafeZone;
	/// <summary>
	/// _fireMode is the caller's trigger request. _nextFire asks FixedUpdate for one Use call and
	/// is cleared there each time. _weaponUseOver is set when Use reports the weapon finished, and
	/// it blocks further use until a step arrives with no request.
	/// </summary>
	private bool _nextFire;
	private bool _fireMode;
	private bool _weaponUseOver;
	private string _speakText;
	private float _speakTime;
	private float _speakStartTimer;
	private bool _currentlySpeaking;	
	
	private Weapon _currentWeapon;
	
	/// <summary>
	/// Reads as false once the weapon has finished its use, even if fire is still requested. Writes
	/// are ignored for a dead character or one without a weapon; writing true also queues a fire
	/// for the next physics step.
	/// </summary>
	public bool FireMode
    {
        get
        {
            return _fireMode && !_weaponUseOver;
        }

        set
        {
			if (IsLiving && CurrentWeapon != null)
			{
	            _fireMode = value;
	            if (_fireMode)
	            {
	                _nextFire = true;
	            }
			}
        }
    }
	
	public List<UsableObject> UsableObjectList {get;private set;}
	
	public List<Weapon> Weapons {get;private set;}
	
	public Vector2 TargetDirection {get;set;}
	
	public Vector2 CurrentDirection {get;private set;}
	
	/// <summary>
	/// Current facing rotated 90 degrees counter-clockwise, so (1,0) gives (0,1).
	/// </summary>
	public Vector2 PerpendicularDirection 
	{
		get
		{
			return new Vector2(-CurrentDirection.y,CurrentDirection.x);
		}
	}
	
	/// <summary>
	/// Ground-plane position: world x and z map to the vector's x and y, and DirectionOnWorld maps
	/// them back.
	/// </summary>
	public Vector2 Position 
	{
		get
		{
			return new Vector2(this.transform.position.x,this.transform.position.z);
		}
	}
	
	public Vector3 DirectionOnWorld 
	{
		get
		{
			return new Vector3(CurrentDirection.x,0,CurrentDirection.y);
		}
	}
	
	public Vector2 MoveDirection {get;private set;}
	
	public Vector2 TargetMoveDirection {get;private set;}
	
	/// <summary>
	/// Crouching wins over running. Running needs stamina above zero; otherwise the normal speed is
	/// used.
	/// </summary>
	public float CalculatedSpeed
	{
		get
		{
			if (CrouchMode)
				return CrouchSpeed;
			if (RunMode && CurrentStamina > 0)
				return RunSpeed;
			return NormalSpeed;
		}
	}
	
	public bool CurrentlyMoving
	{
		get
		{
			return (MoveDirection.x != 0 || MoveDirection.y != 0) && IsLiving;
		}
	}
	
	public bool CurrentlyRunning
	{
		get
		{
			return CurrentlyMoving && RunMode && CurrentStamina > 0 && !CrouchMode && IsLiving;
		}
	}
	
	public bool CrouchMode {get;set;}
	
	public bool RunMode {get;set;}
	
	public float CurrentStamina {get;set;}
	
	public float CurrentHealth {get;set;}
	
	public bool IsLiving
	{
		get
		{
			return CurrentHealth > 0;
		}
	}
	
	public bool HasWeapon
	{
		get
		{
			return Weapons.Count > 0;
		}
	}
	
	/// <summary>
	/// Reads false while any weapon reports RecentlyUsed, whatever value was assigned.
	/// </summary>
	public bool OnSafeZone 
	{
		get
		{
			for (int i = 0;i < Weapons.Count;i++)
			{
				if (Weapons[i].RecentlyUsed)
				{
					return false;	
				}
			}
			return _onSafeZone;
		}
		set
		{
			_onSafeZone = value;
		}
	}
	
	public Weapon CurrentWeapon 
	{
		get
		{
			return _currentWeapon;
		}
		private set
		{
			// OnWeaponChange is sent to the GameObject's scripts only when the weapon actually
			// changes.
			if (_currentWeapon != value)
			{			
				_currentWeapon = value;	
				gameObject.SendMessage("OnWeaponChange",_currentWeapon);
			}
		}
	}
	
	public DeadCharacter CurrentlyCarryingCorpse {get;set;}
	
	public bool CurrentlyFiring {get;private set;}
	
	/// <summary>
	/// Initial facing comes from the transform's forward vector projected onto x and z. Health and
	/// stamina start full and the lists start empty, so the weapon methods rely on Awake having
	/// run.
	/// </summary>
	void Awake()
    {
		Debug.Log(this.transform.forward);
		CurrentDirection = new Vector2(this.transform.forward.x,this.transform.forward.z);
		
		RunMode = false;
		CurrentStamina = MaxStamina;
		CurrentHealth = MaxHealth;
		OnSafeZone = false;
		
		UsableObjectList = new List<UsableObject>();
		Weapons = new List<Weapon>();
	}
	
	void FixedUpdate()
    {
		// Speech time is counted in physics steps, and OnGUI draws the text until that time
		// passes.
		if (_currentlySpeaking)
		{
			_speakStartTimer += Time.fixedDeltaTime;
			if (_speakStartTimer > _speakTime)
			{
				_currentlySpeaking = false;
			}
		}
		
		if (IsLiving)
		{
			// Horizontal velocity is reset on every step and rebuilt from MoveDirection below, so
			// movement never accumulates. Vertical velocity is kept for gravity.
			rigidbody.velocity = new Vector3(0,this.rigidbody.velocity.y,0);
			
			// Stamina changes per step: running costs 0.1, walking without RunMode regains 0.01,
			// and standing regains 0.1. Moving with RunMode but no stamina regains nothing. A full
			// 20 drains in 200 running steps.
			if (CurrentlyRunning)
			{
				CurrentStamina -= 0.1f;
			}
			else if (CurrentlyMoving)
			{
				if (CurrentStamina >= 0 && !RunMode)
				{
					CurrentStamina += 0.01f;
				}
			}
			else
			{
				CurrentStamina += 0.1f;
			}
			
			CurrentStamina = Mathf.Clamp(CurrentStamina,0,MaxStamina);
			
			bool aimHasReady = false;
			
			// Both headings are expressed in degrees within 0..360.
			float requestedAngle = Mathf.Atan2(TargetDirection.y,TargetDirection.x) * Mathf.Rad2Deg;
			float currentAngle = Mathf.Atan2(CurrentDirection.y,CurrentDirection.x) * Mathf.Rad2Deg;
			
			if (requestedAngle < 0)
				requestedAngle += 360;
			
			if (currentAngle < 0)
				currentAngle += 360;
			
			if (TargetDirection != CurrentDirection)
			{
				float diffAngle = requestedAngle - currentAngle;
				float sign = Mathf.Sign(diffAngle);
				// Turn the short way round. From 10 to 350 the raw difference is 340, so the sign
				// flips and the character turns down through 0.
				if (Mathf.Abs(diffAngle) > 180)
				{
					sign *= -1;
				}
				
				float calcAngle = currentAngle;
				if (requestedAngle != currentAngle)
				{
					// Turns at most 720 degrees per second, which is 14.4 degrees with a 0.02 s
					// step. From 10 toward 350 the next angle is -4.4 (355.6 after wrapping). On
					// the following step it would reach 341.2, which is nearer 350 than 355.6, so
					// it snaps to 350 and aim is ready.
					calcAngle += sign * 720 * Time.fixedDeltaTime;
					if (Mathf.Abs(calcAngle - currentAngle) > Mathf.Abs(calcAngle - requestedAngle))
					{
						calcAngle = requestedAngle;
						aimHasReady = true;
					}
						
				}
				else
				{
					aimHasReady = true;
				}
				
				CurrentDirection = SpyMath.Vector2FromAngle(calcAngle * Mathf.Deg2Rad);
			}
			else
			{
				aimHasReady = true;
			}
			
			if (TargetMoveDirection != Vector2.zero)
			{	
				// Movement is held while the raw angle gap exceeds 45 degrees or while a fire is
				// requested or pending. A zero TargetMoveDirection leaves MoveDirection as it is.
				if (Mathf.Abs(requestedAngle - currentAngle) <= 45  && !FireMode && !_nextFire)
				{
					MoveDirection = TargetMoveDirection;
				}
				else
				{
					MoveDirection = Vector2.zero;
				}
			}
			
			rigidbody.velocity = rigidbody.velocity + new Vector3(MoveDirection.x,0,MoveDirection.y) * CalculatedSpeed;
			
            // Atan2(x, y) measures from world +z toward +x, matching rotation about the up axis.
            transform.rotation = Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(CurrentDirection.x,CurrentDirection.y),transform.up);
			
			// Fires only once aim has settled. BeginUse runs at the start of a firing run, then
			// Use runs on each requested step. Use returning true ends the run until a step
			// arrives with no request.
			if (aimHasReady && _nextFire)
			{
				_nextFire = false;
				if (_weaponUseOver)
				{
					CurrentlyFiring = false;
				}
				else
				{
					if (!CurrentlyFiring && !_weaponUseOver)
					{
						CurrentlyFiring = true;
						CurrentWeapon.BeginUse();
					}
					if (CurrentWeapon.Use())
					{
						_weaponUseOver = true;
					}
				}
			}
			else if (CurrentlyFiring || _weaponUseOver)
			{
				// A step with no fire request closes any firing run: it calls EndUse and rearms
				// the weapon.
				CurrentWeapon.EndUse();
				_weaponUseOver = false;
				CurrentlyFiring = false;
			}
		}
		else
		{
			// A dead character stops firing and gets a single DeadCharacter component; the check
			// keeps it from being added on every step.
			if (CurrentlyFiring)
			{
				CurrentWeapon.EndUse();
				CurrentlyFiring = false;
			}
			
			if (GetComponent<DeadCharacter>() == null)
			{
				this.gameObject.AddComponent<DeadCharacter>();
			}
		}
    }
	
	void OnGUI()
	{
		if (_currentlySpeaking)
		{
			Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
			// GUI coordinates grow downward while screen coordinates grow upward, so y is flipped.
			float y = Screen.height - screenPos.y;
			GUI.Label(new Rect(screenPos.x,y,100,70),_speakText);
		}
	}
	
	/// <summary>
	/// Sends OnUseItem, with this character as the argument, to each object currently in
	/// UsableObjectList; objects without a handler are skipped.
	/// </summary>
	public void FireUseMessage()
	{
		for (int i = 0; i < UsableObjectList.Count;i++)
		{
			UsableObjectList[i].SendMessage("OnUseItem",this,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Neutral on either side is never hostile; otherwise any two differing teams are hostile.
	/// </summary>
	public bool IsEnemyOf(Character character)
	{
		if (this.Team == Team.Neutral || character.Team == Team.Neutral)
			return false;
		
		return character.Team != this.Team;
	}
	
	/// <summary>
	/// Ignored while a fire is requested or pending. Otherwise the move target and the facing
	/// target are both set to the same vector.
	/// </summary>
	public void SetMoveDirection(Vector2 newDirection)
	{
		if (!FireMode && !_nextFire)
		{
			TargetMoveDirection = newDirection;
			TargetDirection = newDirection;
		}
	}
	
	public void SetDirection(Vector2 targetDirection)
	{
		TargetDirection = targetDirection;	
	}
	
	/// <summary>
	/// Also clears the current motion, so the character stops on the next step instead of waiting
	/// for aim.
	/// </summary>
	public void StopMoving()
	{
		TargetMoveDirection = Vector2.zero;
		MoveDirection = Vector2.zero;
	}
	
	void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(this.transform.position, new Vector3(0.3f, 0.3f, 0.3f));
    }
	
	public void SelectWeapon<T>() where T : Weapon
	{
		for (int i = 0; i < Weapons.Count;i++)
		{
			if (Weapons[i] is T)
			{
				CurrentWeapon = Weapons[i];
				break;	
			}
		}
	}
	
	/// <summary>
	/// Returns the first weapon that is a T, including subclasses, or null if there is none.
	/// </summary>
	public T GetWeapon<T>() where T : Weapon
	{
		for (int i = 0; i < Weapons.Count;i++)
		{
			if (Weapons[i] is T)
			{
				return Weapons[i] as T;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A second call for the same type adds ammo to the existing weapon instead of adding another
	/// component, so AddWeapon&lt;Pistol&gt;(12) twice leaves one pistol with 24 rounds. Only the
	/// very first weapon is selected automatically.
	/// </summary>
	public T AddWeapon<T>(int ammoCount) where T : Weapon, new()
	{
		T weapon = GetWeapon<T>();
		if (weapon == null)
		{
			weapon = gameObject.AddComponent<T>();
			weapon.Holder = this;
			weapon.AmmoCount = 0;
			Weapons.Add(weapon);
		}
		weapon.AmmoCount += ammoCount;

		
		if (Weapons.Count == 1)
			CurrentWeapon = weapon;
		
		return weapon;
	}
	
	public void Speak(string text, float time)
	{
		Debug.Log ("Character speak " + text);
		_speakText = text;
		_speakTime = time;
		_speakStartTimer = 0;
		_currentlySpeaking = true;
	}
	
	/// <summary>
	/// Health and stamina are overwritten, but weapons go through AddWeapon, so ammo is added to
	/// any weapons the character already holds.
	/// </summary>
	public void Load(CharacterData characterData)
	{
		CurrentHealth = characterData.HealthPoint;
		CurrentStamina = characterData.Stamina;
		
		if (characterData.HasPistol)
		{
			AddWeapon<Pistol>(characterData.PistolAmmo);
		}
		
		if (characterData.HasSmg)
		{
			AddWeapon<Smg>(characterData.SmgAmmo);
		}
		
		if (characterData.HasShotgun)
		{
			AddWeapon<Shotgun>(characterData.ShotgunAmmo);
		}
	}
	
	/// <summary>
	/// A flag and an ammo count are written only for weapon types the character holds; the other
	/// types keep CharacterData's defaults.
	/// </summary>
	public CharacterData Save()
	{
		CharacterData characterData = new CharacterData();
		characterData.HealthPoint = CurrentHealth;
		characterData.Stamina = CurrentStamina;
		
		Pistol pistol = GetWeapon<Pistol>();
		Smg smg = GetWeapon<Smg>();
		Shotgun shotgun = GetWeapon<Shotgun>();
		
		if (pistol != null)
		{
			characterData.HasPistol = true;
			characterData.PistolAmmo = pistol.AmmoCount;
		}
		
		if (smg != null)
		{
			characterData.HasSmg = true;
			characterData.SmgAmmo = smg.AmmoCount;
		}
		
		if (shotgun != null)
		{
			characterData.HasShotgun = true;
			characterData.ShotgunAmmo = shotgun.AmmoCount;
		}
		
		return characterData;
	}
}
