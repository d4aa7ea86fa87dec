// 替身：升级包下载服务器（升级程序按 args.txt 的 DownloadUrl 下载安装包）。
// 角色 update：mono StandIns.exe update <安装包.zip> <DownloadUrl，如 http://127.0.0.1:8090/package/V2.1.0.zip>
// 在 DownloadUrl 所在的 127.0.0.1 端口上应答：该路径返回安装包，其他路径 404；每个请求打印一行。
using System;
using System.IO;
using System.Net;

namespace StandIns
{
    public static class UpdateServerRole
    {
        public static void Run(string[] args)
        {
            var package = args[0];
            var url = new Uri(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", url.Host, url.Port));
            listener.Start();
            Console.WriteLine("update: serving {0} at {1}", package, url);
            while (true)
            {
                var context = listener.GetContext();
                var found = context.Request.Url.AbsolutePath == url.AbsolutePath && File.Exists(package);
                Console.WriteLine("update: {0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, found ? 200 : 404);
                context.Response.StatusCode = found ? 200 : 404;
                if (found)
                {
                    var data = File.ReadAllBytes(package);
                    context.Response.ContentType = "application/zip";
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
        }
    }
}
