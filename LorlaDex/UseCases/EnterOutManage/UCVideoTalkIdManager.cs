/*
 * Wraps IVideoTalkIdInfoManager to read the talk parameters and IDs of this box, controllers,
 * parking boxes and other devices. The manager is either passed in or, with the parameterless
 * constructor, resolved from EnvironmentInfo.Dependency. Every method checks it for null before
 * calling it. Without a manager, the parameter and list getters return null, and the name and
 * project-number getters return an empty string.
 */
using System.Collections.Generic;

using LorlaDex.Entities.Utility;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.EnterOutManage.VideoTalk;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCVideoTalkIdManager
    {
        private IVideoTalkIdInfoManager m_videoTalkIdManager;

        public UCVideoTalkIdManager(IVideoTalkIdInfoManager videoTalkIdManager)
        {
            m_videoTalkIdManager = videoTalkIdManager;
        }

        /// <summary>
        /// Used where no manager is supplied. If resolution gives null, every getter below returns
        /// its empty result.
        /// </summary>
        public UCVideoTalkIdManager()
        {
            m_videoTalkIdManager = EnvironmentInfo.Dependency.ResolveType<IVideoTalkIdInfoManager>();
        }

        /// <summary>
        /// 获取语音箱的通讯参数
        /// </summary>
        /// <returns></returns>
        public SpeakParam GetBoxSpeakParam()
        {
            // A null result can mean either that there is no manager or that the manager itself
            // returned null.
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetSpeakParam();
            return null;
        }

        /// <summary>
        /// 获取控制器的通讯参数
        /// </summary>
        /// <returns></returns>
        public List<SpeakIdParam> GetControllerSpeakIds()
        {
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetControllerSpeakIds();
            return null;
        }

        /// <summary>
        /// 获取停车宝的通讯参数
        /// </summary>
        /// <returns></returns>
        public List<SpeakIdParam> GetParkBoxSpeakIds()
        {
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetParkBoxSpeakIds();
            return null;
        }

        /// <summary>
        /// 根据设备类型，获取该类型设备的通讯参数
        /// </summary>
        /// <param name="iDeviceType"></param>
        /// <returns></returns>
        public List<SpeakIdParam> GetDeviceSpeakIds(int iDeviceType)
        {
            // The device type number is passed through as is; what each value selects is decided
            // by the manager.
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetDeviceSpeakIds(iDeviceType);
            return null;
        }

        /// <summary>
        /// 获取中心收费箱与自助缴费机的参数集
        /// </summary>
        /// <returns></returns>
        public List<SpeakIdParam> GetCenterChargeBoxAndPayCastMachine()
        {
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetCenterChargeBoxAndPayCastMachine();
            return null;
        }

        /// <summary>
        /// 根据设备Id，获取该设备的名称
        /// </summary>
        /// <param name="strDeviceId"></param>
        /// <returns></returns>
        public string GetDeviceNameFromId(string strDeviceId)
        {
            if (m_videoTalkIdManager != null)
                return m_videoTalkIdManager.GetDeviceNameFromId(strDeviceId);
            // An empty string here cannot be told apart from a device whose name is empty.
            return "";
        }

        /// <summary>
        /// 获取停车宝杆项目编号
        /// </summary>
        /// <returns></returns>
        public string GetParkBoxProjectNO()
        {
            if (m_videoTalkIdManager != null)
              return m_videoTalkIdManager.GetParkBoxProjectNO();
            return "";
        }
    }
}
