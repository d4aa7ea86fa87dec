/*
 * Holds an enable flag and a strength value for wide dynamic range, and moves them to and from a
 * string through JsonHelper.
 */
using System.Runtime.Serialization;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
	/// <summary>
	/// 宽动态参数
	/// </summary>
	[DataContract]
	[System.Serializable]
	public class comWDRConfig:EntityBase
	{
		#region 属性

		/// <summary>
		/// 使能 0-关闭 1-开启
		/// </summary>
		[DataMember]
		public int enable { get; set; }

		/// <summary>
		/// 强弱 1~128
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
			// Neither value is range-checked, so enable 2 or strength 200 is stored as decoded.
			if (inBuffer != "")
			{
				comWDRConfig tmp = JsonHelper.Decode<comWDRConfig>(inBuffer);
				this.enable = tmp.enable;

				// Strength is copied even when enable is 0, so turning the setting off keeps the
				// last strength.
				this.strength = tmp.strength;
			}
		}
 

	}
}
