/*
 * A mission with no intro whose scene name is whichever level is currently loaded; it adds no
 * behaviour.
 */
using UnityEngine;

public class NoMission : Mission
{
    void Start()
    {}

    void Update()
    {}

    public override bool HasIntro
    {
        get
        {
            return false;
        }
    }

    public override string SceneName
    {
        get
        {
            return Application.loadedLevelName;
        }
    }
}
