using System;
using System.IO;
using System.Text;

namespace GoW2Launcher {
// Writes a Windows shell link (.lnk, MS-SHLLINK) by hand, as there is no COM under Mono: the header, a
// LinkInfo naming the target on a fixed drive, and the working directory.
internal static class Shortcut {
    public static void Create(string link, string folder, string target) {
        Directory.CreateDirectory(Path.GetDirectoryName(link));
        byte[] basePath = Encoding.Default.GetBytes(target + "\0");
        // LinkInfo: its 0x1C-byte header, a 17-byte VolumeID, the base path, an empty suffix.
        int volumeAt = 0x1C, pathAt = volumeAt + 17, suffixAt = pathAt + basePath.Length;
        using (var w = new BinaryWriter(File.Create(link))) {
            w.Write(0x4C);
            w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            w.Write(0x02 | 0x10 | 0x80);    // HasLinkInfo, HasWorkingDir, IsUnicode
            w.Write(new byte[36]);          // attributes, three times, size, icon index
            w.Write(1);                     // SW_SHOWNORMAL
            w.Write(new byte[12]);          // hot key and reserved fields

            w.Write(suffixAt + 1);
            w.Write(0x1C);
            w.Write(1);                     // VolumeIDAndLocalBasePath
            w.Write(volumeAt);
            w.Write(pathAt);
            w.Write(0);                     // no network location
            w.Write(suffixAt);
            w.Write(17);
            w.Write(3);                     // DRIVE_FIXED
            w.Write(0);                     // serial number
            w.Write(0x10);                  // the label, empty, follows these fields
            w.Write((byte)0);
            w.Write(basePath);
            w.Write((byte)0);

            w.Write((short)folder.Length);
            w.Write(Encoding.Unicode.GetBytes(folder));
            w.Write(0);                     // terminal block
        }
    }
}
} // namespace GoW2Launcher
