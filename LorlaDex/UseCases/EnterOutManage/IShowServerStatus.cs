/*
 * Declares a view that shows the server status as a Boolean.
 */
using System;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public interface IShowServerStatus
    {
        void ShowServerStatus(Boolean status);
    }
}
