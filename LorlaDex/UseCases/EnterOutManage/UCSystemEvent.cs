/*
 * Saves a system event through ISystemEvent and, only on an EnumClientType.小区收费箱 box, also shows
 * it to the view as an error message. The INotifyMsg is resolved in the constructor only for that
 * box type, and Save uses it only under the same check. The device name and IP in the message come
 * from IDeviceInfoManager.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
         public class UCSystemEvent
         {
                  private ISystemEvent m_Manager;

                  private INotifyMsg m_Notify;

                  private IDeviceInfoManager m_Device;

                  public UCSystemEvent(ISystemEvent manager,IDeviceInfoManager device)
                  {
                           m_Manager = manager;
                           if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
                           {
                                    m_Notify = EnvironmentInfo.Dependency.ResolveType<INotifyMsg>("lorladex");
                           }

                           m_Device = device;
                  }

                  public bool Save(SystemEventInfo Info)
                  {
                           // The save result is returned unchanged, and the notification below
                           // does not affect it.
                           bool rev = m_Manager.Save(Info);

                           if (EnvironmentInfo.BoxType == (int)EnumClientType.小区收费箱)
                           {
                                    var list = m_Device.GetAll();

                                    // When the device ID is not in the list, the message only
                                    // leaves out the device part; the event type and credential
                                    // number are still reported.
                                    var deviceInfo = list.Find(x => x.ID == Info.DeviceID);
                                    string msg = "收到系统事件,";
                                    if (deviceInfo != null)
                                    {
                                             msg += "设备：" + deviceInfo.Name + "(" + deviceInfo.IP + "),";
                                    }
                                    msg += "事件类型为："+Info.CvtEnumSystemEventTypeTostring()+"，凭证号为："+Info.CredentialNo;
                                    m_Notify.ShowMsg(EnumMsgType.错误, msg);
                           }

                           return rev;
                  }
         }
}
