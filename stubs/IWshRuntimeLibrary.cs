// Stands in for the Windows Script Host object model (COM type library IWshRuntimeLibrary, wshom.ocx), of which
// CustomInstaller uses only WshShellClass.CreateShortcut and IWshShortcut. Save writes the shortcut as a
// freedesktop.org desktop entry at the given path instead of a Windows .lnk.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        /// <summary>
        /// Returns a shortcut for the file PathLink; nothing is written until Save.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string fullName;

        public WshShortcut(string _fullName)
        {
            fullName = _fullName;
        }

        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }

        public void Save()
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendLine("[Desktop Entry]");
            entry.AppendLine("Type=Application");
            entry.AppendLine("Name=" + Path.GetFileNameWithoutExtension(fullName));
            entry.AppendLine("Exec=\"" + TargetPath + "\"");
            entry.AppendLine("Path=" + WorkingDirectory);
            // IconLocation is "file,index"; an empty file means the icon of the target.
            string iconFile = (IconLocation ?? "").Split(',')[0];
            entry.AppendLine("Icon=" + (iconFile.Length > 0 ? iconFile : TargetPath));
            File.WriteAllText(fullName, entry.ToString());
        }
    }
}
