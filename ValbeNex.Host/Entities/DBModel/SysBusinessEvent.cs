/*
 * Declares a property-less entity type that the table mapping ties to sys_business_event.
 */
namespace ValbeNex.Entities.DBModel
{
    public class SysBusinessEvent
    {        
        public SysBusinessEvent()
        {
        }

    }
}
