/*
 * Defines the passage request a device uploads when a credential is presented (comAuthUploadInfo)
 * and the verdict returned for it (comAuthResult). Both carry the card number, card type, brush
 * time, device and door ids and a transaction id, so a result can echo its request's values. Each
 * class encodes itself with JsonHelper.Encode, and its UnSerialization decodes a non-empty string
 * into a temporary instance and copies the members onto this one. The result also carries elevator
 * fields, a nested TemperatureInfo and an access floor list that it never leaves null after
 * decoding a non-empty buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NewG3.Framework.Helper;
using FenneTec.Common;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 人员通行请求。
    /// </summary>
    [Serializable]
    [DataContract]
    public class comAuthUploadInfo : EntityBase
    {
        /// <summary>
        /// 刷卡时间。
        /// </summary>
        [DataMember]
        public DateTime brushTime { get; set; }

        /// <summary>
        /// 卡号。码制格式（0：8Hex，1：10Dec，3：QR，4：PDF417）
        /// </summary>
        [DataMember]
        public string cardNo { get; set; }

        /// <summary>
        /// 卡类型。
        /// </summary>
        [DataMember]
        public enmCredentialType cardType { get; set; }

        /// <summary>
        /// 设备号。
        /// </summary>
        [DataMember]
        public UInt32 deviceId { get; set; }

        /// <summary>
        /// 门号。
        /// </summary>
        [DataMember]
        public UInt32 doorId { get; set; }

        /// <summary>
        /// 交易标识号。全局唯一。
        /// </summary>
        [DataMember]
        public string trascationId { get; set; }

        /// <summary>
        /// authType, custFloorType and the floor fields below have no documentation here;
        /// UnSerialization copies them through unchanged.
        /// </summary>
        [DataMember]
        public int authType { get; set; }

        [DataMember]
        public int custFloorType { get; set; }

        /// <summary>
        /// The floor array is passed along by reference on decoding and is not checked against
        /// startFloor or endFloor here.
        /// </summary>
        [DataMember]
        public int[] floorData { get; set; }

        [DataMember]
        public int startFloor { get; set; }

        [DataMember]
        public int endFloor { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAuthUploadInfo>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves every member as it was; any other buffer is decoded in full.
            if (inBuffer != "")
            {
                comAuthUploadInfo tmpData = JsonHelper.Decode<comAuthUploadInfo>(inBuffer);

                // Members are copied one by one because the method fills this existing instance
                // rather than returning the decoded one.
                this.deviceId = tmpData.deviceId;
                this.doorId = tmpData.doorId;
                this.brushTime = tmpData.brushTime;
                this.cardNo = tmpData.cardNo;
                this.cardType = tmpData.cardType;
                this.trascationId = tmpData.trascationId;
                this.authType = tmpData.authType;

                this.custFloorType = tmpData.custFloorType;
                // floorData takes the decoded array itself, which is null if the payload had none;
                // unlike accessFloors in comAuthResult, it is not replaced with an empty
                // collection.
                this.floorData = tmpData.floorData;
                this.startFloor = tmpData.startFloor;
                this.endFloor = tmpData.endFloor;

            }
        }
    }

    /// <summary>
    /// 人员通行结果。
    /// </summary>
    [Serializable]
    [DataContract]
    public class comAuthResult : EntityBase
    {
        #region 属性

        /// <summary>
        /// 人员No。
        /// </summary>
        [DataMember]
        public string personNo { set; get; }

        /// <summary>
        /// 刷卡时间。
        /// </summary>
        [DataMember]
        public DateTime brushTime { get; set; }

        /// <summary>
        /// 卡号。码制格式（0：8Hex，1：10Dec，3：QR，4：PDF417）
        /// </summary>
        [DataMember]
        public string cardNo { get; set; }

        /// <summary>
        /// 卡类型。
        /// </summary>
        [DataMember]
        public enmCredentialType cardType { get; set; }

        /// <summary>
        /// 关门延时。
        /// </summary>
        [DataMember]
        public int closeOver { get; set; }

        /// <summary>
        /// 设备No。
        /// </summary>
        [DataMember]
        public UInt32 deviceId { get; set; }

        /// <summary>
        /// 门No。
        /// </summary>
        [DataMember]
        public UInt32 doorId { get; set; }

        /// <summary>
        /// 开门延时。
        /// </summary>
        [DataMember]
        public int openDelay { get; set; }

        /// <summary>
        /// 开门次数。
        /// </summary>
        [DataMember]
        public int openTimes { get; set; }

        /// <summary>
        /// 通行判定结果。
        /// </summary>
        [DataMember]
        public int result { get; set; }


        /// <summary>
        /// 电梯交互停靠楼层。
        /// </summary>
        [DataMember]
        public int endfloor { get; set; }

        /// <summary>
        /// 交易标识号。
        /// </summary>
        [DataMember]
        public string trascationId { get; set; }

        /// <summary>
        /// 电梯交互中设备端体温信息，如果体温检测不使用，则无该字段
        /// </summary>
        [DataMember]
        public TemperatureInfo temperatureInfo { get; set; }

        /// <summary>
        /// 电梯交互中的权限楼层
        /// </summary>
        [DataMember]
        public List<int> accessFloors { get; set; }

        /// <summary>
        /// 电梯交互中当前没有下发该设备权限则返回消息
        /// </summary>
        [DataMember]
        public string resultDes { get; set; }

        /// <summary>
        /// 自定义楼层
        /// </summary>
        [DataMember]
        public int custFloorType { get; set; }

        /// <summary>
        /// 电梯交互中的配置信息
        /// </summary>
        [DataMember]
        public string liftAgreementData { get; set; }
        #endregion

        /// <summary>
        /// Encodes the nested temperatureInfo and accessFloors together with the rest in one
        /// string.
        /// </summary>
        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<comAuthResult>(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            if (inBuffer != "")
            {
                comAuthResult tmpData = JsonHelper.Decode<comAuthResult>(inBuffer);

                // result is the passage verdict as a plain int; it is copied as received, with no
                // mapping to an enum here.
                this.result = tmpData.result;
                this.deviceId = tmpData.deviceId;
                this.doorId = tmpData.doorId;
                this.brushTime = tmpData.brushTime;
                this.cardNo = tmpData.cardNo;
                this.cardType = tmpData.cardType;
                this.openTimes = tmpData.openTimes;
                this.openDelay = tmpData.openDelay;
                this.closeOver = tmpData.closeOver;
                this.personNo = tmpData.personNo;
                this.trascationId = tmpData.trascationId;
                // The nested TemperatureInfo comes ready-made from this outer decode; its own
                // UnSerialization is not called here.
                this.temperatureInfo = tmpData.temperatureInfo;
                this.endfloor = tmpData.endfloor;
                this.resultDes = tmpData.resultDes;
                this.custFloorType = tmpData.custFloorType;
                this.liftAgreementData = tmpData.liftAgreementData;
                // A payload with no accessFloors list gets a new empty list, so callers can read
                // accessFloors.Count (0 in that case) without a null check; a present list is kept
                // by reference.
                if (tmpData.accessFloors != null)
                {
                    this.accessFloors = tmpData.accessFloors;
                }
                else
                {
                    this.accessFloors = new List<int>();
                }

            }
        }
    }
}
