using System.IO;

namespace HalfLifeMdl
{
    /// <summary>
    /// One 76-byte body part record: 64 name bytes plus three ints. Modelindex is the file offset
    /// of Nummodels consecutive sub-models.
    /// </summary>
    public class StudioBodyPart
    {
        public const int SizeOf = 76;

        public string Name;
        public int Nummodels;
        public int Base;
        public int Modelindex;
        public StudioModel[] Models { get; private set; }

        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            Name = reader.ReadFixedString(64);
            Nummodels = reader.ReadInt();
            Base = reader.ReadInt();
            Modelindex = reader.ReadInt();

            CheckRange(data, Modelindex, Nummodels, StudioModel.SizeOf);
            Models = new StudioModel[Nummodels];
            for (int i = 0; i < Nummodels; i++)
            {
                StudioModel model = new StudioModel();
                model.ReadFromByteArray(data, Modelindex + (StudioModel.SizeOf * i));
                Models[i] = model;
            }
        }

        /// <summary>
        /// Same rule as the other range checks: a zero count always passes, negative values throw,
        /// and the sum is computed in long.
        /// </summary>
        private static void CheckRange(byte[] data, int offset, int count, int size)
        {
            if (count == 0)
                return;

            if (count < 0 || offset < 0 || (long)offset + (long)count * size > data.Length)
                throw new InvalidDataException("Count or offset lies outside the file data.");
        }
    }
}
