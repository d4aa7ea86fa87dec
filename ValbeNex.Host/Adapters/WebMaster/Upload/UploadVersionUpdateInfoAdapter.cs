/*
 * Wraps version-update information in a CRequest with a 712 head, args.IP and 8026. Unlike the
 * other upload adapters, it places the payload in ContextNew instead of Context.
 */
using NewG3.Framework.Helper;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Adapters.WebMaster.Upload
{
    public class UploadVersionUpdateInfoAdapter : BaseWork
    {
        public override RequestArgs ConvertDataToServer(RequestArgs args)
        {
            LogHelper.Warning("上传版本更新信息");
            FenneTec.QuateRix.PRIREBEX_HEAD_Para head = FenneTec.PRIREBEXHead.PRIREBEXCommonHead.Head712();
            FenneTec.QuateRix.CRequest request = new FenneTec.QuateRix.CRequest(head, args.IP, 8026);
            request.ContextNew = args.Value;
            args.Value = request;
            return args;
        }
    }
}
