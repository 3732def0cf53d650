/*
 * Declares the SpyGUI namespace's callback delegates and layout enums, plus global enums for game
 * and mission state, teams and weapons.
 */
using UnityEngine;

namespace SpyGUI
{
    public delegate bool TextControlDelegate(string input);

    public delegate UnityEngine.Vector2 CoordinateDelegate(object Parameter);

    public delegate float HeightDelegate(object Parameter);

    public enum AnchorSide
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    public enum AnchorToCenterType
    {
        Horizontal,
        Vertical,
    }

    public enum AnchorToSideType
    {
        Inner,
        Outer,
    }

    public enum LoopType
    {
        None,
        Loop,
        PingPong,
    }

    public enum ParameterType
    {
        Horizontal,
        Vertical,
        Both,
    }

    public enum ScaleType
    {
        None,
        HorizontalScale,
        VerticalScale,
    }

    public delegate void VoidMethod();
}

public enum GameState
{
    NotStarted,
    Starting,
    Started,
    Ending,
}

public enum MissionLoadState
{
    None,
    Ending,
    EndScreen,
    Waiting,
    Intro,
    Starting,
}

public enum Team
{
    PlayerTeam,
    EnemyTeam,
    Neutral,
}

/// <summary>
/// The order sets the values Pistol 0, Smg 1, Shotgun 2, Sniper 3. CharacterGraphics sends these as
/// the animator's WeaponID float, so reordering changes animations.
/// </summary>
public enum WeaponId
{
    Pistol,
    Smg,
    Shotgun,
    Sniper,
}

public enum WeaponType
{
    /// <summary>
    /// None is 0 and is not reported by any shown weapon. CharacterGraphics relies on that as its
    /// "no weapon yet" start value.
    /// </summary>
    None,
    OneHanded,
    TwoHanded,
}
