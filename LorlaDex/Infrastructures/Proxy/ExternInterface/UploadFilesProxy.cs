/*
 * Uploads log files to the configured upload URL as a multipart POST. UploadLogFile builds the
 * query string from the file name's prefix, the box ID and a fixed type. It then calls the static
 * MyUploader, which streams the header, the file bytes and a closing boundary, and returns the
 * server's response text. Success means that text contains "code":0.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using LorlaDex.Entities.Utility;
    using LorlaDex.UseCases.Task;
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class UploadFilesProxy : IUploadFileProxy
    {
        private readonly string _type = "Park";
        private string _url;
        private string _no;

        /// <summary>
        /// 上传日志文件
        /// </summary>
        /// <param name="file">日志文件路径</param>
        /// <returns>是否成功</returns>
        public bool UploadLogFile(string file)
        {
            // _url and _no are rebuilt at the start of each call.
            _url = string.Format("{0}/upload/log?", EnvironmentInfo.UploadUrl);
            _no = EnvironmentInfo.BoxID.ToString();
            try
            {
                if (File.Exists(file))
                {
                    string filename = Path.GetFileName(file);
                    // The date parameter is the part of the file name before its first '-'. For
                    // example, X-1.log gives X. A name with no '-' makes Substring throw; the
                    // catch below turns that into false.
                    string date = filename.Substring(0, filename.IndexOf('-'));
                    _url = string.Format("{0}date={1}&type={2}&devno={3}", _url, date, _type, _no);

                    string result = MyUploader(file, _url);
                    EnvironmentInfo.Log.WriteDebugLog(string.Format("上传日志文件：{0}，结果：{1}", file, result));
                    // A plain substring test, so "code":0 anywhere in the response counts as
                    // success.
                    return result.IndexOf("\"code\":0") >= 0;

                }
                // A file that does not exist returns false without contacting the server.
                return false;
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 上传 post提交表单。
        /// </summary>
        /// <param name="strFileToUpload">要上传的文件路径</param>
        /// <param name="strUrl">上传到</param>
        /// <returns></returns>
        public static string MyUploader(string strFileToUpload, string strUrl)
        {
            const string name = "file";                       //寄宿表单的名字

            Uri newUri = new Uri(strUrl);
            // Deriving the boundary from the current tick count in hexadecimal gives a different
            // boundary on each call.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");//分隔符

            //定义请求流的编码格式
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append(name);
            sb.Append("\"; filename=\"");
            sb.Append(Path.GetFileName(strFileToUpload));
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append("application/octet-stream");//此处根据服务端需要处理。比如image/jpeg 等。
            sb.Append("\r\n");
            sb.Append("\r\n");

            string postheader = sb.ToString();
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(postheader);


            //根据uri创建HttpWebRequest对象
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(newUri);
            httpReq.ContentType = "multipart/form-data; boundary=" + boundary;
            httpReq.Method = "POST";
            // With write buffering off, ContentLength must be set before the body is written and
            // must match the bytes sent exactly.
            httpReq.AllowWriteStreamBuffering = false; //对发送的数据不使用缓存
            //创建文件将文件转为FileStream流对象
            FileStream fileStream = new FileStream(strFileToUpload, FileMode.Open, FileAccess.Read);
            // The declared length is the header bytes, plus the file size, plus the closing
            // boundary, which are exactly the three pieces written below.
            long length = postHeaderBytes.Length + fileStream.Length + boundarybytes.Length;
            httpReq.ContentLength = length;
            //写入请求的流
            Stream requestStream = httpReq.GetRequestStream();

            //开始正式传送头部信息
            requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);
            // The buffer holds at most 4096 bytes. A 10000-byte file is sent as 4096, 4096 and
            // 1808 bytes; an empty file gets a zero-length buffer, so the loop ends at once.
            byte[] buffer = new Byte[checked((uint)Math.Min(4096, (int)fileStream.Length))];
            //开始发送文件内容
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
            }
            fileStream.Close();

            //最后写入分割符，以示结束
            requestStream.Write(boundarybytes, 0, boundarybytes.Length);

            //获取回传信息
            WebResponse webResponse = httpReq.GetResponse();
            Stream responseStream = webResponse.GetResponseStream();
            StreamReader responseReader = new StreamReader(responseStream);
            string responseReceived = responseReader.ReadToEnd();
            fileStream.Close();
            requestStream.Close();
            responseStream.Close();
            responseReader.Close();
            return responseReceived;
        }
    }
}
