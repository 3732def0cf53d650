/*
 * Builds each device in code as a scene would hold it, a trigger box carrying the device component
 * with its fields set, then walks the player in and out and checks the prompt, the outline
 * materials, the code digits and what the device does. Mission loads the mission, skips the intro,
 * deactivates the guard so it cannot spot the player, and runs past the fade-in. Walk moves the
 * player and runs one frame so the trigger sees it. Digits reads the code off the GUI draw list
 * and Type taps it on the keypad keys.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The keypad hack, lock pick, safe zone and corpse dragging, built as a scene would hold them.</summary>
public class DeviceTests
{
    /// <summary>
    /// Every device sits here; Walk to Spot puts the player inside its two-unit box and Walk to the
    /// origin takes it out.
    /// </summary>
    static readonly Vector3 Spot = new Vector3(5f, 0f, 0f);

    /// <summary>The mission running, the guard switched off; returns the player.</summary>
    static GameObject Mission(out NPC guard)
    {
        Game.LoadMission();
        Game.Tap(KeyCode.Q);
        guard = (NPC)Object.FindObjectsOfType(typeof(NPC))[0];
        // Deactivating the guard keeps it out of the device checks; the 1.1 s run outlasts the
        // fade-in that follows Q.
        guard.gameObject.SetActive(false);
        Engine.Run(1.1f);
        return GameManager.PlayerObject;
    }

    static GameObject Trigger(string name, Vector3 at, float size)
    {
        GameObject box = new GameObject(name);
        box.transform.position = at;
        // Triggers go on the ignore-raycast layer, as the laser in GuardAndAlarmTests does, so
        // raycasts pass through them.
        box.layer = Host.Scenes.IgnoreRaycastLayer;
        Host.Scenes.Box(box, new Vector3(0f, 1f, 0f), Vector3.one * size, true);
        return box;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    static void Walk(GameObject player, Vector3 to)
    {
        player.transform.position = to;
        Engine.Frame();
    }

    /// <summary>The keypad digits on screen, left to right.</summary>
    static int[] Digits()
    {
        // Code digits are the one-character labels drawn at y 150, sorted by x; d.Text[0] - '0'
        // turns a digit character into its number, e.g. '7' into 7.
        return GUI.Drawn.Where(d => d.Kind == "Label" && d.Rect.y == 150f && d.Text.Length == 1)
            .OrderBy(d => d.Rect.x).Select(d => d.Text[0] - '0').ToArray();
    }

    static void Type(params int[] digits)
    {
        // Relies on the keypad key codes running in order, so 3 gives Keypad3.
        foreach (int d in digits) Game.Tap(KeyCode.Keypad0 + d);
    }

    static void Near(Vector3 expected, Rigidbody body)
    {
        // Positions match within 0.01 units; on failure the message shows both vectors.
        Assert.True((body.position - expected).magnitude < 0.01f, expected + " != " + body.position);
    }

    static Hack Keypad(GameObject laser)
    {
        GameObject pad = Trigger("Keypad", Spot, 2f);
        Child("Model", pad).AddComponent<SkinnedMeshRenderer>().material = new Material("Keypad");
        Hack hack = pad.AddComponent<Hack>();
        hack.Laser = laser;
        // Three digits; HackTimer is the countdown the second E starts, which raises the alarm,
        // and ReactivateTimer switches the laser back on one second after a correct code.
        hack.NumberCount = 3;
        hack.HackTimer = 2f;
        hack.Reactivate = true;
        hack.ReactivateTimer = 1f;
        hack.Outlined = new Material("Outlined");
        return hack;
    }

    [Fact]
    public void HackKeypadTurnsTheLaserOffAndItsCountdownRaisesTheAlarm()
    {
        GameObject player = Mission(out _);
        GameObject laser = new GameObject("Laser");
        Hack hack = Keypad(laser);
        SkinnedMeshRenderer look = hack.GetComponentInChildren<SkinnedMeshRenderer>();
        Material own = look.material;

        Walk(player, Spot);
        Assert.Contains("Press E to Hack", Game.Screen());
        Assert.Same(hack.Outlined, look.material);

        Game.Tap(KeyCode.E);
        int[] code = Digits();
        Assert.Equal(3, code.Length);
        // d % 9 + 1 never equals d for a digit: 0 gives 1, 4 gives 5, 9 gives 1.
        Type(code[0], code[1], code[2] % 9 + 1); // the last one wrong
        Assert.True(laser.activeSelf);
        // The right last digit typed after the wrong one still opens it, so a wrong digit does not
        // wipe the first two.
        Type(code[2]);
        Assert.False(laser.activeSelf);

        // With ReactivateTimer 1 the laser is back on 1.1 s later.
        Engine.Run(1.1f);
        Assert.True(laser.activeSelf);

        // E starts the two-second countdown: no alarm at 1.8 s, alarm by 2.1 s.
        Game.Tap(KeyCode.E);
        Engine.Run(1.8f);
        Assert.False(GameManager.AlarmTriggered);
        Engine.Run(0.3f);
        Assert.True(GameManager.AlarmTriggered);

        // Leaving the trigger gives the keypad its own material back.
        Walk(player, Vector3.zero);
        Assert.Same(own, look.material);
    }

    [Fact]
    public void HackLeftMidCodeTakesTheSameDigitsOnReturn()
    {
        GameObject player = Mission(out _);
        GameObject laser = new GameObject("Laser");
        Keypad(laser);
        Walk(player, Spot);
        Game.Tap(KeyCode.E);
        int[] code = Digits();
        Type(code[0]);
        // Walking out after one digit and back in must show the same three digits, and the whole
        // code then opens the laser.
        Walk(player, Vector3.zero);
        Walk(player, Spot);
        Game.Tap(KeyCode.E);
        Assert.Equal(code, Digits());
        Type(code);
        Assert.False(laser.activeSelf);
    }

    [Fact]
    public void LockPickOutlinesTheDoorAndTheCodeSwingsItOpen()
    {
        GameObject player = Mission(out _);
        GameObject door = new GameObject("Door"), doorSub = new GameObject("DoorSub");
        Renderer doorLook = door.AddComponent<MeshRenderer>(), subLook = doorSub.AddComponent<MeshRenderer>();
        Material[] own = { doorLook.material = new Material("Door"), subLook.material = new Material("DoorSub") };
        LockPick pick = Trigger("Lock", Spot, 2f).AddComponent<LockPick>();
        pick.Door = door;
        pick.DoorSub = doorSub;
        pick.From = 10f;
        pick.To = 100f;
        pick.Outlined = new Material("Outlined");
        pick.OutlinedSub = new Material("OutlinedSub");

        Walk(player, Spot);
        Assert.Contains("Press E to Lockpick", Game.Screen());
        // Inside the trigger both door renderers wear their outlined materials, and outside they
        // get their own back.
        Assert.Equal(new[] { pick.Outlined, pick.OutlinedSub }, new[] { doorLook.material, subLook.material });
        Walk(player, Vector3.zero);
        Assert.Equal(own, new[] { doorLook.material, subLook.material });

        Walk(player, Spot);
        Game.Tap(KeyCode.E);
        int[] code = Digits();
        Assert.Equal(4, code.Length);
        Type(code);
        Engine.Run(1f);
        // One second after the code the door's y angle is halfway, 55 between From 10 and To 100,
        // with x at 270; by 2.5 s it has reached To.
        Assert.Equal(55f, door.transform.localEulerAngles.y, 1f);
        Assert.Equal(270f, door.transform.localEulerAngles.x, 0.01f);
        Engine.Run(1.5f);
        Assert.Equal(100f, door.transform.localEulerAngles.y, 1f);
    }

    [Fact]
    public void SafeZoneHidesItsTeamFromGuardsUntilAWeaponIsUsed()
    {
        GameObject player = Mission(out NPC guard);
        Character me = player.GetComponent<Character>();
        Walk(player, new Vector3(0f, 0f, 3f)); // the scene's pistol pickup
        // At z 8 the guard sees the player before any safe zone exists.
        Walk(player, new Vector3(0f, 0f, 8f));
        Assert.Same(me, guard.FindEnemyAtSight());

        // A three-unit safe zone around the player hides it from the guard after one frame.
        Trigger("SafeZone", player.transform.position, 3f).AddComponent<SafeZone>();
        Engine.Frame();
        Assert.True(me.OnSafeZone);
        Assert.Null(guard.FindEnemyAtSight());

        // Firing left for half a second must leave 19 rounds, end OnSafeZone and let the guard see
        // the player again.
        Input.MoveMouse(0f, 384f);
        Input.PressMouse(0);
        Engine.Run(0.5f);
        Input.ReleaseMouse(0);
        Engine.Frame();
        Assert.Equal(19, me.GetWeapon<Pistol>().AmmoCount);
        Assert.False(me.OnSafeZone);
        Assert.Same(me, guard.FindEnemyAtSight());

        // Six seconds later the zone hides the player again, and walking out of it ends that.
        Engine.Run(6f);
        Assert.True(me.OnSafeZone);
        Walk(player, Vector3.zero);
        Assert.False(me.OnSafeZone);
    }

    /// <summary>A guard of the Host's prefab killed into its ragdoll; returns the ragdoll's knees.</summary>
    static Rigidbody[] Body(Vector3 at)
    {
        // Instantiates the guard prefab, kills it and runs 0.06 s so its ragdoll replaces the
        // skeleton, then reads the knees from the ragdoll's named joints.
        GameObject body = (GameObject)Object.Instantiate(PrefabManager.NPC, at, Quaternion.identity);
        body.GetComponent<Character>().CurrentHealth = 0f;
        Engine.Run(0.06f);
        Transform root = body.GetComponentInChildren<CharacterModel>().transform.FindChild("jntRootCH3P");
        return new[] { root.FindChild("jntKneeL").rigidbody, root.FindChild("jntKneeR").rigidbody };
    }

    [Fact]
    public void UsingACorpseCarriesItUsingItAgainDropsItAnotherSwaps()
    {
        GameObject player = Mission(out _); // idle, the player turns to face +x
        // Two corpses, one at Spot and one five units along z.
        Rigidbody[] first = Body(Spot), second = Body(new Vector3(5f, 0f, 5f));

        Walk(player, Spot);
        // E over the first corpse takes it up; its knees hang one unit behind the player at height
        // -0.3, 0.2 either side: x 4 while the player at x 5 faces +x.
        Game.Tap(KeyCode.E);
        Near(new Vector3(4f, -0.3f, 0.2f), first[0]);
        Near(new Vector3(4f, -0.3f, -0.2f), first[1]);
        // W turns the player to +z and drags the knees to z -1, now split along x at 4.8 and 5.2.
        Game.Tap(KeyCode.W);
        Engine.Run(0.3f);
        Near(new Vector3(4.8f, -0.3f, -1f), first[0]);
        Near(new Vector3(5.2f, -0.3f, -1f), first[1]);

        // Walking to the second corpse drags the first along, a knee still one unit behind at z 4.
        Walk(player, new Vector3(5f, 0f, 5f));
        Near(new Vector3(4.8f, -0.3f, 4f), first[0]);
        // E there drops the first where it lies and takes the second, which D swings to x 4,
        // behind a player facing +x.
        Game.Tap(KeyCode.E);
        Game.Tap(KeyCode.D);
        Engine.Run(0.3f);
        Near(new Vector3(4f, -0.3f, 5.2f), second[0]);
        Near(new Vector3(4.8f, -0.3f, 4f), first[0]);

        // E again drops the second; after W it stays at x 4 and the player carries nothing.
        Game.Tap(KeyCode.E);
        Game.Tap(KeyCode.W);
        Engine.Run(0.3f);
        Near(new Vector3(4f, -0.3f, 5.2f), second[0]);
        Assert.Null(player.GetComponent<Character>().CurrentlyCarryingCorpse);
    }
}
