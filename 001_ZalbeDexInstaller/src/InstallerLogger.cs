using System.IO;

namespace ZalbeDex.Installer;

/// <summary>
/// Keeps a log of every setup and uninstall step in the temp folder, so a failed run can be traced.
/// </summary>
public static class InstallerLogger
{
    /// <summary>
    /// Appends the message as one time-stamped line to the product's setup log.
    /// </summary>
    public static void Write(InstallerConfig config, string message) =>
        File.AppendAllText(Path.Combine(Path.GetTempPath(), config.ProductName + "_Setup.log"),
            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
}
