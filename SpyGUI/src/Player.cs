/*
 * Turns keyboard and mouse input into Character commands each physics tick: number keys select
 * weapons, the left button aims and fires, WASD moves, C crouches, Shift runs and E sends a use
 * message. Aiming turns toward a clicked character, or otherwise toward the ground point under the
 * cursor. LateUpdate places the camera at a fixed offset from the player.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class Player : MonoBehaviour 
{
    #region Camera
    public Camera CharacterCamera;
    /// <summary>
    /// The camera sits 12.1 above the player and 10.5 toward negative Z, with no rotation applied
    /// here.
    /// </summary>
    private float _cameraYDifference = 12.1f;
    private float _cameraZDifference = -10.5f;
    private Vector3 _cameraDifference;

    #endregion

    private Character _character;

    private bool _useMessageFired = false;

    void Start()
    {
        // Replaces any camera assigned in the Inspector with the one from GameManager.
        CharacterCamera = GameManager.PlayerCamera.camera;
        _cameraDifference = new Vector3(0.0f, _cameraYDifference, _cameraZDifference);
        _character = GetComponent<Character>();
    }

    void ApplyTargetDirectionFromMousePosition()
    {
        //find target direction by casting ray
        Ray ray =  CharacterCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
        RaycastHit hit;
        bool enemyCaught = false;

        if(Physics.Raycast(ray, out hit))
        {
            Character character = hit.collider.GetComponent<Character>();

            // A ray that hits the player's own collider falls through to the ground-plane case.
            if(character != null && character != _character)
            {
                enemyCaught = true;
                Vector3 direction = character.transform.position - transform.position;
                Vector2 newCharacterDirection = new Vector2(direction.x, direction.z);
                newCharacterDirection.Normalize();
                _character.SetDirection(newCharacterDirection);
            }
        }
        

        if (!enemyCaught)
        {
            // Intersects the ray with the plane y = 0. Example: an origin height of 12 and a
            // direction y of -0.5 give -24, and origin minus direction times -24 lands at height
            // 0.
            float intersectionOffset = ray.origin.y / ray.direction.y;
            Vector3 worldPosition = new Vector3(ray.origin.x - ray.direction.x * intersectionOffset,
                0.0f,
                ray.origin.z - ray.direction.z * intersectionOffset);

            Vector3 diff = worldPosition - transform.position;

            Vector2 newCharacterDirection = new Vector2(diff.x, diff.z);
            newCharacterDirection.Normalize();
            _character.SetDirection(newCharacterDirection);
        }
    }

	void FixedUpdate () 
    {
        // Each held key calls SelectWeapon, so with several keys held the highest-numbered call
        // comes last.
        if (Input.GetKey(KeyCode.Alpha1))
        {
            _character.SelectWeapon<Pistol>();
        }
        if (Input.GetKey(KeyCode.Alpha2))
        {
            _character.SelectWeapon<Smg>();
        }
        if (Input.GetKey(KeyCode.Alpha3))
        {
            _character.SelectWeapon<Shotgun>();
        }
        if (Input.GetKey(KeyCode.Alpha4))
        {
            _character.SelectWeapon<Sniper>();
        }

		// Aim is updated only while firing; otherwise the last direction is kept.
		if(Input.GetMouseButton(0))
		{
            ApplyTargetDirectionFromMousePosition();
		}

        _character.FireMode = Input.GetMouseButton(0);

        //apply direction
        Vector2 direction = Vector2.zero;

        if (Input.GetKey(KeyCode.W))
        {
            direction.y++;
        }
        if(Input.GetKey(KeyCode.S))
        {
            direction.y--;
        }
        if(Input.GetKey(KeyCode.A))
        {
            direction.x--;
        }
        if(Input.GetKey(KeyCode.D))
        {
            direction.x++;
        }

        // Opposite keys cancel, and diagonals are normalized, so W plus D gives (0.707, 0.707)
        // rather than (1, 1).
        if(direction.x != 0.0f || direction.y != 0.0f)
        {
            direction.Normalize();
            _character.SetMoveDirection(direction);
        }
        else
        {
            _character.StopMoving();
        }
        
        _character.CrouchMode = Input.GetKey(KeyCode.C);
        _character.RunMode = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        // GetKeyDown is missed in a frame with no FixedUpdate tick, so the held key is read. The
        // flag makes sure a use fires at most once per press, until E is released.
        if(Input.GetKey(KeyCode.E)
            && !_useMessageFired)
        {
            _useMessageFired = true;
            _character.FireUseMessage();
        }

        if(!Input.GetKey(KeyCode.E))
        {
            _useMessageFired = false;
        }
	}

    void LateUpdate()
    {
        CharacterCamera.transform.position = transform.position + _cameraDifference;
    }
}
