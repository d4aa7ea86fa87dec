/*
 * Holds a program's name, version string and compile time as a data contract, with no encode or
 * decode methods of its own.
 */
using NewG3.Framework.Helper;
using System;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    [Serializable]
    [DataContract]
    public class comProgramVersion
    {
        [DataMember]
        public comUtcTime compileTime { get; set; }

        [DataMember]
        public string programName { get; set; }

        [DataMember]
        public string version { get; set; }
    }
}
