// 替身：图片与日志上传服务器（盒子的 UploadUrl）及图片、收费标准的下载地址（DownloadUrl）。
// 角色 upload：mono StandIns.exe upload <目录> <UploadUrl> [DownloadUrl]，在这些地址的端口上应答，收到的都存进 <目录>：
//   POST /upload/water?date=&type=&devno=&filename=（正文 water=水印文字，CommHelper 打水印）：把水印文字印在该图片上，存为 down/pic/date/type/devno/filename；
//   POST /upload/pic?date=&type=&devno=&filename=（multipart，CommHelper.UploadPicFile）：存为 down/pic/date/type/devno/filename；
//   POST /upload/log?date=&type=&devno=（multipart，UploadFilesProxy）：存为 log/devno/文件名；
//   应答 JSON {"code":0,"msg":"ok","data":{"FileUrl":"down/pic/..."}}；
//   GET 路径：返回目录下的同名文件（上传的图片、放进目录的收费标准 XML）；控制机抓拍（760）的 down/pic/... 图片不在时生成一张带文件名的图。
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace StandIns
{
    public static class UploadServerRole
    {
        public static void Run(string[] args)
        {
            string folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);
            HttpListener listener = new HttpListener();
            foreach (string url in args.Skip(1))
            {
                listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            }
            listener.Start();
            Console.WriteLine("upload: 存到 {0}，地址 {1}", folder, string.Join(" ", args.Skip(1)));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, folder);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("upload: {0} 出错 {1}", context.Request.Url.AbsolutePath, ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string picture = string.Format("down/pic/{0}/{1}/{2}/{3}", request.QueryString["date"], request.QueryString["type"], request.QueryString["devno"], request.QueryString["filename"]);
            string saved;
            switch (path)
            {
                case "/upload/water":
                    saved = picture;
                    PrintWater(Path.Combine(folder, saved), Encoding.UTF8.GetString(body));
                    break;
                case "/upload/pic":
                    saved = picture;
                    SavePart(body, request.ContentType, Path.Combine(folder, saved));
                    break;
                case "/upload/log":
                    string file = Path.Combine(folder, "log", request.QueryString["devno"] ?? "", PartFileName(body) ?? request.QueryString["date"] + ".log");
                    saved = file.Substring(folder.Length + 1);
                    SavePart(body, request.ContentType, file);
                    break;
                default:
                    Serve(context, folder, path.TrimStart('/'));
                    return;
            }
            Console.WriteLine("upload: {0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, saved);
            byte[] reply = Encoding.UTF8.GetBytes("{\"code\":0,\"msg\":\"ok\",\"data\":{\"FileUrl\":\"" + saved.Replace('\\', '/') + "\"}}");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        /// <summary> 目录下的文件；抓拍图片不在时先生成 </summary>
        private static void Serve(HttpListenerContext context, string folder, string name)
        {
            string file = Path.GetFullPath(Path.Combine(folder, name));
            if (!File.Exists(file) && name.StartsWith("down/pic/") && file.StartsWith(folder))
            {
                PrintWater(file, "");
            }
            bool found = file.StartsWith(folder) && File.Exists(file);
            Console.WriteLine("upload: GET /{0} -> {1}", name, found ? 200 : 404);
            context.Response.StatusCode = found ? 200 : 404;
            if (found)
            {
                byte[] data = File.ReadAllBytes(file);
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
        }

        /// <summary> 在图片（没有则新画一张带文件名的图）上印水印文字，存为 JPEG </summary>
        private static void PrintWater(string file, string water)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (Bitmap image = File.Exists(file) ? new Bitmap(new MemoryStream(File.ReadAllBytes(file))) : new Bitmap(640, 480))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 12))
            {
                if (string.IsNullOrEmpty(water))
                {
                    g.Clear(Color.DimGray);
                    g.DrawString(Path.GetFileName(file), font, Brushes.White, 10, 10);
                }
                else
                {
                    g.DrawString(water.StartsWith("water=") ? water.Substring(6) : water, font, Brushes.Yellow, new RectangleF(10, 40, image.Width - 20, image.Height - 50));
                }
                image.Save(file, ImageFormat.Jpeg);
            }
        }

        private static string PartFileName(byte[] body)
        {
            string head = Encoding.UTF8.GetString(body, 0, Math.Min(body.Length, 1024));
            int at = head.IndexOf("filename=\"");
            return at < 0 ? null : head.Substring(at + 10, head.IndexOf('"', at + 10) - at - 10);
        }

        /// <summary> multipart 正文中第一个文件的内容存为 file </summary>
        private static void SavePart(byte[] body, string contentType, string file)
        {
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'));
            int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            int end = IndexOf(body, boundary, start);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, body.Skip(start).Take((end < 0 ? body.Length : end) - start).ToArray());
        }

        private static int IndexOf(byte[] data, byte[] part, int from)
        {
            for (int i = from; i <= data.Length - part.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return -1;
        }
    }
}
