/*
 * Builds a cloud parking discount request: CloudDiscountRequestModel names the car park, channel,
 * mode, minute count, request window, entry time and free-time parameters, and holds a list of
 * CloudDiscountBPCModel entries, each a plate colour and plate number pair. Both classes encode
 * themselves with JsonHelper and decode a non-empty string into a temporary whose members are
 * copied onto this instance; the nested list arrives already built by the outer decode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenneTec.QuateRix;
using NewG3.Framework.Helper;

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 云停车bpc结构
    /// </summary>
    [Serializable]
    [DataContract]
    public class CloudDiscountBPCModel : EntityBase
    {
        /// <summary>
        /// 车牌颜色
        /// </summary>
        [DataMember]
        public string bc { set; get; }

        /// <summary>
        /// 车牌号码
        /// </summary>
        [DataMember]
        public string pc { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<CloudDiscountBPCModel>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer leaves bc and pc unchanged; otherwise both are replaced from the
            // decoded object.
            if (inBuffer != "")
            {
                CloudDiscountBPCModel tmpData = JsonHelper.Decode<CloudDiscountBPCModel>(inBuffer);

                this.bc = tmpData.bc;
                this.pc = tmpData.pc;
            }
        }
    }

    /// <summary>
    /// 停车优惠结构
    /// </summary>
    [Serializable]
    [DataContract]
    public class CloudDiscountRequestModel : EntityBase
    {
        [DataMember]
        public string key { set; get; }

        /// <summary>
        /// bpc属性
        /// </summary>
        [DataMember]
        public List<CloudDiscountBPCModel> bpc { set; get; }

        /// <summary>
        /// 车场号
        /// </summary>
        [DataMember]
        public string cno { set; get; }

        /// <summary>
        /// 自定义车场的控制器通道编码
        /// </summary>
        [DataMember]
        public string channelNo { set; get; }

        /// <summary>
        /// 车场名称
        /// </summary>
        [DataMember]
        public string cname { set; get; }

        /// <summary>
        /// 模式
        /// </summary>
        [DataMember]
        public int mode { set; get; }

        /// <summary>
        /// 分钟数
        /// </summary>
        [DataMember]
        public float mnt { set; get; }

        /// <summary>
        /// 请求开始时间
        /// </summary>
        [DataMember]
        public string bt { set; get; }

        /// <summary>
        /// 请求结束时间
        /// </summary>
        [DataMember]
        public string et { set; get; }

        /// <summary>
        /// 入场时间
        /// </summary>
        [DataMember]
        public string ct { set; get; }

        /// <summary>
        /// 设置免费时间参数
        /// </summary>
        [DataMember]
        public string freeParam { set; get; }

        /// <summary>
        /// 设置免费时段参数
        /// </summary>
        [DataMember]
        public string periodParam { set; get; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = JsonHelper.Encode<CloudDiscountRequestModel>(this);
        }
        public override void UnSerialization(ref string inBuffer)
        {
            // An empty buffer changes nothing; any other buffer replaces all twelve members at
            // once.
            if (inBuffer != "")
            {
                CloudDiscountRequestModel tmpData = JsonHelper.Decode<CloudDiscountRequestModel>(inBuffer);

                this.key = tmpData.key;
                // bpc takes the decoded list by reference and is not replaced with an empty list
                // when the payload has none.
                this.bpc = tmpData.bpc;
                this.cno = tmpData.cno;
                this.channelNo = tmpData.channelNo;
                this.cname = tmpData.cname;
                this.mode = tmpData.mode;
                // mnt is a float, so fractional minutes survive the round trip as far as float
                // precision allows.
                this.mnt = tmpData.mnt;
                // The three times stay strings and are copied without parsing, so their format is
                // whatever the sender used.
                this.bt = tmpData.bt;
                this.et = tmpData.et;
                this.ct = tmpData.ct;
                // Both parameter strings are passed through as received; nothing here interprets
                // their contents.
                this.freeParam = tmpData.freeParam;
                this.periodParam = tmpData.periodParam;
            }
        }
    }
}
