using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Infrastructures.Plugins.Screen;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace LorlaDex.Tests.Screen
{
    /// <summary>
    /// 每个屏插件经它自己的 Open / Show / Close 对着它的替身：网络屏与串口屏对着 led 角色，用 DLL 的屏对着 stubs/native 的替身
    /// </summary>
    public class ScreenPluginTests : IClassFixture<ScreenPluginTests.Device>
    {
        public class Device : LedStandIn
        {
            public Device() : base("127.0.0.5")
            {
            }
        }

        /// <summary>
        /// Shared two-row input: row 1 goes to the first RowParams entry and row 2 to the second.
        /// </summary>
        private static readonly List<string> Rows = new List<string> { "京A12345", "欢迎光临" };

        private readonly Device m_device;

        public ScreenPluginTests(Device device)
        {
            m_device = device;
        }

        [Fact]
        public void Led1180NetSendsEachRowAsATextFrameToTheCardAndClearsItOnClose()
        {
            Led1180Net led = new Led1180Net { Params = new Led1180NetParams { COMIP = "127.0.0.5" } };
            led.RowParams.Add(new Led1180NetRowParams { AreaY = 0, AreaWidth = 128 });
            led.RowParams.Add(new Led1180NetRowParams { AreaY = 16, AreaWidth = 128 });
            led.Open();
            led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();

            // The output is captured only after row 2 arrives. Row 1 and the clear frame come
            // earlier, so the snapshot holds all three.
            Assert.True(m_device.Process.WaitFor("1180Net 行2"), m_device.Process.Output);
            string output = m_device.Process.Output;
            // Row 1 is compared with its full frame bytes, not just its text.
            Assert.True(output.Contains("1180Net 行1 x=0 y=0 宽=128 高=16 特效=1 速度=9 长度对：京A12345 [AA 55 FF FF 43 00 00 00 41 02 19 04 02 00 01 00 0C 01 00 0D 01 01 "
                + "0E 01 00 09 01 00 10 08 00 00 00 00 80 00 10 00 14 03 01 09 01 11 0A 00 01 00 00 00 10 07 00 10 00 12 06 01 00 00 00 00 04 13 08 BE A9 41 31 32 33 34 35]"), output);
            Assert.Contains("1180Net 行2 x=0 y=16 宽=128 高=16 特效=1 速度=9 长度对：欢迎光临", output);
            Assert.True(m_device.Process.WaitFor("1180Net 清屏"));
            // Both IndexOf calls use the same snapshot: the clear frame must appear before row 1.
            Assert.True(output.IndexOf("1180Net 清屏") < output.IndexOf("1180Net 行1"), "行数变了先清屏");
        }

        [Fact]
        public void Led1159BSendsTheCountInBcdWithItsChecksumAndShowsAgainWhenReopened()
        {
            // A new instance on COM1 each pass, so every Show follows an earlier Open and Close on
            // the same port.
            for (int i = 0; i < 3; i++)
            {
                Led1159B led = new Led1159B { Params = new Led1159BParams { COMIP = m_device.Port("COM1"), MacNO = 1, Direction = enumArrowType.Down } };
                led.Open();
                led.Show(new List<string> { new[] { "1234", "56", "-3" }[i] }, enumShowType.Enter, enumSpecifiedCondition.Temp);
                led.Close();
            }
            Assert.True(m_device.Process.WaitFor("剩余车位 0000"), m_device.Process.Output);
            Assert.Contains("剩余车位 0056", m_device.Process.Output);
            Assert.Contains("1159B 机号1 箭头下 剩余车位 1234 校验对 [AA 01 02 B4 00 00 12 34 90]", m_device.Process.Output);
        }

        [Fact]
        public void LedDED533SendsTheLastThreeDigitsAndShowsAgainWhenReopened()
        {
            // Two passes on COM2: 1234 shows only its last three digits, 234, and -5 shows 000.
            for (int i = 0; i < 2; i++)
            {
                LedDED533 led = new LedDED533 { Params = new LedDED533Params { COMIP = m_device.Port("COM2") } };
                led.Open();
                led.Show(new List<string> { i == 0 ? "1234" : "-5" }, enumShowType.Enter, enumSpecifiedCondition.Temp);
                led.Close();
            }
            Assert.True(m_device.Process.WaitFor("显示 000"), m_device.Process.Output);
            Assert.Contains("DED533 地址31 显示 234 [00 31 31 31 32 33 31 31 31 31 31 32 33 34 0D]", m_device.Process.Output);
        }

        [Fact]
        public void LedDED533OnASharedPortKeepsShowingWhenTheOtherScreenCloses()
        {
            // first keeps its default address and second uses address 32, both on COM2.
            LedDED533 first = new LedDED533 { Params = new LedDED533Params { COMIP = m_device.Port("COM2") } };
            LedDED533 second = new LedDED533 { Params = new LedDED533Params { COMIP = m_device.Port("COM2"), MacNO = "32" } };
            first.Open();
            second.Open();
            // Closing first must leave the shared port open for second.
            first.Close();
            second.Show(new List<string> { "78" }, enumShowType.Enter, enumSpecifiedCondition.Temp);
            second.Close();
            // 78 is padded to three digits, 078.
            Assert.True(m_device.Process.WaitFor("DED533 地址32 显示 078"), m_device.Process.Output);
        }

        [Fact]
        public void LedZTOpensItsUdpCardAndSendsEachRowToItsAddress()
        {
            string log = m_device.NewNativeLog();
            LedZT led = new LedZT { Params = new LedZTParams { COMIP = "127.0.0.6" } };
            // Row 1 sets only its effect and row 2 only its colour. The log shows address 1 with
            // effect 1 and colour 0, and address 2 with effect 11 and colour 1, with every other
            // field at its default.
            led.RowParams.Add(new LedZTRowParams { Stunt = enumShowTextZT.Left });
            led.RowParams.Add(new LedZTRowParams { Color = enumColorZT.Green });
            led.Open();
            led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();

            // Exactly three lines: Open makes the UDP connection, Show sends one call per row with
            // the address equal to row index plus one, and Close logs nothing.
            Assert.Equal(new[]
            {
                "SS_Open_Udp ip=127.0.0.6 port=1024 delay=8",
                "SMC_Send_TP_Flash address=1 effect=1 speed=3 delay=0 color=0 playTime=0 proto=0 text=京A12345",
                "SMC_Send_TP_Flash address=2 effect=11 speed=3 delay=0 color=1 playTime=0 proto=0 text=欢迎光临"
            }, File.ReadAllLines(log));
        }

        [Fact]
        public void Led5E2ShowsTheRowsInDynamicAreasOfItsScreen()
        {
            string log = m_device.NewNativeLog();
            // With default params the log shows screen 1, 128x64, on COM1 at 57600.
            Led5E2 led = new Led5E2 { Params = new Led5E2Params() };
            led.RowParams.Add(new Led5E2RowParams());
            led.RowParams.Add(new Led5E2RowParams { AreaY = 16 });
            // Initialize comes before Open and Uninitialize comes last, matching the order the log
            // assertions require.
            led.Initialize();
            led.Open();
            // 动态区发送时屏一直忙：算没显示，同样的行下次再发
            Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_SendDynamicAreasInfoCommand", "254");
            try
            {
                Assert.ThrowsAny<Exception>(() => led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_SendDynamicAreasInfoCommand", null);
            }
            // The failed Show does not count as shown, so the same rows are added again. That is
            // why the area 1 text appears twice below.
            led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();
            led.Uninitialize();

            string calls = File.ReadAllText(log);
            Assert.Equal(2, Regex.Matches(calls, "AddScreenDynamicAreaText screen=1 area=1 text=欢迎光临").Count);
            Assert.StartsWith("Initialize\nAddScreen_Dynamic type=596 screen=1 mode=0 128x64 color=1 pixel=2 com=COM1 baud=57600", calls);
            Assert.Contains("AddScreenDynamicArea screen=1 area=1 x=0 y=16 w=128 h=16\nAddScreenDynamicAreaText screen=1 area=1 text=欢迎光临 font=宋体 size=12 color=255", calls);
            // Area 0 and area 1 are each sent, then the screen is deleted and the library
            // uninitialised.
            Assert.Contains("SendDynamicAreasInfoCommand screen=1 areas=0\nSendDynamicAreasInfoCommand screen=1 areas=1\nDeleteScreen_Dynamic screen=1\nUninitialize", calls);
        }

        [Fact]
        public void Led5E2ShowsTheRowsThatHaveRowParamsAndStopsItsGprsServerWhenTheLastScreenOnItCloses()
        {
            string log = m_device.NewNativeLog();
            // 两块屏经同一台 GPRS 服务（TransportType 1）
            Led5E2 first = new Led5E2 { Params = JsonConvert.DeserializeObject<Led5E2Params>("{TransportType:1,COMIP:'127.0.0.5'}") };
            Led5E2 second = new Led5E2 { Params = JsonConvert.DeserializeObject<Led5E2Params>("{TransportType:1,COMIP:'127.0.0.5',ScreenNo:2}") };
            // Only first gets a row. second has none and is opened without its own Initialize.
            first.RowParams.Add(new Led5E2RowParams());
            first.Initialize();
            first.Open();
            second.Open();
            first.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            first.Close();
            // Closing one of two screens on the server must not stop it.
            Assert.DoesNotContain("StopServer", File.ReadAllText(log));
            second.Close();
            first.Uninitialize();

            string calls = File.ReadAllText(log);
            // first has one RowParams entry, so only the first row is added, to area 0.
            Assert.Contains("AddScreenDynamicAreaText screen=1 area=0 text=京A12345", calls);
            // StopServer runs only after both screens are deleted, just before Uninitialize.
            Assert.Contains("SendDynamicAreasInfoCommand screen=1 areas=0\nDeleteScreen_Dynamic screen=1\nDeleteScreen_Dynamic screen=2\nStopServer mode=1\nUninitialize", calls);
        }

        [Fact]
        public void LedBX6E1XPAddsItsNetworkScreenAndATextAreaPerRow()
        {
            string log = m_device.NewNativeLog();
            LedBX6E1XP led = new LedBX6E1XP { Params = new LedBX6E1XPParams { COMIP = "127.0.0.7" } };
            led.RowParams.Add(new LedBX6E1XPRowParams());
            led.RowParams.Add(new LedBX6E1XPRowParams { AreaY = 16 });
            led.Initialize();
            led.Open();
            led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();

            // Each row becomes its own program with one text area: row 1 at y=0 and row 2 at y=16,
            // both 128x16, sent to port 5005.
            Assert.Equal(new[]
            {
                "Initialize",
                "AddScreen mode=2 com=127.0.0.7 ip=127.0.0.7 port=5005",
                "AddScreenProgram program=0 x=0 y=0 w=128 h=16",
                "AddScreenProgramAreaText program=0 ip=127.0.0.7 port=5005 text=京A12345 font=宋体 size=12 color=255 x=0 y=0 w=128 h=16",
                "AddScreenProgram program=1 x=0 y=16 w=128 h=16",
                "AddScreenProgramAreaText program=1 ip=127.0.0.7 port=5005 text=欢迎光临 font=宋体 size=12 color=255 x=0 y=16 w=128 h=16"
            }, File.ReadAllLines(log));
        }

        [Fact]
        public void LedBX6E1XPTellsAnAreaThatFailedAndSendsTheSameRowsNextTime()
        {
            string log = m_device.NewNativeLog();
            // led uses SendMode 1 with one Out row. text is a second screen on another address
            // with a single default row, opened without its own Initialize.
            LedBX6E1XP led = new LedBX6E1XP { Params = new LedBX6E1XPParams { COMIP = "127.0.0.7", SendMode = 1 } };
            led.RowParams.Add(new LedBX6E1XPRowParams { ShowType = enumShowType.Out });
            LedBX6E1XP text = new LedBX6E1XP { Params = new LedBX6E1XPParams { COMIP = "127.0.0.8" } };
            text.RowParams.Add(new LedBX6E1XPRowParams());
            led.Initialize();
            led.Open();
            text.Open();
            // Showing Enter on a screen whose only row is Out throws ArgumentOutOfRangeException.
            Assert.ThrowsAny<ArgumentOutOfRangeException>(() => led.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp));
            // 卡对图片区、文字区答错误码
            Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_AddScreenProgramAreaPic", "1");
            Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_AddScreenProgramAreaText", "1");
            try
            {
                // While the stubs fail, the picture area on led and the text area on text both
                // make Show throw.
                Assert.ThrowsAny<Exception>(() => led.Show(Rows, enumShowType.Out, enumSpecifiedCondition.Temp));
                Assert.ThrowsAny<Exception>(() => text.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_AddScreenProgramAreaPic", null);
                Environment.SetEnvironmentVariable("LORLADEX_LED_ERROR_AddScreenProgramAreaText", null);
            }
            // After the variables are cleared the same calls succeed. Each area call therefore
            // appears twice in the log, once failed and once accepted.
            led.Show(Rows, enumShowType.Out, enumSpecifiedCondition.Temp);
            text.Show(Rows, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();
            text.Close();
            led.Uninitialize();

            string calls = File.ReadAllText(log);
            // With SendMode 1, led's Out row goes out as a picture area with a file, not as text.
            Assert.Equal(2, Regex.Matches(calls, "AddScreenProgramAreaPic program=0 ip=127.0.0.7 port=5005 file=").Count);
            Assert.Equal(2, Regex.Matches(calls, "AddScreenProgramAreaText program=0 ip=127.0.0.8 port=5005 text=京A12345").Count);
        }

        [Fact]
        public void LedXP110SetsUpItsDisplayOnOpenAndSendsTheFreePlacesInBcd()
        {
            string log = m_device.NewNativeLog();
            // Default params give COM 1 at 4800 baud and machine 1 in the log.
            LedXP110 led = new LedXP110 { Params = new LedXP110Params() };
            // Open already initialises the port, reads the machine number, and sets the time, the
            // prompt text and the display style before any Show.
            led.Open();
            led.Show(new List<string> { "1234" }, enumShowType.Enter, enumSpecifiedCondition.Temp);
            led.Close();

            string calls = File.ReadAllText(log);
            Assert.StartsWith("_InitPort com=1 baud=4800\nLED_GetMacNO com=1\nLED_SetTime model=0 com=1 mac=1", calls);
            Assert.Contains("LED_SetFreePlacesTips model=0 com=1 mac=1 text=剩余车位\nLED_SetDisplayStyle model=0 com=1 mac=1 mode=1", calls);
            // 1234 reaches LED_SetFreePlaces as data 12 34, right after the display-contents call,
            // and Close ends with _ClosePort.
            Assert.EndsWith("LED_SetDisplayContents model=0 com=1 mac=1 data=40 01 00 00\nLED_SetFreePlaces model=0 com=1 mac=1 data=12 34\n_ClosePort com=1\n", calls);
        }
    }
}
