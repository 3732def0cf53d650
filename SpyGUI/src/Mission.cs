/*
 * Base for missions: subclasses supply SceneName and HasIntro and may override PrepareMission and
 * UpdateIntro. EndMission sets MissionEnd, which only this class can write.
 */
using UnityEngine;

public abstract class Mission : MonoBehaviour
{
    public bool MissionEnd { get; private set; }

    public virtual void PrepareMission()
    {}
	
	public virtual bool UpdateIntro() 
    {
        return false;
    }

    public virtual void EndMission()
    {
        MissionEnd = true;
    }

    public abstract string SceneName
    {
        get;
    }

    public abstract bool HasIntro
    {
        get;
    }
}
