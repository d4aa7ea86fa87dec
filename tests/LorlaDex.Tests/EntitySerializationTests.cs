/*
 * Round-trips protocol entities through their text serialization. Each entity writes itself to a
 * string with SerializationToBinary, a new instance reads the string back with UnSerialization,
 * and the tests compare the fields.
 */
using FenneTec.QuateRix;
using Xunit;

namespace LorlaDex.Tests
{
    public class EntitySerializationTests
    {
        [Fact]
        public void ProtocolEntitiesRoundTripThroughTheirJsonText()
        {
            // deviceId is unsigned, hence the 7u in the comparison below.
            comEventInfo sent = new comEventInfo { deviceId = 7, eventContent = "入场", eventTime = new comUtcTime("2026-12-10 08:30:00") };
            string text;
            sent.SerializationToBinary(out text);
            comEventInfo got = new comEventInfo();
            got.UnSerialization(ref text);
            Assert.Equal(7u, got.deviceId);
            Assert.Equal("入场", got.eventContent);
            Assert.Equal("2026-12-10 08:30:00", got.eventTime.time);

            // 未重写序列化的实体走基类
            comMaintainRecord record = new comMaintainRecord { recordId = "r1", happenTime = new comUtcTime("2026-12-10 09:00:00") };
            record.SerializationToBinary(out text);
            comMaintainRecord back = new comMaintainRecord();
            back.UnSerialization(ref text);
            Assert.Equal("r1", back.recordId);
            Assert.Equal("2026-12-10 09:00:00", back.happenTime.time);
        }

        /// <summary>
        /// Serializes sent and reads the text into a fresh instance of the same type; the new()
        /// constraint allows that instance to be created.
        /// </summary>
        static T RoundTrip<T>(T sent) where T : EntityBase, new()
        {
            string text;
            sent.SerializationToBinary(out text);
            T got = new T();
            got.UnSerialization(ref text);
            return got;
        }

        [Fact]
        public void DecodedEntitiesKeepEveryFieldSent()
        {
            comAuthResult auth = RoundTrip(new comAuthResult { endfloor = 12, resultDes = "无权限", custFloorType = 1, liftAgreementData = "cfg" });
            Assert.Equal(new object[] { 12, "无权限", 1, "cfg" }, new object[] { auth.endfloor, auth.resultDes, auth.custFloorType, auth.liftAgreementData });
            Assert.Equal("tpl", RoundTrip(new comCardInfo { templateData = "tpl" }).templateData);
            Assert.Equal("张三", RoundTrip(new comRemoteOperate { operatorName = "张三" }).operatorName);
            Assert.Equal(90, RoundTrip(new comVehicleInfo { vehicleLogoTrust = 90 }).vehicleLogoTrust);

            // An entity from the WebMaster namespace goes through the same round trip.
            var status = RoundTrip(new FenneTec.Common.WebMaster.comDeviceStatus { deviceId = "7", deviceType = 32, status = 1 });
            Assert.Equal(new object[] { "7", 32, 1 }, new object[] { status.deviceId, status.deviceType, status.status });
        }
    }
}
