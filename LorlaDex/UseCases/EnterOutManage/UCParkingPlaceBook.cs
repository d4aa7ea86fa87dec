/*
 * Thin wrapper over the slot-booking manager resolved from the dependency container when the
 * object is built. Bookings are added, marked as left, and listed through it.
 */
using System.Collections.Generic;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCParkingPlaceBook
    {
        private ISlotBookManager m_AbsBook;

        public UCParkingPlaceBook()
        {
            m_AbsBook = EnvironmentInfo.Dependency.ResolveType<ISlotBookManager>();
        }

        /// <summary>
        /// 添加停车位预约记录
        /// </summary>
        /// <param name="info">停车位预约信息</param>
        /// <returns></returns>
        public bool AddBook(SlotBook info)
        {
            return m_AbsBook.Add(info);
        }

        /// <summary>
        ///  驶出停车位预约记录
        /// </summary>
        /// <param name="info">停车位预约信息</param>
        /// <returns></returns>
        public bool DeleteBook(SlotBook info)
        {
            // Leaving a booked slot updates the booking's status through the manager instead of
            // removing the booking.
            return m_AbsBook.UpdateStatus(info);
        }


        /// <summary>
        /// 查询预约停车信息
        /// </summary>
        /// <returns></returns>
        public List<SlotBook> GetSlotBook()
        {
            return m_AbsBook.GetSlotBook();
        }
    }
}
