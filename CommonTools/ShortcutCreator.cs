/*
 * Writes Windows .lnk shortcuts through the WScript.Shell COM object, late-bound with dynamic, and
 * returns true only after Save completes. CreateShortcutOnDesktop supplies the current user's
 * desktop folder and defers to CreateShortcut, which turns every failure into a log line and a
 * false result instead of an exception.
 */
using System;
using System.IO;

namespace CommonTools
{
    /// <summary>
    /// 创建 .lnk 快捷方式（通过 Windows 的 WScript.Shell，其他系统没有它时不创建）
    /// </summary>
    public static class ShortcutCreator
    {
        public static bool CreateShortcutOnDesktop(string name, string targetPath, string description, string iconLocation)
        {
            return CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), name, targetPath, description, iconLocation);
        }

        public static bool CreateShortcut(string dir, string name, string targetPath, string description, string iconLocation)
        {
            try
            {
                // Null means the ProgID is not registered on this machine, so the method returns
                // before creating any folder.
                var shellType = Type.GetTypeFromProgID("WScript.Shell");
                if (shellType == null)
                {
                    LogHelper.Info("没有 WScript.Shell，不创建快捷方式：" + name);
                    return false;
                }
                Directory.CreateDirectory(dir);
                dynamic shell = Activator.CreateInstance(shellType);
                dynamic lnk = shell.CreateShortcut(Path.Combine(dir, name + ".lnk"));
                lnk.TargetPath = targetPath;
                lnk.WorkingDirectory = Path.GetDirectoryName(targetPath);
                // A null description falls back to the shortcut name, and a null icon falls back
                // to the target file's icon at index 0.
                lnk.Description = description ?? name;
                lnk.IconLocation = iconLocation ?? targetPath + ",0";
                lnk.Save();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Info(string.Format("创建快捷方式失败：{0}，{1}", name, ex.Message));
                return false;
            }
        }
    }
}
