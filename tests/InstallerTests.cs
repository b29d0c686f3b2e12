/*
 * Unit tests for the installer check three things: InstallerStrings uses German only for "de" and
 * falls back to English otherwise; ValidateInstallPath rejects bad paths and reports an error; and
 * an embedded EULA mentioning GameCam exists for each language.
 */
using System.IO;
using Xunit;
using ZalbeDex.Installer;

namespace Tests;

public class InstallerTests
{
    [Fact]
    public void StringsAreGermanOnlyForDeAndShowUnknownKeys()
    {
        var strings = InstallerStrings.Instance;
        strings.SetLanguage("de");
        Assert.Equal("Willkommen beim GameCam-Setup", strings.Format("WelcomeTitle", "GameCam"));
        // "fr" has no translation, so the language falls back to "en".
        strings.SetLanguage("fr");
        Assert.Equal("en", strings.Language);
        Assert.Equal("This wizard will install GameCam 1.0 on your computer.", strings.Format("WelcomeText", "GameCam", "1.0"));
        // An unknown key comes back as the key itself.
        Assert.Equal("NoSuchKey", strings["NoSuchKey"]);
    }

    [Fact]
    public void ValidateInstallPathAcceptsOnlyWritableAbsolutePaths()
    {
        var engine = new InstallerEngine(new InstallerConfig());
        // A random folder under the temp path keeps test runs apart, and it is removed recursively
        // at the end.
        var good = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "GameCam");
        Assert.True(engine.ValidateInstallPath(good, out var error), error);

        // A file where a folder of the path should be: nothing can be written below it.
        var file = Path.GetTempFileName();
        // The rejected cases are an empty path, a relative path, an embedded NUL character, and a
        // path below a file.
        foreach (var bad in new[] { "", "Programs/GameCam", good + "\0x", Path.Combine(file, "GameCam") })
        {
            Assert.False(engine.ValidateInstallPath(bad, out error), bad);
            Assert.NotEqual("", error);
        }
        File.Delete(file);
        Directory.Delete(Path.GetDirectoryName(good)!, recursive: true);
    }

    [Theory]
    [InlineData("de")]
    [InlineData("en")]
    public void EulaResourceExistsForEachLanguage(string language)
    {
        var assembly = typeof(InstallerEngine).Assembly;
        // Assert.Single fails if no resource name, or more than one, ends with this suffix; case
        // is ignored.
        var name = Assert.Single(assembly.GetManifestResourceNames(), n => n.EndsWith("EULA_" + language + ".txt", StringComparison.OrdinalIgnoreCase));
        using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
        Assert.Contains("GameCam", reader.ReadToEnd());
    }
}
