/*
 * Builds each lane's display screens from a per-controller JSON setting, keeps them by controller
 * ID, and forwards text to them. The registrar registers every AbsLed class that has an [Order]
 * attribute under that number, so a screen's "Order" value picks the class to create. The startup
 * task then calls Open on the single shared manager. Open must run before Show has anything to
 * draw on. Close shuts every screen down and empties the map, so later Show calls do nothing. A
 * failure in one screen is logged and does not stop the others.
 */
using Autofac;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LorlaDex.Entities.EnterOutManage.Screen
{
    /// <summary>
    /// 车道的屏：设置 "Led_控制机ID"（sys_key_value_setting）是这条车道的屏的列表，
    /// 每块屏为 {"Order": 插件编号, "Params": {插件的 *Params}, "RowParams": [{插件的 *RowParams}, …]}（按 DataContract 的成员名）。
    /// 启动时建好各屏并 Initialize、Open，车道显示时 Show，退出时 Close
    /// </summary>
    public class LedScreenManager
    {
        private readonly ISetting m_setting;

        private readonly IDeviceInfoManager m_deviceManager;

        /// <summary>
        /// Maps a controller ID to its screens in configuration order. Open writes it, Show reads
        /// it and Close empties it.
        /// </summary>
        private readonly ConcurrentDictionary<uint, List<AbsLed>> m_screens = new ConcurrentDictionary<uint, List<AbsLed>>();

        public LedScreenManager(ISetting setting, IDeviceInfoManager deviceManager)
        {
            m_setting = setting;
            m_deviceManager = deviceManager;
        }

        public void Open()
        {
            // A null controller list is treated as empty.
            foreach (ParkingController controller in m_deviceManager.GetAllParkingControllers() ?? new List<ParkingController>())
            {
                string value = m_setting.Get("Led_" + controller.ID);
                // A lane with no setting gets no entry, so Show returns early for it.
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                List<AbsLed> screens = new List<AbsLed>();
                JArray items;
                try
                {
                    items = JArray.Parse(value);
                }
                catch (Exception ex)
                {
                    EnvironmentInfo.Log.WriteErrorLog(string.Format("车道 {0} 的屏设置不可用：{1}", controller.Name, value), ex);
                    // An unparseable setting skips the whole lane, and no entry is stored for it.
                    continue;
                }
                foreach (JObject item in items)
                {
                    try
                    {
                        // The "Order" value is the registration name, so "5" resolves the class
                        // registered with [Order(5)]. Each resolve yields a new instance.
                        AbsLed led = EnvironmentInfo.Dependency.ResolveType<AbsLed>((string)item["Order"]);
                        Type type = led.GetType();
                        // The parameter types are looked up by name in the screen class's own
                        // assembly: a class X.FooLed needs X.FooLedParams and X.FooLedRowParams.
                        // If either type is absent or a key is missing, the conversion throws and
                        // only this screen is skipped.
                        Type rowType = type.Assembly.GetType(type.FullName + "RowParams");
                        led.Params = (LedParams)item["Params"].ToObject(type.Assembly.GetType(type.FullName + "Params"));
                        led.RowParams = item["RowParams"].Select(r => (LedRowParams)r.ToObject(rowType)).ToList();
                        // Initialize runs before Open, and a screen joins the list only after both
                        // succeed.
                        led.Initialize();
                        led.Open();
                        screens.Add(led);
                        EnvironmentInfo.Log.WriteInfoLog(string.Format("车道 {0} 的屏 {1} 已打开", controller.Name, type.Name));
                    }
                    catch (Exception ex)
                    {
                        EnvironmentInfo.Log.WriteErrorLog(string.Format("车道 {0} 的屏 {1} 打开失败：", controller.Name, item), ex);
                    }
                }
                // The list is stored even when it is empty, and it replaces any list already held
                // under this ID.
                m_screens[controller.ID] = screens;
            }
        }

        /// <summary> 在车道的各屏上显示这几行 </summary>
        public void Show(ParkingController controller, List<string> rows, enumShowType showType, enumSpecifiedCondition condition)
        {
            List<AbsLed> screens;
            // A null controller, or one without stored screens, is ignored silently.
            if (controller == null || !m_screens.TryGetValue(controller.ID, out screens))
            {
                return;
            }
            foreach (AbsLed led in screens)
            {
                try
                {
                    // Each screen is wrapped separately, so one failing screen doesn't stop the
                    // rest from showing.
                    led.Show(rows, showType, condition);
                }
                catch (Exception ex)
                {
                    EnvironmentInfo.Log.WriteErrorLog("屏 " + led.GetType().Name + " 显示失败：", ex);
                }
            }
        }

        public void Close()
        {
            foreach (AbsLed led in m_screens.Values.SelectMany(s => s))
            {
                try
                {
                    // Close comes before Uninitialize, the reverse of Initialize then Open.
                    led.Close();
                    led.Uninitialize();
                }
                catch (Exception ex)
                {
                    EnvironmentInfo.Log.WriteErrorLog("屏 " + led.GetType().Name + " 关闭失败：", ex);
                }
            }
            // After clearing, Show finds nothing until Open runs again.
            m_screens.Clear();
        }
    }

    /// <summary>
    /// 屏插件：程序目录里每个 AbsLed 按类上的 [Order] 编号注册（每次取都是新的一块屏），以及车道的屏
    /// </summary>
    public class ScreenDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            foreach (Type type in typeFinder.FindClassesOfType<AbsLed>())
            {
                // Classes without [Order] are not registered and cannot be chosen from settings.
                OrderAttribute order = (OrderAttribute)Attribute.GetCustomAttribute(type, typeof(OrderAttribute));
                if (order != null)
                {
                    // Autofac's default lifetime gives a new instance per resolve, so two lanes
                    // naming the same number get separate screen objects.
                    builder.RegisterType(type).Named<AbsLed>(order.Order.ToString());
                }
            }
            // Registered as a single instance so that the manager opened at startup is the same
            // one whose map Show and Close use.
            builder.RegisterType<LedScreenManager>().SingleInstance();
        }

        public int Order
        {
            get { return 2; }
        }
    }

    /// <summary>
    /// 启动时打开车道的屏
    /// </summary>
    public class ScreenStartupTask : IStartupTask
    {
        public void Execute()
        {
            // Resolves the shared manager and builds the screens for every lane.
            EnvironmentInfo.Dependency.ResolveType<LedScreenManager>().Open();
        }

        public int Order
        {
            get { return 3; }
        }
    }
}
