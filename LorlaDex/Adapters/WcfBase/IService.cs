/*
 * Declares a service that takes JSON text and a numeric data type and returns a CRequest.
 */
using FenneTec.QuateRix;

namespace LorlaDex.Adapters.WcfBase
{
    public interface IService
    {
        /// <param name="JsonData"></param>

        /// <param name="DataType"></param>

        /// <returns></returns>

        CRequest Send(string JsonData, uint DataType); 
    }
}
