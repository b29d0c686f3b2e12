/*
 * Records, finds and deletes the product's uninstall entry and product key in the 64-bit registry
 * view. Register tries the machine-wide hive first and falls back to the current user when access
 * is denied. FindInstallLocation and Remove check both hives in that same order.
 */
using Microsoft.Win32;

namespace ZalbeDex.Installer;

public static class RegistryHelper
{
    private const string UninstallRoot = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

    public static void Register(InstallerConfig config, string installPath, long sizeBytes)
    {
        try
        {
            Write(RegistryHive.LocalMachine, config, installPath, sizeBytes);
        }
        catch (UnauthorizedAccessException)
        {
            // The fallback covers both a denied HKLM write and a null CreateSubKey result, which
            // Write turns into the same exception.
            Write(RegistryHive.CurrentUser, config, installPath, sizeBytes);
        }
    }

    public static void Remove(InstallerConfig config)
    {
        foreach (var hive in new[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
        {
            using var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            // Missing keys are ignored, so removal can run for a per-user install where the HKLM
            // keys never existed.
            root.DeleteSubKeyTree(UninstallRoot + "\\" + config.StableProductId, throwOnMissingSubKey: false);
            root.DeleteSubKeyTree(config.RegistryKey, throwOnMissingSubKey: false);
        }
    }

    public static string? FindInstallLocation(InstallerConfig config)
    {
        foreach (var hive in new[] { RegistryHive.LocalMachine, RegistryHive.CurrentUser })
        {
            using var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            using var uninstall = root.OpenSubKey(UninstallRoot + "\\" + config.StableProductId);
            // The first non-blank InstallLocation wins, so a machine-wide registration takes
            // precedence over a per-user one.
            if (uninstall?.GetValue("InstallLocation") is string path && !string.IsNullOrWhiteSpace(path))
                return path;
        }
        return null;
    }

    private static void Write(RegistryHive hive, InstallerConfig config, string installPath, long sizeBytes)
    {
        using var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
        using var uninstall = root.CreateSubKey(UninstallRoot + "\\" + config.StableProductId, true)
            ?? throw new UnauthorizedAccessException("Cannot create uninstall registry key.");
        var uninstaller = config.UninstallerPath(installPath);
        uninstall.SetValue("DisplayName", config.ProductName);
        uninstall.SetValue("DisplayVersion", config.ProductVersion);
        uninstall.SetValue("Publisher", config.Publisher);
        uninstall.SetValue("InstallLocation", installPath);
        // The trailing ,0 selects the first icon in the executable.
        uninstall.SetValue("DisplayIcon", "\"" + config.MainExePath(installPath) + "\",0");
        // The uninstaller path is quoted and followed by /uninstall; the quiet variant adds /quiet
        // for unattended removal.
        uninstall.SetValue("UninstallString", "\"" + uninstaller + "\" /uninstall");
        uninstall.SetValue("QuietUninstallString", "\"" + uninstaller + "\" /uninstall /quiet");
        uninstall.SetValue("URLInfoAbout", config.WebsiteUrl);
        // The size is stored in kilobytes and clamped to the DWORD range; for example, 52,428,800
        // bytes becomes 51,200.
        uninstall.SetValue("EstimatedSize", Math.Clamp(sizeBytes / 1024, 0L, uint.MaxValue), RegistryValueKind.DWord);
        // The date is written in yyyyMMdd form from the local clock.
        uninstall.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"));
        uninstall.SetValue("NoModify", 1, RegistryValueKind.DWord);
        uninstall.SetValue("NoRepair", 1, RegistryValueKind.DWord);
        // A null result for the product key is tolerated silently, unlike a null result for the
        // uninstall key.
        using var product = root.CreateSubKey(config.RegistryKey, true);
        product?.SetValue("InstallPath", installPath);
        product?.SetValue("Version", config.ProductVersion);
    }
}
