namespace ValbeNex.Entities.Model
{
    /// <summary>
    /// 设备类型说明
    /// </summary>
    public class ConstantHelper
    {
        /// <summary>
        /// All members are static, so an instance made here holds nothing. Codes are strings with
        /// leading zeros: parsing "0201" to int gives 201 and loses the width, and "03" becomes 3.
        /// These codes are numbered apart from EnumCustomeDeviceType; the gate is "0202" here but
        /// ParkGate is 4 there. FORMATEDATE prints 24-hour time, so 2 pm shows as 14.
        /// </summary>
        public ConstantHelper() { }
        /// <summary>
        /// 时间格式
        /// </summary>
        public static string FORMATEDATE = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// 通用
        /// </summary>
        public static string EquipmentType0 = "0";
        /// <summary>
        /// 停车管理控制器
        /// </summary>
        public static string EquipmentType0201 = "0201";
        /// <summary>
        /// 道闸
        /// </summary>
        public static string EquipmentType0202 = "0202";
        /// <summary>
        /// 停车关联控制器
        /// </summary>
        public static string EquipmentType0203 = "0203";
        /// <summary>
        /// 出口显示屏
        /// </summary>
        public static string EquipmentType0204 = "0204";
        /// <summary>
        /// 发卡机
        /// </summary>
        public static string EquipmentType0205 = "0205";
        /// <summary>
        /// 人工窗口设备
        /// </summary>
        public static string EquipmentType0206 = "0206";
        /// <summary>
        /// 二维码识别器
        /// </summary>
        public static string EquipmentType0207 = "0207";
        /// <summary>
        /// 停车收费展示屏设备
        /// </summary>
        public static string EquipmentType0220 = "0220";
        /// <summary>
        /// 门禁盒子
        /// </summary>
        public static string EquipmentType03 = "03";
        /// <summary>
        /// 高拍仪
        /// </summary>
        public static string EquipmentType0701 = "0701";
        /// <summary>
        /// 身份识别仪
        /// </summary>
        public static string EquipmentType0702 = "0702";
        /// <summary>
        /// 收费机
        /// </summary>
        public static string EquipmentType0301 = "0301";
        /// <summary>
        /// 扫码枪
        /// </summary>
        public static string EquipmentType0302 = "0302";
        /// <summary>
        /// 停车盒子
        /// </summary>
        public static string EquipmentType7777 = "7777";
        /// <summary>
        /// 收费盒子
        /// </summary>
        public static string EquipmentType8888 = "8888";
        /// <summary>
        /// 云端
        /// </summary>
        public static string EquipmentType9999 = "9999";
        /// <summary>
        /// 一体机
        /// </summary>
        public static string EquipmentType1111 = "1111";
        /// <summary>
        /// 云调度屏
        /// </summary>
        public static string EquipmentType0209 = "0209";
        /// <summary>
        /// 云直摄屏或出口显示屏
        /// </summary>
        public static string EquipmentType0210 = "0210";
        /// <summary>
        /// 集合盒子
        /// </summary>
        public static string EquipmentType6666 = "6666";
    }
}
