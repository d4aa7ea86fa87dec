/*
 * Declares an entity type with no properties, only a parameterless constructor.
 */
using NewG3.Framework.Helper;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Entities.DBModel
{
    public class SyncXmpp
    {
        public SyncXmpp()
        {
        }
    }
}
