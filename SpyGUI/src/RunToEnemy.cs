/*
 * Chase behaviour: scores up to 10 while following a living character outside firing range, and on
 * each DoJob re-paths to the target at run speed.
 */
using UnityEngine;

public class RunToEnemy : AIComponent {
			 
	public RunToEnemy(NPC owner) : base(owner)
	{
	}
	
	public override int Decide ()
	{
		if (Owner.FollowingObject != null)
		{
			if (Owner.FollowingObject.GetComponent<Character>().IsLiving)
			{
				float distance = Vector3.Distance(Owner.FollowingObject.transform.position,this.transform.position);
				if (distance < 7 && Owner.Alarmed)
				{
					return 0;
				}
				else
				{
					// point decrease when distance increase
					float distanceLeft = distance - 7;
					// The score falls one point per unit beyond 7, with a floor of 5: at 9.5 units
					// it is 10 - 2 = 8, and at 12 or more it is 5. Within 7 units it still scores
					// 10 when the owner is not alarmed.
					return (10 - (int)Mathf.Clamp(distanceLeft,0,5));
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
	
	/// <summary>
	/// Only the first damaging character is followed; later ones are ignored while a target is set.
	/// </summary>
	private void OnDamageReceived(Character character)
	{
		if (Owner.FollowingObject == null)
		{
			Owner.Alarmed = true;
			Owner.FollowingObject = character.gameObject;
		}
	}
	
	public override void BeginJob ()
	{
	}
	
	public override void DoJob ()
	{
		Owner.CalculatePathToNewTarget(Owner.FollowingObject.transform.position);
		Owner.Character.RunMode = true;
		Owner.MoveToTarget();
	}
	
	public override void EndJob ()
	{
		Owner.Character.StopMoving();
		Owner.ArrivedToTarget = true;
	}
}
