/*
 * Manages charging standards. Adding a standard first downloads any referenced config file over
 * HTTP into a CalcFreeXml folder under the application base directory, then saves the standard
 * through the injected IChargingStandardManager. Reads, deletes and per-seal parameter calls go
 * straight to that manager. The ref-based overloads instead query a parking controller through the
 * proxy resolved from the dependency container. Downloads are serialized across all instances by
 * one static lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCChargingStandard
    {
        private IChargingStandardManager m_ChargingStandard;

        private IParkingControllerProxy m_ParkingControllerProxy;

        public UCChargingStandard(IChargingStandardManager manager)
        {
            m_ChargingStandard = manager;

            m_ParkingControllerProxy = EnvironmentInfo.Dependency.ResolveType<IParkingControllerProxy>();
        }
        /// <summary>
        /// 添加计费标准
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool AddChargingStandardInfo(ChargingStandardInfo info)
        {
            bool result = false;
            // A standard with no config file path is saved without a download; a failed download
            // returns false before anything is saved.
            if (!string.IsNullOrEmpty(info.ConfigFilePath))
            {
                result = DownLoadConfigFile(info.ConfigFilePath);
                if (!result) return false;
            }
            result = m_ChargingStandard.SaveChargingStandard(info);
            return result;
        }
        public bool AddChargingStandardParam(ChargeStandardSealTypeParam info)
        {
            return m_ChargingStandard.SaveChargingStandardParam(info);
        }

        /// <summary>
        /// Returns the first parameter whose SealID matches, or null when the manager gives null,
        /// an empty list or no match.
        /// </summary>
        public ChargeStandardSealTypeParam GetChargingStandardParam(int sealID)
        {
            var data = m_ChargingStandard.GetParam();
            if (data != null && data.Count > 0)
            {
                return data.Find(o =>
                {
                    return o.SealID == sealID;
                });
            }
            return null;
        }

        public bool DeleteChargingStandard(ChargingStandardInfo info)
        {
            return m_ChargingStandard.DeleteChargingStandard(info);
        }

        public bool DeleteChargingStandardParam(ChargeStandardSealTypeParam info)
        {
            return m_ChargingStandard.DeleteChargingStandardParam(info);
        }

        /// <summary>
        /// 添加月卡延时缴费计费规则
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool AddMonthCardChargingStandard(MonthDelayParam info)
        {
            return m_ChargingStandard.SaveMonthCardChargingStandard(info);
        }


        /// <summary>
        /// 计费规则
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool DownLoadConfigFile(string url)
        {
            // The lock is static, so downloads from every instance run one at a time.
            lock (_threadLock)
            {
                Stream responseStream = null;
                Stream fileStream = null;
                try
                {
                    // 设置参数
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    // Waits at most 30000 ms for a response. Any exception, including a timeout or
                    // the WebException GetResponse throws for an error status, lands in the catch
                    // and yields false.
                    request.Timeout = 30000;
                    //发送请求并获取相应回应数据
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    responseStream = response.GetResponseStream();
                    string filePath = AppDomain.CurrentDomain.BaseDirectory;
                    filePath = Path.Combine(filePath, "CalcFreeXml") + Path.DirectorySeparatorChar;
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }

                    // The file name is the text after the last '/', so a URL ending in /a/std.xml
                    // gives std.xml; a URL with no '/' uses the whole string.
                    string fileName = url.Substring(url.LastIndexOf("/") + 1);
                    string baseFolder = Path.GetFullPath(filePath);
                    fileName = Path.GetFullPath(filePath + fileName);
                    // The resolved path must lie under the CalcFreeXml folder and be longer than
                    // it. A name like ..\x that resolves outside the folder, or an empty name from
                    // a URL ending in '/', returns false without writing anything.
                    if (!fileName.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) || fileName.Length <= baseFolder.Length)
                    {
                        responseStream.Close();
                        return false;
                    }
                    // An existing file with the same name is replaced.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    fileStream = new FileStream(fileName, FileMode.Create);
                    // Copies the response in 1024-byte chunks until Read returns 0 at end of
                    // stream.
                    byte[] buff = new byte[1024];
                    int c = responseStream.Read(buff, 0, buff.Length);
                    while (c > 0)
                    {
                        fileStream.Write(buff, 0, c);
                        c = responseStream.Read(buff, 0, buff.Length);
                    }

                    fileStream.Close();
                    responseStream.Close();
                    return true;
                }
                catch
                {
                    // Closes whichever streams were opened before the failure.
                    if (fileStream != null) fileStream.Close();
                    if (responseStream != null) responseStream.Close();
                    return false;
                }
            }
        }
        /// <summary>
        /// 请求计费标准
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="csiInfo"></param>
        /// <returns></returns>
        public int GetChargingStandardInfo(ParkingController deviceInfo, ref ChargingStandardInfo csiInfo)
        {
            // Returns the proxy's int status unchanged; csiInfo is passed by ref so the proxy can
            // replace it.
            return m_ParkingControllerProxy.GetChargingStandardInfo(deviceInfo, ref csiInfo);
        }
        /// <summary>
        /// 获取计费标准
        /// </summary>
        /// <returns></returns>
        public ChargingStandardInfo GetChargingStandardInfo()
        {
            return m_ChargingStandard.Get();
        }
        /// <summary>
        /// 获取计费参数
        /// </summary>
        /// <returns></returns>
        public List<ChargeStandardSealTypeParam> GetChargeStandardSealTypeParam()
        {
            return m_ChargingStandard.GetParam();
        }
        /// <summary>
        /// 请求计费参数
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="csstpInfos"></param>
        /// <returns></returns>
        public int GetChargeStandardSealTypeParam(ParkingController deviceInfo, ref List<ChargeStandardSealTypeParam> csstpInfos)
        {
            return m_ParkingControllerProxy.GetChargeStandardSealTypeParam(deviceInfo, ref csstpInfos);
        }

        #region 私有字段
        /// <summary>
        /// Shared by all instances, so concurrent DownLoadConfigFile calls never overlap.
        /// </summary>
        private static object _threadLock = new object();
        #endregion
    }
}
