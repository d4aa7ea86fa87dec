/*
 * Decides whether an entry used a shared parking place. When the entry's share info names an
 * order, the method fetches that order. If the entry date falls inside the order's dates, it
 * replaces the entry's share info with the fetched order, flagged as shared.
 */
using LorlaDex.Entities.Utility;

namespace LorlaDex.Entities.EnterOutManage.ValidationManage
{
    /// <summary>
    /// 车位共享：入场时核对共享订单
    /// </summary>
    public static class PlaceShareValidationManager
    {
        /// <summary>
        /// 入场记录所带的共享订单在入场日期的共享期内，则记为共享进场；否则为非共享时段进场
        /// </summary>
        public static void IsCarPlaceShare(EnterInfo enterInfo)
        {
            PlaceShareInfo share = enterInfo.PlaceShareInfo;
            // Without an order ID nothing is checked and the entry's share info stays as it is.
            if (share == null || string.IsNullOrEmpty(share.ShareOrderID))
            {
                return;
            }
            PlaceShareInfo order = EnvironmentInfo.Dependency.ResolveType<IPlaceShareManager>().GetByShareOrderID(share.ShareOrderID);
            // Compares dates only, with both ends inclusive, so an order from the 1st to the 3rd
            // covers an entry at 23:59 on the 3rd. An order that cannot be found falls into the
            // else branch.
            if (order != null && enterInfo.EnterTime.Date >= order.StartDate.Date && enterInfo.EnterTime.Date <= order.EndDate.Date)
            {
                order.PlaceShareFlag = true;
                order.PlaceShareEvent = enumPlaceShareEvent.Normal;
                enterInfo.PlaceShareInfo = order;
            }
            else
            {
                // Here the entry's own share object is flagged, not the fetched order.
                share.PlaceShareFlag = false;
                share.PlaceShareEvent = enumPlaceShareEvent.EnterUnShareEvent;
            }
        }
    }
}
