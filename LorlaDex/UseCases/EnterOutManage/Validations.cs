/*
 * Runs a pass-authorization chain for a vehicle. Each CheckValidationBase link inspects and
 * changes one shared CheckValidationState, and hands it on only while Result is Matched.
 * VehicleValidation resolves the credential and the set meal that later links read.
 * CredentialValidation checks month-card expiry, SlotValidation rejects temporary vehicles when
 * every area is full, and PeriodValidation checks the meal's time window. Links are joined through
 * Next, so the chain's order is decided by whoever sets Next.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 通行鉴权的一环：本环通过（Matched）且有下一环时交给下一环；没有车位共享订单的记为非共享
    /// </summary>
    public abstract class CheckValidationBase : ICheckValidationManager
    {
        public ICheckValidationManager Next { get; set; }

        public CheckValidationState Check(CheckValidationState state)
        {
            // Defaults to non-shared so every link can read PlaceShareInfo without a null check.
            state.PlaceShareInfo = state.PlaceShareInfo ?? new PlaceShareInfo { PlaceShareFlag = false };
            state = Validate(state);
            // A link that returns the state unchanged leaves the earlier Result in place, so
            // forwarding then depends on what a previous link set. MatchedIgnoreOpenGate and
            // Uncorrect both end the chain.
            return state.Result == EnumCheckValidationResult.Matched && Next != null ? Next.Check(state) : state;
        }

        protected abstract CheckValidationState Validate(CheckValidationState state);

        protected static CheckValidationState Set(CheckValidationState state, EnumCheckValidationResult result, EnumCheckValidationReason reason, string text)
        {
            state.Result = result;
            state.enumReason = reason;
            state.Reason = text;
            return state;
        }
    }

    /// <summary>
    /// 车辆：按车牌找凭证；找不到为临时车（临时车主的凭证、临时套餐），凭证非正常状态拒绝
    /// </summary>
    public class VehicleValidation : CheckValidationBase
    {
        private readonly ICredentialManager m_credentialManager;

        private readonly ISetMealManager m_setMealManager;

        private readonly IPersonManager m_personManager;

        public VehicleValidation(ICredentialManager credentialManager, ISetMealManager setMealManager, IPersonManager personManager)
        {
            m_credentialManager = credentialManager;
            m_setMealManager = setMealManager;
            m_personManager = personManager;
        }

        protected override CheckValidationState Validate(CheckValidationState state)
        {
            // A credential already placed on the state is reused; only otherwise is it looked up
            // by plate.
            CredentialInfo credential = state.Credential ?? m_credentialManager.GetCredentialByPlate(state.CredentialNo);
            if (credential == null)
            {
                state.Credential = new CredentialInfo
                {
                    No = state.CredentialNo, Plate = state.CredentialNo, Type = state.CredentialType, State = EnumCredentialState.Valid,
                    Owner = m_personManager.GetTempPersonnel()
                };
                // The temporary vehicle gets the first set meal that is not a month meal, or null
                // when the list is empty or has none.
                state.SetMealResult = state.SetMealResult ?? (m_setMealManager.GetAll() ?? new List<SetMealInfo>()).FirstOrDefault(s => !s.IsMonth());
                return Set(state, EnumCheckValidationResult.Matched, EnumCheckValidationReason.临停, "临时车：" + state.CredentialNo);
            }
            state.Credential = credential;
            VirtualSlotInfo slot = credential.Owner?.VirtualSlot?.FirstOrDefault();
            // Set before the state check, so a rejected credential still carries the meal of its
            // owner's first virtual slot.
            state.SetMealResult = state.SetMealResult ?? slot?.SetMeal;
            if (credential.State != EnumCredentialState.Valid)
            {
                return Set(state, EnumCheckValidationResult.Uncorrect, EnumCheckValidationReason.凭证状态异常, "凭证状态异常：" + credential.State);
            }
            return Set(state, EnumCheckValidationResult.Matched, EnumCheckValidationReason.允许放行, "凭证有效：" + credential.No);
        }
    }

    /// <summary>
    /// 凭证有效期：已过期、将在 7 天内到期的月租凭证按无效处理（收费放行并提示）
    /// </summary>
    public class CredentialValidation : CheckValidationBase
    {
        public const int WarningDays = 7;

        protected override CheckValidationState Validate(CheckValidationState state)
        {
            VirtualSlotInfo slot = state.Credential?.Owner?.VirtualSlot?.FirstOrDefault();
            if (slot == null || state.SetMealResult == null || !state.SetMealResult.IsMonth())
            {
                return state;
            }
            if (state.EventTime > slot.EndDate)
            {
                return Set(state, EnumCheckValidationResult.MatchedIgnoreOpenGate, EnumCheckValidationReason.MonthCardExpired, "月租凭证已过期：" + slot.EndDate.ToString("yyyy-MM-dd"));
            }
            // Example: with EndDate on the 10th at 00:00 and EventTime on the 4th at 12:00, adding
            // 7 days gives the 11th at 12:00, which is past EndDate, so the card is flagged as
            // due. An EventTime on the 2nd at 12:00 gives the 9th and passes.
            if (state.EventTime.AddDays(WarningDays) > slot.EndDate)
            {
                return Set(state, EnumCheckValidationResult.MatchedIgnoreOpenGate, EnumCheckValidationReason.MonthCardDueAgain, "月租凭证即将到期：" + slot.EndDate.ToString("yyyy-MM-dd"));
            }
            return state;
        }
    }

    /// <summary>
    /// 车位：车场区域已无剩余车位时拒绝临时车（非月租套餐）进场
    /// </summary>
    public class SlotValidation : CheckValidationBase
    {
        private readonly IAreaParkingPlaceManager m_placeManager;

        public SlotValidation(IAreaParkingPlaceManager placeManager)
        {
            m_placeManager = placeManager;
        }

        protected override CheckValidationState Validate(CheckValidationState state)
        {
            // Month meals, and states flagged to enter even when full, skip the count.
            if ((state.SetMealResult != null && state.SetMealResult.IsMonth()) || state.IsSoltFullAllowEnter)
            {
                return state;
            }
            List<AreaParkingPlaceStatisticsInfo> areas = m_placeManager.GetAllStatistics() ?? new List<AreaParkingPlaceStatisticsInfo>();
            // An empty statistics list passes, and one area with space left is enough to pass.
            if (areas.Count > 0 && areas.All(a => a.RemainParkingPlace <= 0))
            {
                return Set(state, EnumCheckValidationResult.Uncorrect, EnumCheckValidationReason.ParkingSlotFull, "车位已满");
            }
            return state;
        }
    }

    /// <summary>
    /// 时段：设了星期与有效时段的套餐，不在时段内（UCEnterOutUtility.CheckPeriod）不能按套餐通行
    /// </summary>
    public class PeriodValidation : CheckValidationBase
    {
        private readonly UCEnterOutUtility m_utility;

        public PeriodValidation(UCEnterOutUtility utility)
        {
            m_utility = utility;
        }

        protected override CheckValidationState Validate(CheckValidationState state)
        {
            SetMealInfo meal = state.SetMealResult;
            // Meals without a week, without an effective time, or whose end is not after its start
            // are not checked.
            if (meal == null || meal.Week == null || meal.EffectiveTime == null || meal.EffectiveTime.EndTimeDtm <= meal.EffectiveTime.StartTimeDtm)
            {
                return state;
            }
            if (!m_utility.CheckPeriod(meal))
            {
                // Ends the chain with the pass still matched but without opening the gate.
                return Set(state, EnumCheckValidationResult.MatchedIgnoreOpenGate, EnumCheckValidationReason.PeriodCarCanNotEnterOut, "不在套餐的有效时段");
            }
            return state;
        }
    }
}
