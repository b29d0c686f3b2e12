/*
 * Holds one display's handle, device name, bounds and primary flag, plus a label pairing its name
 * with its resolution.
 */
using GameCam.Services;

namespace GameCam.Models;

public sealed record MonitorInfo(
    IntPtr Handle,
    string DeviceName,
    int Left,
    int Top,
    int Width,
    int Height,
    bool IsPrimary)
{
    public string DisplayName => $"{(IsPrimary ? LocalizationService.Instance.T("Hauptmonitor") : DeviceName)}  ·  {Width} × {Height}";
}
