/*
 * Loads a model image built by MdlFile through MDL and checks the parsed StudioHeader: header
 * fields, both bones, the single body part, its model and mesh, and the sequence. A second test
 * writes a count of 1000 into the image and expects loading to fail with InvalidDataException.
 */
using System;
using System.IO;
using HalfLifeMdl;
using Xunit;

public class ModelReaderTests
{
    /// <summary>
    /// MDL reads from a path, so the bytes go through a temporary file; the finally deletes it even
    /// when Load throws, which the invalid-data test relies on.
    /// </summary>
    private static StudioHeader Load(byte[] bytes)
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, bytes);
            MDL mdl = new MDL(path);
            mdl.Load();
            return mdl.StudioHeader;
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void ReadsHeaderBonesBodyPartModelMeshAndSequence()
    {
        StudioHeader header = Load(MdlFile.Bytes());

        Assert.Equal((0x54534449, 10, "test.mdl", MdlFile.Length, 5f), (header.id, header.version, header.name, header.length, header.eyeposition.Z));
        Assert.Equal(1f, header.bbmax.Z);

        Assert.Equal(new[] { "root", "child" }, Array.ConvertAll(header.Bones, b => b.name));
        Assert.Equal((-1, 0), (header.Bones[0].parent, header.Bones[1].parent));
        // The sixth value, 1.5707964, is 90 degrees in radians, the quarter turn about z that the
        // renderer test expects on the root.
        Assert.Equal(new[] { 1f, 0, 0, 0, 0, 1.5707964f }, header.Bones[0].value);
        Assert.Equal(new[] { 1f, 1, 1, 1, 1, 1 }, header.Bones[1].scale);

        StudioBodyPart part = Assert.Single(header.BodyParts);
        Assert.Equal("body", part.Name);
        StudioModel model = Assert.Single(part.Models);
        Assert.Equal("model", model.name);
        Assert.Equal(MdlFile.Vertices, Array.ConvertAll(model.Vertices, v => new[] { v.X, v.Y, v.Z }));
        // The first two vertices follow the root bone and the last three follow the child.
        Assert.Equal(new[] { 0, 0, 1, 1, 1 }, model.VerticesBoneIndex);
        Assert.Equal(1f, Assert.Single(model.Normals).Z);
        Assert.Equal(new[] { 0 }, model.NormalsBoneIndex);

        // The strip 0,1,2,3 gives (0,1,2) and (2,1,3): every second strip triangle is flipped.
        // The fan 4,3,2,1 gives (4,3,2) and (4,2,1).
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3, 4, 3, 2, 4, 2, 1 }, Assert.Single(model.Meshes).Triangles);

        StudioSequenceDescription seq = Assert.Single(header.Sequences);
        Assert.Equal(("idle", 30f, 12, 1f, 1), (seq.label, seq.fps, seq.numframes, seq.blendend[1], seq.exitnode));
    }

    [Theory]
    [InlineData(140)]                          // header numbones
    [InlineData(MdlFile.ModelIndex + 80)]      // model numverts
    public void CountPastTheEndOfTheFileIsInvalidData(int countOffset)
    {
        byte[] bytes = MdlFile.Bytes();
        // The 1000 replaces the 32-bit count at that offset, so the items it describes would run
        // past the end of the file.
        BitConverter.GetBytes(1000).CopyTo(bytes, countOffset);

        Assert.Throws<InvalidDataException>(() => Load(bytes));
    }
}
