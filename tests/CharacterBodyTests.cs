using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ragdoll on death, the character's model and animator, and its sounds, through the blank
/// model and ragdoll that the Host's character prefabs carry.
/// </summary>
public class CharacterBodyTests
{
    /// <summary>
    /// Yields the transform first, then each child's subtree in child order, depth first; Skip(1)
    /// on its result therefore drops only the root.
    /// </summary>
    static IEnumerable<Transform> Tree(Transform t)
    {
        return new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Tree(t.GetChild(i))));
    }

    /// <summary>
    /// Two rotations match when they carry the forward and the up axes onto equal vectors, which
    /// compares orientation rather than quaternion components, so q and -q, which rotate alike,
    /// still match.
    /// </summary>
    static bool Same(Quaternion a, Quaternion b)
    {
        return a * Vector3.forward == b * Vector3.forward && a * Vector3.up == b * Vector3.up;
    }

    [Fact]
    public void GuardDiesIntoARagdollThatTakesOverItsSkinAndCanBeUsed()
    {
        Game.StartMission();
        // The first NPC found is the scene's guard; its skin's bone names are kept before death so
        // the rebound skin can be checked for the same names in the same order.
        GameObject guard = ((NPC)Object.FindObjectsOfType(typeof(NPC))[0]).gameObject;
        CharacterModel body = guard.GetComponentInChildren<CharacterModel>();
        SkinnedMeshRenderer skin = body.GetComponentInChildren<SkinnedMeshRenderer>();
        string[] boneNames = skin.bones.Select(b => b.name).ToArray();
        // The animator's pose at the moment of death.
        Transform old = body.transform.GetChild(0);
        // Gives every bone below the skeleton root its own pose: the nth bone in tree order sits n
        // * 0.1 up and is pitched n * 10 degrees, e.g. the third at (0, 0.3, 0) and 30 degrees, so
        // a ragdoll that copied the wrong bone or kept default poses fails the per-bone check.
        int i = 0;
        foreach (Transform bone in Tree(old).Skip(1))
        {
            bone.localPosition = new Vector3(0f, ++i * 0.1f, 0f);
            bone.localRotation = Quaternion.Euler(i * 10f, 0f, 0f);
        }

        // One frame after health reaches zero the guard's collider must be a trigger, its
        // rigidbody, animator, graphics, NPC, every AIComponent and the Circle child gone, and one
        // of four death lines drawn.
        guard.GetComponent<Character>().CurrentHealth = 0f;
        Engine.Frame();
        Assert.True(guard.collider.isTrigger);
        Assert.Null(guard.GetComponent<Rigidbody>());
        Assert.Null(guard.GetComponent<Animator>());
        Assert.Null(guard.GetComponent<CharacterGraphics>());
        Assert.Null(guard.GetComponent<NPC>());
        Assert.Empty(guard.GetComponents<AIComponent>());
        Assert.Null(guard.transform.FindChild("Circle"));
        Assert.Contains(Game.Screen(), s => new[] { "damn", "fuck ya", "argh", "omg" }.Contains(s));

        // The guard's pistol model hangs in the skeleton too, so it is taken as a bone the ragdoll lacks.
        var pose = Tree(old).ToDictionary(t => t.name, t => (t.parent.name, t.localPosition, t.localRotation));
        Assert.Contains("Pistol(Clone)", pose.Keys);
        // The swap shows on a second frame: the old skeleton must then compare equal to null and
        // jntRootCH3P hang under the model.
        Engine.Frame();
        Transform ragdoll = body.transform.FindChild("jntRootCH3P");
        Assert.True(old == null && ragdoll != null);
        Transform[] bones = Tree(ragdoll).ToArray();
        // ToDictionary above throws on a repeated name, so the old skeleton's names must be
        // unique; equal counts plus a name lookup for every ragdoll bone mean the ragdoll has
        // exactly those names, pistol included, each with its old parent name, local position and
        // rotation.
        Assert.Equal(pose.Count, bones.Length);
        foreach (Transform bone in bones)
        {
            var was = pose[bone.name];
            Assert.Equal(was.Item1, bone.parent.name);
            Assert.True(was.Item2 == bone.localPosition && Same(was.Item3, bone.localRotation), bone.name);
        }
        // The skin keeps its bone order by name but must now point at the ragdoll's own
        // transforms, with the ragdoll root as its root bone.
        Assert.Equal(boneNames, skin.bones.Select(b => b.name));
        Assert.All(skin.bones, b => Assert.Contains(b, bones));
        Assert.Same(ragdoll, skin.rootBone);
        // The dead guard becomes usable, which the corpse carrying in DeviceTests depends on, and
        // no CharacterDeathController is left on it.
        Assert.NotNull(guard.GetComponent<UsableObject>());
        Assert.Null(guard.GetComponent<CharacterDeathController>());
        // The old skeleton's bones count as gone, so the model finds its weapon point again in the ragdoll.
        Engine.Frame();
        Assert.Contains(body.WeaponPoint, bones);
    }

    [Fact]
    public void ModelIsPlacedArmedAndAnimatedFromTheCharactersState()
    {
        GameObject player = Game.StartMission();
        Character character = player.GetComponent<Character>();
        Animator anim = player.GetComponent<Animator>();
        character.AddWeapon<Pistol>(5);
        // A short run lets the model and the pistol's model be built before anything is read.
        Engine.Run(0.04f);

        CharacterModel model = player.GetComponentInChildren<CharacterModel>();
        Transform m = model.transform;
        Assert.Same(player.transform, m.parent);
        // The model hangs under the player at (0, -0.56, 0), scaled by 3 and turned 90 degrees
        // about x; the animator with its avatar stays on the player, not on the model, and no
        // CharacterGraphicsPlacer remains.
        Assert.True(m.localPosition == new Vector3(0f, -0.56f, 0f) && m.localScale == new Vector3(3f, 3f, 3f));
        Assert.True(Same(Quaternion.Euler(90f, 0f, 0f), m.localRotation));
        Assert.NotNull(anim.avatar);
        Assert.Null(model.GetComponent<Animator>());
        Assert.Null(player.GetComponent<CharacterGraphicsPlacer>());
        CharacterGraphics graphics = player.GetComponent<CharacterGraphics>();
        Assert.Same(model, graphics.CharacterModel);
        GameObject gun = graphics.CurrentWeaponModel;
        Assert.Equal("Pistol(Clone)", gun.name);
        Assert.Same(model.WeaponPoint, gun.transform.parent);
        Assert.Contains(model.WeaponPoint, Tree(m).Where(t => t.name == "jntWeaponR"));
        // With the pistol the animator holds WeaponType 1, WeaponID 0 and full weight on layers 1
        // and 2; the shotgun below changes type and id to 2 and 2.
        Assert.Equal(new[] { 1f, 0f, 1f, 1f }, new[] { anim.GetFloat("WeaponType"), anim.GetFloat("WeaponID"), anim.GetLayerWeight(1), anim.GetLayerWeight(2) });

        // D with left shift sets Walk and Sprint; once shift is released, C held with D sets
        // Crouch and leaves Sprint false.
        Input.PressKey(KeyCode.D);
        Input.PressKey(KeyCode.LeftShift);
        Engine.Run(0.3f);
        Assert.True(anim.GetBool("Walk") && anim.GetBool("Sprint"));
        Input.ReleaseKey(KeyCode.LeftShift);
        Input.PressKey(KeyCode.C);
        Engine.Frame();
        Assert.True(anim.GetBool("Crouch") && !anim.GetBool("Sprint"));
        Input.ReleaseKey(KeyCode.C);
        Input.ReleaseKey(KeyCode.D);
        // Tap is a press frame and a release frame, so Reload is read one frame after R goes up.
        Game.Tap(KeyCode.R);
        Assert.True(anim.GetBool("Reload"));
        Input.MoveMouse(1000f, 384f);
        Input.PressMouse(0);
        // Fire is polled for up to 25 frames rather than read once, so the assert allows a delay
        // before the first shot.
        for (int i = 0; i < 25 && !anim.GetBool("Fire"); i++) Engine.Frame();
        Assert.True(anim.GetBool("Fire"));
        Input.ReleaseMouse(0);

        // A new weapon replaces the model on the weapon point.
        character.AddWeapon<Shotgun>(5);
        // Alpha3 selects the shotgun; the pistol's model object must then compare equal to null
        // and the shotgun's model take its place.
        Game.Tap(KeyCode.Alpha3);
        Assert.True(gun == null);
        Assert.Equal("Shotgun(Clone)", graphics.CurrentWeaponModel.name);
        Assert.Equal(new[] { 2f, 2f }, new[] { anim.GetFloat("WeaponType"), anim.GetFloat("WeaponID") });

        // PlayerAnimation and WeaponAnimation set what their layer's state may leave by.
        Animator body = new GameObject("Body", typeof(Animator), typeof(PlayerAnimation)).GetComponent<Animator>();
        Animator weapon = new GameObject("Weapon", typeof(Animator), typeof(WeaponAnimation)).GetComponent<Animator>();
        // Bare animators carrying only the animation scripts; one frame sets the body's layer 1
        // weight to 1.
        Engine.Frame();
        Assert.Equal(1f, body.GetLayerWeight(1));
        // Play forces a layer's state by name, so each Bool is checked while the state it leaves
        // by is current: W sets Walk in Stand Idle, shift sets Sprint in Stand Walk, and releasing
        // shift clears it in Stand Sprint.
        body.Play("Upper Layer.Stand Idle Blend Tree", 1);
        Input.PressKey(KeyCode.W);
        Engine.Frame();
        Assert.True(body.GetBool("Walk"));
        body.Play("Upper Layer.Stand Walk Blend Tree", 1);
        Input.PressKey(KeyCode.LeftShift);
        Engine.Frame();
        Assert.True(body.GetBool("Sprint"));
        body.Play("Upper Layer.Stand Sprint Blend Tree", 1);
        Input.ReleaseKey(KeyCode.LeftShift);
        Engine.Frame();
        Assert.False(body.GetBool("Sprint"));
        // R sets Reload while the weapon layer is in Stand, and one frame in stand_Reload clears
        // it.
        weapon.Play("Base Layer.Stand", 0);
        Game.Tap(KeyCode.R);
        Assert.True(weapon.GetBool("Reload"));
        weapon.Play("Base Layer.stand_Reload", 0);
        Engine.Frame();
        Assert.False(weapon.GetBool("Reload"));
    }

    /// <summary>Seconds between the second and third steps heard from here on.</summary>
    static float StepGap(AudioSource source)
    {
        List<float> times = new List<float>();
        // Run sounds are counted before and after each frame, so a frame adds its time once
        // however many steps it played; the loop gives up after 200 frames, and with fewer than
        // three steps heard times[2] throws. Returning times[2] - times[1] leaves out the first
        // gap, which may still run on the pace set before the keys changed.
        for (int i = 0; i < 200 && times.Count < 3; i++)
        {
            int heard = source.Played.Count(s => s.StartsWith("Run"));
            Engine.Frame();
            if (source.Played.Count(s => s.StartsWith("Run")) > heard) times.Add(Time.time);
        }
        return times[2] - times[1];
    }

    [Fact]
    public void StepsWeaponChangeShotsAndOneDeathSound()
    {
        GameObject player = Game.StartMission();
        Character character = player.GetComponent<Character>();
        AudioSource source = player.audio;

        Input.PressKey(KeyCode.D);
        // Walking steps come about 0.51 s apart, sprinting about 0.31 s and crouching about 0.66
        // s, each within a 0.04 s window.
        Assert.InRange(StepGap(source), 0.49f, 0.53f);
        Input.PressKey(KeyCode.LeftShift);
        Assert.InRange(StepGap(source), 0.29f, 0.33f);
        Input.ReleaseKey(KeyCode.LeftShift);
        Input.PressKey(KeyCode.C);
        Assert.InRange(StepGap(source), 0.64f, 0.68f);
        Input.ReleaseKey(KeyCode.C);
        Input.ReleaseKey(KeyCode.D);
        Engine.Frame();

        // Holding 3 selects the shotgun on every step, but only the change sounds.
        character.AddWeapon<Pistol>(5);
        character.AddWeapon<Shotgun>(5);
        Input.PressKey(KeyCode.Alpha3);
        Engine.Run(0.2f);
        Input.ReleaseKey(KeyCode.Alpha3);
        // Exactly two WeaponChange sounds are expected however many frames the key stays down.
        Assert.Equal(2, source.Played.Count(s => s == "WeaponChange"));

        // A second of fire with the shotgun, then Alpha1 back to the pistol and half a second
        // more, must each play that gun's fire sound.
        Input.MoveMouse(1000f, 384f);
        Input.PressMouse(0);
        Engine.Run(1f);
        Input.ReleaseMouse(0);
        Game.Tap(KeyCode.Alpha1);
        Input.PressMouse(0);
        Engine.Run(0.5f);
        Input.ReleaseMouse(0);
        Assert.Contains(source.Played, s => s.StartsWith("ShotgunFire"));
        Assert.Contains(source.Played, s => s.StartsWith("PistolFire"));

        // Two seconds after death exactly one Death sound may have played.
        character.CurrentHealth = 0f;
        Engine.Run(2f);
        Assert.Single(source.Played, s => s.StartsWith("Death"));
    }
}
