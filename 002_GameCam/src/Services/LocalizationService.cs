using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace GameCam.Services;

/// <summary>
/// GameCam's texts are written in German; this gives them in the user's language, German for a
/// German UI culture and English for every other.
/// </summary>
public sealed class LocalizationService
{
    /// <summary>
    /// Keyed by the German text; a text that reads the same in English needs no entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> English = new Dictionary<string, string>
    {
        ["Hauptmonitor"] = "Primary monitor",
        ["Systemaudio"] = "System audio",
        ["Mikrofon"] = "Microphone",
        ["Mauszeiger"] = "Mouse cursor",
        ["Fortsetzen"] = "Resume",
        ["Stopp"] = "Stop",
        ["Bereit"] = "Ready",
        ["Aufnahme läuft …"] = "Recording…",
        ["Pausiert"] = "Paused",
        ["Gespeichert: {0}"] = "Saved: {0}",
        ["Fehler: {0}"] = "Error: {0}",
        ["Spenden"] = "Donate",
        ["Experteneinstellungen"] = "Expert settings",
        ["Auflösung"] = "Resolution",
        ["Bildrate"] = "Frame rate",
        ["Hardware-Encoding"] = "Hardware encoding",
        ["Analysieren"] = "Analyze",
        ["Übernehmen"] = "Apply",
        ["Gute Voraussetzungen"] = "Good conditions",
        ["Mit Einschränkungen geeignet"] = "Suitable with limitations",
        ["Sehr anspruchsvolle Einstellung"] = "Very demanding setting",
        ["Der Monitor liefert aktuell nur {0} Hz. Eine {1}-FPS-Datei wäre möglich, enthält aber wahrscheinlich doppelte Frames."] =
            "The monitor currently runs at only {0} Hz. A {1} FPS file is possible but will probably contain duplicate frames.",
        ["Die Monitorfrequenz von {0} Hz unterstützt {1} FPS."] = "The monitor's refresh rate of {0} Hz supports {1} FPS.",
        ["Diese Kombination liegt im Bereich 4K/120 und erfordert einen sehr leistungsfähigen aktuellen Hardware-Encoder."] =
            "This combination is in the 4K/120 range and needs a very powerful, current hardware encoder.",
        ["Hohe Encoderlast: Ein kurzer Probelauf wird empfohlen."] = "High encoder load: a short test recording is recommended.",
        ["Die gewählte Auflösung und Bildrate liegen in einem üblichen Hardware-Encoding-Bereich."] =
            "The chosen resolution and frame rate are in a usual hardware encoding range.",
        ["Für hohe Bildqualität werden mindestens etwa {0} Mbit/s empfohlen."] = "For high image quality, at least about {0} Mbit/s is recommended.",
        ["Die gewählten {0} Mbit/s erfüllen die Empfehlung von etwa {1} Mbit/s."] = "The chosen {0} Mbit/s meet the recommendation of about {1} Mbit/s.",
        ["Es läuft bereits eine Aufnahme."] = "A recording is already running."
    };

    /// <summary>
    /// Single shared instance, so every window and service sees the same language.
    /// </summary>
    public static LocalizationService Instance { get; } = new();

    /// <summary>
    /// "de" for any German UI culture (de-AT, de-CH, …), else "en".
    /// </summary>
    public string Language { get; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";

    /// <summary>
    /// Gives the German text itself in German, its English text otherwise; an unknown text shows
    /// itself rather than failing.
    /// </summary>
    public string T(string text) => Language == "de" ? text : English.GetValueOrDefault(text, text);

    /// <summary>
    /// Translates the template, then fills its placeholders.
    /// </summary>
    public string Format(string text, params object[] args) => string.Format(T(text), args);

    /// <summary>
    /// Translates the window's title and the texts of its logical tree: text blocks and the string
    /// contents of buttons, check boxes and combo box items.
    /// </summary>
    public void Apply(Window window)
    {
        window.Title = T(window.Title);
        ApplyTree(window);
    }

    private void ApplyTree(DependencyObject element)
    {
        if (element is TextBlock textBlock) textBlock.Text = T(textBlock.Text);
        else if (element is ContentControl { Content: string content } control) control.Content = T(content);
        foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>()) ApplyTree(child);
    }
}
