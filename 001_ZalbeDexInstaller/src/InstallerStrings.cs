/*
 * Supplies the installer's user-facing text in German or English from two fixed key tables, shared
 * through a single static instance. The language starts from the current UI culture and can be
 * switched at runtime. The indexer then reads from the matching table, and a change notification
 * on the indexer lets bound controls refresh. Format fills values such as the product name into a
 * looked-up template.
 */
using System.ComponentModel;
using System.Globalization;

namespace ZalbeDex.Installer;

public sealed class InstallerStrings : INotifyPropertyChanged
{
    /// <summary>
    /// The German and English tables hold the same set of keys. Placeholders {0} and {1} are filled
    /// by Format, so each template's placeholder count must match the arguments its callers pass;
    /// for example, WelcomeText takes the product name and version.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> German = new Dictionary<string, string>
    {
        ["InstallerTitle"] = "Setup",
        ["Language"] = "Sprache",
        ["WelcomeTitle"] = "Willkommen beim {0}-Setup",
        ["WelcomeText"] = "Dieser Assistent installiert {0} {1} auf Ihrem Computer.",
        ["Publisher"] = "Herausgeber: {0}",
        ["LicenseTitle"] = "Nutzungsbedingungen",
        ["LicenseText"] = "Bitte lesen und akzeptieren Sie die Nutzungsbedingungen.",
        ["AcceptLicense"] = "Ich akzeptiere die Nutzungsbedingungen",
        ["FolderTitle"] = "Installationsordner",
        ["FolderText"] = "Wählen Sie den Ordner, in dem die Anwendung installiert werden soll.",
        ["Browse"] = "Durchsuchen …",
        ["OptionsTitle"] = "Installationsoptionen",
        ["DesktopShortcut"] = "Desktop-Verknüpfung erstellen",
        ["StartMenuShortcut"] = "Startmenü-Einträge erstellen",
        ["LaunchAfter"] = "Anwendung nach der Installation starten",
        ["ReadyTitle"] = "Bereit zur Installation",
        ["ReadyText"] = "Klicken Sie auf „Installieren“, um die Installation zu starten.",
        ["Install"] = "Installieren",
        ["InstallingTitle"] = "Installation läuft",
        ["FinishTitle"] = "Installation abgeschlossen",
        ["FinishText"] = "{0} wurde erfolgreich installiert.",
        ["Finish"] = "Fertigstellen",
        ["Back"] = "Zurück",
        ["Next"] = "Weiter",
        ["Cancel"] = "Abbrechen",
        ["Close"] = "Schließen",
        ["PathInvalid"] = "Der Installationspfad ist ungültig oder nicht beschreibbar.",
        ["Error"] = "Fehler",
        ["UninstallTitle"] = "{0} deinstallieren",
        ["UninstallText"] = "Die Anwendung und ihre installierten Komponenten werden entfernt.",
        ["RemoveData"] = "Benutzerdaten ebenfalls entfernen",
        ["Uninstall"] = "Deinstallieren",
        ["Uninstalling"] = "Deinstallation läuft",
        ["UninstallDone"] = "{0} wurde erfolgreich entfernt.",
        ["ConfirmCancel"] = "Möchten Sie das Setup wirklich beenden?",
        ["StepWelcome"] = "01  WILLKOMMEN",
        ["StepLicense"] = "02  LIZENZ",
        ["StepLocation"] = "03  SPEICHERORT",
        ["StepOptions"] = "04  OPTIONEN",
        ["StepInstall"] = "05  INSTALLATION",
        ["Preparing"] = "Installation wird vorbereitet …",
        ["Registering"] = "Deinstallation wird registriert …",
        ["CreatingShortcuts"] = "Verknüpfungen werden erstellt …",
        ["InstallComplete"] = "Installation abgeschlossen.",
        ["RemovingShortcuts"] = "Verknüpfungen werden entfernt …",
        ["RemovingRegistrations"] = "Systemregistrierungen werden entfernt …",
        ["RemovingUserData"] = "Benutzerdaten werden entfernt …",
        ["RemovingFiles"] = "Programmdateien werden entfernt …",
        ["UninstallComplete"] = "Deinstallation abgeschlossen."
    };
    /// <summary>
    /// Also used for every language other than German, since both ResolveSystemLanguage and
    /// SetLanguage map anything but "de" to "en".
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> English = new Dictionary<string, string>
    {
        ["InstallerTitle"] = "Setup",
        ["Language"] = "Language",
        ["WelcomeTitle"] = "Welcome to {0} Setup",
        ["WelcomeText"] = "This wizard will install {0} {1} on your computer.",
        ["Publisher"] = "Publisher: {0}",
        ["LicenseTitle"] = "License Agreement",
        ["LicenseText"] = "Please read and accept the license agreement.",
        ["AcceptLicense"] = "I accept the license agreement",
        ["FolderTitle"] = "Installation folder",
        ["FolderText"] = "Choose the folder where the application will be installed.",
        ["Browse"] = "Browse…",
        ["OptionsTitle"] = "Installation options",
        ["DesktopShortcut"] = "Create a desktop shortcut",
        ["StartMenuShortcut"] = "Create Start menu shortcuts",
        ["LaunchAfter"] = "Launch the application after installation",
        ["ReadyTitle"] = "Ready to install",
        ["ReadyText"] = "Click Install to begin the installation.",
        ["Install"] = "Install",
        ["InstallingTitle"] = "Installing",
        ["FinishTitle"] = "Installation complete",
        ["FinishText"] = "{0} was installed successfully.",
        ["Finish"] = "Finish",
        ["Back"] = "Back",
        ["Next"] = "Next",
        ["Cancel"] = "Cancel",
        ["Close"] = "Close",
        ["PathInvalid"] = "The installation path is invalid or not writable.",
        ["Error"] = "Error",
        ["UninstallTitle"] = "Uninstall {0}",
        ["UninstallText"] = "The application and its installed components will be removed.",
        ["RemoveData"] = "Also remove user data",
        ["Uninstall"] = "Uninstall",
        ["Uninstalling"] = "Uninstalling",
        ["UninstallDone"] = "{0} was removed successfully.",
        ["ConfirmCancel"] = "Do you really want to exit Setup?",
        ["StepWelcome"] = "01  WELCOME",
        ["StepLicense"] = "02  LICENSE",
        ["StepLocation"] = "03  LOCATION",
        ["StepOptions"] = "04  OPTIONS",
        ["StepInstall"] = "05  INSTALL",
        ["Preparing"] = "Preparing installation…",
        ["Registering"] = "Registering uninstaller…",
        ["CreatingShortcuts"] = "Creating shortcuts…",
        ["InstallComplete"] = "Installation complete.",
        ["RemovingShortcuts"] = "Removing shortcuts…",
        ["RemovingRegistrations"] = "Removing system registrations…",
        ["RemovingUserData"] = "Removing user data…",
        ["RemovingFiles"] = "Removing program files…",
        ["UninstallComplete"] = "Uninstallation complete."
    };

