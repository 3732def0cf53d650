/*
 * Plays the Host's scenes from the main menu: the title and menu timing and button textures,
 * starting and quitting, the mission's load and intro, and the end screen. Screen contents are
 * read as the texture names or texts drawn in the last frame, in draw order. Start sits at (512,
 * 535) and quit at (512, 435) in mouse coordinates.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Host's scenes played through: the main menu, loading a mission and its intro, and the end of
/// the game.
/// </summary>
public class GameFlowTests
{
    /// <summary>
    /// Waits 3.1 s for the menu to replace the title before clicking Start.
    /// </summary>
    static void StartMission()
    {
        Game.Load("MainMenu");
        Engine.Run(3.1f);
        Game.Click(512, 535);
    }

    [Fact]
    public void MainMenuShowsTitleThenMenuWhoseButtonsReactAndStartOrQuit()
    {
        Game.Load("MainMenu");
        // The title shows until about three seconds: at 2.9 s no menu, at 3.1 s the menu's six
        // draws in order.
        Engine.Run(2.9f);
        Assert.Contains("StartScreen", Game.Screen());
        Assert.DoesNotContain("Menu", Game.Screen());
        Engine.Run(0.2f);
        Assert.Equal(new[] { "Menu", "", "ButtonNormal", "StartGameLabel", "ButtonNormal", "ExitLabel" }, Game.Screen());

        Input.MoveMouse(512, 535);
        Engine.Frame();
        Assert.Equal("ButtonMouseOver", Game.Screen()[2]);
        Input.PressMouse(0);
        Engine.Frame();
        // The button background is drawn just before its label, so the draw before StartGameLabel
        // is the pressed button with its rect.
        GUI.DrawnItem pressed = GUI.Drawn[Game.Screen().ToList().IndexOf("StartGameLabel") - 1];
        Assert.Equal("ButtonMouseClick", pressed.Texture);
        Assert.Equal(new Rect(360.5f, 200, 303, 67), pressed.Rect);
        Input.ReleaseMouse(0);
        // The level loads on the release, not on the press.
        Engine.Frame();
        Assert.Equal("Chapter1Scene1", Application.loadedLevelName);

        Game.Load("MainMenu");
        Engine.Run(3.1f);
        Game.Click(512, 435);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MissionLoadsItsComponentPlayerAndCameraAndFadesInAfterTheIntro()
    {
        StartMission();
        // After the click: the mission component, a single player camera, the player at the
        // origin, the intro running and time frozen.
        Assert.IsType<Chapter1Scene1>(GameManager.CurrentMission);
        Assert.Equal(new[] { "PlayerCamera(Clone)" }, Object.FindObjectsOfType(typeof(Camera)).Select(c => c.name));
        Assert.Equal(Vector3.zero, GameManager.PlayerObject.transform.position);
        Assert.Equal(MissionLoadState.Intro, GameManager.MissionLoadingState);
        Assert.Equal(0f, Time.timeScale);

        CameraDarkener darkener = Camera.main.GetComponent<CameraDarkener>();
        // Half a second after Q the darkener's ratio is between 0.2 and 0.4 with time still
        // frozen; by 1.1 s it is 1, time runs, the mission has started and the camera sits at (0,
        // 12.1, -10.5).
        Game.Tap(KeyCode.Q);
        Engine.Run(0.5f);
        Assert.InRange(darkener.DarkenerMaterial.GetFloat("_darkenerRatio"), 0.2f, 0.4f);
        Assert.Equal(0f, Time.timeScale);
        Engine.Run(0.6f);
        Assert.Equal(1f, darkener.Ratio);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameManager.MissionStarted);
        Assert.Equal(new Vector3(0f, 12.1f, -10.5f), Camera.main.transform.position);
    }

    [Fact]
    public void IntroShowsItsLinesInTurnAndQSkipsIt()
    {
        StartMission();
        Engine.Frame();
        // The first line shows alone with the Q hint, goes by 3 s, and the later lines follow; by
        // 16.5 s the intro ends in Starting and the hint is gone.
        Assert.Equal(new[] { "All you remember is you have been captured.", "Press \"Q\" to leave intro..." }, Game.Screen());
        Engine.Run(3f);
        Assert.Equal(new[] { "Press \"Q\" to leave intro..." }, Game.Screen());
        Engine.Run(1f);
        Assert.Contains("You must get out of from your cell.", Game.Screen());
        Engine.Run(10f);
        Assert.Contains("Good luck...", Game.Screen());
        Engine.Run(2.5f);
        Assert.Equal(MissionLoadState.Starting, GameManager.MissionLoadingState);
        Assert.DoesNotContain("Press \"Q\" to leave intro...", Game.Screen());

        // Q clears the screen at once and moves straight to Starting.
        StartMission();
        Game.Tap(KeyCode.Q);
        Assert.Empty(Game.Screen());
        Assert.Equal(MissionLoadState.Starting, GameManager.MissionLoadingState);
    }

    [Fact]
    public void EndGameTriggerFadesToTheEndScreenLinesThenTheMenu()
    {
        StartMission();
        Game.Tap(KeyCode.Q);
        Engine.Run(1.1f);
        // Holding S for four seconds walks the player into the end trigger, which loads EndScreen;
        // its lines change after 4 s and it returns to the menu within 10 s more.
        Input.PressKey(KeyCode.S);
        Engine.Run(4f);
        Input.ReleaseKey(KeyCode.S);
        Assert.Equal("EndScreen", Application.loadedLevelName);
        Assert.Equal(new[] { "At last...", "Press \"Q\" to return to main menu..." }, Game.Screen());
        Engine.Run(4f);
        Assert.Contains("...I escaped prison in one piece", Game.Screen());
        Engine.Run(10f);
        Assert.Equal("MainMenu", Application.loadedLevelName);

        StartMission();
        Game.Tap(KeyCode.Q);
        Engine.Run(1.1f);
        // GameManager.EndGame from code also reaches the end screen, and Q there returns to the
        // menu.
        GameManager.EndGame();
        Engine.Run(1.1f);
        Game.Tap(KeyCode.Q);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
