using System.Diagnostics;
using System.IO;
using System.Windows;

namespace ZalbeDex.Installer;

/// <summary>
/// Starts the setup wizard, or with /uninstall the uninstall window, or with /uninstall /quiet an
/// uninstall with no window that keeps the user data.
/// </summary>
public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var config = new InstallerConfig();
        var engine = new InstallerEngine(config);
        var uninstall = e.Args.Contains("/uninstall", StringComparer.OrdinalIgnoreCase);
        if (uninstall && RelaunchOutsideInstallFolder(config, e.Args))
        {
            Shutdown();
            return;
        }
        if (uninstall && e.Args.Contains("/quiet", StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                await engine.UninstallAsync(removeUserData: false, new Progress<InstallProgress>(), CancellationToken.None);
                Shutdown();
            }
            catch (Exception ex)
            {
                InstallerLogger.Write(config, "QUIET UNINSTALL ERROR: " + ex);
                Shutdown(1);
            }
            return;
        }
        MainWindow = uninstall ? new UninstallWindow(config, engine) : new MainWindow(config, engine);
        MainWindow.Show();
    }

    /// <summary>
    /// An uninstaller running from the install folder would lock it, so it copies itself to the
    /// temp folder and starts the copy with the same arguments; true when this instance must end.
    /// </summary>
    private static bool RelaunchOutsideInstallFolder(InstallerConfig config, string[] args)
    {
        var installPath = RegistryHelper.FindInstallLocation(config);
        var exePath = Environment.ProcessPath!;
        if (installPath is null || !string.Equals(Path.TrimEndingDirectorySeparator(Path.GetFullPath(installPath)),
                Path.GetDirectoryName(exePath), StringComparison.OrdinalIgnoreCase))
            return false;
        var copy = Path.Combine(Path.GetTempPath(), config.ProductName + "_" + Path.GetFileName(exePath));
        File.Copy(exePath, copy, overwrite: true);
        var startInfo = new ProcessStartInfo(copy) { UseShellExecute = false };
        foreach (var argument in args) startInfo.ArgumentList.Add(argument);
        Process.Start(startInfo)?.Dispose();
        return true;
    }
}
