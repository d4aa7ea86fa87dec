/*
 * Checks that the adapter converters turn box entities into protocol entities and back without
 * losing fields. It also checks that a credential converts into a park card that carries its end
 * time and permission, and that the converter returns null when the owner has no slot.
 */
using FenneTec.QuateRix;
using LorlaDex.Adapters.EntityConvert;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;
using System;
using System.Collections.Generic;
using Xunit;

namespace LorlaDex.Tests.Domain
{
    public class ConverterTests
    {
        [Fact]
        public void BoxEntitiesConvertToProtocolEntitiesAndBack()
        {
            HTTPServerInfo http = new HTTPServerInfo { ADFileDir = "ad", LogDir = "log", Password = "pw", PhotoDir = "photo", UpdateDir = "up", UserName = "user" };
            // Converts to the protocol form and straight back; each of the six string fields must
            // come back to the same field.
            HTTPServerInfo httpBack = cvtHttpServerParam.ConvertToHTTPServerInfo(cvtHttpServerParam.ConvertTocomHttpParam(http));
            Assert.Equal(new[] { "ad", "log", "pw", "photo", "up", "user" },
                new[] { httpBack.ADFileDir, httpBack.LogDir, httpBack.Password, httpBack.PhotoDir, httpBack.UpdateDir, httpBack.UserName });

            // The enum mode and the numeric charge must round trip as well as the precision.
            PassageRulesInfo rules = new PassageRulesInfo { RecPrecision = 6, CompareFailProcessMode = enumCompareFailMode.FixedCharge, CompareFailProcessCharge = 500 };
            PassageRulesInfo rulesBack = cvtPassageRuleInfo.ConvertToPassageRulesInfo(cvtPassageRuleInfo.ConvertToprkPassRegulation(rules));
            Assert.Equal(6, rulesBack.RecPrecision);
            Assert.Equal(enumCompareFailMode.FixedCharge, rulesBack.CompareFailProcessMode);
            Assert.Equal(500, rulesBack.CompareFailProcessCharge);
        }

        [Fact]
        public void CredentialDownloadCarriesValidityAndIsEmptyWithoutASlot()
        {
            CredentialInfo credential = new CredentialInfo
            {
                No = "京A12345", Type = EnumCredentialType.车牌, State = EnumCredentialState.Valid,
                Owner = new PersonnelInfo { No = "P1", VirtualSlot = new List<VirtualSlotInfo> { new VirtualSlotInfo { StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) } } }
            };
            // The result wraps the card in Context. With 0 as the second argument the card has
            // permission, and with 1 it does not.
            comParkCardInfo card = (comParkCardInfo)CvtCredential.ConvertToProtocol(credential, 0, 1, true).Context;
            Assert.Equal("京A12345", card.credentialNo);
            // The end time is the slot's EndDate written as year-month-day hour:minute:second
            // text.
            Assert.Equal("2026-12-31 00:00:00", card.endTime.time);
            Assert.True(card.hasPermission);
            Assert.False(((comParkCardInfo)CvtCredential.ConvertToProtocol(credential, 1, 1, true).Context).hasPermission);

            credential.Owner.VirtualSlot.Clear();
            // When there is no virtual slot, the converter returns null instead of a result.
            Assert.Null(CvtCredential.ConvertToProtocol(credential, 0, 1, true));
        }
    }
}
