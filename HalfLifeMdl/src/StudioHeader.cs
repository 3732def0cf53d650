/*
 * Parses the model's main header and the three record tables it points to. One reader walks the
 * header fields in file order, 244 bytes from startIndex. Each table is then range-checked and
 * filled by handing every record its own offset: the table index plus record size times position.
 * Bones, body parts and sequences are the only tables followed; the other counts and offsets are
 * stored as read. The three arrays stay null until this method runs.
 */
using System.IO;

namespace HalfLifeMdl
{
    public class StudioHeader
    {
        public int id;
        public int version;
        public string name;
        public int length;

        public Vector3 eyeposition;
        public Vector3 min;
        public Vector3 max;
        public Vector3 bbmin;
        public Vector3 bbmax;

        public int flags;

        public int numbones;
        public int boneindex;

        public int numbonecontrollers;
        public int bonecontrollerindex;

        public int numhitboxes;
        public int hitboxindex;

        public int numseq;
        public int seqindex;

        public int numseqgroups;
        public int seqgroupindex;

        public int numtextures;
        public int textureindex;
        public int texturedataindex;

        public int numskinref;
        public int numskinfamilies;
        public int skinindex;

        public int numbodyparts;
        public int bodypartindex;

        public int numattachments;
        public int attachmentindex;

        public int soundtable;
        public int soundindex;
        public int soundgroups;
        public int soundgroupindex;

        public int numtransitions;
        public int transitionindex;

        public StudioBone[] Bones { get; private set; }

        public StudioBodyPart[] BodyParts { get; private set; }

        public StudioSequenceDescription[] Sequences { get; private set; }

        /// <summary>
        /// Offsets read from the header are used as positions in data itself, not relative to
        /// startIndex.
        /// </summary>
        internal void ReadFromByteArray(byte[] data, int startIndex)
        {
            DataReader reader = new DataReader(data);
            reader.CurrentIndex = startIndex;

            id = reader.ReadInt();
            version = reader.ReadInt();
            name = reader.ReadFixedString(64);
            length = reader.ReadInt();

            // Each vector is three floats in X, Y, Z order, 12 bytes, so the five vectors span 60
            // bytes.
            eyeposition = reader.ReadVector3();
            min = reader.ReadVector3();
            max = reader.ReadVector3();
            bbmin = reader.ReadVector3();
            bbmax = reader.ReadVector3();

            flags = reader.ReadInt();

            numbones = reader.ReadInt();
            boneindex = reader.ReadInt();

            numbonecontrollers = reader.ReadInt();
            bonecontrollerindex = reader.ReadInt();

            numhitboxes = reader.ReadInt();
            hitboxindex = reader.ReadInt();

            numseq = reader.ReadInt();
            seqindex = reader.ReadInt();

            numseqgroups = reader.ReadInt();
            seqgroupindex = reader.ReadInt();

            numtextures = reader.ReadInt();
            textureindex = reader.ReadInt();
            texturedataindex = reader.ReadInt();

            numskinref = reader.ReadInt();
            numskinfamilies = reader.ReadInt();
            skinindex = reader.ReadInt();

            numbodyparts = reader.ReadInt();
            bodypartindex = reader.ReadInt();

            numattachments = reader.ReadInt();
            attachmentindex = reader.ReadInt();

            soundtable = reader.ReadInt();
            soundindex = reader.ReadInt();
            soundgroups = reader.ReadInt();
            soundgroupindex = reader.ReadInt();

            numtransitions = reader.ReadInt();
            transitionindex = reader.ReadInt();

            // Checking before allocating makes a negative count throw InvalidDataException before
            // the array is created, and keeps every computed record offset inside the data; a zero
            // count yields an empty array. Example: boneindex 244 with numbones 3 needs 580 bytes
            // and reads records at 244, 356 and 468.
            DataReader.CheckRange(data, boneindex, numbones, StudioBone.SizeOf);
            Bones = new StudioBone[numbones];
            for (int i = 0; i < numbones; i++)
            {
                Bones[i] = new StudioBone();
                // Every record gets a fresh reader, so its offset is computed from the table start
                // rather than carried over from the previous record.
                Bones[i].ReadFromByteArray(data, boneindex + (StudioBone.SizeOf * i));
            }

            DataReader.CheckRange(data, bodypartindex, numbodyparts, StudioBodyPart.SizeOf);
            BodyParts = new StudioBodyPart[numbodyparts];
            for (int i = 0; i < numbodyparts; i++)
            {
                StudioBodyPart bodyPart = new StudioBodyPart();
                // Each body part reads its own models, meshes and triangles here.
                bodyPart.ReadFromByteArray(data, bodypartindex + (StudioBodyPart.SizeOf * i));
                BodyParts[i] = bodyPart;
            }

            // Same check and stepping as for bones, with 176-byte records.
            DataReader.CheckRange(data, seqindex, numseq, StudioSequenceDescription.SizeOf);
            Sequences = new StudioSequenceDescription[numseq];
            for (int i = 0; i < numseq; i++)
            {
                Sequences[i] = new StudioSequenceDescription();
                Sequences[i].ReadFromByteArray(data, seqindex + (StudioSequenceDescription.SizeOf * i));
            }
        }
    }
}
