/*
 * Once the global alarm is on, scores 4 for chasing the first living, hostile character outside a
 * safe zone, and builds a fresh path to it on each DoJob.
 */
using UnityEngine;

internal class OnAlarmRunToEnemy : AIComponent {
	
	private Character _foundCharacter;
	
	public OnAlarmRunToEnemy(NPC owner)
		: base(owner)
	{
	}

	public override int Decide ()
	{
		if (GameManager.AlarmTriggered)
		{
			// A character found on an earlier call stays remembered and keeps the score while
			// alive, even if this scan finds none.
			Object[] characters = GameObject.FindObjectsOfType(typeof(Character));
			foreach (Object characterObj in characters)
			{
				Character character = characterObj as Character;
				if (character.IsLiving && character.IsEnemyOf(Owner.Character) && !character.OnSafeZone)
				{
					_foundCharacter = character;
					break;
				}
			}
			
			if (_foundCharacter != null && _foundCharacter.IsLiving)
			{
				return 4;
			}
		}
		
		return 0;
	}
	
	public override void BeginJob ()
	{
	}
	
	public override void DoJob ()
	{
		Owner.CalculatePathToNewTarget(_foundCharacter.transform.position);
		Owner.Character.RunMode = true;
		Owner.MoveToTarget();
	}
	
	public override void EndJob ()
	{
		Owner.Character.StopMoving();
		Owner.ArrivedToTarget = true;
	}
}
