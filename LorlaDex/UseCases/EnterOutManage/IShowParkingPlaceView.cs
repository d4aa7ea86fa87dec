/*
 * Declares a view that displays parking-place statistics for one area.
 */
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public interface IShowParkingPlaceView
    {
        void ShowParkingPlace(AreaParkingPlaceStatisticsInfo area);
    }
}
