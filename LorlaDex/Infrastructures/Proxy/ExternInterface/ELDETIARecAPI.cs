using System;
using System.Runtime.InteropServices;

namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    /// <summary>
    /// 相机SDK相关接口
    /// </summary>
    internal class ELDETIARecAPI
    {
        /// <summary>
        /// Description: 初始化CPR网络库
        /// 2012.8.6  修改
        /// </summary>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_InitNet();

        /// <summary>
        /// Description: 释放CPR网络库
        /// 2012.8.6  修改
        /// </summary>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_ReleaseNet();

        /// <summary>
        /// Description: 登陆相机
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="isToRecognizer">0登陆相机，1登陆识别器</param>
        /// <param name="lpszIP">被登陆设备的IP</param>
        /// <param name="iPort">相机端口号</param>
        /// <param name="lpszUser">用户名</param>
        /// <param name="lpszPsw">密码</param>
        /// <param name="dwLoginID">登陆成功后返回的ID</param>
        /// <param name="dwChannelCount">通道数</param>
        /// <returns>成功为true，失败为false，可使用GetLastError函数获取错误码</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_Login(
            short isToRecognizer,
            IntPtr lpszIP,
            short iPort,
            IntPtr lpszUser,
            IntPtr lpszPsw,
            out Int32 dwLoginID,
            out Int32 dwChannelCount);

        /// <summary>
        /// Description: 退出相机
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">要退出的相机ID</param>
        /// <returns>成功为true，失败为false，可使用GetLastError函数获取错误码</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_Logout(Int32 dwLoginID);

        /// <summary>
        /// Description: 开启相机通道
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定的相机ID</param>
        /// <param name="dwChannelID">指定的相机的通道号?除了通道1，都是抓拍图像</param>
        /// <param name="dwPlayWnd">播放窗口,默认为0</param>
        /// <returns>成功为true，失败为false，可使用GetLastError函数获取错误码</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_OpenChannel(Int32 dwLoginID, Int32 dwChannelID, Int32 dwPlayWnd);

        /// <summary>
        /// Description: 关闭相机通道
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定的相机ID</param>
        /// <param name="dwChannelID">指定的相机的通道号</param>
        /// <param name="dwPlayWnd">播放窗口,默认为0</param>
        /// <returns>成功为true，失败为false，可使用GetLastError函数获取错误码</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_CloseChannel(Int32 dwLoginID, Int32 dwChannelID, Int32 dwPlayWnd);

        /// <summary>
        /// Description: 获取错误信息
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwErrorCode">错误代码</param>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_GetLastError(out Int32 dwErrorCode);

        /// <summary>
        /// Description: 设置回调函数，相机识别后将调用此处设置的回调函数传识别后的数据信息
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="lpFunction">回调方法</param>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetResultNotify(RecognitionResultCB lpFunction);

        /// <summary>
        /// Description: 设置回调函数，相机发现目标后将调用此处设置的回调函数传目标数据信息
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="lpFunction">回调方法</param>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetSenseNotify(SenseNotifyCB lpFunction);

        /// <summary>
        /// Description: 设置回调函数，相机抓拍图像后将调用此处设置的回调函数传抓拍图像数据
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="lpFunction">回调函数</param>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetSnatchPictureNotify(SnatchPictureNotifyCB lpFunction);

        /// <summary>
        /// Description: 获取相机时间
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpDateTime">指定时间结构体</param>
        /// <returns>成功为true，失败为false</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_GetTime(Int32 dwLoginID, ref tagTime lpDateTime);
        /// <summary>
        /// Description: 设置相机时间
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpDateTime">指定的相机时间结构体</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetTime(Int32 dwLoginID, ref tagTime lpDateTime);

        /// <summary>
        /// Description: 获取网络监控参数信息
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpNetwork">指定网络参数结构体</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_GetNetParam(Int32 dwLoginID, ref tagNetwork lpNetwork);
        /// <summary>
        /// Description:设置网络监控参数
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpNetwork">指定网络参数结构体</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetNetParam(Int32 dwLoginID, ref tagNetwork lpNetwork);

        /// <summary>
        /// Description: 设置回调函数，指示监控中心GPRS连接是否存活
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="lpFunction"></param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetNetStateNotify(NetStateNotifyCB lpFunction);
        /// <summary>
        /// Description: 设置码流获取回调函数(设置回调函数，通过回调函数获取视频数据)
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">相机登陆号</param>
        /// <param name="dwChannelID">监视通道</param>
        /// <param name="lpFunction">指向用户数据回调函数的指针</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetNetVideoDataCB(Int32 dwLoginID, Int32 dwChannelID, GetNetVideoDataCB lpFunction);
        /// <summary>
        /// Description: 车辆位置回调函数设置（可根据车辆的位置辅助补光，所以不再提供补光控制函数）
        /// 2012.9.19  修改
        /// </summary>
        /// <param name="lpFunction"> 回调方法指针</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_CarPositionNotify(FoundCarNotifyCB lpFunction);

        /// <summary>
        /// Description: 设置相机图片巡航
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="pArrayHead">图像地址</param>
        /// <param name="nArrayCount">图像数</param>
        /// <param name="enable">是否启动图片巡航，TRUE表示启动，FALSE表示关闭</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_PatrolChannels(
            Int32 dwLoginID,  /*  In  */
            ref Int32 pArrayHead,  /*  In  */
            Int16 nArrayCount, /*  In  */
            Int16 enable);       /*  In  */


        /// <summary>
        /// Description:抓拍图像
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定的相机ID</param>
        /// <param name="dwChannelID">指定的通道号</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SnatchPicture(
            Int32 dwLoginID,  /*  In  */
            Int32 dwChannelID); /*  In  */

        /// <summary>
        /// Description: 设置图像上传模式
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定的相机ID</param>
        /// <param name="iPerview">0、启动实时模式，1、关闭实时模式</param>
        /// <returns>成功为true，失败为false，可使用GetLastError函数获取错误码</returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetUploadMode(
            Int32 dwLoginID,  /*  In  */
            Int16 iPerview);  /*  In  */


        /// <summary>
        /// Description:  获取识别参数
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpNetwork">指定识别参数结构体</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_GetCprParam(Int32 dwLoginID, ref tagCprParam lpNetwork);
        /// <summary>
        /// Description: 设置识别参数
        /// 2012.8.6  修改
        /// </summary>
        /// <param name="dwLoginID">指定相机ID</param>
        /// <param name="lpNetwork">指定识别参数结构体</param>
        /// <returns></returns>
        [DllImport("EldetiaNetAPI.dll")]
        public static extern bool JSSTD_CPR_SetCprParam(Int32 dwLoginID, ref tagCprParam lpNetwork);
    }
}
