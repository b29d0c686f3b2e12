using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using GameCam.Models;
using GameCam.Services;
using Xunit;

namespace Tests;

public class GameCamTests
{
    private static readonly LocalizationService Loc = LocalizationService.Instance;

    /// <summary>
    /// LocalizationService takes its language once from the UI culture; English makes the tests
    /// independent of the machine's.
    /// </summary>
    [ModuleInitializer]
    internal static void UseEnglish() => CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");

    /// <summary>
    /// No such display exists, so even on Windows CreateDC fails and the refresh rate is 60 Hz.
    /// </summary>
    private static MonitorInfo Monitor(int width, int height) => new(IntPtr.Zero, @"\\.\DISPLAY99", 0, 0, width, height, true);

    [Fact]
    public void LocalizationTranslatesGermanTexts()
    {
        Assert.Equal("Primary monitor", Loc.T("Hauptmonitor"));
        // A text missing from the table comes back unchanged.
        Assert.Equal("Not in the table", Loc.T("Not in the table"));
        Assert.Equal("Saved: a.mp4", Loc.Format("Gespeichert: {0}", "a.mp4"));
    }

    [Fact]
    public void AnalyzeRatesFrameRatePixelRateAndBitrate()
    {
        var fullHd = SystemCapabilityService.Analyze(Monitor(1920, 1080), 1920, 1080, 60, 20_000_000);
        Assert.Equal(60, fullHd.RefreshRate);
        Assert.Equal(CapabilityLevel.Good, fullHd.Level);
        Assert.Contains(Loc.Format("Die gewählten {0} Mbit/s erfüllen die Empfehlung von etwa {1} Mbit/s.", 20, 20), fullHd.Details);

        // One bit below 20,000,000 already adds the recommendation, so 20 Mbit/s is the inclusive
        // threshold.
        var underRecommendation = SystemCapabilityService.Analyze(Monitor(1920, 1080), 1920, 1080, 60, 19_999_999);
        Assert.Contains(Loc.Format("Für hohe Bildqualität werden mindestens etwa {0} Mbit/s empfohlen.", 20), underRecommendation.Details);

        // Even at 50 Mbit/s, 120 FPS on a 60 Hz monitor lowers the level to Warning.
        var aboveRefresh = SystemCapabilityService.Analyze(Monitor(1920, 1080), 1920, 1080, 120, 50_000_000);
        Assert.Equal(CapabilityLevel.Warning, aboveRefresh.Level);
        Assert.Contains(Loc.Format("Der Monitor liefert aktuell nur {0} Hz. Eine {1}-FPS-Datei wäre möglich, enthält aber wahrscheinlich doppelte Frames.", 60, 120), aboveRefresh.Details);

        // 3840 × 2400 × 60 is about 553 million pixels a second.
        var highLoad = SystemCapabilityService.Analyze(Monitor(3840, 2400), 3840, 2400, 60, 100_000_000);
        Assert.Equal(CapabilityLevel.Warning, highLoad.Level);
        Assert.Contains(Loc.T("Hohe Encoderlast: Ein kurzer Probelauf wird empfohlen."), highLoad.Details);

        // 3840 × 2160 × 120 is about 995 million pixels a second, which rates Demanding rather
        // than Warning.
        var fourK120 = SystemCapabilityService.Analyze(Monitor(3840, 2160), 3840, 2160, 120, 100_000_000);
        Assert.Equal(CapabilityLevel.Demanding, fourK120.Level);

        // A width of 0 takes the monitor's 3840 × 2160, for which about 80 Mbit/s are recommended.
        var monitorSize = SystemCapabilityService.Analyze(Monitor(3840, 2160), 0, 0, 60, 20_000_000);
        // The bitrate falls short of the recommendation, but this only adds a detail and leaves
        // the level at Good.
        Assert.Equal(CapabilityLevel.Good, monitorSize.Level);
        Assert.Contains(Loc.Format("Für hohe Bildqualität werden mindestens etwa {0} Mbit/s empfohlen.", 80), monitorSize.Details);
    }

    private static (RecordingService Service, List<string> Completed, List<string> Failed) NewRecording()
    {
        var service = new RecordingService();
        var completed = new List<string>();
        var failed = new List<string>();
        // The handlers are attached before Start because with the stub Failed is raised during
        // Start itself.
        service.Completed += (_, path) => completed.Add(path);
        service.Failed += (_, error) => failed.Add(error);
        return (service, completed, failed);
    }

    private static void Start(RecordingService service, string path) =>
        service.Start(Monitor(1920, 1080), path, 60, 20_000_000, 1920, 1080, true, true, false, true);

    [Fact]
    public void RecordingStartedAndStoppedCompletesWithItsFile()
    {
        var (service, completed, failed) = NewRecording();
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mp4");
        Start(service, path);
        // A second Start while recording throws, and the first recording still completes just
        // once.
        Assert.Throws<InvalidOperationException>(() => Start(service, path));
        service.Stop();
        Assert.Equal([path], completed);
        Assert.Empty(failed);
        Assert.False(service.IsRecording);
        Assert.True(File.Exists(path));
        File.Delete(path);
    }

    [Fact]
    public void RecordingIntoUnwritableFileFails()
    {
        var (service, completed, failed) = NewRecording();
        // The random folder doesn't exist, so creating the file fails.
        Start(service, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "missing", "a.mp4"));
        Assert.Single(failed);
        Assert.Empty(completed);
        // A failed start leaves the service ready for a new recording.
        Assert.False(service.IsRecording);
    }
}
