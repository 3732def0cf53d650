/*
 * Base for NPC behaviours: Awake binds Owner to the required sibling NPC; Decide returns a score,
 * and BeginJob, DoJob and EndJob carry out the job.
 */
using UnityEngine;

[RequireComponent(typeof(NPC))]

public abstract class AIComponent : MonoBehaviour {
	
	public NPC Owner { get; private set; } 
	
	protected AIComponent(NPC owner)
	{
		Owner = owner;
	}
	
    void Awake()
    {
		Owner = GetComponent<NPC>();
    }
	
	public abstract int Decide();
	
	public abstract void BeginJob();
	
	public abstract void DoJob();
	
	public abstract void EndJob();
}
