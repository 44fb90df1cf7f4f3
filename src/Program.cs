/*
 * Marks the process DPI-aware, sets up WinForms rendering and Ui sizing, then picks a mode from
 * the first argument: self-test, screenshots, disc check, shortcut creation or install test. With
 * no matching mode it opens the interactive launcher from the executable's folder; each mode
 * returns its exit code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GoW2Launcher {
internal static class Program {
    [DllImport("user32.dll")]
    static extern bool SetProcessDPIAware();

    [STAThread]
    static int Main(string[] args) {
        // This has to run before any window exists, so Windows does not bitmap-scale the forms.
        SetProcessDPIAware();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Ui.Setup(1120f, 660f);
        string baseDir = Path.GetDirectoryName(Application.ExecutablePath);
        // The argument counts must match exactly; for example, "--selftest" with two paths falls
        // through to the normal launcher.
        if (args.Length == 2 && args[0] == "--selftest") return LauncherForm.SelfTest(Path.GetFullPath(args[1]));
        if (args.Length >= 2 && args[0] == "--screenshot") {
            string source = args.Length > 2 ? Path.GetFullPath(args[2]) : baseDir;
            LauncherForm form = new LauncherForm(source, true);
            form.SaveScreenshots(Path.GetFullPath(args[1]));
            return 0;
        }
        if (args.Length >= 3 && args[0] == "--check-disc") {
            // args[2] is the report file, and an optional args[3] replaces baseDir; the report is
            // a single line starting with "OK" or "FAIL", and the exit code is 0 or 1.
            DiscCheck result = DiscCheck.Run(Path.GetFullPath(args[1]), args.Length > 3 ? Path.GetFullPath(args[3]) : baseDir);
            File.WriteAllText(Path.GetFullPath(args[2]), (result.Ok ? "OK " : "FAIL ") + result.Message + Environment.NewLine);
            return result.Ok ? 0 : 1;
        }
        if (args.Length == 3 && args[0] == "--make-shortcut") {
            Shortcut.Create(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]), Application.ExecutablePath);
            return 0;
        }
        if (args.Length == 2 && args[0] == "--install-test") {
            LauncherForm form = new LauncherForm(baseDir, true);
            form.PrepareInstallTest(Path.GetFullPath(args[1]));
            Application.Run(form);
            return 0;
        }
        Application.Run(new LauncherForm(baseDir, false));
        return 0;
    }
}
} // namespace GoW2Launcher
