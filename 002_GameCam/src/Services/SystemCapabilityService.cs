/*
 * Judges whether a monitor and the chosen capture settings are suitable for recording, using the
 * display's refresh rate read through GDI. GetRefreshRate opens a device context for the monitor,
 * reads its vertical refresh and falls back to 60 Hz. Analyze combines that rate with pixel
 * throughput and bitrate into a capability level and localized notes joined by newlines.
 */
using System.Runtime.InteropServices;
using GameCam.Models;

namespace GameCam.Services;

public enum CapabilityLevel { Good, Warning, Demanding }
public sealed record CapabilityResult(CapabilityLevel Level, int RefreshRate, string Details);

public static class SystemCapabilityService
{
    private const int VerticalRefresh = 116;

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr CreateDC(string driver, string device, string? output, IntPtr initData);

    [DllImport("gdi32.dll")]
    private static extern int GetDeviceCaps(IntPtr hdc, int index);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(IntPtr hdc);

    public static int GetRefreshRate(MonitorInfo monitor)
    {
        IntPtr hdc = CreateDC("DISPLAY", monitor.DeviceName, null, IntPtr.Zero);
        if (hdc == IntPtr.Zero)
        {
            return 60;
        }

        try
        {
            int rate = GetDeviceCaps(hdc, VerticalRefresh);
            // Values of 0, 1, or 1000 and above are treated as unknown and replaced by 60.
            return rate > 1 && rate < 1000 ? rate : 60;
        }
        finally
        {
            // The device context is released even if the query throws.
            DeleteDC(hdc);
        }
    }

    public static CapabilityResult Analyze(MonitorInfo monitor, int width, int height, int fps, int bitrate)
    {
        var localization = LocalizationService.Instance;
        int refresh = GetRefreshRate(monitor);
        // A width or height of 0 means the monitor's own size is used.
        int targetWidth = width == 0 ? monitor.Width : width;
        int targetHeight = height == 0 ? monitor.Height : height;
        // Pixels per second are computed in long so the product cannot overflow int. For example,
        // 3840 × 2160 × 120 is 995,328,000, just over the Demanding threshold, while 1920 × 1080 ×
        // 60 is 124,416,000, which counts as Good.
        long pixelRate = (long)targetWidth * targetHeight * fps;
        var notes = new List<string>();

        var level = CapabilityLevel.Good;
        if (fps > refresh)
        {
            level = CapabilityLevel.Warning;
            notes.Add(localization.Format("Der Monitor liefert aktuell nur {0} Hz. Eine {1}-FPS-Datei wäre möglich, enthält aber wahrscheinlich doppelte Frames.", refresh, fps));
        }
        else
        {
            notes.Add(localization.Format("Die Monitorfrequenz von {0} Hz unterstützt {1} FPS.", refresh, fps));
        }

        if (pixelRate > 995_000_000)
        {
            level = CapabilityLevel.Demanding;
            notes.Add(localization.T("Diese Kombination liegt im Bereich 4K/120 und erfordert einen sehr leistungsfähigen aktuellen Hardware-Encoder."));
        }
        else if (pixelRate > 500_000_000)
        {
            // A Warning from the refresh check is kept here, so the level can only rise.
            if (level == CapabilityLevel.Good)
            {
                level = CapabilityLevel.Warning;
            }
            notes.Add(localization.T("Hohe Encoderlast: Ein kurzer Probelauf wird empfohlen."));
        }
        else
        {
            notes.Add(localization.T("Die gewählte Auflösung und Bildrate liegen in einem üblichen Hardware-Encoding-Bereich."));
        }

        // The estimate is about 0.16 bits per pixel per frame, clamped to 12–160 Mbit/s; for
        // example, 1920 × 1080 × 60 gives 19.9, which rounds up to 20.
        int recommendedMbps = Math.Clamp((int)Math.Ceiling((double)targetWidth * targetHeight * fps * 0.16 / 1_000_000), 12, 160);
        // Integer division truncates the bitrate, so 19,500,000 counts as 19 and falls below a
        // recommendation of 20.
        if (bitrate / 1_000_000 < recommendedMbps)
        {
            notes.Add(localization.Format("Für hohe Bildqualität werden mindestens etwa {0} Mbit/s empfohlen.", recommendedMbps));
        }
        else
        {
            notes.Add(localization.Format("Die gewählten {0} Mbit/s erfüllen die Empfehlung von etwa {1} Mbit/s.", bitrate / 1_000_000, recommendedMbps));
        }

        return new CapabilityResult(level, refresh, string.Join("\n", notes));
    }
}
