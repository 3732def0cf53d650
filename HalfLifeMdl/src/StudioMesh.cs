using System.Collections.Generic;

namespace HalfLifeMdl
{
    /// <summary>
    /// One 20-byte mesh record. Triangles holds vertex indices, three per triangle, into the owning
    /// model's Vertices.
    /// </summary>
    public class StudioMesh
    {
        public const int SizeOf = 20;

        public int numtris;
        public int triindex;
        public int skinref;
        public int numnorms;
        public int normindex;
        public List<int> Triangles { get; private set; }

        public StudioMesh()
        {
            Triangles = new List<int>();
        }

        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            // http://developer.valvesoftware.com/wiki/Studiomdl.exe

            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            numtris = reader.ReadInt();
            triindex = reader.ReadInt();
            skinref = reader.ReadInt();
            numnorms = reader.ReadInt();
            normindex = reader.ReadInt();

            FillTriangles(data);
        }

        /// <summary>
        /// Triangle commands are read until a zero count. The command data has no bounds check, so
        /// a missing terminator ends in an exception from the array access.
        /// </summary>
        private void FillTriangles(byte[] data)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = triindex;

            int numberOfVertices = reader.ReadShort();
            while (numberOfVertices != 0)
            {
                // Number of vertices. If this number is
                // negative then the mesh is rendered as
                // a triangle FAN using the abs of this
                // value. If this value is positive then
                // the triangles are rendered as a triangle
                // strip, normal for arguments sake.

                bool isTriangleFan = false;
                if (numberOfVertices < 0)
                {
                    isTriangleFan = true;
                    numberOfVertices = -numberOfVertices;
                }

                // Read all our vertices and their normals
                int[] verticesInTri = new int[numberOfVertices];
                int i = 0;
                while (numberOfVertices > 0)
                {
                    short vertexIndex = reader.ReadShort();
                    short normalsIndex = reader.ReadShort();
                    // The normal index and the s/t texture coordinates must still be read to move
                    // past each 8-byte vertex entry, even though only the vertex index is kept.
                    short s = reader.ReadShort();
                    short t = reader.ReadShort();

                    verticesInTri[i] = vertexIndex;
                    
                    i++;
                    numberOfVertices--;
                }

                if (isTriangleFan)
                {
                    // Abs the numberOfVertices and do a fan
                    for (int x = 0; x < verticesInTri.Length - 2; ++x)
                    {
                        Triangles.Add(verticesInTri[0]);
                        Triangles.Add(verticesInTri[x + 1]);
                        Triangles.Add(verticesInTri[x + 2]);
                    }
                }
                else
                {
                    // Positive count: triangle strip, every second triangle flipped to keep the winding
                    for (int x = 0; x < verticesInTri.Length - 2; ++x)
                    {
                        Triangles.Add(verticesInTri[x + x % 2]);
                        Triangles.Add(verticesInTri[x + 1 - x % 2]);
                        Triangles.Add(verticesInTri[x+2]);
                    }
                }

                numberOfVertices = reader.ReadShort();
            }
        }
    }
}
