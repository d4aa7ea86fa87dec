/*
 * Wraps a status payload in a CRequest whose head comes from Header.GetHead for Head7D7, the same
 * command this adapter is registered under.
 */
using System;
using System.Linq;
using BraroLix.Framework.Prirebex;
using NewG3.Framework.Helper;
using ValbeNex.Entities.Core;
using ValbeNex.Entities.PRIREBEXModel;

namespace ValbeNex.Adapters.WebMaster.Upload
{
    public class UploadStatusAdapter : BaseWork
    {
        public override RequestArgs ConvertDataToServer(RequestArgs args)
        {
            // A payload whose text contains "{}" anywhere is dropped by returning null instead of
            // args.
            if (args.Value.ToString().Contains("{}"))
            {
                return null;
            }
            LogHelper.Warning("盒子设备状态" + args.Value);
            FenneTec.QuateRix.PRIREBEX_HEAD_Para head = Header.GetHead(PrirebexCmd.CommondCmd.Head7D7);
            FenneTec.QuateRix.CRequest request = new FenneTec.QuateRix.CRequest(head, args.IP, 8026);
            request.Context = args.Value;
            args.Value = request;
            return args;
        }
    }
}
