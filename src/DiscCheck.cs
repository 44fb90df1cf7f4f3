using System;
using System.IO;
using System.Security.Cryptography;

namespace GoW2Launcher {
// Verifies a game disc against disc.sha1, the manifest that sha1sum wrote for it: "<40 hex digits>  <path>"
// a line, "*" before the path in binary mode.
internal sealed class DiscCheck {
    public readonly bool Ok;
    public readonly string Message;

    DiscCheck(bool ok, string message) {
        Ok = ok;
        Message = message;
    }

    public static string Hash(string file) {
        using (var sha = SHA1.Create())
        using (var stream = File.OpenRead(file))
            return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
    }

    public static DiscCheck Run(string disc, string source) {
        if (!Directory.Exists(disc)) return new DiscCheck(false, "no disc at " + disc);
        string manifest = Path.Combine(source, "disc.sha1");
        if (!File.Exists(manifest)) return new DiscCheck(false, "no disc.sha1 in " + source);
        int count = 0;
        foreach (string line in File.ReadAllLines(manifest)) {
            if (line.Length == 0) continue;
            // The manifest may come from Windows; "/" separates on either system.
            string name = line.Substring(42).Replace('\\', '/');
            string file = Path.Combine(disc, name);
            if (!File.Exists(file)) return new DiscCheck(false, "missing from the disc: " + name);
            if (!string.Equals(Hash(file), line.Substring(0, 40), StringComparison.OrdinalIgnoreCase))
                return new DiscCheck(false, "damaged: " + name);
            count++;
        }
        return new DiscCheck(true, count + " files verified on " + disc);
    }
}
} // namespace GoW2Launcher
