/*
 * Sends pass pictures to a watermark service over HTTP, uploads picture files, and retries
 * watermark requests that have not completed. ProcessPicture splits a ';'-separated path list into
 * upload URLs. Each URL is either stored through IPictureProcessManager without a request (offline
 * case) or handed to PrintWater, directly or on the thread pool. PrintWater posts the watermark
 * text up to three times and records the outcome in the picture store: deleted on success,
 * otherwise its try count is raised. PrintWaterStringWithThread starts a loop that replays stored
 * pictures every ten minutes and purges request, picture and log records during hour 2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;
using System.Net;
using System.IO;
using System.Threading;
using NewG3.Framework.Helper;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace LorlaDex.UseCases.EnterOutManage
{
    public static class CommHelper
    {
        #region 字段
        /// <summary>
        /// Maximum number of POST attempts PrintWater makes for one picture in one call.
        /// </summary>
        private static readonly int m_maxTryTimes = 3;
        /// <summary>
        /// Prefix put before every watermark text that is posted as the form body.
        /// </summary>
        private const string WATERPARAM = "water=";
        /// <summary>
        /// The three managers are resolved from the dependency container once, when the class is
        /// first used, and are shared by every thread that calls in.
        /// </summary>
        private static IPictureProcessManager m_picProManager = EnvironmentInfo.Dependency.ResolveType<IPictureProcessManager>();
        private static IRequestManager m_requestManager = EnvironmentInfo.Dependency.ResolveType<IRequestManager>();
        private static IParkBllLogsManager m_parkBllLogsManager = EnvironmentInfo.Dependency.ResolveType<IParkBllLogsManager>();
        #endregion

        #region 常规水印线程操作
        /// <summary>
        /// Builds the watermark text from the pass record and operator name. The pictures are only
        /// stored for later when the record's OfflineFlag equals the OffLine value.
        /// </summary>
        public static string ProcessPicture(VehiclePassInfo enterInfo, string operatorName)
        {
            string waterMarkString = WATERPARAM + GetWaterMarkString(enterInfo, operatorName);
            return ProcessPicture(waterMarkString, enterInfo.PicturePath, enterInfo.SerialNo.ToString(), enterInfo.OfflineFlag == (int)enumOffLineFlag.OffLine, true);
        } 

        /// <summary>
        /// Uses info.ToString() as the watermark text, with an empty record ID and never offline;
        /// async keeps its default, so the requests go to the thread pool.
        /// </summary>
        public static string ProcessPicture<T>(T info, string PicturePath)
        {
            string waterMarkString = WATERPARAM + info.ToString();
            return ProcessPicture(waterMarkString, PicturePath, string.Empty, false);
        }

        /// <summary>
        /// Returns PicturePath exactly as it was passed in, whatever happens to the requests;
        /// exceptions are logged, not thrown.
        /// </summary>
        public static string ProcessPicture(string waterMarkString, string PicturePath, string recordId, bool offlineFlag, bool async = true)
        {
            string result = PicturePath;
            try
            {
                // Strips "down/pic/" so that each remaining path starts with the date part read
                // below.
                PicturePath = PicturePath.Replace("down/pic/", "");
                if (!string.IsNullOrEmpty(PicturePath))
                {
                    // Trimming ';' at both ends keeps Split from producing an empty first or last
                    // entry.
                    string path = PicturePath.Trim(new char[] { ';' });
                    string[] picPaths = path.Split(new char[] { ';' });
                    string uriFormat = "/upload/water?date={0}&type={1}&devno={2}&filename={3}";
                    foreach (string picPath in picPaths)
                    {
                        // Pictures whose name ends with "XT.bmp" get no watermark request.
                        if (!picPath.EndsWith("XT.bmp"))
                        {
                            // Each path is read as date, type, device number and file name:
                            // "d/t/7/a.jpg" becomes ?date=d&type=t&devno=7&filename=a.jpg. Fewer
                            // than four parts throw, and the outer catch logs this and stops the
                            // remaining pictures.
                            string[] strparam = picPath.Split('/');
                            string url = EnvironmentInfo.UploadUrl + string.Format(uriFormat, strparam[0], strparam[1], strparam[2], strparam[3]);

                            // Offline pictures are only stored, with status Fail and zero tries,
                            // and no HTTP request is made now.
                            if (offlineFlag) //写入表
                            {
                                ProcessImage img = new ProcessImage();
                                img.RecordId = recordId;
                                img.WaterString = waterMarkString;
                                img.PicPath = url;
                                img.Status = (int)ProcessImgStatus.Fail;
                                img.TryTimes = 0;

                                m_picProManager.Add(img);

                                continue;
                            }

                            if (async)
                            {
                                // WaitCallback takes one object, so the values are packed into a
                                // string array that PrintWater reads back as url, watermark text
                                // and record ID.
                                ThreadPool.QueueUserWorkItem(new WaitCallback(PrintWater), new string[] { url, waterMarkString, recordId });
                                continue;
                            }

                            // The synchronous path blocks the caller for up to m_maxTryTimes
                            // attempts, with one-second pauses between them.
                            PrintWater(new string[] { url, waterMarkString, recordId });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }

            return result;
        }

        /// <summary>
        /// uriParams needs at least four values, in the same date, type, device number and file
        /// name order as ProcessPicture. Returns the server's file URL, or "" on any failure.
        /// </summary>
        public static string UploadPicFile(string filePath, string[] uriParams)
        {
            string uriFormat = "/upload/pic?date={0}&type={1}&devno={2}&filename={3}";

            string url = EnvironmentInfo.UploadUrl + string.Format(uriFormat, uriParams[0], uriParams[1], uriParams[2], uriParams[3]);
            return RequestUploadFile(filePath, url);
        }

        static string RequestUploadFile(string filePath, string desUrl)
        {
            try
            {
                EnvironmentInfo.Log.WriteWarnLog("上传的图片，请求url:" + desUrl);
                Uri uri = new Uri(desUrl);
                WebClient client = new WebClient();
                // UploadFile sends the file as a multipart POST and returns the raw response body,
                // which is decoded below.
                byte[] result = client.UploadFile(uri, "POST", filePath);

                MemoryStream ms = new MemoryStream(result);
                StreamReader sr = new StreamReader(ms);
                string responseText = sr.ReadToEnd();
                sr.Close();

                ProcessResult r;

                try
                {
                    r = JsonHelper.Decode<ProcessResult>(responseText);
                }
                catch (Exception ex)
                {
                    r = null;
                    EnvironmentInfo.Log.WriteErrorLog("上传图片，返回数据异常", ex);
                }  

                // Only the 服务器接收数据并保存成功 code yields a URL. Any other code, a null decode or a
                // reply that fails to decode gives "".
                if (r != null)
                {
                    switch (r.enumCode)
                    {
                        case enumProcessImgCode.服务器接收数据并保存成功:
                            EnvironmentInfo.Log.WriteWarnLog(string.Format("上传图片，服务器返回图片路径:{0}", r.data.FileUrl));
                            return r.data.FileUrl;
                        default: return "";
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            return "";
        }

        #endregion

        #region 水印字符处理
        /// <summary>
        /// The text format itself comes from WatermarkBaseInfo.ToWatermarkString.
        /// </summary>
        private static string GetWaterMarkString(VehiclePassInfo enterInfo, string operatorName)
        {
            WatermarkBaseInfo waterInfo = new WatermarkBaseInfo()
            {
                Plate = enterInfo.Vehicle.Plate,
                CredentialNO = enterInfo.CredentialNo,
                ParkingControllerName = enterInfo.Controller.Name,
                OperatorName = operatorName,
                EventTime = enterInfo.EventTime,
                Logo = enterInfo.Vehicle.Logo,
                PlateColor = enterInfo.Vehicle.PlateColor
            };

            return waterInfo.ToWatermarkString();
        }

        #endregion

        #region 获取、重新打印水印字符串
        /// <summary>
        /// 单独开线程补打水印方法
        /// </summary>
        /// <param name="recordId"></param>
        /// <param name="filePath"></param>
        public static void RequestPrintWaterStringAgain(string recordId, string filePath)
        {
            //获取状态改变的图片
            List<ProcessImage> tryPicList = m_picProManager.GetUnProcessImg(recordId, (int)ProcessImgStatus.Fail);
            // Records in both the Fail and the Processing state are candidates for this retry.
            tryPicList.AddRange(m_picProManager.GetUnProcessImg(recordId, (int)ProcessImgStatus.Processing));

            if (tryPicList.Count <= 0)
            {
                return;
            }

            //过滤已经尝试的图片
            int index = filePath.LastIndexOf("/");

            // Matches on the text after the last '/' in filePath; when there is no '/', the index
            // is -1 and the whole filePath is used. Only the first match is retried.
            ProcessImage tryPic = tryPicList.Find(x => x.PicPath.Contains(filePath.Substring(index + 1)));
            // Records already tried 10 or more times are left alone. PrintWater runs on the
            // calling thread here.
            if (tryPic != null && tryPic.TryTimes < 10)
            {
                PrintWater(new string[] { tryPic.PicPath, tryPic.WaterString, recordId });
                EnvironmentInfo.Log.WriteWarnLog(string.Format("记录ID:{0} 再次请求打水印", recordId));
            }
        }

        /// <summary>
        /// 开启线程循环打水印
        /// </summary>
        public static void PrintWaterStringWithThread()
        {
            // IsBackground lets the process exit without waiting for this endless loop.
            Thread thread = new Thread(new ThreadStart(delegate()
            {
                while (true)
                {
                    // The sleep comes first, so the first replay happens ten minutes after start;
                    // the purge before thread.Start covers startup.
                    Thread.Sleep(10 * 60 * 1000); //10分钟执行一次

                    List<ProcessImage> tryPicList = m_picProManager.GetAllUnPrintImg();
                    foreach (ProcessImage tryPic in tryPicList)
                    {
                        PrintWater(new string[] { tryPic.PicPath, tryPic.WaterString, tryPic.RecordId });
                        // A one-second gap between pictures spaces out the requests to the
                        // watermark service.
                        Thread.Sleep(1000);
                        EnvironmentInfo.Log.WriteDebugLog(string.Format("后台线程请求重打水印，记录ID:{0}", tryPic.RecordId));
                    }

                    // Checked after each pass; passes are ten minutes apart, so the purge can run
                    // several times during hour 2.
                    if (DateTimeHelper.CurrentTime.Hour == 2)
                    {
                        m_requestManager.DeleteRecord(); //定时清空请求记录表
                        m_picProManager.DeleteTryTimesOver10(); //定时清空数据库重试次数超过10次的数据
                        m_parkBllLogsManager.DeleteLog(); //定时清空数据库无法上传记录
                    }
                }
            })) { IsBackground = true };

            // These purges run synchronously on the caller's thread, so an exception here reaches
            // the caller and the loop thread is not started.
            m_requestManager.DeleteRecord(); //清空请求记录表
            m_picProManager.DeleteTryTimesOver10(); //清空数据库重试次数超过10次的数据
            m_parkBllLogsManager.DeleteLog(); //清空数据库无法上传记录

            thread.Start();
            EnvironmentInfo.Log.WriteWarnLog("循环打水印的后台线程已经启动...");
        }

        /// <summary>
        /// obj must be a string[] of url, watermark text and record ID. The picture is first added
        /// as a Fail record with zero tries, then updated or deleted by record ID and file name
        /// after each attempt.
        /// </summary>
        private static void PrintWater(object obj)
        {
            bool @lock = false;
            SpinLock spinLock = new SpinLock();
            try
            {
                spinLock.TryEnter(ref @lock);

                if (@lock)
                {
                    string result = "";
                    string[] info = obj as string[];
                    string url = info[0];
                    string waterString = info[1];
                    ProcessImage processImg = new ProcessImage();
                    processImg.RecordId = info[2];
                    processImg.WaterString = waterString;
                    processImg.PicPath = url;
                    processImg.Status = (int)ProcessImgStatus.Fail;
                    processImg.TryTimes = 0;

                    // The file name is the text after the last '=' in the URL, which is the
                    // filename value that ProcessPicture put at the end.
                    int index = url.LastIndexOf("=");
                    string fileName = url.Substring(index + 1);

                    // The list returned by Add is used to read the stored TryTimes for this URL;
                    // when it is empty, the try count is set to 1.
                    List<ProcessImage> picList = m_picProManager.Add(processImg);
                    for (int i = 0; i < m_maxTryTimes; i++)
                    {
                        byte[] to_post_data = Encoding.UTF8.GetBytes(waterString);
                        //请求打水印模块
                        try
                        {
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                            request.Method = "POST";
                            request.ContentType = "application/x-www-form-urlencoded";
                            request.ContentLength = to_post_data.Length;
                            // Each attempt waits at most one second; a timeout throws into the
                            // catch below, which raises the try count.
                            request.Timeout = 1000;
                            Stream stream = request.GetRequestStream();
                            stream.Write(to_post_data, 0, to_post_data.Length);
                            stream.Close();

                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            // On any other status, result keeps its value from the previous
                            // attempt, or "" on the first attempt.
                            if (HttpStatusCode.OK == response.StatusCode)
                            {
                                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                                result = sr.ReadToEnd();

                                sr.Close();
                                response.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed request adds one try and keeps the status Fail, and
                            // decoding still runs on the earlier result.
                            if (picList.Count > 0)
                            {
                                ProcessImage img = picList.Find(x => x.PicPath == url);
                                if (img != null)
                                    m_picProManager.Update(img.TryTimes + 1, (int)ProcessImgStatus.Fail, info[2], fileName);
                            }
                            else
                            {
                                m_picProManager.Update(1, (int)ProcessImgStatus.Fail, info[2], fileName);
                            }
                            EnvironmentInfo.Log.WriteErrorLog(string.Format("uri={0} errormsg={1}", url, ex.Message));
                        }

                        ProcessResult r = null;

                        //序列化
                        try
                        {
                            // If decoding throws, the loop ends and no further attempts are made.
                            r = JsonHelper.Decode<ProcessResult>(result);
                        }
                        catch (Exception)
                        {
                            EnvironmentInfo.Log.WriteErrorLog("打水印请求，中心返回的数据序列化异常:" + result);
                            break;
                        }

                        if (r != null)
                        {
                            switch (r.enumCode)
                            {
                                // Success deletes the stored record. 服务器正在处理图片 keeps it as Fail
                                // with one more try, and any other code marks it Processing with
                                // one more try.
                                case enumProcessImgCode.服务器接收数据并保存成功: m_picProManager.Delete(processImg); break;
                                case enumProcessImgCode.服务器正在处理图片: 
                                    if (picList.Count > 0)
                                    {
                                        ProcessImage img = picList.Find(x => x.PicPath == url);
                                        if (img != null)
                                            m_picProManager.Update(img.TryTimes + 1, (int)ProcessImgStatus.Fail, info[2], fileName); 
                                    }
                                    else
                                    {
                                        m_picProManager.Update(1, (int)ProcessImgStatus.Fail, info[2], fileName); 
                                    }
                                    break;
                                default: 
                                    if (picList.Count > 0)
                                    {
                                        ProcessImage img = picList.Find(x => x.PicPath == url);
                                        if (img != null)
                                            m_picProManager.Update(img.TryTimes + 1, (int)ProcessImgStatus.Processing, info[2], fileName); 
                                    }
                                    else
                                    {
                                        m_picProManager.Update(1, (int)ProcessImgStatus.Processing, info[2], fileName);
                                    }
                                    break;
                            }
                            // Either of these two codes ends the attempts. Other codes and a null
                            // reply wait one second and try again, up to m_maxTryTimes.
                            if (r.enumCode == enumProcessImgCode.服务器接收数据并保存成功 || r.enumCode == enumProcessImgCode.服务器正在处理图片)
                            {
                                break;
                            }
                        }

                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            finally
            {
                if (@lock)
                {
                    spinLock.Exit();
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns a ';'-separated list into picture URLs: blank entries are dropped, entries
        /// containing "http" are kept as they are, and the rest are joined to DownloadUrl. Null or
        /// empty input gives an empty list.
        /// </summary>
        public static List<string> GetEnterPicPath(string enterPicPath)
        {
            List<string> picUrlList = new List<string>();
            //是否有进场照片
            if (!string.IsNullOrEmpty(enterPicPath))
            {
                string[] pathArray = enterPicPath.Split(';');
                for (int i = 0; i < pathArray.Length; i++)
                {
                    if (pathArray[i].Trim().Length > 0)
                    {
                        // Looks for "http" anywhere in the entry, not only at its start.
                        if (pathArray[i].TrimEnd().IndexOf("http") < 0)
                        {
                            // Changes the shared EnvironmentInfo.DownloadUrl itself, so the added
                            // '/' stays for later callers.
                            if (EnvironmentInfo.DownloadUrl[EnvironmentInfo.DownloadUrl.Length - 1] != '/')
                                EnvironmentInfo.DownloadUrl = EnvironmentInfo.DownloadUrl + "/";
                            // Because DownloadUrl now ends in '/', Path.Combine adds no separator
                            // of its own, which on Windows would be '\'.
                            picUrlList.Add(System.IO.Path.Combine(EnvironmentInfo.DownloadUrl, pathArray[i]));
                        }
                        else
                        {
                            picUrlList.Add(pathArray[i]);
                        }
                    }
                }
            }
            return picUrlList;
        }
    }

    /// <summary>
    /// Shape of the JSON reply from both the upload and the watermark endpoints, decoded with
    /// JsonHelper.
    /// </summary>
    [Serializable]
    public class ProcessResult
    {
        [DataMember]
        public string code { get; set; }

        public enumProcessImgCode enumCode
        {
            // Parses code as an int and casts it to the enum, so a non-numeric code makes reading
            // enumCode throw.
            get { return (enumProcessImgCode)int.Parse(this.code); }
        }
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public ImageFileData data { get; set; }
    }

    /// <summary>
    /// File details of a successful reply; RequestUploadFile returns FileUrl from it.
    /// </summary>
    [Serializable]
    public class ImageFileData
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string FileUrl { get; set; }
        [DataMember]
        public string UploadTime { get; set; }
        [DataMember]
        public string FullFileUrl { get; set; }
    }
}
