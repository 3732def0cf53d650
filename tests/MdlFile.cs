using System.IO;
using System.Text;

/// <summary>
/// Writes a small model file in the layout HalfLifeMdl reads: header, two bones (the second a child
/// of the first), one body part with one model and one mesh (a strip 0,1,2,3 and a fan 4,3,2,1),
/// five vertices, one normal, the bone byte of each, and one sequence.
/// </summary>
internal static class MdlFile
{
    // Offsets from the reader's record widths: header 244, bone 112, body part 76, model 112,
    // mesh 20, tri commands 70 (three counts and eight 8-byte vertex entries), sequence 176.
    public const int BoneIndex = 244, BodyPartIndex = BoneIndex + 2 * 112, ModelIndex = BodyPartIndex + 76,
        MeshIndex = ModelIndex + 112, TriIndex = MeshIndex + 20, VertIndex = TriIndex + 70,
        NormIndex = VertIndex + 5 * 12, VertInfoIndex = NormIndex + 12, NormInfoIndex = VertInfoIndex + 5,
        SeqIndex = NormInfoIndex + 1, Length = SeqIndex + 176;

    public static readonly float[][] Vertices = { new[] { 0f, 0, 0 }, new[] { 1f, 0, 0 }, new[] { 0f, 1, 0 }, new[] { 1f, 1, 0 }, new[] { 0f, 0, 1 } };
    public static readonly byte[] VertexBones = { 0, 0, 1, 1, 1 };

    public static byte[] Bytes()
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(0x54534449); w.Write(10); Text(w, "test.mdl", 64); w.Write(Length);
        Floats(w, 0, 0, 5, -1, -1, -1, 1, 1, 1, -1, -1, -1, 1, 1, 1); // eye, min, max, bbmin, bbmax
        w.Write(0);                                                  // flags
        Ints(w, 2, BoneIndex, 0, 0, 0, 0, 1, SeqIndex, 0, 0, 0, 0, 0, 0, 0, 0, 1, BodyPartIndex, 0, 0, 0, 0, 0, 0, 0, 0);

        // Root bone at (1, 0, 0) turned 90 degrees about z; its child at (0, 2, 0), rolled 90 degrees about x
        // and then turned 90 degrees about z.
        Bone(w, "root", -1, 1, 0, 0, 0, 0, 1.5707964f);
        Bone(w, "child", 0, 0, 2, 0, 1.5707964f, 0, 1.5707964f);

        Text(w, "body", 64); Ints(w, 1, 1, ModelIndex);
        Text(w, "model", 64); w.Write(0); w.Write(4f);
        Ints(w, 1, MeshIndex, 5, VertInfoIndex, VertIndex, 1, NormInfoIndex, NormIndex, 0, 0);
        Ints(w, 4, TriIndex, 0, 1, 0);                               // numtris, triindex, skinref, numnorms, normindex

        Tris(w, 4, 0, 1, 2, 3);
        Tris(w, -4, 4, 3, 2, 1);
        w.Write((short)0);

        foreach (float[] v in Vertices) Floats(w, v);
        Floats(w, 0, 0, 1);
        w.Write(VertexBones); w.Write((byte)0);

        Text(w, "idle", 32); w.Write(30f);
        Ints(w, 0, 3, 1, 0, 0, 12, 0, 0, 0, 0); Floats(w, 0, 0, 0); Ints(w, 0, 0);
        Floats(w, -1, -1, -1, 1, 1, 1); Ints(w, 1, 0, 0, 0); Floats(w, 0, 0, 1, 1);
        Ints(w, 0, 0, 1, 1, 0, 0);                                   // blendparent .. nextseq
        return stream.ToArray();
    }

    private static void Bone(BinaryWriter w, string name, int parent, params float[] value)
    {
        Text(w, name, 32); Ints(w, parent, 0, -1, -1, -1, -1, -1, -1);
        Floats(w, value); Floats(w, 1, 1, 1, 1, 1, 1);
    }

    private static void Tris(BinaryWriter w, short count, params short[] vertices)
    {
        w.Write(count);
        foreach (short v in vertices) { w.Write(v); w.Write((short)0); w.Write((short)0); w.Write((short)0); }
    }

    private static void Text(BinaryWriter w, string text, int width)
    {
        byte[] slot = new byte[width];
        Encoding.ASCII.GetBytes(text).CopyTo(slot, 0);
        w.Write(slot);
    }

    private static void Ints(BinaryWriter w, params int[] values) { foreach (int v in values) w.Write(v); }

    private static void Floats(BinaryWriter w, params float[] values) { foreach (float v in values) w.Write(v); }
}
