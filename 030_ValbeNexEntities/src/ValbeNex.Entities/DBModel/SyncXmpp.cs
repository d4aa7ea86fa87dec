using NewG3.Framework.Helper;
using NewG3.Framework.MVC;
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
