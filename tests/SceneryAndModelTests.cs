/*
 * Scene tests for gameplay components on the Engine test host: a test registers a scene builder,
 * loads it, advances simulated time with Engine.Run or Engine.Frame, and checks transforms, drawn
 * GUI text, health or playback state. Engine.Reset opens three of the tests to clear state shared
 * between them. The kill-box test instead starts a mission through Game.StartMission. The model
 * test writes MdlFile's bytes to a temporary file and checks that HalfLifeModelRenderer poses the
 * mesh by the bones and builds one transform per bone.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneryAndModelTests
{
    /// <summary>
    /// The checks only ask whether any of these lines is on screen, never which one.
    /// </summary>
    static readonly string[] ChickenLines = { "BOK!", "bok bok", "BoK?" };

    /// <summary>
    /// Compares vectors by the length of their difference, so the default allows 0.001 units in
    /// total.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
    }

    /// <summary>
    /// Takes an absolute time and runs only the difference from Time.time, so successive targets
    /// must increase.
    /// </summary>
    static void RunTo(float time) { Engine.Run(time - Time.time); }

    [Fact]
    public void SecurityCameraSlidingDoorChickenAndSpeechFollowTime()
    {
        Engine.Reset();
        // Fixes Unity's random seed so anything that draws from it repeats between runs.
        Random.seed = 1;
        SecurityCamera sweep = null;
        Transform door = null;
        Engine.RegisterScene("Test", () =>
        {
            new GameObject("Camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
            sweep = new GameObject("SecurityCamera").AddComponent<SecurityCamera>();
            sweep.RotateAngle = 90;
            sweep.RotateStartAngle = 45;
            sweep.transform.localEulerAngles = new Vector3(30, 0, 0); // looks down; the sweep keeps the tilt
            door = new GameObject("Door").transform;
            door.position = new Vector3(0, 1, 5);
            door.gameObject.AddComponent<SlidingObject>().MoveDistance = 1;
            new GameObject("Chicken", typeof(Shit)).transform.position = new Vector3(0, 2, 0);
            new GameObject("Speech", typeof(Speech));
        });
        Engine.LoadScene("Test");
        string full = "Labels have no user interaction, do not catch \nmouse clicks and are always rendered in normal style.";
        // Single throws unless exactly one drawn item starts with "Labels", so the speech must
        // draw its text once per frame.
        System.Func<string> said = () => GUI.Drawn.Single(d => d.Text.StartsWith("Labels")).Text;
        // Compares forward directions rather than Euler angles, so equivalent rotations with
        // different angle values still match.
        System.Action<float> yaw = y => Near(Quaternion.Euler(30, y, 0) * Vector3.forward, sweep.transform.rotation * Vector3.forward);

        // The door sums 0.02 s steps, so a leg may end a step late (hence the tolerance).
        RunTo(1f);
        // The sweep covers 20 degrees a second and is offset by the start angle 45: at 1 s it is
        // at 20, at 3.5 s at 70, and at 7.5 s at 150.
        yaw(20 - 45);
        // The door has risen its MoveDistance of 1 by 1 s and comes back at the same rate: 1.7
        // after another 0.3 s, and 1 again at 2 s.
        Near(new Vector3(0, 2, 5), door.position, 0.05f);
        Assert.StartsWith(said(), full);
        // The text appears gradually: only 20 to 40 characters show at 1 s, and all of it by 3.5
        // s.
        Assert.InRange(said().Length, 20, 40);
        // Chicken lines are absent at 1 s, shown at 3.5 s, gone again at 4.5 s and back at 7.5 s.
        Assert.DoesNotContain(Game.Screen(), ChickenLines.Contains);

        RunTo(1.3f);
        Near(new Vector3(0, 1.7f, 5), door.position, 0.05f);
        RunTo(2f);
        Near(new Vector3(0, 1, 5), door.position, 0.05f);

        RunTo(3.5f);
        yaw(70 - 45);
        Assert.Equal(full, said());
        GUI.DrawnItem line = GUI.Drawn.Single(d => ChickenLines.Contains(d.Text));
        Assert.InRange(line.Rect.y, 0, 383); // drawn above the middle of the screen, where the chicken is

        RunTo(4.5f);
        Assert.DoesNotContain(Game.Screen(), ChickenLines.Contains);
        RunTo(7.5f);
        yaw(30 - 45); // on the way back: PingPong(150, 90) = 30
        Assert.Contains(Game.Screen(), ChickenLines.Contains);
    }

    [Fact]
    public void KillBoxSetsTheHealthOfACharacterTouchingItToZero()
    {
        // No Engine.Reset here; the scene comes from the game's own mission start.
        Character player = Game.StartMission().GetComponent<Character>();
        Assert.True(player.CurrentHealth > 0);

        GameObject spikes = new GameObject("Spikes", typeof(OnTouchKillCharacter));
        spikes.transform.position = player.transform.position;
        // The 2-unit box is centred on the player, so the player overlaps it from the first frame
        // and one Engine.Frame is enough.
        Host.Scenes.Box(spikes, Vector3.zero, new Vector3(2, 2, 2), true);
        Engine.Frame();

        Assert.Equal(0f, player.CurrentHealth);
    }

    [Fact]
    public void MovieScreenPlaysWhileSomeoneIsInsideItsTrigger()
    {
        Engine.Reset();
        // The clip is set on the movie so the test can check that the screen's AudioSource takes
        // that same clip.
        MovieTexture movie = new MovieTexture("Movie", 256, 256) { audioClip = new AudioClip("MovieSound") };
        AudioSource sound = null;
        Transform visitor = null;
        Engine.RegisterScene("Test", () =>
        {
            GameObject screen = new GameObject("Screen", typeof(MeshRenderer), typeof(AudioSource), typeof(movieScript));
            screen.GetComponent<MeshRenderer>().material = new Material("Screen") { mainTexture = movie };
            Host.Scenes.Box(screen, Vector3.zero, new Vector3(4, 2, 4), true);
            sound = screen.GetComponent<AudioSource>();
            visitor = new GameObject("Visitor", typeof(Rigidbody), typeof(BoxCollider)).transform;
            // At x = 10 the visitor is outside the 4 by 2 by 4 box centred on the origin, whose
            // half-width is 2.
            visitor.position = new Vector3(10, 0, 0);
        });
        Engine.LoadScene("Test");
        Engine.Run(0.1f);
        Assert.False(sound.isPlaying || movie.isPlaying);

        visitor.position = Vector3.zero;
        Engine.Run(0.1f);
        Assert.True(sound.isPlaying && movie.isPlaying && sound.loop && movie.loop);
        Assert.Same(movie.audioClip, sound.clip);

        visitor.position = new Vector3(10, 0, 0);
        // A single frame after the visitor leaves, both the sound and the movie have stopped.
        Engine.Frame();
        Assert.False(sound.isPlaying || movie.isPlaying);
    }

    [Fact]
    public void ModelRendererPosesTheMeshByItsBonesAndBuildsTheBoneCubes()
    {
        // The file is deleted right after LoadScene, so the renderer must read it while the scene
        // loads.
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, MdlFile.Bytes());
        Engine.Reset();
        HalfLifeModelRenderer model = null;
        Engine.RegisterScene("Test", () => (model = new GameObject("Model").AddComponent<HalfLifeModelRenderer>()).Name = path);
        try { Engine.LoadScene("Test"); }
        finally { File.Delete(path); }

        // Root at (1,0,0) turned 90 degrees about z (x goes to y); the child 2 up the root's y, so its
        // origin lands at (-1,0,0). The child rolls about x first, then turns about z: its y goes to z.
        Mesh mesh = model.GetComponent<MeshFilter>().mesh;
        Vector3[] expected = { new(1, 0, 0), new(1, 1, 0), new(-1, 0, 1), new(-2, 0, 1), new(-1, 1, 0) };
        Assert.Equal(expected.Length, mesh.vertices.Length);
        for (int i = 0; i < expected.Length; i++) Near(expected[i], mesh.vertices[i]);
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3, 4, 3, 2, 4, 2, 1 }, mesh.triangles);
        // new Vector2[5] is five zero vectors, so every UV is expected to be zero.
        Assert.Equal(new Vector2[5], mesh.uv);

        // One transform per bone, nested as in the file: the root bone under the model, the child
        // under the root, and nothing under the child.
        Assert.Equal(1, model.transform.childCount);
        Transform root = model.transform.GetChild(0), child = root.GetChild(0);
        Assert.Equal(("root", "child", 0), (root.gameObject.name, child.gameObject.name, child.childCount));
        Assert.NotNull(root.GetComponent<GizmoCube>());
        Assert.NotNull(child.GetComponent<GizmoCube>());
        Near(new Vector3(1, 0, 0), root.localPosition);
        Near(new Vector3(0, 2, 0), child.localPosition);
        Near(new Vector3(-1, 0, 0), child.position);
        Near(new Vector3(0, 0, 1), child.localRotation * Vector3.up);
    }
}
