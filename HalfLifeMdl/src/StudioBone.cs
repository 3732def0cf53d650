/*
 * Holds one bone record, parsed from a fixed 112-byte block: a 32-byte name, parent and flags,
 * then three arrays of six values each.
 */
namespace HalfLifeMdl
{
    public class StudioBone
    {
        /// <summary>
        /// 32 name bytes plus 2 ints (8) plus 18 four-byte values (72) make 112; the header steps
        /// through the bone table by this size.
        /// </summary>
        public const int SizeOf = 112;

        public string name;

        public int parent;
        public int flags;

        public int[] bonecontroller;
        public float[] value;
        public float[] scale;

        public StudioBone()
        {
            bonecontroller = new int[6];
            value = new float[6];
            scale = new float[6];
        }

        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            // Always advances 32 bytes, even when the name ends earlier at a zero byte.
            name = reader.ReadFixedString(32);
            parent = reader.ReadInt();
            flags = reader.ReadInt();

            for (int i = 0; i < 6; i++)
            {
                bonecontroller[i] = reader.ReadInt();
            }

            for (int i = 0; i < 6; i++)
            {
                value[i] = reader.ReadFloat();
            }

            for (int i = 0; i < 6; i++)
            {
                scale[i] = reader.ReadFloat();
            }
        }
    }
}
