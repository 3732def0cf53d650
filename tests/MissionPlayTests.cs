/*
 * Drives the mission through the Game, Input and Engine helpers. StartMission loads the mission
 * and skips its intro. Tests then hold keys or mouse buttons for set times and check the
 * character's position, direction, stamina, weapons and ammo, the guard's health and the lines
 * shown on screen. Speeds and rates are read off how much a value changes over a run, such as 3
 * units in 1 s of walking. The last test builds characters directly to check weapon merging and
 * Save and Load.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's control, aim and fire, pickups, the HUD, death and restart in Chapter1Scene1.</summary>
public class MissionPlayTests
{
    /// <summary>Starts the mission as the menu's Start does, skips the intro and waits out the fade-in.</summary>
    static Character StartMission()
    {
        Game.LoadMission();
        return SkipIntro();
    }

    /// <summary>
    /// Also used after a restart, where no new LoadMission is needed.
    /// </summary>
    static Character SkipIntro()
    {
        GameObject player = Game.SkipIntro();
        Assert.True(GameManager.MissionStarted);
        return player.GetComponent<Character>();
    }

    /// <summary>
    /// The first NPC found; tests disable it, or its NPC script, when it would affect the result.
    /// </summary>
    static Character Guard() { return ((NPC)Object.FindObjectsOfType(typeof(NPC))[0]).Character; }

    static Vector3 Pos(Character c) { return c.transform.position; }

    /// <summary>
    /// All keys are held together for the whole run, then released.
    /// </summary>
    static void Hold(float seconds, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Input.PressKey(k);
        Engine.Run(seconds);
        foreach (KeyCode k in keys) Input.ReleaseKey(k);
    }

    [Fact]
    public void WasdTurnsThenWalksShiftRunsCCrouchesNumbersSelectAndEUses()
    {
        Character c = StartMission();
        Guard().gameObject.SetActive(false);

        Input.PressKey(KeyCode.D);
        Engine.Frame();
        // The first frame with D only starts the turn, so x stays 0.
        Assert.Equal(0f, Pos(c).x);
        Engine.Run(0.3f);
        // After 0.3 s the character faces +x, and walking then covers 3 units per second.
        Assert.Equal(1f, c.CurrentDirection.x, 3);
        float x = Pos(c).x;
        Engine.Run(1f);
        Assert.Equal(x + 3f, Pos(c).x, 2);

        // A mode takes hold from the next physics step on.
        Input.PressKey(KeyCode.LeftShift);
        Engine.Frame();
        x = Pos(c).x;
        float stamina = c.CurrentStamina;
        Engine.Run(0.4f);
        // Running covers 4 units in 0.4 s, which is 10 per second, and costs 2 stamina, which is 5
        // per second.
        Assert.Equal(x + 4f, Pos(c).x, 2);
        Assert.Equal(stamina - 2f, c.CurrentStamina, 2);

        Input.ReleaseKey(KeyCode.LeftShift);
        Input.PressKey(KeyCode.C);
        Engine.Frame();
        x = Pos(c).x;
        Engine.Run(1f);
        Assert.True(c.CrouchMode);
        // Crouched walking covers 1.5 units per second.
        Assert.Equal(x + 1.5f, Pos(c).x, 2);
        Input.ReleaseKey(KeyCode.C);
        Input.ReleaseKey(KeyCode.D);
        stamina = c.CurrentStamina;
        Engine.Run(0.2f);
        // With no key held, stamina regains more than 0.8 in 0.2 s, which is over 4 per second.
        Assert.True(c.CurrentStamina > stamina + 0.8f);

        // Up to the alarm switch at (10, 0, 14); E toggles the alarm from within its box.
        Hold(1.5f, KeyCode.W, KeyCode.LeftShift);
        Engine.Frame();
        // Only the switch's box is in range.
        Assert.Single(c.UsableObjectList);
        Game.Tap(KeyCode.E);
        Assert.True(GameManager.AlarmTriggered);
        Game.Tap(KeyCode.E);
        Assert.False(GameManager.AlarmTriggered);
        // A press that begins in a frame with no physics step is used at the next step.
        Time.timeScale = 0.5f;
        // At half speed a 0.04 s hold can fall in frames with no physics step, yet the press still
        // turns the alarm on.
        Hold(0.04f, KeyCode.E);
        Time.timeScale = 1f;
        Assert.True(GameManager.AlarmTriggered);

        c.AddWeapon<Pistol>(1);
        c.AddWeapon<Smg>(1);
        // Number keys pick weapons in the order they were added; Alpha3, with only two weapons,
        // leaves the SMG selected.
        Game.Tap(KeyCode.Alpha2);
        Assert.IsType<Smg>(c.CurrentWeapon);
        Game.Tap(KeyCode.Alpha3);
        Assert.IsType<Smg>(c.CurrentWeapon);
        Game.Tap(KeyCode.Alpha1);
        Assert.IsType<Pistol>(c.CurrentWeapon);
    }

    [Fact]
    public void MouseAimsAndFiresPistolSmgAndShotgunWhoseBulletsHurtTheGuard()
    {
        Character c = StartMission();
        Character guard = Guard();
        guard.GetComponent<NPC>().enabled = false;
        // With its NPC script off and its movement stopped, the guard stays put as a target.
        guard.StopMoving();
        Pistol pistol = c.AddWeapon<Pistol>(3);
        Smg smg = c.AddWeapon<Smg>(10);
        Shotgun shotgun = c.AddWeapon<Shotgun>(2);
        Engine.Run(0.4f);

        // On the ground at (4, 0, 4): the player turns that way and the bullet flies along the aim.
        Vector3 ground = Camera.main.WorldToScreenPoint(new Vector3(4f, 0f, 4f));
        Input.MoveMouse(ground.x, ground.y);
        Input.PressMouse(0);
        Engine.Run(0.1f);
        Input.ReleaseMouse(0);
        // CurrentDirection is planar, with its y matching world z, so aiming at (4, 0, 4) gives
        // the unit diagonal (0.7071, 0.7071).
        Assert.Equal(0.7071f, c.CurrentDirection.x, 3);
        Assert.Equal(0.7071f, c.CurrentDirection.y, 3);
        Assert.Equal(2, pistol.AmmoCount);
        Bullet first = (Bullet)Object.FindObjectsOfType(typeof(Bullet)).Single();
        Vector3 from = first.transform.position;
        Engine.Run(0.2f);
        Vector3 moved = first.transform.position - from;
        // The bullet covers 1 unit in 0.2 s, which is 5 units per second along the aim.
        Assert.Equal(0.7071f, moved.x, 2);
        Assert.Equal(0.7071f, moved.z, 2);

        // On the guard: a new press fires once, 0.3 s after the last shot, however long it is held.
        Vector3 target = Camera.main.WorldToScreenPoint(guard.transform.position + Vector3.up);
        Input.MoveMouse(target.x, target.y);
        Input.PressMouse(0);
        Engine.Run(0.04f);
        // This press falls within 0.3 s of the last shot, so nothing fires yet; it fires once
        // later, and 1 s more of holding fires nothing else.
        Assert.Equal(2, pistol.AmmoCount);
        Engine.Run(1f);
        Assert.Equal(0f, c.CurrentDirection.x, 3);
        Assert.Equal(1, pistol.AmmoCount);
        Input.ReleaseMouse(0);
        Engine.Run(3f);
        // 3 s lets the bullet reach the guard; 42 is its health after one pistol hit.
        Assert.Equal(42f, guard.CurrentHealth);

        // SMG: nothing in its start delay, then a shot every 0.2 s while held.
        Game.Tap(KeyCode.Alpha2);
        Input.PressMouse(0);
        Engine.Run(0.5f);
        // The first 0.5 s is start delay with no shot; the next 0.6 s brings three shots, one
        // every 0.2 s.
        Assert.Equal(10, smg.AmmoCount);
        Engine.Run(0.6f);
        Assert.Equal(7, smg.AmmoCount);
        Input.ReleaseMouse(0);

        // Shotgun: a click fires at once; a press within 0.6 s of that shot waits out the rest.
        Game.Tap(KeyCode.Alpha3);
        Input.PressMouse(0);
        Engine.Run(0.1f);
        Assert.Equal(1, shotgun.AmmoCount);
        Input.ReleaseMouse(0);
        // A frame between the release and the new press makes it a fresh press.
        Engine.Frame();
        Input.PressMouse(0);
        Engine.Run(0.3f);
        Assert.Equal(1, shotgun.AmmoCount);
        Engine.Run(0.3f);
        Assert.Equal(0, shotgun.AmmoCount);
        Input.ReleaseMouse(0);
        Engine.Run(3f);
        // Three SMG hits of 8 each, plus 50 from the shotgun shot.
        Assert.Equal(42f - 3 * 8f - 50f, guard.CurrentHealth);
    }

    [Fact]
    public void WalkingIntoPickupsGivesThePistolAndHealsUpToTheMaximum()
    {
        Character c = StartMission();
        Guard().gameObject.SetActive(false);
        foreach (float z in new[] { 5f, 7f })
        {
            GameObject pack = new GameObject("HealthPack");
            pack.transform.position = new Vector3(0f, 0f, z);
            // Each pack is a trigger box on the ignore-raycast layer, on the path ahead at z 5 and
            // 7.
            pack.layer = Host.Scenes.IgnoreRaycastLayer;
            Host.Scenes.Box(pack, Vector3.zero, Vector3.one, true);
            pack.AddComponent<PickableObject>();
            pack.AddComponent<HealthPack>();
        }
        c.CurrentHealth = 25f;

        Input.PressKey(KeyCode.W);
        Engine.Run(1f);
        // Walking forward also takes the pistol pickup: 20 ammo, it becomes current, and it leaves
        // the scene.
        Assert.Equal(20, Assert.IsType<Pistol>(Assert.Single(c.Weapons)).AmmoCount);
        Assert.Same(c.Weapons[0], c.CurrentWeapon);
        Assert.Empty(Object.FindObjectsOfType(typeof(PickableWeapon)));
        Engine.Run(0.5f);
        // The first pack heals 25 to 45; the second would pass the maximum, so health stops at 50
        // and both packs are gone.
        Assert.Equal(45f, c.CurrentHealth);
        Engine.Run(0.7f);
        Assert.Equal(50f, c.CurrentHealth);
        Assert.Empty(Object.FindObjectsOfType(typeof(HealthPack)));
    }

    [Fact]
    public void HudShowsStatsWeaponMissionOverAndEscapeReturnsToTheMenu()
    {
        Character c = StartMission();
        c.AddWeapon<Pistol>(7);
        Engine.Frame();
        // Health and stamina are shown with two decimals.
        Assert.Contains("Health: 50.00", Game.Screen());
        Assert.Contains("Stamina: 20.00", Game.Screen());
        Assert.Contains("Current Weapon: Pistol - Ammo: 7", Game.Screen());

        Hold(1.2f, KeyCode.A, KeyCode.LeftShift);
        Engine.Run(1.1f);
        // Running left for 1.2 s ends the mission; 1.1 s later only the mission-over line is on
        // screen.
        Assert.Equal(new[] { "Mission is over! Press space to start next mission" }, Game.Screen());

        Game.Tap(KeyCode.Space);
        SkipIntro();
        Game.Tap(KeyCode.Escape);
        // Escape ends the mission at once, and the main menu is loaded 1.1 s later.
        Assert.False(GameManager.MissionStarted);
        Engine.Run(1.1f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void DeathStopsTheCharacterAGuardSaysLastWordsAndSpaceRestartsWithStartingStats()
    {
        Character c = StartMission();
        Character guard = Guard();
        c.AddWeapon<Pistol>(20);
        c.CurrentStamina = 3f;

        guard.CurrentHealth = -5f;
        // Health below zero is enough: the next frame adds DeadCharacter.
        Engine.Frame();
        Assert.NotNull(guard.GetComponent<DeadCharacter>());
        // The last words are one of four fixed lines, drawn at the guard's screen position with y
        // turned into top-down GUI coordinates.
        GUI.DrawnItem words = GUI.Drawn.Single(d => d.Kind == "Label" && new[] { "damn", "fuck ya", "argh", "omg" }.Contains(d.Text));
        Vector3 over = Camera.main.WorldToScreenPoint(guard.transform.position);
        Assert.Equal((over.x, Screen.height - over.y), (words.Rect.x, words.Rect.y));

        c.CurrentHealth = 0f;
        Vector3 at = Pos(c);
        Hold(0.5f, KeyCode.W);
        Assert.NotNull(c.GetComponent<DeadCharacter>());
        // A dead character doesn't move under W.
        Assert.Equal(at, Pos(c));
        Assert.Contains("You have died, Press space to restart mission", Game.Screen());

        Game.Tap(KeyCode.Space);
        Engine.Run(1f);
        Character fresh = SkipIntro();
        Assert.NotSame(c, fresh);
        // The restart makes a new Character with health 50, stamina 20 and no weapons.
        Assert.Equal((50f, 20f, 0), (fresh.CurrentHealth, fresh.CurrentStamina, fresh.Weapons.Count));
    }

    [Fact]
    public void AddingAHeldWeaponAddsAmmoOnlyAndSaveLoadCarriesWeaponsAndAmmo()
    {
        Engine.Reset();
        Character a = new GameObject("A").AddComponent<Character>();
        a.AddWeapon<Smg>(5);
        a.AddWeapon<Pistol>(3);
        // A second Smg isn't added as a weapon; its 4 rounds join the 5 already held.
        a.AddWeapon<Smg>(4);
        Assert.Equal(2, a.Weapons.Count);
        Assert.Equal(9, a.GetWeapon<Smg>().AmmoCount);
        a.CurrentHealth = 30f;

        Character b = new GameObject("B").AddComponent<Character>();
        b.Load(a.Save());
        Assert.Equal((30f, 3, 9, (Shotgun)null), (b.CurrentHealth, b.GetWeapon<Pistol>().AmmoCount, b.GetWeapon<Smg>().AmmoCount, b.GetWeapon<Shotgun>()));
        // Save and Load carry health and each weapon's ammo, create no Shotgun, and leave b with
        // the Pistol current.
        Assert.IsType<Pistol>(b.CurrentWeapon);
    }
}
