/*
 * Drives a six-page setup wizard whose current page is a single index: 0 welcome, 1 license, 2
 * folder, 3 options, 4 progress, 5 finish. Every navigation or language change funnels into
 * UpdatePage, which shows one page and sets button state from that index. Leaving page 3 hands the
 * chosen options to the engine and reports progress on the progress page. It then moves to the
 * finish page on success, or back to the options page on failure. Text comes from the shared
 * strings instance and is reapplied whenever the language changes.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ZalbeDex.Installer;

public partial class MainWindow : Window
{
    private readonly InstallerConfig _config;
    private readonly InstallerEngine _engine;
    private readonly InstallerStrings _strings = InstallerStrings.Instance;
    /// <summary>
    /// Index into the pages array in UpdatePage; Next and Back move it by one, and the install code
    /// sets it to 4, 5 or back to 3.
    /// </summary>
    private int _page;
    /// <summary>
    /// Set once installation succeeds, after which Cancel closes without asking.
    /// </summary>
    private bool _installComplete;

    public MainWindow(InstallerConfig config, InstallerEngine engine)
    {
        _config = config;
        _engine = engine;
        InitializeComponent();
        Title = config.ProductName + " " + _strings["InstallerTitle"];
        SidebarProduct.Text = config.ProductName;
        SidebarVersion.Text = "Version " + config.ProductVersion;
        InstallPathBox.Text = config.ExpandedInstallPath;
        // Index 0 is selected for German and 1 otherwise, matching the order of the combo box
        // entries.
        LanguageBox.SelectedIndex = _strings.Language == "de" ? 0 : 1;
        // The finish page's launch box starts from the options page's choice; it is copied again
        // after installation so that later changes on the options page carry through.
        FinishLaunchCheck.IsChecked = LaunchAfterCheck.IsChecked;
        RefreshLocalizedProductText();
        LoadEula();
        UpdatePage();
    }

    private void Language_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignores selection events raised before the window is initialized and any selection that
        // is not a ComboBoxItem; a missing Tag falls back to English.
        if (!IsInitialized || LanguageBox.SelectedItem is not ComboBoxItem item) return;
        _strings.SetLanguage(item.Tag?.ToString() ?? "en");
        Title = _config.ProductName + " " + _strings["InstallerTitle"];
        RefreshLocalizedProductText();
        // The EULA and page texts are reloaded here because they are set in code from the
        // language, not bound to the indexer.
        LoadEula();
        UpdatePage();
    }

    private void RefreshLocalizedProductText()
    {
        WelcomeTitle.Text = _strings.Format("WelcomeTitle", _config.ProductName);
        WelcomeText.Text = _strings.Format("WelcomeText", _config.ProductName, _config.ProductVersion);
        PublisherText.Text = _strings.Format("Publisher", _config.Publisher);
        FinishText.Text = _strings.Format("FinishText", _config.ProductName);
        StepWelcome.Text = _strings["StepWelcome"];
        StepLicense.Text = _strings["StepLicense"];
        StepFolder.Text = _strings["StepLocation"];
        StepOptions.Text = _strings["StepOptions"];
        StepInstall.Text = _strings["StepInstall"];
    }

    private void LoadEula()
    {
        // Example: with Language "de", the resource whose name ends in EULA_de.txt is picked,
        // matched case-insensitively.
        var suffix = "EULA_" + _strings.Language + ".txt";
        var assembly = Assembly.GetExecutingAssembly();
        // Single throws if no embedded resource or more than one matches the suffix, so exactly
        // one EULA per language must be embedded.
        var resourceName = assembly.GetManifestResourceNames().Single(name =>
            name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
        using var stream = assembly.GetManifestResourceStream(resourceName)!;
        using var reader = new StreamReader(stream);
        EulaText.Text = reader.ReadToEnd();
    }

    private async void Next_OnClick(object sender, RoutedEventArgs e)
    {
        // On the license page, Next does nothing until the box is checked, mirroring the disabled
        // button state set in UpdatePage.
        if (_page == 1 && AcceptLicenseCheck.IsChecked != true) return;
        // The path is validated only when leaving the folder page; the engine's error detail is
        // shown under the localized message and the page stays.
        if (_page == 2 && !_engine.ValidateInstallPath(InstallPathBox.Text, out var error))
        {
            PathErrorText.Text = _strings["PathInvalid"] + "\n" + error;
            return;
        }
        if (_page == 2) PathErrorText.Text = "";
        // On the options page, Next starts installation instead of advancing;
        // StartInstallationAsync sets the page itself.
        if (_page == 3)
        {
            await StartInstallationAsync();
            return;
        }
        if (_page == 5)
        {
            // The launch uses the path still in the text box, which is the path the installation
            // used.
            if (FinishLaunchCheck.IsChecked == true) _engine.Launch(InstallPathBox.Text);
            Close();
            return;
        }
        _page++;
        UpdatePage();
    }

    private void Back_OnClick(object sender, RoutedEventArgs e)
    {
        // Back is ignored on the first page and from the progress page onward, so a running or
        // finished installation cannot be re-entered.
        if (_page is <= 0 or >= 4) return;
        _page--;
        UpdatePage();
    }

    private async Task StartInstallationAsync()
    {
        _page = 4;
        UpdatePage();
        // Progress<T> posts reports back to the UI thread it was created on, so the handler can
        // update controls directly.
        var progress = new Progress<InstallProgress>(value =>
        {
            InstallProgressBar.Value = value.Percentage;
            InstallStatusText.Text = value.Status;
        });
        try
        {
            // LaunchAfterInstall is left false here because the finish page's check box decides
            // whether to launch, in Next_OnClick.
            await _engine.InstallAsync(new InstallOptions
            {
                InstallPath = InstallPathBox.Text,
                CreateDesktopShortcut = DesktopShortcutCheck.IsChecked == true,
                CreateStartMenuShortcuts = StartMenuCheck.IsChecked == true,
                LaunchAfterInstall = false
            }, progress, CancellationToken.None);
            _installComplete = true;
            _page = 5;
            FinishLaunchCheck.IsChecked = LaunchAfterCheck.IsChecked;
            UpdatePage();
        }
        catch (Exception ex)
        {
            InstallerLogger.Write(_config, "UI INSTALL ERROR: " + ex);
            MessageBox.Show(ex.Message, _strings["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
            // On failure the error is logged and shown, and the wizard returns to the options page
            // so Install can be tried again.
            _page = 3;
            UpdatePage();
        }
    }

    private void Browse_OnClick(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog
        {
            Title = _strings["FolderTitle"],
            InitialDirectory = InstallPathBox.Text
        };
        // The path changes only when the dialog is confirmed; cancelling keeps the typed text.
        if (dialog.ShowDialog(this) == true) InstallPathBox.Text = dialog.FolderName;
    }

    private void LicenseAcceptance_OnChanged(object sender, RoutedEventArgs e) => UpdatePage();

    private void Cancel_OnClick(object sender, RoutedEventArgs e)
    {
        // Confirmation is skipped once installation has completed; otherwise only a Yes answer
        // closes the window.
        if (_installComplete || MessageBox.Show(_strings["ConfirmCancel"], _config.ProductName,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            Close();
    }

    private void UpdatePage()
    {
        var pages = new[] { WelcomePage, LicensePage, FolderPage, OptionsPage, ProgressPage, FinishPage };
        for (var i = 0; i < pages.Length; i++)
            pages[i].Visibility = i == _page ? Visibility.Visible : Visibility.Collapsed;
        // Back works on pages 1 to 3; Cancel is hidden from the progress page on, and Next is
        // hidden only while installing.
        BackButton.IsEnabled = _page is > 0 and < 4;
        CancelButton.Visibility = _page >= 4 ? Visibility.Collapsed : Visibility.Visible;
        NextButton.IsEnabled = _page != 1 || AcceptLicenseCheck.IsChecked == true;
        NextButton.Visibility = _page == 4 ? Visibility.Collapsed : Visibility.Visible;
        NextButton.Content = _page switch { 3 => _strings["Install"], 5 => _strings["Finish"], _ => _strings["Next"] };
        var steps = new[] { StepWelcome, StepLicense, StepFolder, StepOptions, StepInstall };
        // There are five step labels for six pages, so pages 4 and 5 both highlight the install
        // step.
        var activeIndex = Math.Min(_page, steps.Length - 1);
        foreach (var (step, index) in steps.Select((value, index) => (value, index)))
            step.Foreground = index == activeIndex ? System.Windows.Media.Brushes.White : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(154, 162, 180));
    }
}
