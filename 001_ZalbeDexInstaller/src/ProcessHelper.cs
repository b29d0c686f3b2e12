/*
 * Stops running copies of the installed application and runs helper processes hidden, awaiting
 * each one's exit before returning.
 */
using System.Diagnostics;
using System.IO;

namespace ZalbeDex.Installer;

public static class ProcessHelper
{
    public static async Task CloseApplicationAsync(InstallerConfig config)
    {
        var name = Path.GetFileNameWithoutExtension(config.MainExeName);
        foreach (var process in Process.GetProcessesByName(name))
        {
            try
            {
                // Skips the current process in case it shares the application's executable name.
                if (process.Id == Environment.ProcessId) continue;
                process.CloseMainWindow();
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                // Each process gets five seconds to exit after the close request; on timeout its
                // whole process tree is killed and awaited.
                try { await process.WaitForExitAsync(timeout.Token); }
                catch (OperationCanceledException) { process.Kill(entireProcessTree: true); await process.WaitForExitAsync(); }
            }
            finally { process.Dispose(); }
        }
    }

    public static async Task RunCleanupCommandAsync(string fileName, params string[] arguments)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = fileName, UseShellExecute = false, CreateNoWindow = true,
            WindowStyle = ProcessWindowStyle.Hidden
        };
        // ArgumentList quotes each argument separately, so values with spaces stay intact; the
        // exit code is not inspected.
        foreach (var argument in arguments) startInfo.ArgumentList.Add(argument);
        using var process = Process.Start(startInfo);
        if (process is not null) await process.WaitForExitAsync();
    }
}
