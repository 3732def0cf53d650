/*
 * Before any alarm, scores 2 once the owner's sight check FindEnemyAtSight(null, true) returns a
 * character and an AlarmTrigger exists. It then runs to the first trigger found and uses it once
 * within reach.
 */
using UnityEngine;

internal class OnSeeCorpseStartAlarm : AIComponent {
	
	private AlarmTrigger _targetTrigger;
	private Character _foundCorpseCharacter;
	
	public OnSeeCorpseStartAlarm(NPC owner) : base(owner)
	{
	}

	public override int Decide ()
	{
		if (!GameManager.AlarmTriggered)
		{
			if (_foundCorpseCharacter == null)
			{
				_foundCorpseCharacter = Owner.FindEnemyAtSight(null,true);
				if (_foundCorpseCharacter != null)
				{
					Object[] alarmTriggers = GameObject.FindObjectsOfType(typeof(AlarmTrigger));
					if (alarmTriggers.Length > 0)
					{
						_targetTrigger = alarmTriggers[0] as AlarmTrigger;
						return 2;
					}
				}
			}
			else if (_targetTrigger != null)
			{
				// Once a character and a trigger are remembered, the score holds without searching
				// again until EndJob clears the character.
				return 2;
			}
		}
		
		return 0;
	}
	
	public override void BeginJob ()
	{
	}
	
	public override void DoJob ()
	{
		if (!GameManager.AlarmTriggered)
		{
			// The trigger is used only when its usable object is in the character's
			// UsableObjectList; until then the owner runs toward it.
			if (Owner.Character.UsableObjectList.Contains(_targetTrigger.UsableGameObject))
			{
				Owner.Character.FireUseMessage();
			}
			else
			{
				Owner.CalculatePathToNewTarget(_targetTrigger.transform.position);
				Owner.Character.RunMode = true;
				Owner.MoveToTarget();
			}
		}
	}
	
	public override void EndJob ()
	{
		_foundCorpseCharacter = null;
	}
}
