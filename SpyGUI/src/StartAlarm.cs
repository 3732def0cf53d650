/*
 * Scores 7 while following a living character, with no alarm on and at least one AlarmTrigger
 * present. It runs to the first trigger found and uses it once within reach.
 */
using UnityEngine;

public class StartAlarm : AIComponent {
	
	private AlarmTrigger _targetTrigger;	
	 
	public StartAlarm(NPC owner) : base(owner)
	{
	}
	
	public override int Decide ()
	{
		if (Owner.FollowingObject != null)
		{
			if (Owner.FollowingObject.GetComponent<Character>().IsLiving)
			{
				if (!GameManager.AlarmTriggered)
				{
					Object[] alarmTriggers = GameObject.FindObjectsOfType(typeof(AlarmTrigger));
					if (alarmTriggers.Length > 0)
					{
						if (_targetTrigger == null)
						{
							Debug.Log ("Deciding alarm trigger");
							_targetTrigger = alarmTriggers[0] as AlarmTrigger;
						}
						
						return 7;
					}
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
	}
	
	public override void DoJob ()
	{
		if (!GameManager.AlarmTriggered)
		{
			
			// The trigger is cleared when used, so a later Decide picks the first trigger again if
			// the alarm is still not on.
			if (Owner.Character.UsableObjectList.Contains(_targetTrigger.UsableGameObject))
			{
				_targetTrigger = null;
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
	}
}
