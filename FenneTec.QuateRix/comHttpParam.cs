/*
 * Holds the directory paths, server addresses, user name and password used for HTTP transfers, and
 * converts them to and from a string through JsonHelper. SerializationToBinary writes the whole
 * object out as encoded text. UnSerialization reads such text into a temporary instance and copies
 * its eight properties onto this one, so callers keep the same object reference.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// HTTP相关参数对象
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comHttpParam:FenneTec.QuateRix.EntityBase
    {
        [System.Runtime.Serialization.DataMember]
        public string adFileDir { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string downloadServerUrl { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string logDir { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string password { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string photoDir { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string updateDir { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string uploadServerUrl { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string userName { get; set; }
        public override void SerializationToBinary(out string outBuffer)
        {
            // Despite the method name the result is text: whatever JsonHelper.Encode returns for
            // this object goes out through outBuffer.
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every property as it was; null is not equal to "" and so
            // still reaches Decode.
            if (inBuffer != "")
            {
                comHttpParam o = NewG3.Framework.Helper.JsonHelper.Decode<comHttpParam>(inBuffer);
                this.adFileDir = o.adFileDir;
                this.logDir = o.logDir;
                this.password = o.password;
                this.photoDir = o.photoDir;
                this.uploadServerUrl = o.uploadServerUrl;
                this.downloadServerUrl = o.downloadServerUrl;
                this.updateDir = o.updateDir;
                this.userName = o.userName;
            }
        }
    }
}