    /// <summary>
    /// MainWindow reads this same object, so a language switch made there affects every later
    /// lookup through it.
    /// </summary>
    public static InstallerStrings Instance { get; } = new();

    /// <summary>
    /// Raised only by SetLanguage; the Language property raises no notification of its own.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Picks German only when the UI culture's two-letter code is "de" (for example, de-AT gives
    /// "de"); any other culture, including the invariant one, yields "en".
    /// </summary>
    private static string ResolveSystemLanguage() =>
        CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en";

    /// <summary>
    /// Set once from the system culture when the shared instance is created; afterwards only
    /// SetLanguage changes it.
    /// </summary>
    public string Language { get; private set; } = ResolveSystemLanguage();

    /// <summary>
    /// Unknown keys fall back to the key itself, so a misspelled key shows up as its own name in
    /// the UI rather than throwing.
    /// </summary>
    public string this[string key] =>
        (Language == "de" ? German : English).GetValueOrDefault(key, key);

    public void SetLanguage(string language)
    {
        // Normalizes the input to "de" or "en"; a null, empty or unsupported code such as "fr"
        // becomes "en".
        Language = language == "de" ? "de" : "en";
        // "Item[]" is the property name WPF bindings watch for indexer changes, so every binding
        // of the form [key] re-reads its text.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
    }

    /// <summary>
    /// The template goes through string.Format with the current culture. A template with more
    /// placeholders than arguments throws FormatException, while an unknown key without braces
    /// comes back unchanged.
    /// </summary>
    public string Format(string key, params object[] args) => string.Format(this[key], args);
}
