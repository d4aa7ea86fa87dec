// 替身程序入口：mono StandIns.exe ROLE，在本机扮演现场的设备或服务器。
using System;
using System.Linq;

namespace StandIns
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string role = args.Length > 0 ? args[0] : "";
            switch (role)
            {
                case "controller":
                    ControllerRole.Run(args);
                    return 0;
                case "update":
                    UpdateServerRole.Run(args.Skip(1).ToArray());
                    return 0;
                case "upload":
                    UploadServerRole.Run(args.Skip(1).ToArray());
                    return 0;
                case "centre":
                    CentreRole.Run(args);
                    return 0;
                case "led":
                    LedRole.Run(args);
                    return 0;
                case "webmaster":
                    WebMasterRole.Run(args);
                    return 0;
                default:
                    Console.WriteLine("用法: StandIns.exe controller [IP] [设备号] | centre [CenterIP] [CalFeeUrl] | webmaster | led [IP] [串口 …] | update <安装包.zip> <DownloadUrl> | upload <目录> <UploadUrl> [DownloadUrl]");
                    return 1;
            }
        }
    }
}
