/*
 * Declares the callback delegates and structs used to exchange data with native recognition code
 * through interop. Strings and image paths reach the callbacks as IntPtr, and callers must marshal
 * them themselves. tagTime, tagTimestamp and tagResultInfo come in by ref. tagCprParam is a
 * fixed-size, byte-packed parameter block. ResultAgentCB and NetStateAgentCB use managed string
 * and uint parameters instead of raw pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    /// <summary>
    /// A delegate instance handed to native code must stay referenced for as long as native code
    /// may call it. Otherwise the garbage collector can collect it while native code still holds
    /// the function pointer.
    /// </summary>
    public delegate void SenseNotifyCB(IntPtr lpszGroupID, Int32 dwLoginID, Int32 dwChannelID,
    Int32 dwSubChannelID, ref tagTime lpDateTime, ref IntPtr lpszImgFile, Int16 bFoundCar, Int32 VideoWnd);

    /// <summary>
    /// lpszImgFile is a ref IntPtr, so native code passes the address of its own pointer.
    /// nImgWidth, nImgHeight and lpTimestamp are also passed by reference rather than copied.
    /// </summary>
    public delegate void RecognitionResultCB(IntPtr lpszGroupID, Int32 dwLoginID, Int32 dwChannelID,
        Int32 dwSubChannelID, Int32 dwColor, Int32 dwRGB_bkClr, Int32 dwRGB_txtClr, Int32 dwTrust, Int32 dwDirection,
        IntPtr lpszPlate, IntPtr lpszBrand, ref tagTime lpDateTime, ref IntPtr lpszImgFile, ref Int16 nImgWidth,
        ref Int16 nImgHeight, ref tagTimestamp lpTimestamp, int VideoWnd);

    public delegate void NetStateNotifyCB(Int32 dwLoginID, Int16 dwState);

    public delegate void FoundCarNotifyCB(IntPtr lpszGroupID, Int32 dwLoginID, Int32 dwChannelID, Int32 dwSubChannelID,
        Int16 sFlag);

    public delegate void SnatchPictureNotifyCB(IntPtr lpszIP, Int32 dwChannelID, Int32 dwFormatID, ref IntPtr lpszImgFile,
        ref Int16 nImgWidth, ref Int16 nImgHeight);

    /// <summary>
    /// pBuffer points to dwBufferSize bytes owned by native code. Copy them out during the call if
    /// they are needed afterwards.
    /// </summary>
    public delegate void GetNetVideoDataCB(IntPtr lpszGroupID, Int32 dwLoginID, Int32 dwChannelID, Int32 dwSubChannelID,
        IntPtr pBuffer, Int32 dwBufferSize, Int16 isReslut, ref tagResultInfo lpResultInfo);

    /// <summary>
    /// Unlike the native-facing callbacks above, this one takes a managed string and uint colors.
    /// No pointer conversion is needed inside it.
    /// </summary>
    public delegate void ResultAgentCB(Int32 dwLoginID, int channel, string text, uint plateBackColor, uint plateTextColor, int steerDirection);

    public delegate void NetStateAgentCB(Int32 dwLoginID, Int16 dwState);

    /// <summary>
    /// CharSet.Unicode affects only string and char fields, and lpszText is an IntPtr. The charset
    /// therefore does not change how this struct marshals.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct tagTimestamp
    {
        public IntPtr lpszText;
        public Int32 dwTextClr;
        public Int32 dwBkClr;
        public Int32 isTransparent;
        public Int32 X;
        public Int32 Y;
    };

    /// <summary>
    /// C# structs default to sequential layout, so this struct and those below it keep their field
    /// order without an explicit attribute.
    /// </summary>
    public struct tagUserInfo
    {
        public IntPtr lpszName;
        public IntPtr lpszPassword;
    };


    public struct tagTime
    {
        public Int32 dwYear;
        public Int32 dwMonth;
        public Int32 dwDay;
        public Int32 dwHour;
        public Int32 dwMinute;
        public Int32 dwSecond;
    };

    public struct tagResultInfo
    {
        public IntPtr lpszText;
        public Int32 RGB_bkClr;
        public Int32 RGB_txtClr;
        public Int32 iTrust;
        /// <summary>
        /// With default packing, dwTime is aligned to 8 bytes. On 64-bit, lpszText (8) plus three
        /// Int32 fields (12) end at offset 20, so 4 bytes of padding put dwTime at 24. On 32-bit,
        /// the same fields end at 16 and no padding is needed.
        /// </summary>
        public Int64 dwTime;
        public Int32 left;
        public Int32 top;
        public Int32 width;
        public Int32 height;
        public Int32 imgWidth;
        public Int32 imgHeight;
    };

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order.
    /// </summary>
    public enum tagNetState
    {
        NET_OFFLINE,
        NET_ONLINE,
        NET_CONNECTING
    }

    public struct tagNetwork
    {
        public Int32 dwIP;
        public Int32 dwMask;
        public Int32 dwGateway;
    };

    public struct myRect
    {
        public Int32 left;
        public Int32 top;
        public Int32 width;
        public Int32 height;
    };
    /***********车牌识别参数***********/
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagCprParam
    {
        /// <summary>
        /// With Pack = 1 there is no padding, so the layout totals 256 bytes. That is 9 Int32 (36),
        /// regRect (16), maskRect 4×16 (64), 14 Int32 (56) and reserved (84). Any field change must
        /// keep this total and order to match the native side.
        /// </summary>
        public Int32 numChannel;				// number of Channel:    1、2、3、4
        public Int32 totalChannel;				// total of Channel:    1、2、4
        public Int32 province;				// number of province:  0 - 默认, 1 - 蒙A, 2 - 陕J, 3 - 蒙B
        public Int32 area;				// number of Recognition Area
        public Int32 regPlateType;			// 识别车牌类型，1 - 蓝牌, 2 - 黄牌, 4 - 白牌, 8 - 黑牌
        public Int32 minPlateWidth;		// 最小车牌宽度, (pixel)
        public Int32 maxPlateWidth;		// 最大车牌宽度, (pixel)
        public Int32 maxVoteCount;			// 识别投票次数   5 – 15
        public Int32 linePosition;			// trigger line Position
        public myRect regRect;				// 识别区域
        /// <summary>
        /// ByValArray with SizeConst 4 means the managed array needs exactly 4 elements before the
        /// struct is marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public myRect[] maskRect;			// 识别屏蔽区域
        public Int32 sigTrigger;			// 信号触发
        public Int32 laterTrigger;			// 滞后触发, 识别提前量
        public Int32 filterByTrajectory; 	// 轨迹过滤
        public Int32 filterByStripe;		// 条纹过滤
        public Int32 enableFlag;			// 启用, 0 - 禁用, 1 - 启用
        public Int32 signal;				// 信号电平, 0 - 低电平, 1 - 高电平
        public Int32 sigMustGrab;			// 手动or强制抓拍,1强制抓拍。
        public Int32 regModel;				// 识别模型, 0 - 手动,1 - 自动。
        public Int32 sameCarFilterTime;	// 相同车辆过滤时间0-3600。
        public Int32 diffCarFilterTime;	// 不同车辆过滤时间0-3600。
        public Int32 flag_1080p;           // 1080p高清模式。
        public Int32 flag_1080_RoadMode;   // 1080p道路模式。
        public Int32 flagStreamMode;       // 码流模式。
        public Int32 diganDelay;           // 地感延迟0-1000ms。
        /// <summary>
        /// Keeping this at 84 bytes preserves the 256-byte total. A field added ahead of it
        /// requires shrinking this array by the same number of bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 84, ArraySubType = UnmanagedType.I1)]
        public byte[] reserved;			// 保留(21*Int32)
    };
}
