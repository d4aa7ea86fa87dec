/*
 * Contract for a card device that is set up on a serial port, requests fees, reports records
 * through an event, and closes.
 */
namespace Alvotro.Dravaro.CityCard
{
    public interface ICityCardDevice
    {
        event DelegateDevice.DelegateReceiveRecord ReceiveRecord;

        void Init(int SerialPort, int portBrate, QuaneRiaCmdDeal QuaneRiaCmdDeal);

        void RequestFee(int requestFee, int SerialPort, int portBrate);

        void Close();
    }
}
