using System.Diagnostics;
using System.IO;

namespace ZalbeDex.Installer;

/// <summary>
/// Does the install and uninstall work off the UI thread and reports each step; holds no WPF, so
/// the wizard, the uninstall window and the quiet uninstall share it.
/// </summary>
public sealed class InstallerEngine
{
    private readonly InstallerConfig _config;
    private readonly InstallerStrings _strings = InstallerStrings.Instance;

    public InstallerEngine(InstallerConfig config)
    {
        _config = config;
    }

    /// <summary>
    /// False, with the reason in error, for an empty, relative or malformed path, or one where no
    /// file can be written; the folder is created on the way, as the install would create it.
    /// </summary>
    public bool ValidateInstallPath(string path, out string error)
    {
        error = "";
        if (string.IsNullOrWhiteSpace(path))
        {
            error = "The path is empty.";
            return false;
        }
        if (!Path.IsPathFullyQualified(path))
        {
            error = "The path must be absolute.";
            return false;
        }
        try
        {
            var folder = Directory.CreateDirectory(Path.GetFullPath(path)).FullName;
            var probe = Path.Combine(folder, Path.GetRandomFileName());
            File.WriteAllText(probe, "");
            File.Delete(probe);
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Copies the payload folder beside the setup and the setup itself as uninstaller into the
    /// install folder, registers the uninstaller and creates the chosen shortcuts.
    /// </summary>
    public Task InstallAsync(InstallOptions options, IProgress<InstallProgress> progress, CancellationToken cancellationToken) =>
        Task.Run(async () =>
        {
            try
            {
                var installPath = Path.GetFullPath(options.InstallPath);
                Report(progress, 0, "Preparing");
                await ProcessHelper.CloseApplicationAsync(_config);

                var payload = Path.Combine(AppContext.BaseDirectory, "payload");
                var files = Directory.GetFiles(payload, "*", SearchOption.AllDirectories);
                long size = 0;
                for (var i = 0; i < files.Length; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var relative = Path.GetRelativePath(payload, files[i]);
                    var target = Path.Combine(installPath, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                    File.Copy(files[i], target, overwrite: true);
                    size += new FileInfo(target).Length;
                    // Files take the range 5–85 of the bar.
                    progress.Report(new InstallProgress(5 + 80 * (i + 1) / files.Length, relative));
                }
                Log("Copied " + files.Length + " files to " + installPath);

                // The single-file setup is a whole uninstaller, started with /uninstall.
                var uninstaller = _config.UninstallerPath(installPath);
                File.Copy(Environment.ProcessPath!, uninstaller, overwrite: true);
                size += new FileInfo(uninstaller).Length;
                Log("Copied uninstaller to " + uninstaller);

                Report(progress, 88, "Registering");
                RegistryHelper.Register(_config, installPath, size);

                Report(progress, 94, "CreatingShortcuts");
                var mainExe = _config.MainExePath(installPath);
                if (options.CreateDesktopShortcut) CreateShortcut(DesktopShortcutPath, mainExe, "");
                if (options.CreateStartMenuShortcuts)
                {
                    Directory.CreateDirectory(StartMenuFolder);
                    CreateShortcut(Path.Combine(StartMenuFolder, _config.ProductName + ".lnk"), mainExe, "");
                    CreateShortcut(Path.Combine(StartMenuFolder, _strings.Format("UninstallTitle", _config.ProductName) + ".lnk"),
                        uninstaller, "/uninstall");
                }

                Report(progress, 100, "InstallComplete");
                if (options.LaunchAfterInstall) Launch(installPath);
            }
            catch (Exception ex)
            {
                Log("INSTALL ERROR: " + ex);
                throw;
            }
        }, cancellationToken);

    /// <summary>
    /// Starts the installed GameCam from the given install folder.
    /// </summary>
    public void Launch(string installPath)
    {
        Log("Launching " + _config.MainExePath(installPath));
        Process.Start(new ProcessStartInfo(_config.MainExePath(installPath))
        {
            UseShellExecute = true,
            WorkingDirectory = installPath
        })?.Dispose();
    }

    /// <summary>
    /// Closes GameCam, then removes its shortcuts, registrations, optionally the user data, and the
    /// registered install folder.
    /// </summary>
    public Task UninstallAsync(bool removeUserData, IProgress<InstallProgress> progress, CancellationToken cancellationToken) =>
        Task.Run(async () =>
        {
            try
            {
                // Read before RegistryHelper.Remove deletes the entry that holds it.
                var installPath = RegistryHelper.FindInstallLocation(_config);
                Log("Uninstalling from " + (installPath ?? "(no registered folder)"));
                await ProcessHelper.CloseApplicationAsync(_config);

                Report(progress, 10, "RemovingShortcuts");
                File.Delete(DesktopShortcutPath);
                if (Directory.Exists(StartMenuFolder)) Directory.Delete(StartMenuFolder, recursive: true);

                Report(progress, 30, "RemovingRegistrations");
                RegistryHelper.Remove(_config);

                if (removeUserData)
                {
                    Report(progress, 50, "RemovingUserData");
                    if (Directory.Exists(_config.UserDataPath)) Directory.Delete(_config.UserDataPath, recursive: true);
                }

                Report(progress, 70, "RemovingFiles");
                // rd goes on past anything it can't remove, which is why its exit code is not read.
                if (installPath is not null)
                    await ProcessHelper.RunCleanupCommandAsync("cmd.exe", "/c", "rd", "/s", "/q", installPath);

                Report(progress, 100, "UninstallComplete");
            }
            catch (Exception ex)
            {
                Log("UNINSTALL ERROR: " + ex);
                throw;
            }
        }, cancellationToken);

    private string DesktopShortcutPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), _config.ProductName + ".lnk");

    private string StartMenuFolder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.Programs), _config.ProductName);

    private void Report(IProgress<InstallProgress> progress, int percentage, string key)
    {
        Log(key);
        progress.Report(new InstallProgress(percentage, _strings[key]));
    }

    private void Log(string message) => InstallerLogger.Write(_config, message);

    /// <summary>
    /// Writes a .lnk file through the WScript.Shell COM object, which every Windows has.
    /// </summary>
    private static void CreateShortcut(string shortcutPath, string targetPath, string arguments)
    {
        dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", throwOnError: true)!)!;
        var shortcut = shell.CreateShortcut(shortcutPath);
        shortcut.TargetPath = targetPath;
        shortcut.Arguments = arguments;
        shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
        shortcut.Save();
    }
}
