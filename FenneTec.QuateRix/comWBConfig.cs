/*
 * Holds a single strength value and converts it to and from a string through JsonHelper.
 */
using System.Runtime.Serialization;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
	/// <summary>
	/// 强光抑制(背光补偿配置)
	/// </summary>
	[DataContract]
	[System.Serializable]
	public class comWBConfig:EntityBase
	{
		#region 属性

		/// <summary>
		/// 强弱 1~64
		/// </summary>
		[DataMember]
		public int strength { get; set; }

		#endregion

		public override void SerializationToBinary(out string outBuffer)
		{
			outBuffer = JsonHelper.Encode(this);
		}

		public override void UnSerialization(ref string inBuffer)
		{
			// The 1 to 64 range is not enforced here; a decoded 100 is stored as 100.
			if (inBuffer != "")
			{
				comWBConfig tmp = JsonHelper.Decode<comWBConfig>(inBuffer);
				this.strength = tmp.strength;
			}
		}
 
	}
}
