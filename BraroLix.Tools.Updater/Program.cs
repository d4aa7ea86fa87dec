using System;
using System.IO;
using NewG3.Framework.Helper;

namespace BraroLix.Tools.Updater
{
    public class Program
    {
        /// <summary>
        /// 升级程序入口：读取同目录下的 args.txt，执行升级（结果由 UpdateJalviTix 写入 update\result.txt），进度写到控制台与日志，退出码为 EnumErrorType
        /// </summary>
        public static int Main(string[] args)
        {
            // Arguments come only from args.txt beside the executable. Command-line args are
            // ignored.
            var inputArgs = ReadArgs(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "args.txt"));
            var result = UpdateJalviTix.StartUpdate(inputArgs, msg =>
            {
                Console.WriteLine(msg);
                LogHelper.Info(msg);
            });
            Console.WriteLine("升级结束：" + result);
            LogHelper.Info("升级结束：" + result);
            // A missing or unreadable args file gives InputArgErr (exit code 1) and no result.txt,
            // because that file lives under AppDir.
            return (int)result;
        }

        /// <summary>
        /// 读取升级参数，文件不存在或格式不对时返回 null
        /// </summary>
        public static InputArgs ReadArgs(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    LogHelper.Info("升级参数文件不存在：" + file);
                    return null;
                }
                var inputArgs = JsonHelper.Decode<InputArgs>(FileHelper.GetFileStrem(file));
                if (inputArgs != null)
                {
                    // The two database switches always come from the updater's own Config and
                    // override the file.
                    inputArgs.IsBakDB = Config.IsBackDB;
                    inputArgs.IsUpdateDB = Config.IsUpdateDB;
                }
                return inputArgs;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("读取升级参数失败：" + file, ex);
                return null;
            }
        }
    }
}
