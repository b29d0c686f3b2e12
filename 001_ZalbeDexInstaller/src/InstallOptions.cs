/*
 * Holds the wizard's install choices passed to the engine, and one progress report of percentage
 * and status text.
 */
namespace ZalbeDex.Installer;

public sealed class InstallOptions
{
    public required string InstallPath { get; init; }
    public bool CreateDesktopShortcut { get; init; }
    public bool CreateStartMenuShortcuts { get; init; }
    public bool LaunchAfterInstall { get; init; }
}

public sealed record InstallProgress(int Percentage, string Status);
