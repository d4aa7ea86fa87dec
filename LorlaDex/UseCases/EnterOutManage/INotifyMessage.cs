/*
 * Declares a single Notify method taking any object and returning an int.
 */
namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 功能：通知消息接口
    /// </summary>
    public interface INotifyMessage
    {
        int Notify(object obj);
    }
}
