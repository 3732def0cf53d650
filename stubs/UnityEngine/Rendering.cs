// Plain stand-in for the Unity engine, written from this project's calls: textures, materials,
// renderers, meshes and navigation. Nothing is drawn; the stand-in only holds what the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        // Stand-in only: a blank named placeholder of the given size.
        public Texture(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base("", width, height) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base("", width, height) { }
    }

    // Records whether the movie plays; the Host sets its audioClip.
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public MovieTexture(string name, int width, int height) : base(name, width, height) { }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class TextAsset : Object { }

    public class AnimationCurve { }

    // Draws nothing.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    // Open ground: the path is the straight line from start to target.
    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }
}
