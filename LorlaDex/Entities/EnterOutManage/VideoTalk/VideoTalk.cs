/*
 * Video-intercom lookups. The manager lists intercom IDs for controllers, park boxes and central
 * charging and payment devices, and resolves a device name from an ID.
 */
using System.Collections.Generic;

namespace LorlaDex.Entities.EnterOutManage.VideoTalk
{
    public interface IVideoTalkIdInfoManager
    {
        List<SpeakIdParam> GetCenterChargeBoxAndPayCastMachine();
        List<SpeakIdParam> GetControllerSpeakIds();
        string GetDeviceNameFromId(string text);
        List<SpeakIdParam> GetDeviceSpeakIds(int value);
        string GetParkBoxProjectNO();
        List<SpeakIdParam> GetParkBoxSpeakIds();
        SpeakParam GetSpeakParam();
    }

    public class SpeakIdParam
    {
        /// <summary> 对讲号（dev_video_talk.DeviceId） </summary>
        public string DeviceId { get; set; }
    }

    public class SpeakParam
    {
    }

}
