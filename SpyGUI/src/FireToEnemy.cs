/*
 * Attack behaviour. It scores 15 when the followed character is alive, within 7 units and in
 * sight, and the owner is alarmed. It then aims at the target and pulses FireMode on a timer that
 * depends on the weapon.
 */
using UnityEngine;

public class FireToEnemy : AIComponent {
		
	private float _fireTimer;
	private float _pistolLastFireTime;
	 
	public FireToEnemy(NPC owner) : base(owner)
	{
	}
	
	/// <summary>
	/// A dead target is dropped and ArrivedToTarget is set, so later checks find nothing to follow.
	/// </summary>
	public override int Decide ()
	{
		if (Owner.FollowingObject != null)
		{
			if (Owner.FollowingObject.GetComponent<Character>().IsLiving)
			{
				if (Vector3.Distance(Owner.FollowingObject.transform.position,this.transform.position) < 7 && Owner.Alarmed)
				{
					if (Owner.FindEnemyAtSight(Owner.FollowingObject.GetComponent<Character>(),false))
						return 15;
					else
						return 0;
				}
			}
			else
			{
				Owner.FollowingObject = null;
				Owner.ArrivedToTarget = true;
			}
		}
		
		return 0;
	}
	
	public override void BeginJob ()
	{
		_fireTimer = 0;
	}
	
	public override void DoJob ()
	{
		_fireTimer += Time.fixedDeltaTime;
		Vector3 direction = Owner.FollowingObject.transform.position - this.transform.position;
		Vector2 dir = new Vector2(direction.x,direction.z);
		dir.Normalize();
		
		Owner.Character.SetDirection(dir);
		// Pistol cycle of about 0.3 s: the trigger is released for the first 0.15 s, held until
		// 0.3 s, and then the timer restarts. The release lets Character end each shot and start
		// the next one. The shotgun uses a 0.95 s cycle, and the SMG holds the trigger.
		switch (Owner.Character.CurrentWeapon.WeaponId)
		{
			case WeaponId.Pistol:
			if (_fireTimer > 0.3f)
			{
				_fireTimer = 0;
			}
			else if (_fireTimer > 0.15f)
			{
				Owner.Character.FireMode = true;
			}
			else
			{
				Owner.Character.FireMode = false;
			}
			break;
			case WeaponId.Smg:
			Owner.Character.FireMode = true;
			break;
			case WeaponId.Shotgun:
			if (_fireTimer > 0.95f)
			{
				_fireTimer = 0;
			}
			else if (_fireTimer > 0.15f)
			{
				Owner.Character.FireMode = true;
			}
			else
			{
				Owner.Character.FireMode = false;
			}
			break;
			
		}
	}
	
	/// <summary>
	/// Releasing the trigger lets Character close any firing run on its next step.
	/// </summary>
	public override void EndJob ()
	{
		Owner.Character.FireMode = false;
	}
}
