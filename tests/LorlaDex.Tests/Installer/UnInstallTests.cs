/*
 * Checks that the uninstaller finishes even when the install folder no longer exists. The test
 * registers a GUID-named product whose install path was never created, giving it one desktop
 * shortcut file and a start-menu folder. It hands this to UnInstallTool through
 * EnvironmentInfo.RegisterInfo and runs Uninstall synchronously. It then expects the completion
 * event, no registry entry, and both shortcut locations removed. The static event handler is
 * unsubscribed and the key deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonTools;
using UnInstallTool;
using Xunit;

namespace LorlaDex.Tests.Installer
{
    public class UnInstallTests
    {
        [Fact]
        public void WithTheInstallFolderGone_TheUninstallStillCompletes_RemovingTheRegistryEntryAndShortcuts()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lorladex-uninstall-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "menu"));
            var lnk = Path.Combine(dir, "智行车场盒子.lnk");
            File.WriteAllText(lnk, "");
            var info = new RegisterInfo
            {
                RegKey = "LorlaDexTests" + Guid.NewGuid().ToString("N"),
                Path = Path.Combine(dir, "LorlaDex"),
                InstallLocation = Path.Combine(dir, "LorlaDex"),
                LstDeskTopLnkPath = new List<string> { lnk },
                StartMenuLnkPath = Path.Combine(dir, "menu")
            };
            // Registers the entry first, so there is something for Uninstall to remove and for
            // GetInstallInfo to look for afterwards.
            RegisterHelper.SetLorlaDexRegister(info);
            EnvironmentInfo.RegisterInfo = info;
            var completed = false;
            Action onCompleted = () => completed = true;
            // The event is static, so the handler is removed in finally to keep it from firing for
            // other tests.
            UnInstallHelper.OnUnInstallCompleted += onCompleted;
            try
            {
                UnInstallHelper.Uninstall();

                Assert.True(completed);
                // A fresh RegisterInfo carrying only the key: false means the entry can no longer
                // be found.
                Assert.False(RegisterHelper.GetInstallInfo(new RegisterInfo { RegKey = info.RegKey }));
                Assert.False(File.Exists(lnk));
                Assert.False(Directory.Exists(info.StartMenuLnkPath));
            }
            finally
            {
                UnInstallHelper.OnUnInstallCompleted -= onCompleted;
                RegisterHelper.DeleteRegister(info);
            }
        }
    }
}
