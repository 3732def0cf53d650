/*
 * Loads a Half-Life model file named by Name and builds a Unity mesh from the first mesh of the
 * first model of the first body part. Vertices are moved into their bones' rest positions, and
 * every UV is zero. It then makes one GizmoCube object per bone, nested to match the bone
 * hierarchy, so the skeleton shows in the scene view.
 */
using HalfLifeMdl;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
class HalfLifeModelRenderer : MonoBehaviour
{
    public Mesh TestMesh;
    public string Name = "barney.mdl";

    private MDL _mdl;
    private MeshFilter _meshFilter;

    private void Awake()
    {
        _meshFilter = GetComponent<MeshFilter>();
        // Load must run before StudioHeader is read below.
        _mdl = new MDL(Name);
        _mdl.Load();

        TestMesh = new Mesh();

        Vector3[] vertices = TransformVertices(_mdl.StudioHeader.BodyParts[0].Models[0].Vertices, _mdl.StudioHeader.BodyParts[0].Models[0].VerticesBoneIndex);
        Vector2[] uvs = new Vector2[_mdl.StudioHeader.BodyParts[0].Models[0].Vertices.Length];

        for (int i = 0; i < vertices.Length; ++i)
        {
            uvs[i] = Vector2.zero;
        }

        // Only this first mesh's triangles are used; triangles from any other meshes in the model
        // are left out.
        StudioMesh mesh = _mdl.StudioHeader.BodyParts[0].Models[0].Meshes[0];
        int[] triangles = mesh.Triangles.ToArray();

        TestMesh.vertices = vertices;
        TestMesh.uv = uvs;
        TestMesh.triangles = triangles;

        Debug.Log("Vertex Count: " + vertices.Length);
        _meshFilter.mesh = TestMesh;

        CreateBones();
    }

    private void CreateBones()
    {
        // Indexed like Bones, so a child can find its parent's object by index. This needs each
        // parent to come before its children.
        GameObject[] cubes = new GameObject[_mdl.StudioHeader.Bones.Length];
        for (int i = 0; i < _mdl.StudioHeader.Bones.Length; ++i)
        {
            StudioBone bone = _mdl.StudioHeader.Bones[i];
            Vector3 position = new Vector3(bone.value[0], bone.value[1], bone.value[2]);
            // Bone angles are stored in radians and turn about x, then y, then z, which is not
            // Unity's Euler order.
            Vector3 angles = new Vector3(bone.value[3], bone.value[4], bone.value[5]);
            Quaternion rotation = AngleQuaternion(angles);

            cubes[i] = new GameObject(bone.name, typeof(GizmoCube));
            // A parent index of -1 marks a root bone, which hangs directly under this renderer.
            if (bone.parent == -1)
            {
                cubes[i].transform.parent = transform;
            }
            else
            {
                cubes[i].transform.parent = cubes[bone.parent].transform;
            }
            cubes[i].transform.localRotation = rotation;
            cubes[i].transform.localPosition = position;
        }
    }

    /// <summary>
    /// Builds a quaternion from half angles, with z in sy/cy, y in sp/cp and x in sr/cr, giving the
    /// x-then-y-then-z order noted above. For example, angles (0,0,π) give sy=1, cy=0, sp=0, cp=1,
    /// sr=0, cr=1, so q = (0,0,1,0), a 180° turn about z.
    /// </summary>
    private Quaternion AngleQuaternion(Vector3 angles)
    {
	    Quaternion q;	
	    float angle = angles.z * 0.5f;
	    float sr, sp, sy, cr, cp, cy;
	
	    sy = Mathf.Sin(angle);
	    cy = Mathf.Cos(angle);
	    angle = angles.y * 0.5f;
	
	    sp = Mathf.Sin(angle);
	    cp = Mathf.Cos(angle);
	    angle = angles.x * 0.5f;
	
	    sr = Mathf.Sin(angle);
	    cr = Mathf.Cos(angle);
	
	    q.x = sr*cp*cy-cr*sp*sy; // X
	    q.y = cr*sp*cy+sr*cp*sy; // Y
	    q.z = cr*cp*sy-sr*sp*cy; // Z
	    q.w = cr*cp*cy+sr*sp*sy; // W

	    return q;
    }

    private Vector3[] TransformVertices(HalfLifeMdl.Vector3[] vertices, int[] verticesBoneIndex)
    {
        Vector3[] transformedVertices = new Vector3[vertices.Length];

        // Has room for 128 bones; the bone count and every parent index must stay below that.
        Matrix4x4[] transformMatrixes = new Matrix4x4[128];

        for (int b = 0; b < _mdl.StudioHeader.Bones.Length; ++b)
        {
            StudioBone bone = _mdl.StudioHeader.Bones[b];
            Vector3 position = new Vector3(bone.value[0], bone.value[1], bone.value[2]);
            Vector3 angles = new Vector3(bone.value[3], bone.value[4], bone.value[5]);
            Quaternion rotation = AngleQuaternion(angles);
            Matrix4x4 relativeTransform = Matrix4x4.TRS(position, rotation, new Vector3(1, 1, 1));

            if (bone.parent == -1)
            {
                transformMatrixes[b] = relativeTransform;
            }
            else
            {
                Matrix4x4 parentTransform = transformMatrixes[bone.parent];
                // Parent first, so the bone's local transform is applied inside its parent's
                // space. The result maps bone space to model space. Because each slot reads an
                // already filled parent slot, parents must precede children.
                transformMatrixes[b] = parentTransform * relativeTransform;
            }
        }

        for (int v = 0; v < vertices.Length; ++v)
        {
            HalfLifeMdl.Vector3 vertex = _mdl.StudioHeader.BodyParts[0].Models[0].Vertices[v];
            Vector3 p = new Vector3(vertex.X, vertex.Y, vertex.Z);
            // w = 1 lets the translation apply; the Vector4 result is converted back to a Vector3
            // by dropping w.
            transformedVertices[v] = transformMatrixes[verticesBoneIndex[v]] * new Vector4(p.x, p.y, p.z, 1);
        }

        return transformedVertices;
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
        }
    }
}
