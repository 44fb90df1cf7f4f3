/*
 * Each test copies stubs/disc into a fresh temp folder, which Dispose deletes. Some tests call the
 * launcher's entry point with a command-line switch and read its result files. Others call
 * DiscCheck directly, or run a LauncherForm in a real message loop and fire its protected handlers
 * through reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GoW2Launcher;
using Xunit;

public class LauncherTests : IDisposable {
    readonly string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly string disc;

    // Each test gets its own copy of the stand-in disc.
    public LauncherTests() {
        Application.EnableVisualStyles();
        Ui.Setup(1120f, 660f);
        disc = Path.Combine(scratch, "disc");
        // The disc is found four folders above the test output folder.
        string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/disc"));
        foreach (string file in Directory.GetFiles(stub, "*", SearchOption.AllDirectories)) {
            // The stub path and its separator are cut off, which leaves the path relative to the
            // disc.
            string copy = Path.Combine(disc, file.Substring(stub.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
    }

    public void Dispose() {
        Directory.Delete(scratch, true);
    }

    static int Launch(params string[] args) {
        // The entry point is given the args array and its int result is returned, the same value a
        // process would exit with.
        return (int)typeof(LauncherForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    static void Call(Control control, string method, EventArgs e) {
        // OnClick and OnKeyDown are protected, so they are reached through reflection.
        control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
    }

    static void Click(Form form, string text) {
        // Single throws unless exactly one control has that text. Hidden controls still count, so
        // a button can be clicked on a page that is not shown.
        Call(form.Controls.Cast<Control>().Single(c => c.Text == text), "OnClick", EventArgs.Empty);
    }

    // Runs the window as Program.cs does, taking the steps once its loop is idle.
    static void Run(Form form, EventHandler steps) {
        EventHandler idle = null;
        // The handler removes itself first, so the steps run only once although Idle keeps firing.
        idle = delegate { Application.Idle -= idle; steps(form, EventArgs.Empty); };
        Application.Idle += idle;
        // This blocks until the form closes, so the steps must end by closing it.
        Application.Run(form);
    }

    [Fact]
    public void CheckDiscVerifiesTheStandInDisc() {
        string result = Path.Combine(scratch, "result.txt");
        Assert.Equal(0, Launch("--check-disc", disc, result, disc));
        Assert.Equal("OK 2 files verified on " + disc, File.ReadAllText(result).Trim());
    }

    [Fact]
    public void DiscCheckNamesEachFault() {
        Assert.Equal("no disc at " + scratch + "/none", DiscCheck.Run(scratch + "/none", disc).Message);
        Assert.Equal("no disc.sha1 in " + scratch, DiscCheck.Run(disc, scratch).Message);
        // sha1sum's binary mode and Windows separators name the same file.
        string manifest = Path.Combine(disc, "disc.sha1");
        File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("  data/", " *data\\"));
        Assert.True(DiscCheck.Run(disc, disc).Ok);
        File.AppendAllText(Path.Combine(disc, "data/levels.dat"), "!");
        // The damaged file is named with forward slashes, as the original manifest wrote it.
        Assert.Equal("damaged: data/levels.dat", DiscCheck.Run(disc, disc).Message);
        File.Delete(Path.Combine(disc, "GoW2.exe"));
        Assert.Equal("missing from the disc: GoW2.exe", DiscCheck.Run(disc, disc).Message);
    }

    [Fact]
    public void MakeShortcutWritesALinkThatReadsBack() {
        string link = Path.Combine(scratch, "links/GoW2.lnk"), game = Path.Combine(scratch, "game");
        Assert.Equal(0, Launch("--make-shortcut", link, game));
        byte[] b = File.ReadAllBytes(link);
        Assert.Equal(0x4C, BitConverter.ToInt32(b, 0));
        Assert.Equal(new Guid("00021401-0000-0000-C000-000000000046"), new Guid(b.Skip(4).Take(16).ToArray()));
        Assert.Equal(0x92, BitConverter.ToInt32(b, 20));
        // The value at 0 is 0x4C, that is 76, so a block starts at 76. The value at 76 is read as
        // that block's length, and the working directory follows it; the value at 76+16 is an
        // offset into the block to a zero-ended path.
        int basePath = 76 + BitConverter.ToInt32(b, 76 + 16), workingDir = 76 + BitConverter.ToInt32(b, 76);
        Assert.Equal(Application.ExecutablePath, Encoding.Default.GetString(b, basePath, Array.IndexOf(b, (byte)0, basePath) - basePath));
        // The working directory is a 16-bit character count followed by UTF-16 text, hence twice
        // the count, read from 2 bytes on.
        Assert.Equal(game, Encoding.Unicode.GetString(b, workingDir + 2, 2 * BitConverter.ToInt16(b, workingDir)));
    }

    [Fact]
    public void SelfTestPassesEveryCheck() {
        string report = Path.Combine(scratch, "report.txt");
        Assert.Equal(0, Launch("--selftest", report));
        // The report must hold exactly these three lines, in this order.
        Assert.Equal(new[] { "OK settings reload", "OK install", "OK damaged disc refused" }, File.ReadAllLines(report));
    }

    [Fact]
    public void ScreenshotDrawsEachPageWithItsControls() {
        string shots = Path.Combine(scratch, "shots");
        Assert.Equal(0, Launch("--screenshot", shots, disc));
        using (var home = new Bitmap(Path.Combine(shots, "home.png")))
        using (var settings = new Bitmap(Path.Combine(shots, "settings.png"))) {
            // Shot sizes its bitmap from ClientSize, which the form set to Ui.Window.
            Assert.Equal(Ui.Window, home.Size);
            // Inside Play, which the settings page hides.
            Assert.Equal(Ui.Red.ToArgb(), home.GetPixel(Ui.S(80), Ui.S(190)).ToArgb());
            Assert.Equal(Ui.Back.ToArgb(), settings.GetPixel(Ui.S(80), Ui.S(190)).ToArgb());
        }
    }

    [Fact]
    public void InstallTestCopiesTheDiscAndMakesTheShortcut() {
        string target = Path.Combine(scratch, "installed");
        var form = new LauncherForm(disc, true);
        form.PrepareInstallTest(target);
        Run(form, delegate { Click(form, "Install"); form.Close(); });
        Assert.True(File.Exists(Path.Combine(target, "data/levels.dat")));
        Assert.True(File.Exists(Path.Combine(target, "GoW2.lnk")));
    }

    [Fact]
    public void WindowSavesSettingsAndPlaysTheGame() {
        string game = Path.Combine(disc, "GoW2.exe"), played = Path.Combine(disc, "played.txt");
        var form = new LauncherForm(disc, false);
        Run(form, delegate {
            File.Move(game, game + ".away");
            Click(form, "Play");
            // With the game missing nothing starts and the window stays.
            Assert.True(form.Visible);
            File.Move(game + ".away", game);
            Click(form, "Settings");
            // Expected below: Left moves 1920x1080 to 1600x900, Space turns fullscreen from true
            // to false, and Right raises the volume from 80 to 81.
            Call(form.Controls.OfType<Stepper>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Left));
            Call(form.Controls.OfType<Toggle>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Space));
            Call(form.Controls.OfType<Slider>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Right));
            Click(form, "Back");
            Click(form, "Play");
        });
        Assert.True(form.IsDisposed);
        // The test polls up to 100 times, 100 ms apart, until played.txt holds a volume line.
        for (int i = 0; i < 100 && !(File.Exists(played) && File.ReadAllText(played).Contains("volume")); i++) Thread.Sleep(100);
        Assert.Equal(new[] { "started in " + disc, "resolution=1600x900", "fullscreen=false", "volume=81" }, File.ReadAllLines(played));
    }
}
