/*
 * Tests UCDisplayAndSound with a mocked controller proxy and a data manager mock that holds two
 * configured texts. Every Sound call records the data it was given, so each test reads exactly
 * what is sent to the lane. Entry and exit prompts fill placeholders in the configured text with
 * the plate and the amount. When no text is configured, the charge still reaches the lane through
 * NotifyAccountReceivableInfo.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Screen;
using LorlaDex.Entities.Maintainance;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Maintainance;
using Moq;
using System;
using System.Collections.Generic;
using Xunit;

namespace LorlaDex.Tests.Domain
{
    public class DisplayAndSoundTests
    {
        /// <summary>
        /// The data passed to each Sound call, in call order.
        /// </summary>
        private readonly List<DisplayAndSoundData> m_sent = new List<DisplayAndSoundData>();

        private readonly Mock<IParkingControllerProxy> m_proxy = new Mock<IParkingControllerProxy>();

        private readonly UCDisplayAndSound m_sound;

        private readonly ParkingController m_lane = new ParkingController { ID = 1, IP = "127.0.0.2", Name = "入口" };

        public DisplayAndSoundTests()
        {
            Mock<IDisplayAndSoundDataManager> data = new Mock<IDisplayAndSoundDataManager>();
            // Two configured entries: one for NoVacancy and one for 请缴费.
            data.Setup(d => d.GetAllBasicData(It.IsAny<bool>())).Returns(new List<DisplayAndSoundData>
            {
                Configured(EnumSound.NoVacancy, "{15}车位已满", "车位已满"),
                Configured(EnumSound.请缴费, "{15}请缴费{4}元", "请缴费")
            });
            data.Setup(d => d.GetAllExtendCard()).Returns(new List<OfflineDisplayAndSoundDataExtendCard>());
            m_proxy.Setup(p => p.Sound(It.IsAny<ParkingController>(), It.IsAny<DisplayAndSoundData>()))
                .Callback<ParkingController, DisplayAndSoundData>((c, d) => m_sent.Add(d)).Returns(true);
            // Both LED screen manager arguments are null; these tests check only what reaches the
            // proxy.
            m_sound = new UCDisplayAndSound(m_proxy.Object, new UCDisplayAndSoundData(data.Object, new Mock<ISetMealManager>().Object), new LedScreenManager(null, null));
        }

        /// <summary>
        /// Builds an entry that shows the same text on LED line one and on the custom LCD.
        /// </summary>
        private static DisplayAndSoundData Configured(EnumSound id, string sound, string led)
        {
            return new DisplayAndSoundData { ChangingId = id, Sound = sound, Led1DisplayData = led, CustomLcdDisplayData = new CustomLcdDisplayData { Text = led } };
        }

        [Fact]
        public void EntryPromptIsTheConfiguredTextForItsSoundWithThePlateFilledIn()
        {
            m_sound.SoundSimpleIn(EnumSound.NoVacancy, new VehiclePassInfo { Controller = m_lane, Vehicle = new Vehicle { Plate = "京A12345" }, EventTime = DateTime.Now });

            DisplayAndSoundData sent = Assert.Single(m_sent);
            // The {15} placeholder becomes [h1][n1] followed by the plate, and the rest of the
            // configured text follows unchanged.
            Assert.Equal("[h1][n1]京A12345车位已满", sent.Sound);
            Assert.Equal("车位已满", sent.Led1DisplayData);
            Assert.Contains("京A12345", sent.LcdDisplayData.CarNum);
        }

        [Fact]
        public void ExitChargeSaysTheAmountDueAndFallsBackToTheBareAmountWithoutConfiguredText()
        {
            OutInfo outInfo = new OutInfo
            {
                ParkingController = m_lane, Plate = "京A12345", OutTime = DateTime.Now,
                EnterInfo = new EnterInfo { EnterTime = DateTime.Now.AddHours(-2) },
                Bill = new Bill { Fees = 15.00m, AccountReceivable = 15.00m }
            };
            m_sound.SoundCharge(outInfo);
            // {15} gives [h1][n1] and the plate as before, and {4} becomes [n2] followed by the
            // receivable amount with two decimals (15.00).
            Assert.Equal("[h1][n1]京A12345请缴费[n2]15.00元", Assert.Single(m_sent).Sound);

            Mock<IDisplayAndSoundDataManager> empty = new Mock<IDisplayAndSoundDataManager>();
            empty.Setup(d => d.GetAllBasicData(It.IsAny<bool>())).Returns(new List<DisplayAndSoundData>());
            // A second instance with no configured texts shares m_proxy, so the Verify below sees
            // the call it makes.
            new UCDisplayAndSound(m_proxy.Object, new UCDisplayAndSoundData(empty.Object, new Mock<ISetMealManager>().Object), new LedScreenManager(null, null)).SoundCharge(outInfo);
            m_proxy.Verify(p => p.NotifyAccountReceivableInfo(m_lane, 15.00m));
        }
    }
}
