/*
 * Reads a model file whole and parses its studio header, with the records it points to, from
 * offset zero.
 */
using System.IO;

namespace HalfLifeMdl
{
    public class MDL
    {
        public string FileName { get; private set; }

        public StudioHeader StudioHeader { get; private set; }

        public MDL(string fileName)
        {
            FileName = fileName;
            StudioHeader = new StudioHeader();
        }

        /// <summary>
        /// Before this runs, the header's fields are zero and its arrays null.
        /// </summary>
        public void Load()
        {
            byte[] data = File.ReadAllBytes(FileName);

            StudioHeader.ReadFromByteArray(data, 0);
        }
    }
}
