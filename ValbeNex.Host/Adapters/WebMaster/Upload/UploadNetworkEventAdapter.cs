/*
 * Wraps the payload in args.Value into a CRequest built from a 7D0 head, args.IP and 8026, and
 * stores that request back in args.Value.
 */
using ValbeNex.Entities.Core;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Adapters.WebMaster.Upload
{
    public class UploadNetworkEventAdapter : BaseWork
    {
        public override RequestArgs ConvertDataToServer(RequestArgs args)
        {
            FenneTec.QuateRix.PRIREBEX_HEAD_Para head = FenneTec.PRIREBEXHead.PRIREBEXCommonHead.Head7D0();
            FenneTec.QuateRix.CRequest request = new FenneTec.QuateRix.CRequest(head, args.IP, 8026);
            request.Context = args.Value;
            args.Value = request;
            return args;
        }
    }
}
