/*
 * Decodes one body part record, then each of its sub-models, which go on to read their own
 * vertices, normals and meshes from the same byte array. Sub-models are read in file order, and
 * each one starts StudioModel.SizeOf bytes after the previous one.
 */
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

            // A negative count or a span past the end throws InvalidDataException before the array
            // is allocated; a zero count leaves Models empty.
            DataReader.CheckRange(data, Modelindex, Nummodels, StudioModel.SizeOf);
            Models = new StudioModel[Nummodels];
            for (int i = 0; i < Nummodels; i++)
            {
                StudioModel model = new StudioModel();
                // Example: the third sub-model (i = 2) starts at Modelindex + 224.
                model.ReadFromByteArray(data, Modelindex + (StudioModel.SizeOf * i));
                Models[i] = model;
            }
        }
    }
}
