/*
 * Drives a layered Animator from keyboard, gamepad and mouse input by setting its bool parameters.
 * Each frame it reads the current state of layer 1 (upper body) and layer 2 (lower body) and
 * compares its hash with the precomputed state hashes. From that state it picks at most one
 * transition to request per layer. One-shot states clear their flag as soon as they become
 * current, and held actions clear it when the input is released. Both layers write the same
 * parameter names, so the lower layer's checks run after the upper's in the same frame and can
 * overwrite its values.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
	public Animator anim;													// Reference to the animator component.
	private AnimatorStateInfo currentBaseStateUpper;						// Reference to the current state of the animator, used for transition.
	private AnimatorStateInfo currentBaseStateLower;						// Reference to the current state of the animator, used for transition.
	
	/// <summary>
	/// Full "Layer.State" paths are hashed once. They must match the controller's state names
	/// exactly; otherwise no branch matches and that layer never requests a transition.
	/// </summary>
	static int standIdleStateUpper = Animator.StringToHash("Upper Layer.Stand Idle Blend Tree");
	static int standWalkStateUpper = Animator.StringToHash("Upper Layer.Stand Walk Blend Tree");
	static int standSprintStateUpper = Animator.StringToHash("Upper Layer.Stand Sprint Blend Tree");
	static int standReloadStateUpper = Animator.StringToHash("Upper Layer.Stand Reload Blend Tree");
	static int standHitStateUpper = Animator.StringToHash("Upper Layer.Stand Hit Blend Tree");
	static int standFireStateUpper = Animator.StringToHash("Upper Layer.Stand Fire Blend Tree");
	
	static int crouchIdleStateUpper = Animator.StringToHash("Upper Layer.Crouch Idle Blend Tree");
	static int crouchWalkStateUpper = Animator.StringToHash("Upper Layer.Crouch Walk Blend Tree");
	static int crouchReloadStateUpper = Animator.StringToHash("Upper Layer.Crouch Reload Blend Tree");
	static int crouchHitStateUpper = Animator.StringToHash("Upper Layer.Crouch Hit Blend Tree");
	static int crouchFireStateUpper = Animator.StringToHash("Upper Layer.Crouch Fire Blend Tree");

	/// <summary>
	/// The lower layer has no reload states, so only the upper layer's states set or clear Reload.
	/// </summary>
	static int standIdleStateLower = Animator.StringToHash("Lower Layer.Stand Idle Blend Tree");
	static int standWalkStateLower = Animator.StringToHash("Lower Layer.Stand Walk Blend Tree");
	static int standSprintStateLower= Animator.StringToHash("Lower Layer.Stand Sprint Blend Tree");
	static int standHitStateLower = Animator.StringToHash("Lower Layer.Stand Hit Blend Tree");
	static int standFireStateLower = Animator.StringToHash("Lower Layer.Stand Fire Blend Tree");
	
	static int crouchIdleStateLower = Animator.StringToHash("Lower Layer.Crouch Idle Blend Tree");
	static int crouchWalkStateLower = Animator.StringToHash("Lower Layer.Crouch Walk Blend Tree");
	static int crouchHitStateLower = Animator.StringToHash("Lower Layer.Crouch Hit Blend Tree");
	static int crouchFireStateLower = Animator.StringToHash("Lower Layer.Crouch Fire Blend Tree");

	// Use this for initialization
	void Start ()
	{
		// Replaces any Animator assigned in the inspector with the one on this object.
		anim = GetComponent<Animator>();

		// Both overlay layers get full weight so their states play and can be read back below.
		anim.SetLayerWeight(1,1.0f);
		anim.SetLayerWeight(2,1.0f);

		// Fixed starting values for the blend-tree floats; nothing in this class changes them
		// afterwards.
		anim.SetFloat("WeaponType", 2.0f);
		anim.SetFloat("Alarmed", 0.0f);
		anim.SetFloat("StandIdleIndex", 2.0f);
		anim.SetFloat("CrouchIdleIndex", 2.0f);
		anim.SetFloat("WeaponID", 1.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{

		// get the axis values (either keyboard or gamepad)
		float h = Input.GetAxis("Horizontal");		        
		float v = Input.GetAxis("Vertical");
	
		// While a transition is running, this returns the state being left, so requests keep
		// following that state until the transition ends.
		currentBaseStateUpper = anim.GetCurrentAnimatorStateInfo(1);
		currentBaseStateLower = anim.GetCurrentAnimatorStateInfo(2);

		// The else-if order sets priority, and only one request is made per frame. For example,
		// pressing C while the stick is pushed in Stand Idle sets Walk and ignores the crouch.
		if(currentBaseStateUpper.nameHash == standIdleStateUpper) // Stand Idle State
		{
			// Dead zone of ±0.1 on each axis: h = 0.05 and v = -0.08 count as standing, while h =
			// 0.2 starts walking.
			if(h > 0.1f || h < -0.1f || v > 0.1f || v < -0.1f)
			{
				anim.SetBool("Walk", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", true);
			}
			else if (Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if (Input.GetKeyUp(KeyCode.F))
			{
				anim.SetBool("Hit", true);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				anim.SetBool("Fire", true);
			}
		}
		else if(currentBaseStateUpper.nameHash == standWalkStateUpper) //Stand Walk State
		{
			// This is the opposite of the idle test: both axes must lie strictly inside (-0.1,
			// 0.1). An axis of exactly 0.1 neither starts nor stops walking.
			if(h < 0.1f && v < 0.1f && h > -0.1f && v > -0.1f)
			{
				anim.SetBool("Walk", false);
			}
			else if(Input.GetKey(KeyCode.LeftShift))
			{
				anim.SetBool("Sprint", true);
			}
			else if(Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", true);
			}
		}
		else if(currentBaseStateUpper.nameHash == standSprintStateUpper) // Stand Sprint State
		{
			// Sprint is cleared only on Shift release; centring the stick during a sprint changes
			// nothing here.
			if(Input.GetKeyUp(KeyCode.LeftShift))
			{
				anim.SetBool("Sprint", false);
			}
		}
		else if(currentBaseStateUpper.nameHash == crouchIdleStateUpper) // Crouch Idle State
		{
			if(h > 0.1f || h < -0.1f || v > 0.1f || v < -0.1f)
			{
				anim.SetBool("Walk", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", false);
			}
			else if (Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if (Input.GetKeyUp(KeyCode.F))
			{
				anim.SetBool("Hit", true);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				anim.SetBool("Fire", true);
			}
		}
		else if(currentBaseStateUpper.nameHash == crouchWalkStateUpper) // Crouch Walk State
		{
			if(h < 0.1f && v < 0.1f && h > -0.1f && v > -0.1f)
			{
				anim.SetBool("Walk", false);
			}
			else if(Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", false);
			}
		}
		else if(currentBaseStateUpper.nameHash == standReloadStateUpper) // Stand Reload State
		{
			// Reload is cleared as soon as the reload state is current, so it fires once and does
			// not trigger again on return.
			anim.SetBool("Reload",false);
		}
		else if(currentBaseStateUpper.nameHash == crouchReloadStateUpper) // Crouch Reload State
		{
			anim.SetBool("Reload",false);
		}
		else if(currentBaseStateUpper.nameHash == standHitStateUpper) // Stand Hit State
		{
			anim.SetBool("Hit",false);
		}
		else if(currentBaseStateUpper.nameHash == crouchHitStateUpper) // Crouch Hit State
		{
			anim.SetBool("Hit",false);
		}
		else if(currentBaseStateUpper.nameHash == standFireStateUpper) // Stand Fire State
		{
			// Fire stays set for as long as the mouse button is held, and is cleared only on the
			// frame it is released.
			if(Input.GetMouseButtonUp(0))
			{
				anim.SetBool("Fire", false);
			}
		}
		else if(currentBaseStateUpper.nameHash == crouchFireStateUpper) // Crouch Fire State
		{
			if(Input.GetMouseButtonUp(0))
			{
				anim.SetBool("Fire", false);
			}
		}

		// The lower layer repeats the same requests, except for reload, against its own state.
		if (currentBaseStateLower.nameHash == standIdleStateLower) // Stand Idle State
		{
			if(h > 0.1f || h < -0.1f || v > 0.1f || v < -0.1f)
			{
				anim.SetBool("Walk", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", true);
			}
			else if (Input.GetKeyUp(KeyCode.F))
			{
				anim.SetBool("Hit", true);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				anim.SetBool("Fire", true);
			}
		}
		else if(currentBaseStateLower.nameHash == standWalkStateLower) //Stand Walk State
		{
			if(h < 0.1f && v < 0.1f && h > -0.1f && v > -0.1f)
			{
				anim.SetBool("Walk", false);
			}
		}
		else if(currentBaseStateLower.nameHash == standSprintStateLower) // Stand Sprint State
		{
			if(Input.GetKeyUp(KeyCode.LeftShift))
			{
				anim.SetBool("Sprint", false);
			}
			// On the frame Shift is released, GetKey is already false, so only the clear above
			// applies. While Shift is held, Sprint is set true every frame.
			if(Input.GetKey(KeyCode.LeftShift))
			{
				anim.SetBool("Sprint", true);
			}
		}
		else if(currentBaseStateLower.nameHash == crouchIdleStateLower) // Crouch Idle State
		{
			if(h > 0.1f || h < -0.1f || v > 0.1f || v < -0.1f)
			{
				anim.SetBool("Walk", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", false);
			}
			else if (Input.GetKeyUp(KeyCode.F))
			{
				anim.SetBool("Hit", true);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				anim.SetBool("Fire", true);
			}
		}
		else if(currentBaseStateLower.nameHash == crouchWalkStateLower) // Crouch Walk State
		{
			if(h < 0.1f && v < 0.1f && h > -0.1f && v > -0.1f)
			{
				anim.SetBool("Walk", false);
			}
		}
		else if(currentBaseStateLower.nameHash == standHitStateLower) // Stand Hit State
		{
			anim.SetBool("Hit",false);
		}
		else if(currentBaseStateLower.nameHash == crouchHitStateLower) // Crouch Hit State
		{
			anim.SetBool("Hit",false);
		}
		else if(currentBaseStateLower.nameHash == standFireStateLower) // Stand Fire State
		{
			if(Input.GetMouseButtonUp(0))
			{
				anim.SetBool("Fire", false);
			}
		}
		else if(currentBaseStateLower.nameHash == crouchFireStateLower) // Crouch Fire State
		{
			if(Input.GetMouseButtonUp(0))
			{
				anim.SetBool("Fire", false);
			}
		}
	}

	void FixedUpdate()
	{

	}
}
