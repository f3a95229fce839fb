/*
 * Nested classes give the shape of an upload result. Root carries the action, errors and Data.
 * Data carries the envelope id and an Addinfo. Addinfo describes the stored file: its name,
 * reference, update time, note, user and the missing-file flag.
 */
using System;

namespace IxroVio.Data.DataInfo
{
    public class UploadImageData
    {

        /// <summary>
        /// The outer UploadImageData has no members of its own and only groups the nested types.
        /// </summary>
        public class Root
        {
            public string action { get; set; }
            public Data data { get; set; }
            public string errors { get; set; }
        }

        public class Data
        {
            public int envelope_id { get; set; }
            public Addinfo addinfo { get; set; }
        }

        public class Addinfo
        {
            public int InfoType { get; set; }
            public int EnvelopeId { get; set; }
            public int Reference { get; set; }
            public string resultFile { get; set; }
            public int Id { get; set; }
            public string FileName { get; set; }
            public DateTime Updated { get; set; }
            public string Note { get; set; }
            public bool FileMissing { get; set; }
            public string ProofStamp { get; set; }
            public int UserId { get; set; }
            public int prec_id { get; set; }
        }


    }
}
