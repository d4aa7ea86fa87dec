/*
 * Declares a video view that supplies native handles for its video controls, binds a source to a
 * controller, closes video by index, exposes its UI SynchronizationContext and renames a device by
 * id.
 */
using System;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public interface IVideoView
    {
        IntPtr[] GetVideoCtrHandlers();
        void SetSource(VideoSource source, ParkingController pc);
        void CloseVideo(int index);
        System.Threading.SynchronizationContext GetUIContext();
        void UpdateDeviceName(String devicename, UInt32 id);
    }
}
