/*
 * Lazily draws and caches one 16x16 page bitmap per extension. The extension is upper-cased first,
 * so names that differ only in case share an icon, and later calls return the same Image instance.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 文件树节点的图标：按扩展名各画一个16x16的文件图标，图标下部写扩展名的首字母
    /// </summary>
    public static class FileImage
    {
        private static Dictionary<string, Image> icons = new Dictionary<string, Image>();

        public static Image GetFileIcon(string _fileName)
        {
            string extension = Path.GetExtension(_fileName).TrimStart('.').ToUpper();
            // The lock means concurrent callers draw each extension only once. The returned Image
            // is shared by all callers, so none of them should dispose it.
            lock (icons)
            {
                Image icon;
                if (!icons.TryGetValue(extension, out icon))
                {
                    icon = new Bitmap(16, 16);
                    using (Graphics g = Graphics.FromImage(icon))
                    using (Font font = new Font(FontFamily.GenericSansSerif, 6F))
                    {
                        g.FillRectangle(Brushes.White, 2, 0, 11, 15);
                        g.DrawRectangle(Pens.Gray, 2, 0, 11, 15);
                        // A file with no extension maps to the empty key and gets a page with no
                        // letter.
                        g.DrawString(extension.Length > 0 ? extension.Substring(0, 1) : "", font, Brushes.Blue, 3, 5);
                    }
                    icons[extension] = icon;
                }
                return icon;
            }
        }
    }
}
