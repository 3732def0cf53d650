/*
 * Reads a 76-byte header: id and version, a 64-byte name that always consumes its full width, and
 * a length.
 */
namespace HalfLifeMdl
{
    public class StudioSequenceHeader
    {
        /// <summary>
        /// 4 plus 4 plus 64 plus 4 bytes.
        /// </summary>
        public const int SizeOf = 76;

        public int id;
        public int version;

        public string name;
        public int length;

        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            id = reader.ReadInt();
            version = reader.ReadInt();
            name = reader.ReadFixedString(64);
            length = reader.ReadInt();
        }
    }
}
