/*
 * Wraps the node-information payload in a CRequest with a 7D4 head, args.IP and 8026. It then
 * replaces args.Value with that request and returns the same args.
 */
using NewG3.Framework.Helper;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Adapters.WebMaster.Upload
{
    public class UploadBusinessNodeAdapter : BaseWork
    {
        public override RequestArgs ConvertDataToServer(RequestArgs args)
        {
            LogHelper.Warning("上传节点信息" + args.Value);
            FenneTec.QuateRix.PRIREBEX_HEAD_Para head = FenneTec.PRIREBEXHead.PRIREBEXCommonHead.Head7D4();
            FenneTec.QuateRix.CRequest request = new FenneTec.QuateRix.CRequest(head, args.IP, 8026);
            request.Context = args.Value;
            args.Value = request;
            return args;
        }
    }
}
