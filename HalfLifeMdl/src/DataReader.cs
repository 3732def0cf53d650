using System.IO;
using System.Text;

namespace HalfLifeMdl
{
    /// <summary>
    /// Cursor over the raw file bytes. Each read advances CurrentIndex by the width it consumed.
    /// Multibyte values use BitConverter, so they follow the machine's byte order.
    /// </summary>
    internal class DataReader
    {
        private byte[] _data;

        public int CurrentIndex { get; set; }

        public DataReader(byte[] data)
        {
            _data = data;
        }

        public int ReadInt()
        {
            int value = System.BitConverter.ToInt32(_data, CurrentIndex);
            CurrentIndex += 4;
            return value;
        }

        public short ReadShort()
        {
            short value = System.BitConverter.ToInt16(_data, CurrentIndex);
            CurrentIndex += 2;
            return value;
        }

        public byte ReadByte()
        {
            byte value = _data[CurrentIndex];
            CurrentIndex += 1;
            return value;
        }

        public float ReadFloat()
        {
            float value = System.BitConverter.ToSingle(_data, CurrentIndex);
            CurrentIndex += 4;
            return value;
        }

        /// <summary>
        /// Stops at the first zero byte but always advances the full slot width, so later fields
        /// stay aligned. A string with no zero byte keeps all maxCharacterCount characters.
        /// </summary>
        public string ReadFixedString(int maxCharacterCount)
        {
            int actualLength = 0;
            for (int i = 0; i < maxCharacterCount; i++)
            {
                if (_data[CurrentIndex + i] == 0) 
                    break;

                actualLength++;
            }

            // ASCII decoding turns bytes above 127 into '?'.
            string label = Encoding.ASCII.GetString(_data, CurrentIndex, actualLength);
            CurrentIndex += maxCharacterCount;

            return label;
        }

        /// <summary>
        /// Throws when count records of size bytes from offset do not lie inside the data. A zero
        /// count always passes and negative values throw. The end is computed in long, so offset +
        /// count * size cannot overflow; e.g. count 100000000 with size 112 would wrap in int.
        /// </summary>
        public static void CheckRange(byte[] data, int offset, int count, int size)
        {
            if (count == 0)
                return;

            if (count < 0 || offset < 0 || (long)offset + (long)count * size > data.Length)
                throw new InvalidDataException("Count or offset lies outside the file data.");
        }

        public Vector3 ReadVector3()
        {
            return new Vector3()
            {
                X = ReadFloat(),
                Y = ReadFloat(),
                Z = ReadFloat()
            };
        }
    }
}
