/*
 * Bundles what recognition reported about one vehicle. It covers the plate number, the plate
 * colours and plate type, brand and sub-brand, body colour, logo and model, and most of these come
 * with a confidence score. It also holds a list of further plate entries. It is the nested vehicle
 * record inside comBizNodeInfo. SerializationToBinary encodes it whole through JsonHelper.
 * UnSerialization decodes into a temporary and copies all seventeen properties back, so an
 * existing instance can be refreshed in place.
 */
using NewG3.Framework.Helper;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenneTec.QuateRix
{
    /// <summary> 车辆信息
    /// </summary>
    [DataContract]
    [System.Serializable]
    public class comVehicleInfo : EntityBase
    {
        /// <summary>
        /// 主品牌
        /// </summary>
        [DataMember]
        public int mainModel { get; set; }

        /// <summary>
        /// 主品牌识别可信度
        /// </summary>
        [DataMember]
        public int mainModelTrust { get; set; }

        /// <summary>
        /// 车牌背景颜色
        /// </summary>
        [DataMember]
        public int plateBackColor { get; set; }

        /// <summary>
        /// 车牌颜色
        /// </summary>
        [DataMember]
        public enmPlateColor plateColor { get; set; }

        /// <summary>
        /// 号牌号码(汉字字母符)
        /// </summary>
        [DataMember]
        public string plateNo { get; set; }

        /// <summary>
        /// 号牌可信度：0-100
        /// </summary>
        [DataMember]
        public int plateNoTrust { get; set; }

        /// <summary>
        /// 车牌字颜色
        /// </summary>
        [DataMember]
        public int plateWordColor { get; set; }

        /// <summary>
        /// 子品牌
        /// </summary>
        [DataMember]
        public int subModel { get; set; }

        /// <summary>
        /// 子品牌识别可信度
        /// </summary>
        [DataMember]
        public int subModelTrust { get; set; }

        /// <summary>
        /// 车身颜色
        /// </summary>
        [DataMember]
        public string vehicleColor { get; set; }

        /// <summary>
        /// 车身颜色识别可信度
        /// </summary>
        [DataMember]
        public int vehicleColorTrust { get; set; }

        /// <summary>
        /// 车标
        /// </summary>
        [DataMember]
        public string vehicleLogo { get; set; }

        /// <summary>
        /// 车标识别可信度
        /// </summary>
        [DataMember]
        public int vehicleLogoTrust { get; set; }

        /// <summary>
        /// 车型
        /// </summary>
        [DataMember]
        public string vehicleModel { get; set; }

        /// <summary>
        /// 车型识别可信度：0-100
        /// </summary>
        [DataMember]
        public int vehicleModelTrust { get; set; }

		/// <summary>
		/// A list of comPlateInfo entries kept alongside the single plateNo above; this class does
		/// not keep the two in step.
		/// </summary>
		[DataMember]
		public List<comPlateInfo> plateList { get; set; }

		/// <summary>
		/// Plate type is a bare integer, separate from the plateColor enum and the colour integers.
		/// </summary>
		[DataMember]
		public int plateType { get; set; }	
        #region 实现抽象方法
        public override void SerializationToBinary(out string outBuffer)
        {
            // The plate list and every score are encoded together into one string.
            outBuffer = JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
			// An empty buffer leaves all recognition results as they are.
			if (inBuffer != "")
			{
				comVehicleInfo tmp = JsonHelper.Decode<comVehicleInfo>(inBuffer);
				// Values are copied as decoded. Confidence scores are not clamped, so a decoded
				// 150 stays 150.
				this.mainModel = tmp.mainModel;
				this.mainModelTrust = tmp.mainModelTrust;
				this.plateBackColor = tmp.plateBackColor;
				this.plateColor = tmp.plateColor;
				this.plateNo = tmp.plateNo;
				this.plateNoTrust = tmp.plateNoTrust;
				this.plateWordColor = tmp.plateWordColor;
				this.subModel = tmp.subModel;
				this.subModelTrust = tmp.subModelTrust;
				this.vehicleColor = tmp.vehicleColor;
				this.vehicleColorTrust = tmp.vehicleColorTrust;
				this.vehicleLogo = tmp.vehicleLogo;
				this.vehicleLogoTrust = tmp.vehicleLogoTrust;
				this.vehicleModel = tmp.vehicleModel;
				this.vehicleModelTrust = tmp.vehicleModelTrust;
				// The plate list is taken by reference from the decoded temporary, and no element
				// is cloned.
				this.plateList = tmp.plateList;
				this.plateType = tmp.plateType;
			}
        }
        #endregion
    }
}
