using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.EnterOutManage.WebApi;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System;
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
    }

    public class SpeakParam
    {
    }

}
