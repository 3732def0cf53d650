/*
 * Drives a character's Animator from its Character state and keeps a weapon model attached to the
 * hand. Each frame, Update reads the current states of layers 1 and 2. CheckWeaponModel then swaps
 * the weapon model if the held weapon changed. After that, Update copies movement, crouch, sprint,
 * fire and reload flags into animator parameters. CharacterModel must be set before the first
 * weapon change, which CharacterGraphicsPlacer does when it adds this component.
 */
using UnityEngine;

[RequireComponent(typeof (Character))]
public class CharacterGraphics : MonoBehaviour
{
    /// <summary>
    /// Hashes of full "Layer.State" paths, compared against AnimatorStateInfo.nameHash; a renamed
    /// state in the controller makes its branch never match.
    /// </summary>
    static int idleState = Animator.StringToHash("Upper Layer.u_stand_idle1");
    static int walkState = Animator.StringToHash("Upper Layer.u_stand_walk_f");
    static int sprintState = Animator.StringToHash("Upper Layer.u_stand_sprint_f");

    static int crouchIdleState = Animator.StringToHash("Upper Layer.u_crouch_idle1");
    static int crouchWalkState = Animator.StringToHash("Upper Layer.u_crouch_walk_F");

    static int reloadState = Animator.StringToHash("Upper Layer.stand_reloadp_SMG");
    static int crouchReloadState = Animator.StringToHash("Upper Layer.crouch_reloadp_SMG");

    static int idleStateLower = Animator.StringToHash("Lower Layer.l_stand_idle1");
    static int walkStateLower = Animator.StringToHash("Lower Layer.l_stand_walk_f");
    static int sprintStateLower = Animator.StringToHash("Lower Layer.l_stand_sprint_f");

    static int crouchIdleStateLower = Animator.StringToHash("Lower Layer.l_crouch_idle1");
    static int crouchWalkStateLower = Animator.StringToHash("Lower Layer.l_crouch_walk_F");

    bool crouch = false;
    bool reload = false;

    private AnimatorStateInfo currentBaseState;
    private AnimatorStateInfo currentBaseStateLower;

    public CharacterModel CharacterModel { get; set; }

    public GameObject CurrentWeaponModel { get; private set; }

    private Character _character = null;
    private Animator _animator = null;

    /// <summary>
    /// Starts at None, which none of the shown weapons report, so the first held weapon always
    /// counts as a change and gets a model.
    /// </summary>
    private WeaponType _currentWeaponType = WeaponType.None;
    private WeaponId _currentWeaponId = WeaponId.Pistol;

	// Use this for initialization
	void Start ()
    {
        _character = GetComponent<Character>();
        _animator = GetComponent<Animator>();

        // Layers 1 and 2 are the upper and lower body layers read in Update; full weight lets them
        // fully override the base layer.
        _animator.SetLayerWeight(1, 1f);
        _animator.SetLayerWeight(2, 1f);
	}
	
	// Update is called once per frame
	void Update ()
    {
        currentBaseState = _animator.GetCurrentAnimatorStateInfo(1);
        currentBaseStateLower = _animator.GetCurrentAnimatorStateInfo(2);
        CheckWeaponModel();

        // GetKeyUp is true only in the frame the key is released, so Reload below is a one-frame
        // pulse unless a branch holds or clears it.
        bool reloadPressed = Input.GetKeyUp(KeyCode.R);
        _animator.SetBool("Walk", _character.CurrentlyMoving);
        _animator.SetBool("Crouch", _character.CrouchMode);
        _animator.SetBool("Reload", reloadPressed);
        _animator.SetBool("Sprint", _character.CurrentlyRunning);
        _animator.SetBool("Fire", _character.CurrentlyFiring);

        // In the four idle and walk states, a released R sets Reload. In the reload states, Reload
        // is cleared so the clip does not restart.
        if (currentBaseState.nameHash == idleState)
        {
            if (Input.GetKeyUp(KeyCode.R))
            {
                _animator.SetBool("Reload", true);
            }
        }
        else if (currentBaseState.nameHash == walkState)
        {
            if (Input.GetKeyUp(KeyCode.R))
            {
                _animator.SetBool("Reload", true);
            }
        }
        else if (currentBaseState.nameHash == crouchIdleState)
        {
            if (Input.GetKeyUp(KeyCode.R))
            {
                _animator.SetBool("Reload", true);
            }
        }
        else if (currentBaseState.nameHash == crouchWalkState)
        {
            if (Input.GetKeyUp(KeyCode.R))
            {
                _animator.SetBool("Reload", true);
            }
        }
        else if (currentBaseState.nameHash == reloadState)
        {
            // Standing reload clears Reload only after the transition into the state has finished.
            // Crouch reload clears it at once.
            if (!_animator.IsInTransition(1))
            {
                _animator.SetBool("Reload", false);
            }
        }
        else if (currentBaseState.nameHash == crouchReloadState)
        {
            _animator.SetBool("Reload", false);
        }
	}

    /// <summary>
    /// Rebuilds the weapon model only when the held weapon's type or id differs from the cached
    /// pair. A null CurrentWeapon leaves the existing model in place.
    /// </summary>
    private void CheckWeaponModel()
    {
        if (_character.CurrentWeapon != null)
        {
            if (_character.CurrentWeapon.WeaponType != _currentWeaponType || _character.CurrentWeapon.WeaponId != _currentWeaponId)
            {
                _currentWeaponType = _character.CurrentWeapon.WeaponType;
                _currentWeaponId = _character.CurrentWeapon.WeaponId;

                // The enum values are cast to floats, so the animator's WeaponType and WeaponID
                // parameters depend on the enum order in Defines.cs.
                _animator.SetFloat("WeaponType", (float)_currentWeaponType);
                _animator.SetFloat("WeaponID", (float)_currentWeaponId);

                if(CurrentWeaponModel != null)
                    Destroy(CurrentWeaponModel);

                GameObject prefab = null;

                switch(_currentWeaponId)
                {
                    case WeaponId.Pistol:
                        prefab = PrefabManager.Pistol;
                        break;
                    case WeaponId.Smg:
                        prefab = PrefabManager.Smg;
                        break;
                    case WeaponId.Shotgun:
                        prefab = PrefabManager.Shotgun;
                        break;
                    case WeaponId.Sniper:
                        prefab = PrefabManager.Sniper;
                        break;
                }

                CurrentWeaponModel = Instantiate(prefab) as GameObject;

                // WeaponPoint may still be null if CharacterModel has not found its hand joint.
                // The model then stays unparented, so the local values below place it at the world
                // origin.
                if (CharacterModel.WeaponPoint != null)
                {
                    CurrentWeaponModel.transform.parent = CharacterModel.WeaponPoint;
                }
                else
                {
                    Debug.Log("Could not place weapon");
                }

                CurrentWeaponModel.transform.localPosition = Vector3.zero;
                // The 90° turn about x matches the rotation CharacterGraphicsPlacer gives the
                // character model.
                CurrentWeaponModel.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                CurrentWeaponModel.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
