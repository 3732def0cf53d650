using UnityEngine;

public class WeaponAnimation : MonoBehaviour
{
	public Animator anim;											// Reference to the animator component.
	private AnimatorStateInfo currentBaseState;						// Reference to the current state of the animator, used for transition.
	
	/// <summary>
	/// Base layer (index 0). State names are case-sensitive and must match the weapon's controller.
	/// </summary>
	static int standState = Animator.StringToHash("Base Layer.Stand");
	static int crouchState = Animator.StringToHash("Base Layer.Crouch");
	static int standReloadState = Animator.StringToHash("Base Layer.stand_Reload");
	static int crouchReloadState = Animator.StringToHash("Base Layer.crouch_Reload");

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
		
		if(currentBaseState.nameHash == standState) // Stand State
		{
			// Only one key acts per frame. If R and C are released together, R wins, and C is
			// ignored during reload.
			if(Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", true);
			}
		}
		else if(currentBaseState.nameHash == standReloadState) // Stand Reload State
		{
			// Cleared on entry so the reload plays once.
			anim.SetBool("Reload",false);
		}
		else if(currentBaseState.nameHash == crouchState) // Crouch State
		{
			if(Input.GetKeyUp(KeyCode.R))
			{
				anim.SetBool("Reload", true);
			}
			else if(Input.GetKeyUp(KeyCode.C))
			{
				anim.SetBool("Crouch", false);
			}
		}
		else if(currentBaseState.nameHash == crouchReloadState) // Crouch Reload State
		{
			anim.SetBool("Reload",false);
		}
	}
}
