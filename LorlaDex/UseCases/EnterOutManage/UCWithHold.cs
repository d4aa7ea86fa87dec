/*
 * UCWithHold hands withhold info unchanged to the IEnterManager given at construction and returns
 * its result. EnterViewInfo is a plain holder of strings for one entry: plate, time, device, set
 * meal, person, operator and picture.
 */
using LorlaDex.Entities.EnterOutManage;
namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCWithHold
    {
        IEnterManager m_Manager = null;
        /// <summary>
        /// The manager is stored without a check, so a null one fails only when UpdateWithHoldInfo
        /// is called.
        /// </summary>
        public UCWithHold(IEnterManager manager)
        {
            m_Manager = manager;
        }

        public bool UpdateWithHoldInfo(WithHoldInfo info)
        {
            return m_Manager.UpdateWithHoldInfo(info);
        }
    }

    public class EnterViewInfo
    {
        public string Plate { get; set; }
        public string EnterTime { get; set; }
        public string EnterDeviceName { get; set; }
        public string SetMealName { get; set; }
        public string PersonNo { get; set; }
        public string PersonName { get; set; }
        public string OperatorNo { get; set; }
        public string OperatorName { get; set; }
        public string EnterPic { get; set; }
    }
}
