using LorlaDex.Entities.EnterOutManage.VideoTalk;
using LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor;
using LorlaDex.Tests.DB;
using LorlaDex.UseCases.EnterOutManage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LorlaDex.Tests.Talk
{
    /// <summary>
    /// 对讲 SDK 在进程里只初始化一次：先记下未初始化时呼叫的结果，再以网关初始化并登记状态回调（SVLANMediaCtrl 替身记到临时文件）
    /// </summary>
    public class TalkSdk
    {
        public readonly string RecordFile = Path.GetTempFileName();
        public readonly EnumSDKTalkStatus TalkBeforeStart;
        public readonly EnumInitSDKStatus Init;
        public readonly EnumInitSDKStatus InitAgain;
        public readonly List<string> Statuses = new List<string>();
        private readonly VIDEO_TALK_STATUS_CB m_cb;

        public TalkSdk()
        {
            Environment.SetEnvironmentVariable("SVLANMEDIACTRL_LOG", RecordFile);
            // Deliberately made before InitTalkSDK. Its result is checked later as SystemError.
            TalkBeforeStart = ZalbeTorSDKTool.StartTalk("1", IntPtr.Zero, 0, true, true);
            Init = ZalbeTorSDKTool.InitTalkSDK("127.0.0.1", 9000, 0);
            // A second init of an already started SDK is expected to return Successed, which
            // differs from the Success of the first call.
            InitAgain = ZalbeTorSDKTool.InitTalkSDK("127.0.0.1", 9000, 0);
            // Kept in a field so the garbage collector cannot reclaim the delegate while the SDK
            // still holds it.
            m_cb = (status, session, device, user) => Statuses.Add(status + " " + device);
            ZalbeTorSDKTool.SDKStatusCallBack(m_cb, IntPtr.Zero);
        }
    }

    [Collection("Dependency")]
    public class TalkTests : IClassFixture<TalkSdk>
    {
        private readonly TalkSdk m_sdk;

        public TalkTests(TalkSdk sdk)
        {
            m_sdk = sdk;
            BoxDatabase.Use();
        }

        [Fact]
        public void TalkToControllerSpeakId_InvitesIt_StatusCallbackReachesTheBox_AndByeEndsIt()
        {
            // A unique id keeps this row apart from others. The row is deleted right after the
            // lookup, before any assert can fail and leave it behind.
            string speakId = BoxDatabase.Unique("T");
            BoxDatabase.Sql(string.Format("INSERT INTO dev_video_talk (DeviceId, DeviceName, DeviceType) VALUES ('{0}', '入口控制机', 1)", speakId));
            List<SpeakIdParam> ids = new UCVideoTalkIdManager().GetControllerSpeakIds();
            BoxDatabase.Sql(string.Format("DELETE FROM dev_video_talk WHERE DeviceId='{0}'", speakId));
            Assert.Contains(speakId, ids.Select(x => x.DeviceId));

            // The status asserts run directly after each call, so the callback must already have
            // run when StartTalk and StopTalk return: 1002 after starting and 1001 after stopping.
            Assert.Equal(EnumSDKTalkStatus.Success, ZalbeTorSDKTool.StartTalk(speakId, IntPtr.Zero, 0, true, true));
            Assert.Contains("1002 " + speakId, m_sdk.Statuses);
            Assert.Equal(EnumSDKTalkStatus.Success, ZalbeTorSDKTool.StopTalk(speakId));
            Assert.Contains("1001 " + speakId, m_sdk.Statuses);
            string[] lines = File.ReadAllLines(m_sdk.RecordFile);
            // The invite line carries further fields after the id, so it is matched by prefix. The
            // bye line must equal "bye <id>" exactly.
            Assert.Contains(lines, l => l.StartsWith("_invite " + speakId + " "));
            Assert.Contains("bye " + speakId, lines);
        }

        [Fact]
        public void TalkResultCodes_SdkNotStarted_Success_DeviceBusy_AndBadId()
        {
            Assert.Equal(EnumSDKTalkStatus.SystemError, m_sdk.TalkBeforeStart);
            Assert.Equal(EnumInitSDKStatus.Success, m_sdk.Init);
            Assert.Equal(EnumInitSDKStatus.Successed, m_sdk.InitAgain);

            // Same id twice: the second start reports Talking. A second stop of an ended talk
            // gives ParaError, and so does an empty id.
            Assert.Equal(EnumSDKTalkStatus.Success, ZalbeTorSDKTool.StartTalk("busy", IntPtr.Zero, 0, true, false));
            Assert.Equal(EnumSDKTalkStatus.Talking, ZalbeTorSDKTool.StartTalk("busy", IntPtr.Zero, 0, true, false));
            Assert.Equal(EnumSDKTalkStatus.Success, ZalbeTorSDKTool.StopTalk("busy"));
            Assert.Equal(EnumSDKTalkStatus.ParaError, ZalbeTorSDKTool.StopTalk("busy"));
            Assert.Equal(EnumSDKTalkStatus.ParaError, ZalbeTorSDKTool.StartTalk("", IntPtr.Zero, 0, true, true));
        }
    }
}
