using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game's scenes afresh for a test: the engine stand-in and GameManager's static state are
/// set back, the Host's prefabs and scenes are registered, and the named scene is loaded.
/// </summary>
internal static class Game
{
    public static void Load(string scene)
    {
        Engine.Reset();
        Random.seed = 1;
        foreach (var field in typeof(GameManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            if (field.Name == "_gameStartMode") field.SetValue(null, GameState.NotStarted);
        typeof(GameManager).GetProperty("MissionLoadingState").SetValue(null, MissionLoadState.None);
        GameManager.AlarmTriggered = false;
        Host.Scenes.Register();
        Engine.LoadScene(scene);
    }

    /// <summary>Loads the mission as the menu's Start button does: the scene with its player, intro running.</summary>
    public static void LoadMission()
    {
        Load("Chapter1Scene1");
        GameManager.StartGame();
        Engine.Frame();
    }

    /// <summary>Q skips the intro, then the fade-in runs out; returns the player.</summary>
    public static GameObject SkipIntro()
    {
        Tap(KeyCode.Q);
        Engine.Run(1.1f);
        return GameManager.PlayerObject;
    }

    public static GameObject StartMission()
    {
        LoadMission();
        return SkipIntro();
    }

    /// <summary>Presses a key for one frame, then releases it.</summary>
    public static void Tap(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame();
        Input.ReleaseKey(key);
        Engine.Frame();
    }

    public static void Click(float x, float y)
    {
        Input.MoveMouse(x, y);
        Input.PressMouse(0);
        Engine.Frame();
        Input.ReleaseMouse(0);
        Engine.Frame();
    }

    /// <summary>Texts and texture names drawn in the last frame.</summary>
    public static string[] Screen()
    {
        return GUI.Drawn.Select(d => d.Texture ?? d.Text).ToArray();
    }
}
