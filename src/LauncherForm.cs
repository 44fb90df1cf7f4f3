/*
 * Two lists of controls, home and settings, share the one form, and ShowPage hides every control
 * that is not in the list being shown. OnPaint draws the title, the captions of the settings page
 * and a status line. Settings are read from settings.ini in the source folder when the form is
 * built, and written on each change, on Back and before Play. Install verifies the disc with
 * DiscCheck, copies the whole folder tree into installFolder and writes a GoW2.lnk shortcut.
 * SelfTest and SaveScreenshots drive the same form without a user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace GoW2Launcher {
// The launcher window: a home page and a settings page, laid on the one form and shown in turn.
// source is the folder that holds the game.
internal sealed class LauncherForm : Form {
    readonly string source;
    /// <summary>
    /// Besides the folders, test mode changes one thing: Install writes the shortcut into
    /// installFolder instead of onto the desktop.
    /// </summary>
    readonly bool testMode;     // touches nothing outside the folders given
    /// <summary>
    /// This is the default target, and PrepareInstallTest replaces it.
    /// </summary>
    string installFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoW2");
    /// <summary>
    /// OnPaint draws this on the bottom line, and SetStatus is the only writer that also repaints.
    /// </summary>
    string status = "";
    /// <summary>
    /// The arguments come in pairs, and the form reads and writes only the compact form, such as
    /// 1920x1080, through Value.
    /// </summary>
    readonly Stepper resolution = new Stepper("1280x720", "1280 x 720", "1600x900", "1600 x 900",
        "1920x1080", "1920 x 1080", "2560x1440", "2560 x 1440");
    readonly Toggle fullscreen = new Toggle("Fullscreen");
    readonly Slider volume = new Slider();
    /// <summary>
    /// OnPaint reads settings[0] to settings[2] for its captions, so resolution, fullscreen and
    /// volume must stay first, in that order.
    /// </summary>
    readonly List<Control> home = new List<Control>(), settings = new List<Control>();
    /// <summary>
    /// This is null until the ShowPage call at the end of the constructor.
    /// </summary>
    List<Control> page;

    public LauncherForm(string source, bool testMode) {
        this.source = source;
        this.testMode = testMode;
        Text = "GoW2";
        ClientSize = Ui.Window;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        BackColor = Ui.Back;
        // The buttons span y 180 to 264 (Play), 292 to 344, 360 to 412 and 428 to 480, so each gap
        // is 28 or 16.
        AddButton(home, "Play", ButtonKind.Play, 180, 84, delegate { Play(); });
        AddButton(home, "Install", ButtonKind.Primary, 292, 52, delegate { Install(); });
        AddButton(home, "Settings", ButtonKind.Secondary, 360, 52, delegate { ShowPage(settings); });
        AddButton(home, "Quit", ButtonKind.Secondary, 428, 52, delegate { Close(); });
        // The settings controls start at x 260, 64 apart, which leaves x 64 to 244 free for the
        // captions OnPaint draws.
        Place(settings, resolution, 260, 180, 360, 44);
        Place(settings, fullscreen, 260, 244, 360, 44);
        Place(settings, volume, 260, 308, 360, 44);
        // Leaving the page saves, as the Slider raises no event of its own.
        AddButton(settings, "Back", ButtonKind.Secondary, 428, 52, delegate { SaveSettings(); ShowPage(home); });
        // A volume of 80, for example, is labelled "80%".
        volume.Label = delegate(int value) { return value + "%"; };
        LoadSettings();
        // Hooked after loading, so that loading writes nothing.
        resolution.Changed += delegate { SaveSettings(); };
        fullscreen.CheckedChanged += delegate { SaveSettings(); };
        ShowPage(home);
    }

    /// <summary>
    /// Every control goes both onto the form and into exactly one page list, since ShowPage hides
    /// whatever the shown list lacks.
    /// </summary>
    void Place(List<Control> list, Control control, int x, int y, int width, int height) {
        control.Bounds = new Rectangle(Ui.S(x), Ui.S(y), Ui.S(width), Ui.S(height));
        Controls.Add(control);
        list.Add(control);
    }

    void AddButton(List<Control> list, string text, ButtonKind kind, int y, int height, EventHandler click) {
        var button = new LauncherButton(text, kind);
        button.Click += click;
        Place(list, button, 64, y, 320, height);
    }

    /// <summary>
    /// The page is repainted because OnPaint draws the settings captions only while that page is
    /// shown.
    /// </summary>
    void ShowPage(List<Control> shown) {
        page = shown;
        foreach (Control control in Controls) control.Visible = page.Contains(control);
        Invalidate();
    }

    void SetStatus(string text) {
        status = text;
        Invalidate();
    }

    /// <summary>
    /// Each caption takes the Top and Height of its control, so it is centred vertically beside it.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);
        Ui.Write(e.Graphics, "GoW2", Ui.Title, Ui.Gold, new Rectangle(Ui.S(64), Ui.S(60), Ui.S(600), Ui.S(64)), TextFormatFlags.Left);
        string[] captions = { "Resolution", "Display", "Volume" };
        if (page == settings)
            for (int i = 0; i < captions.Length; i++)
                Ui.Write(e.Graphics, captions[i], Ui.Body, Ui.Faint,
                    new Rectangle(Ui.S(64), settings[i].Top, Ui.S(180), settings[i].Height), TextFormatFlags.VerticalCenter);
        // A long status, such as one holding a deep path, is cut with an ellipsis at the 992-wide
        // box.
        Ui.Write(e.Graphics, status, Ui.Body, Ui.Text, new Rectangle(Ui.S(64), Ui.S(600), Ui.S(992), Ui.S(32)),
            TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
    }

    string SettingsFile { get { return Path.Combine(source, "settings.ini"); } }

    /// <summary>
    /// Defaults go in first, and each line whose '=' is past the first character overrides its key,
    /// so "volume = 35" sets volume to "35". Lines without '=' are ignored, and when a key repeats,
    /// the last one wins.
    /// </summary>
    void LoadSettings() {
        var values = new Dictionary<string, string>();
        values["resolution"] = "1920x1080";
        values["fullscreen"] = "true";
        values["volume"] = "80";
        if (File.Exists(SettingsFile))
            foreach (string line in File.ReadAllLines(SettingsFile)) {
                int equals = line.IndexOf('=');
                if (equals > 0) values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        // A resolution that the list lacks comes back as the Stepper's custom stop.
        resolution.Value = values["resolution"];
        // Any value other than "true", in any case, reads as false.
        fullscreen.Checked = values["fullscreen"].ToLowerInvariant() == "true";
        // int.Parse throws on a volume that is not a number, and the exception leaves the
        // constructor.
        volume.Value = int.Parse(values["volume"]);
    }

    /// <summary>
    /// The whole file is rewritten with the three keys only, so any other key read by LoadSettings
    /// is dropped.
    /// </summary>
    void SaveSettings() {
        File.WriteAllText(SettingsFile, string.Format("resolution={0}{3}fullscreen={1}{3}volume={2}{3}",
            resolution.Value, fullscreen.Checked ? "true" : "false", volume.Value, Environment.NewLine));
    }

    void Play() {
        // Settings are saved even when the game turns out to be missing.
        SaveSettings();
        string game = Path.Combine(source, "GoW2.exe");
        if (!File.Exists(game)) {
            SetStatus("The game is missing: no GoW2.exe in " + source);
            return;
        }
        var start = new ProcessStartInfo(game);
        start.WorkingDirectory = source;
        // GoW2.exe is started directly, not through the shell, with source as its working folder.
        start.UseShellExecute = false;
        Process.Start(start);
        // The window closes only once the process has started; a missing game returns early and
        // leaves it open.
        Close();
    }

    void Install() {
        // The second argument is the folder that holds disc.sha1, and here it is the disc itself.
        DiscCheck check = DiscCheck.Run(source, source);
        // On a failed check nothing is copied, and the check's message becomes the status.
        if (!check.Ok) {
            SetStatus(check.Message);
            return;
        }
        Copy(source, installFolder);
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        Shortcut.Create(Path.Combine(testMode ? installFolder : desktop, "GoW2.lnk"), installFolder,
            Path.Combine(installFolder, Path.GetFileName(Application.ExecutablePath)));
        SetStatus("Installed to " + installFolder);
    }

    /// <summary>
    /// Files are copied before subfolders, and existing files in the target are overwritten.
    /// </summary>
    static void Copy(string from, string to) {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        foreach (string folder in Directory.GetDirectories(from)) Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
    }

    public void PrepareInstallTest(string folder) {
        installFolder = folder;
        SetStatus("Install will go to " + folder);
    }

    /// <summary>
    /// The settings page stays shown afterwards.
    /// </summary>
    public void SaveScreenshots(string folder) {
        Directory.CreateDirectory(folder);
        ShowPage(home);
        Shot(Path.Combine(folder, "home.png"));
        ShowPage(settings);
        Shot(Path.Combine(folder, "settings.png"));
    }

    void Shot(string file) {
        using (var image = new Bitmap(ClientSize.Width, ClientSize.Height)) {
            // Mono's Form.DrawToBitmap leaves the children out, so the form paints itself, then each
            // child its own part.
            using (Graphics g = Graphics.FromImage(image)) {
                var e = new PaintEventArgs(g, ClientRectangle);
                OnPaintBackground(e);
                OnPaint(e);
            }
            // Only the current page's controls are drawn, each into its own Bounds over the form's
            // painting.
            foreach (Control control in page) control.DrawToBitmap(image, control.Bounds);
            image.Save(file, ImageFormat.Png);
        }
    }

    /// <summary>
    /// A disc is built in a unique temp folder, and three checks run on it: settings reload,
    /// install, and refusal of a damaged disc. The return is 0 only if all pass, and the report is
    /// written even after an exception.
    /// </summary>
    public static int SelfTest(string report) {
        string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        string disc = Path.Combine(scratch, "disc"), target = Path.Combine(scratch, "installed");
        var lines = new List<string>();
        bool passed;
        try {
            Directory.CreateDirectory(Path.Combine(disc, "data"));
            string manifest = "";
            foreach (string name in new string[] { "GoW2.exe", "data/levels.dat" }) {
                File.WriteAllText(Path.Combine(disc, name), name);
                // Each manifest line is hash, two spaces, then the name, with forward slashes.
                manifest += DiscCheck.Hash(Path.Combine(disc, name)) + "  " + name + "\n";
            }
            File.WriteAllText(Path.Combine(disc, "disc.sha1"), manifest);
            using (var form = new LauncherForm(disc, true)) {
                // This size is not among the Stepper's stops, so the reload goes through its
                // custom stop.
                form.resolution.Value = "3440x1440";
                form.fullscreen.Checked = false;
                form.volume.Value = 35;
                form.SaveSettings();
                // A second form on the same folder reads back what the first one saved.
                using (var again = new LauncherForm(disc, true))
                    passed = Check(lines, "settings reload", again.resolution.Value == "3440x1440"
                        && !again.fullscreen.Checked && again.volume.Value == 35, "not kept");
                form.PrepareInstallTest(target);
                form.Install();
                passed &= Check(lines, "install", File.Exists(Path.Combine(target, "data/levels.dat"))
                    && File.Exists(Path.Combine(target, "GoW2.lnk")), form.status);
                // One appended byte changes the hash of GoW2.exe, so Install must refuse and leave
                // the second target uncreated.
                File.AppendAllText(Path.Combine(disc, "GoW2.exe"), "!");
                form.PrepareInstallTest(target + "2");
                form.Install();
                passed &= Check(lines, "damaged disc refused", !Directory.Exists(target + "2") && form.status.StartsWith("damaged"), form.status);
            }
        } catch (Exception e) {
            // Any exception gives a single FAIL line and a failing result, and the lines already
            // written are kept.
            passed = Check(lines, "self-test", false, e.Message);
        } finally {
            // The scratch folder is removed whatever the outcome.
            if (Directory.Exists(scratch)) Directory.Delete(scratch, true);
        }
        File.WriteAllLines(report, lines.ToArray());
        return passed ? 0 : 1;
    }

    static bool Check(List<string> lines, string check, bool passed, string why) {
        lines.Add(passed ? "OK " + check : "FAIL " + check + ": " + why);
        return passed;
    }
}
} // namespace GoW2Launcher
