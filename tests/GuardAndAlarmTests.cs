/*
 * Runs the mission's guard against the player: patrol, sight cone, chase and shots, raising the
 * alarm, the alarm switch, the laser, and the SceneLoader carrying player stats into the next
 * mission. StartMission asserts time runs again before returning the scene's single guard.
 * PlaceInView sets objects at a chosen angle and distance from the guard's current facing, so
 * sight checks do not hang on where the patrol has walked it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The guard's AI, the alarm, and the mission end through a SceneLoader.</summary>
public class GuardAndAlarmTests
{
    static GameObject Player { get { return GameManager.PlayerObject; } }

    /// <summary>Starts Chapter1Scene1 as the main menu does, skips the intro and runs until time is unfrozen.</summary>
    static NPC StartMission()
    {
        Game.StartMission();
        Assert.Equal(1f, Time.timeScale);
        return (NPC)Object.FindObjectsOfType(typeof(NPC))[0];
    }

    static float Distance(Component a, GameObject b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    /// <summary>Puts the player (or another object) at a distance from the guard, turned from its view direction.</summary>
    static void PlaceInView(NPC guard, GameObject target, float angle, float distance)
    {
        // Turns the guard's facing by the angle in radians and lays it on the xz plane; angle 0
        // and distance 7.5 puts the target 7.5 straight ahead.
        Vector2 direction = SpyMath.TurnVector2(guard.Character.CurrentDirection, angle * Mathf.Deg2Rad);
        target.transform.position = guard.transform.position + new Vector3(direction.x, 0f, direction.y) * distance;
    }

    [Fact]
    public void GuardPatrolsThenSpotsChasesAndShootsThePlayer()
    {
        NPC guard = StartMission();
        float minX = 0f, maxX = 0f;
        // Over 300 frames of patrol the guard must reach between 2.5 and 4.5 on each side of x 0
        // and follow nothing.
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame();
            minX = System.Math.Min(minX, guard.transform.position.x);
            maxX = System.Math.Max(maxX, guard.transform.position.x);
        }
        Assert.InRange(maxX, 2.5f, 4.5f);
        Assert.InRange(minX, -4.5f, -2.5f);
        Assert.Null(guard.FollowingObject);

        Character player = Player.GetComponent<Character>();
        // Straight ahead at 7.5 the guard follows the player on the next frame.
        PlaceInView(guard, Player, 0f, 7.5f);
        Engine.Frame();
        Assert.Same(Player, guard.FollowingObject);
        int bullets = 0;
        // Bullets are counted at the most seen in any frame; over 150 frames the guard must close
        // within 7, shoot and hurt the player without raising the alarm.
        for (int i = 0; i < 150; i++)
        {
            Engine.Frame();
            bullets = System.Math.Max(bullets, Object.FindObjectsOfType(typeof(Bullet)).Length);
        }
        Assert.True(Distance(guard, Player) < 7f);
        Assert.True(bullets > 0);
        Assert.True(player.CurrentHealth < player.MaxHealth);
        Assert.False(GameManager.AlarmTriggered);
    }

    [Fact]
    public void GuardWalksItsPatrolPointsInTurnFromPointOne()
    {
        Game.LoadMission();
        PatrolAround patrol = ((NPC)Object.FindObjectsOfType(typeof(NPC))[0]).GetComponent<PatrolAround>();
        // The third point is appended before the intro is skipped, so the patrol runs with three
        // points.
        GameObject third = new GameObject("PatrolPoint3");
        third.transform.position = new Vector3(0f, 0f, 20f);
        patrol.PatrolPoints = patrol.PatrolPoints.Append(third.transform).ToArray();
        Game.SkipIntro();

        var reached = new System.Collections.Generic.List<int>();
        for (int i = 0; i < 600 && reached.Count < 4; i++)
        {
            Engine.Frame();
            // A point counts as reached within 1.1 units, and a repeat of the last index is
            // dropped, so the list is the order of visits: 1, 2, 0, 1 means starting toward point
            // 1, going on to the new point and wrapping to 0.
            int at = System.Array.FindIndex(patrol.PatrolPoints, p => Distance(p, patrol.gameObject) < 1.1f);
            if (at >= 0 && (reached.Count == 0 || reached[^1] != at)) reached.Add(at);
        }
        Assert.Equal(new[] { 1, 2, 0, 1 }, reached);
    }

    /// <summary>
    /// Seen at 5 ahead and at 6 turned ±35 degrees, unseen at 8.6 ahead, at 4 turned -60 or at 2
    /// behind: the cone reaches past 6 but not 8.6 and is wider than 35 but narrower than 60
    /// degrees to the side.
    /// </summary>
    [Theory]
    [InlineData(0f, 5f, true)]
    [InlineData(35f, 6f, true)]
    [InlineData(-35f, 6f, true)]
    [InlineData(0f, 8.6f, false)]
    [InlineData(-60f, 4f, false)]
    [InlineData(180f, 2f, false)]
    public void GuardSeesOnlyInsideItsViewCone(float angle, float distance, bool seen)
    {
        NPC guard = StartMission();
        PlaceInView(guard, Player, angle, distance);
        Assert.Equal(seen, guard.FindEnemyAtSight() == Player.GetComponent<Character>());
    }

    /// <summary>A hit from a player more than 10 away, or a corpse in sight, sends the guard to the switch.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HitFromAfarOrCorpseInSightMakesGuardRaiseTheAlarm(bool corpse)
    {
        NPC guard = StartMission();
        Engine.Run(1f);
        // The corpse is a bare box with a dead PlayerTeam Character three units ahead; otherwise a
        // damage message names the player as the hitter.
        if (corpse)
        {
            GameObject body = new GameObject("Corpse");
            Host.Scenes.Box(body, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f), false);
            Character dead = body.AddComponent<Character>();
            dead.Team = Team.PlayerTeam;
            dead.CurrentHealth = 0f;
            PlaceInView(guard, body, 0f, 3f);
        }
        else
            guard.SendMessage("OnDamageReceived", Player.GetComponent<Character>());

        // Within 400 frames the alarm must be on with the guard within 2.5 of the switch at (10,
        // 0, 14); after a hit it also follows the player, after a corpse nothing.
        for (int i = 0; i < 400 && !GameManager.AlarmTriggered; i++) Engine.Frame();
        Assert.True(GameManager.AlarmTriggered);
        Assert.True(Vector3.Distance(guard.transform.position, new Vector3(10f, 0f, 14f)) < 2.5f);
        Assert.Same(corpse ? null : Player, guard.FollowingObject);
    }

    [Fact]
    public void OnceTheAlarmIsOnGuardRunsAtThePlayerItHasNotSeen()
    {
        NPC guard = StartMission();
        Assert.Null(guard.FollowingObject);
        // With the alarm set directly, the guard closes by more than 5 units in 1.5 s though it
        // never saw the player.
        GameManager.AlarmTriggered = true;
        float before = Distance(guard, Player);
        Engine.Run(1.5f);
        Assert.True(Distance(guard, Player) < before - 5f);
    }

    [Fact]
    public void SwitchTogglesTheAlarmAndItsSound()
    {
        NPC guard = StartMission();
        // Removing the guard keeps it from touching the alarm; at (10, 0, 14) E turns the alarm
        // and GameManager's Alarm clip on, and E again turns both off.
        Object.Destroy(guard.gameObject);
        AudioSource siren = Object.FindObjectsOfType(typeof(GameManager)).Cast<GameManager>().Single().audio;
        Player.transform.position = new Vector3(10f, 0f, 14f);
        Engine.Frame();
        Game.Tap(KeyCode.E);
        Assert.True(GameManager.AlarmTriggered);
        Assert.True(siren.isPlaying);
        Assert.Equal("Alarm", siren.clip.name);

        Game.Tap(KeyCode.E);
        Assert.False(GameManager.AlarmTriggered);
        Assert.False(siren.isPlaying);
    }

    [Fact]
    public void LaserIsTrippedByThePlayerNotByAGuard()
    {
        NPC guard = StartMission();
        GameObject laser = new GameObject("Laser");
        laser.transform.position = guard.transform.position;
        laser.layer = Host.Scenes.IgnoreRaycastLayer;
        // A thin box across the guard's spot; 0.2 s with the guard inside must not trip it.
        Host.Scenes.Box(laser, Vector3.zero, new Vector3(0.2f, 2f, 2f), true);
        laser.AddComponent<Laser>();
        Engine.Run(0.2f);
        Assert.False(GameManager.AlarmTriggered);

        // One unit along -z still lies within the box's two-unit depth, so the player trips it on
        // the next frame.
        Player.transform.position = guard.transform.position + new Vector3(0f, 0f, -1f);
        Engine.Frame();
        Assert.True(GameManager.AlarmTriggered);
    }

    [Fact]
    public void SceneLoaderSavesPlayerStatsAndTheNextMissionStartsWithThem()
    {
        StartMission();
        Character player = Player.GetComponent<Character>();
        // (0, 0, 3) is the pistol pickup; health and stamina are then set before walking to the
        // SceneLoader at x -10.
        Player.transform.position = new Vector3(0f, 0f, 3f);
        Engine.Frame();
        int ammo = player.GetWeapon<Pistol>().AmmoCount;
        player.CurrentHealth = 33f;
        player.CurrentStamina = 12f;
        // The loader saves the stats in GameManager.LastPlayerData; stamina is read after that
        // frame, since moving may change it.
        Player.transform.position = new Vector3(-10f, 0f, 0f);
        Engine.Frame();
        float stamina = player.CurrentStamina;

        CharacterData saved = GameManager.LastPlayerData;
        Assert.Equal(33f, saved.HealthPoint);
        Assert.Equal(stamina, saved.Stamina);
        Assert.True(saved.HasPistol);
        Assert.Equal(ammo, saved.PistolAmmo);
        Engine.Run(1.1f);
        Assert.Contains("Mission is over! Press space to start next mission", Game.Screen());

        // Space starts the next mission and Q skips its intro; the new player is a different
        // Character carrying the saved health, stamina and ammo.
        Game.Tap(KeyCode.Space);
        Game.Tap(KeyCode.Q);
        Character next = Player.GetComponent<Character>();
        Assert.NotSame(player, next);
        Assert.Equal(33f, next.CurrentHealth);
        Assert.Equal(stamina, next.CurrentStamina);
        Assert.Equal(ammo, next.GetWeapon<Pistol>().AmmoCount);
        Engine.Run(1.1f);
        Assert.True(GameManager.MissionStarted);
    }
}
