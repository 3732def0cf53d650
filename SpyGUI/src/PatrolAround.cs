/*
 * Lowest-scoring job: scores 1 whenever patrol points exist, and walks between them in order,
 * wrapping around at the end.
 */
using UnityEngine;

public class PatrolAround : AIComponent {

	public Transform[] PatrolPoints;

	private int _currentPatrolPointIndex;
	 
	public PatrolAround(NPC owner) : base(owner)
	{
	}
				
	
	public override int Decide ()
	{
		if (PatrolPoints.Length > 0)
			return 1;
		
		return 0;
	}
	
	public override void BeginJob ()
	{
		Debug.Log ("Patrol Around Begin");
		Debug.Log ("Arrived To Target: " + Owner.ArrivedToTarget);
		Owner.ClearPathInfo();
	}
	
	public override void DoJob ()
	{
		if (Owner.ArrivedToTarget)
		{
			if ( PatrolPoints.Length > 0)
			{
				// The index is advanced before use, so with three points and a start at 0 the
				// route is 1, 2, 0, 1 and so on.
				_currentPatrolPointIndex++;
				_currentPatrolPointIndex %= PatrolPoints.Length;
				Owner.Character.RunMode = false;
				Owner.CalculatePathToNewTarget(PatrolPoints[_currentPatrolPointIndex].position);
			}
		}
		
		Owner.MoveToTarget();
	}
	
	public override void EndJob ()
	{
		Owner.Character.StopMoving();
		Owner.ArrivedToTarget = true;
	}
}
