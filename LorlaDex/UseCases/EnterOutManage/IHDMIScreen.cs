/*
 * Declares a screen contract made of a Connect and DisConnect pair.
 */
namespace LorlaDex.UseCases.EnterOutManage
{
    public interface IHDMIScreen
    {
        void Connect();
        void DisConnect();
    }
}
