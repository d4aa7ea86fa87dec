/*
 * A singleton that adds entity and device registrations to an Autofac container that already
 * exists. A caller must set m_IContainer before calling RegisterDependencies. Each registrar
 * object gets the same new builder at construction and is not used after that. Update then merges
 * what the builder holds into the container.
 */
using Autofac;
using FenneTec.PRIREBEXGate;
using FenneTec.PRIREBEXLed;
using FenneTec.PRIREBEXParkEntities;


namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    public class PRIREBEXEntityRegistrarMange
    {
        private static PRIREBEXEntityRegistrarMange m_Instance = null;

        public IContainer m_IContainer { set; get; } = null;

        private PRIREBEXEntityRegistrarMange()
        {
        }

        public static PRIREBEXEntityRegistrarMange Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new PRIREBEXEntityRegistrarMange();
            }
            return (m_Instance);
        }

        public void RegisterDependencies()
        {
            // Returns without doing anything if no container has been set. No registrations are
            // made and no error is raised.
            if (m_IContainer == null)
                return;

            ContainerBuilder builder = new ContainerBuilder();
            EntityFromCenterServerRegistrar entityFromCenterServerRegistrar = new EntityFromCenterServerRegistrar(builder);
            ParkBoxDenpendencyRegistrar parkBoxDenpendencyRegistrar = new ParkBoxDenpendencyRegistrar(builder);
            ParkTerminalDenpendencyRegistrar parkTerminalDenpendencyRegistrar = new ParkTerminalDenpendencyRegistrar(builder);
            PRIREBEXGeteDependencyRegistrar prireBexGeteDependencyRegistrar = new PRIREBEXGeteDependencyRegistrar(builder);
            PRIREBEXLedDenpendencyRegistrar prireBexLedDenpendencyRegistrar = new PRIREBEXLedDenpendencyRegistrar(builder);
            builder.Update(m_IContainer);

        }
    }
}
