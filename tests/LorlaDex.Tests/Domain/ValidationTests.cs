/*
 * Builds the entry validation chain from four links (vehicle, credential, slot and period) over
 * mocked managers. It checks the chain's result and reason for a temporary vehicle, for monthly
 * credentials near and past their end, and for a lost credential. The check time is fixed, so the
 * expiry results do not depend on the clock.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using Moq;
using System;
using System.Collections.Generic;
using Xunit;

namespace LorlaDex.Tests.Domain
{
    public class ValidationTests
    {
        private static readonly DateTime Now = new DateTime(2026, 12, 10, 9, 0, 0);

        /// <summary>
        /// Each call builds a fresh chain. The plate lookup returns the given credential, where
        /// null means a vehicle without one, and the single parking area reports remainPlaces free
        /// places.
        /// </summary>
        private static CheckValidationState Check(CredentialInfo credential, int remainPlaces)
        {
            Mock<ICredentialManager> credentials = new Mock<ICredentialManager>();
            credentials.Setup(c => c.GetCredentialByPlate("京A12345")).Returns(credential);
            Mock<ISetMealManager> meals = new Mock<ISetMealManager>();
            meals.Setup(m => m.GetAll()).Returns(new List<SetMealInfo> { new SetMealInfo { ID = 1, SetMealType = EnumSetMealType.WithoutPass } });
            Mock<IAreaParkingPlaceManager> places = new Mock<IAreaParkingPlaceManager>();
            places.Setup(p => p.GetAllStatistics()).Returns(new List<AreaParkingPlaceStatisticsInfo> { new AreaParkingPlaceStatisticsInfo { RemainParkingPlace = remainPlaces } });
            Mock<IPersonManager> persons = new Mock<IPersonManager>();
            persons.Setup(p => p.GetTempPersonnel()).Returns(new PersonnelInfo { No = "TEMP" });
            // The links are chained through Next in the order in which they check.
            ICheckValidationManager chain = new VehicleValidation(credentials.Object, meals.Object, persons.Object);
            chain.Next = new CredentialValidation();
            chain.Next.Next = new SlotValidation(places.Object);
            chain.Next.Next.Next = new PeriodValidation(new UCEnterOutUtility());
            return chain.Check(new CheckValidationState { CredentialNo = "京A12345", EventTime = Now });
        }

        /// <summary>
        /// A credential whose single virtual slot ends at end and uses set meal 2 of type 某月.
        /// </summary>
        private static CredentialInfo Month(DateTime end, EnumCredentialState state = EnumCredentialState.Valid)
        {
            return new CredentialInfo
            {
                No = "京A12345", State = state,
                Owner = new PersonnelInfo { VirtualSlot = new List<VirtualSlotInfo> { new VirtualSlotInfo { EndDate = end, SetMeal = new SetMealInfo { ID = 2, SetMealType = EnumSetMealType.某月 } } } }
            };
        }

        [Fact]
        public void EntryChainDecidesByCredentialValidityAndFreePlaces()
        {
            // A plate with no credential passes as temporary, with set meal 1 and the TEMP owner
            // from GetTempPersonnel.
            CheckValidationState temp = Check(null, 5);
            Assert.Equal(EnumCheckValidationResult.有效, temp.Result);
            Assert.Equal(1, temp.SetMealResult.ID);
            Assert.Equal("TEMP", temp.Credential.Owner.No);
            // With no free place, the same vehicle is refused because the car park is full.
            Assert.Equal(EnumCheckValidationReason.ParkingSlotFull, Check(null, 0).enumReason);
            Assert.Equal(EnumCheckValidationResult.拒绝, Check(null, 0).Result);

            // A monthly credential valid for two more months is matched and allowed even with zero
            // free places.
            CheckValidationState month = Check(Month(Now.AddMonths(2)), 0);
            Assert.Equal(EnumCheckValidationResult.Matched, month.Result);
            Assert.Equal(EnumCheckValidationReason.允许放行, month.enumReason);
            // Three days before the end, the reason becomes MonthCardDueAgain.
            Assert.Equal(EnumCheckValidationReason.MonthCardDueAgain, Check(Month(Now.AddDays(3)), 5).enumReason);
            // An end one day before the check time makes the credential invalid because it has
            // expired.
            CheckValidationState expired = Check(Month(Now.AddDays(-1)), 5);
            Assert.Equal(EnumCheckValidationResult.无效, expired.Result);
            Assert.Equal(EnumCheckValidationReason.过期, expired.enumReason);
            // A lost credential is rejected for its state even though its slot is still valid for
            // two months.
            CheckValidationState lost = Check(Month(Now.AddMonths(2), EnumCredentialState.挂失), 5);
            Assert.Equal(EnumCheckValidationResult.Uncorrect, lost.Result);
            Assert.Equal(EnumCheckValidationReason.凭证状态异常, lost.enumReason);
        }
    }
}
