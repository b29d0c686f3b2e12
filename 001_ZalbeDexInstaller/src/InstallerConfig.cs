using System.IO;

namespace ZalbeDex.Installer;

/// <summary>
/// What the setup installs and where: product data, paths and registry names for GameCam.
/// </summary>
public sealed class InstallerConfig
{
    public string ProductName { get; init; } = "GameCam";
    public string ProductVersion { get; init; } = "1.0.0";
    public string Publisher { get; init; } = "ZalbeDex";
    public string WebsiteUrl { get; init; } = "https://zalbedex.example/gamecam";
    /// <summary>
    /// Per user, so no admin rights are needed; RegistryHelper then falls back to the user hive.
    /// Environment variables stay unexpanded here; ExpandedInstallPath resolves them.
    /// </summary>
    public string InstallPath { get; init; } = @"%LOCALAPPDATA%\Programs\GameCam";
    public string MainExeName { get; init; } = "GameCam.exe";
    /// <summary>
    /// Name of the Add/Remove Programs entry; it must never change between versions.
    /// </summary>
    public string StableProductId { get; init; } = "{728C2120-BEEC-4217-809E-664A21F21C2D}";
    public string RegistryKey { get; init; } = @"Software\ZalbeDex\GameCam";

    public string ExpandedInstallPath => Environment.ExpandEnvironmentVariables(InstallPath);

    /// <summary>
    /// Videos\GameCam, where GameCam saves its recordings; the uninstall removes it only on request.
    /// </summary>
    public string UserDataPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), ProductName);

    public string MainExePath(string installPath) => Path.Combine(installPath, MainExeName);

    public string UninstallerPath(string installPath) => Path.Combine(installPath, "Uninstall.exe");
}
