/*
 * Decodes one sub-model record, then follows its absolute offsets to fill the vertex, normal and
 * per-entry bone index arrays, and finally the mesh list. Each fill step checks its whole span
 * with CheckRange before allocating, so a bad count or offset throws InvalidDataException rather
 * than reading past the data. Vertices and VerticesBoneIndex both take their length from numverts,
 * and Normals and NormalsBoneIndex both take theirs from numnorms. Meshes are read last, and their
 * triangle lists hold indices into Vertices.
 */
namespace HalfLifeMdl
{
    /// <summary>
    /// One 112-byte sub-model record with its vertices, normals, per-vertex bone indices and
    /// meshes.
    /// </summary>
    public class StudioModel
    {
        public const int SizeOf = 112;

        public string name;
        public int type;
        public float boundingradius;

        public int nummesh;
        public int meshindex;

        public int numverts;
        public int vertinfoindex;
        public int vertindex;
        public int numnorms;
        public int norminfoindex;
        public int normindex;
        public int numgroups;
        public int groupindex;

        public Vector3[] Vertices { get; set; }

        public Vector3[] Normals { get; set; }

        public int[] VerticesBoneIndex { get; set; }

        public int[] NormalsBoneIndex { get; set; }

        public StudioMesh[] Meshes { get; set; }

        /// <summary>
        /// Reads 64 + 12 * 4 = 112 bytes of fixed fields, then follows the offsets into the rest of
        /// the file.
        /// </summary>
        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            // The reads must keep this order and these widths. Each read moves the cursor forward,
            // so a changed read would shift every later field.
            name = reader.ReadFixedString(64);
            type = reader.ReadInt();
            boundingradius = reader.ReadFloat();
            nummesh = reader.ReadInt();
            meshindex = reader.ReadInt();
            numverts = reader.ReadInt();
            vertinfoindex = reader.ReadInt();
            vertindex = reader.ReadInt();
            numnorms = reader.ReadInt();
            norminfoindex = reader.ReadInt();
            normindex = reader.ReadInt();
            numgroups = reader.ReadInt();
            groupindex = reader.ReadInt();

            // Each fill method makes its own reader at an absolute file offset. This reader is not
            // used after the fixed fields, so the call order here does not change what the fill
            // methods read.
            FillVertices(data);
            FillNormals(data);
            // Bone indices are one byte each, so each value lies between 0 and 255; numverts is
            // shared with Vertices, keeping both arrays the same length.
            FillVerticesBoneIndex(data);
            FillNormalsBoneIndex(data);

            // Example: nummesh 3 needs 60 bytes from meshindex inside the data.
            DataReader.CheckRange(data, meshindex, nummesh, StudioMesh.SizeOf);
            Meshes = new StudioMesh[nummesh];
            for (int i = 0; i < nummesh; i++)
            {
                StudioMesh mesh = new StudioMesh();
                // Mesh i starts at meshindex + 20 * i. Each mesh then reads its own triangle
                // commands at its triindex.
                mesh.ReadFromByteArray(data, meshindex + (StudioMesh.SizeOf * i));
                Meshes[i] = mesh;
            }
        }

        /// <summary>
        /// Entry i is the byte at vertinfoindex + i, widened to int.
        /// </summary>
        private void FillVerticesBoneIndex(byte[] data)
        {
            // Size 1 here because each bone index is a single byte.
            DataReader.CheckRange(data, vertinfoindex, numverts, 1);
            VerticesBoneIndex = new int[numverts];

            DataReader reader = new DataReader(data);
            reader.CurrentIndex = vertinfoindex;

            for (int i = 0; i < numverts; i++)
            {
                VerticesBoneIndex[i] = reader.ReadByte();
            }
        }

        /// <summary>
        /// Uses numnorms, so the result has the same length as Normals.
        /// </summary>
        private void FillNormalsBoneIndex(byte[] data)
        {
            DataReader.CheckRange(data, norminfoindex, numnorms, 1);
            NormalsBoneIndex = new int[numnorms];

            DataReader reader = new DataReader(data);
            reader.CurrentIndex = norminfoindex;

            for (int i = 0; i < numnorms; i++)
            {
                NormalsBoneIndex[i] = reader.ReadByte();
            }
        }

        /// <summary>
        /// Example: numverts 10 checks 120 bytes starting at vertindex.
        /// </summary>
        private void FillVertices(byte[] data)
        {
            // Size 12 covers three 4-byte floats per vertex.
            DataReader.CheckRange(data, vertindex, numverts, 12);
            // A zero numverts passes the check and gives an empty array.
            Vertices = new Vector3[numverts];

            DataReader reader = new DataReader(data);
            reader.CurrentIndex = vertindex;

            for (int i = 0; i < numverts; i++)
            {
                Vertices[i] = reader.ReadVector3();
            }
        }

        private void FillNormals(byte[] data)
        {
            // Normals use the same 12-byte, three-float layout as vertices.
            DataReader.CheckRange(data, normindex, numnorms, 12);
            Normals = new Vector3[numnorms];

            DataReader reader = new DataReader(data);
            reader.CurrentIndex = normindex;

            for (int i = 0; i < numnorms; i++)
            {
                Normals[i] = reader.ReadVector3();
            }
        }
    }
}
