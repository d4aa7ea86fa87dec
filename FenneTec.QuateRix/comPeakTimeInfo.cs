/*
 * Describes one peak time slot (number, name, daily period, applicable weekdays, affected devices
 * and an add, modify or delete flag) and converts it to and from a string through JsonHelper.
 * UnSerialization copies the six properties of a temporarily decoded instance onto this one.
 */
namespace FenneTec.QuateRix 
{
    /// <summary>
    /// 高峰时段信息
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class comPeakTimeInfo:EntityBase
    {
        /// <summary>
        /// 时间段相关设备id列表.0表示所有设备
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public uint[] deviceIdList { get; set; }

        /// <summary>
        /// 标志 0 新增 1 修改 2 删除
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int flag { get; set; }

        /// <summary>
        /// 时间段名称
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string peakTimeName { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int peakTimeNo { get; set; }

        /// <summary>
        /// 时间段 时间段格式 H:M
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comMinutePeriod periodTime { get; set; }

        /// <summary>
        /// 适用星期 0 每天周一到周日 1区分周一到周日
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public comWeekInfo week { get; set; }

        public override void SerializationToBinary(out string outBuffer)
        {
            outBuffer = NewG3.Framework.Helper.JsonHelper.Encode(this);
        }

        public override void UnSerialization(ref string inBuffer)
        {
            // Empty input leaves the slot unchanged; null still reaches Decode.
            if (inBuffer != "")
            {
                comPeakTimeInfo o = NewG3.Framework.Helper.JsonHelper.Decode<comPeakTimeInfo>(inBuffer);
                this.flag = o.flag;
                this.peakTimeName = o.peakTimeName;
                this.peakTimeNo = o.peakTimeNo;
                // periodTime is a comMinutePeriod assigned by reference, so this slot now holds
                // the decoded object's period.
                this.periodTime = o.periodTime;
                this.week = o.week;
                // Whichever way this check goes, the next assignment makes deviceIdList the
                // decoded object's own array, so a list holding the single entry 0, meaning all
                // devices, is carried over as it is.
                if (this.deviceIdList == null && o.deviceIdList != null)
                {
                    this.deviceIdList = new uint[o.deviceIdList.Length];
                }
                this.deviceIdList = o.deviceIdList;
            }
        }
    }
}
