/*
 * Holds one animation sequence record, parsed field by field from a fixed 176-byte block. The
 * reader walks the fields in declaration order; index fields such as eventindex, pivotindex and
 * animindex are stored as read and not followed here.
 */
namespace HalfLifeMdl
{
    public class StudioSequenceDescription
    {
        /// <summary>
        /// A 32-byte label, 27 four-byte values (108) and three 12-byte vectors (36) add up to 176;
        /// the header steps through the sequence table by this size.
        /// </summary>
        public const int SizeOf = 176;

        public string label;

        public float fps;
        public int flags;

        public int activity;
        public int actweight;

        public int numevents;
        public int eventindex;

        public int numframes;

        public int numpivots;
        public int pivotindex;

        public int motiontype;
        public int motionbone;
        public Vector3 linearmovement;
        public int automoveposindex;
        public int automoveangleindex;

        public Vector3 bbmin;
        public Vector3 bbmax;

        public int numblends;
        public int animindex;
        public int[] blendtype;
        public float[] blendstart;
        public float[] blendend;
        public int blendparent;

        public int seqgroup;

        public int entrynode;
        public int exitnode;
        public int nodeflags;

        public int nextseq;

        /// <summary>
        /// The blend arrays are sized here because the reader fills exactly two entries of each.
        /// </summary>
        public StudioSequenceDescription()
        {
            blendtype = new int[2];
            blendstart = new float[2];
            blendend = new float[2];
        }

        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            // Consumes 32 bytes whatever the label length, so fps always starts 32 bytes in.
            label = reader.ReadFixedString(32);
            fps = reader.ReadFloat();
            flags = reader.ReadInt();
            activity = reader.ReadInt();
            actweight = reader.ReadInt();
            numevents = reader.ReadInt();
            eventindex = reader.ReadInt();
            numframes = reader.ReadInt();
            numpivots = reader.ReadInt();
            pivotindex = reader.ReadInt();
            motiontype = reader.ReadInt();
            motionbone = reader.ReadInt();
            linearmovement = reader.ReadVector3();
            automoveposindex = reader.ReadInt();
            automoveangleindex = reader.ReadInt();
            bbmin = reader.ReadVector3();
            bbmax = reader.ReadVector3();
            numblends = reader.ReadInt();
            animindex = reader.ReadInt();
            // The two blend slots are stored as pairs: both types, then both starts, then both
            // ends, not grouped per slot.
            blendtype[0] = reader.ReadInt();
            blendtype[1] = reader.ReadInt();
            blendstart[0] = reader.ReadFloat();
            blendstart[1] = reader.ReadFloat();
            blendend[0] = reader.ReadFloat();
            blendend[1] = reader.ReadFloat();
            blendparent = reader.ReadInt();
            seqgroup = reader.ReadInt();
            entrynode = reader.ReadInt();
            exitnode = reader.ReadInt();
            nodeflags = reader.ReadInt();
            // This last field ends exactly at startIndex plus 176.
            nextseq = reader.ReadInt();
        }
    }
}
