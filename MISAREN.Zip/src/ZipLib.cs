/*
 * Wraps SharpZipLib ZIP streams to turn a byte array into a single-entry archive and back, to pack
 * several files into one archive on disk, and to extract an archive into a folder. Compress writes
 * one entry and UnCompress reads back only the first entry. Unzip sends every entry name through
 * GetExtractPath, which rejects names resolving outside the target folder.
 */
using System;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using System.Collections;

namespace MISAREN.Zip
{
    public class ZipLib : IZip
    {
        /// <summary>
        /// 命令：用Zip进行解压缩
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public byte[] UnCompress(byte[] Bytes)
        {
            byte[] bytes_return;

            using (ZipInputStream stream = new ZipInputStream(new MemoryStream(Bytes, 0, Bytes.Length)))
            {
                ZipEntry theEntry;
                theEntry = stream.GetNextEntry();
                // The buffer starts at 30 times the compressed size and doubles when full; e.g.
                // 100 input bytes give 3000, grown to 6000 once 3000 bytes are read.
                byte[] bytes = new byte[Bytes.Length * 30];

                int index = 0;
                while (true)
                {
                    if (index == bytes.Length && bytes.Length > 0)
                        Array.Resize(ref bytes, bytes.Length * 2);
                    int LengthRead = stream.Read(bytes, index, bytes.Length - index);
                    // Read returns 0 at the end of the current entry; index then holds the
                    // decompressed length used to trim the result.
                    if (LengthRead <= 0)
                        break;
                    index += LengthRead;
                }

                bytes_return = new byte[index];

                Array.Copy(bytes, 0, bytes_return, 0, index);
            }
            return bytes_return;
        }

        /// <summary>
        /// 命令：用Zip进行压缩
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public byte[] Compress(byte[] Bytes)
        {
            // CRC-32 and size are computed over the whole input so they are already set when
            // PutNextEntry writes the entry.
            Crc32 crc32 = new Crc32();
            crc32.Reset();
            crc32.Update(Bytes);
            ZipEntry entry = new ZipEntry("data");
            entry.DateTime = DateTime.Now;
            entry.Size = Bytes.Length;
            entry.Crc = crc32.Value;
            MemoryStream stream = new MemoryStream();
            using (ZipOutputStream outputStream = new ZipOutputStream(stream))
            {
                outputStream.SetLevel(9);
                outputStream.PutNextEntry(entry);
                outputStream.Write(Bytes, 0, Bytes.Length);
                outputStream.Finish();
                outputStream.Close();
                // MemoryStream.ToArray still works after the stream is closed, so the result
                // includes everything Finish wrote.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 压缩文件 重载1: 将多文件压缩合并成一个Zip文件 
        /// </summary>
        /// <param name="FilePathCollection">文件路径列表</param>
        /// <param name="ZipFilePath">压缩后的 .zip 文件的路径</param>
        public void CompressSeveralFilesToOneZipFile(ArrayList FilePathCollection, string ZipFilePath)
        {
            //准备压缩文件所在的目录。
            Directory.CreateDirectory(Path.GetDirectoryName(ZipFilePath));

            // Each file becomes an entry named by its file name alone, so folder structure is
            // dropped and each file is loaded wholly into memory first.
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(ZipFilePath)))
            {
                zipStream.SetLevel(9);
                foreach (string FilePath in FilePathCollection)
                {
                    FileStream fileReader = File.OpenRead(FilePath);
                    byte[] buffer = new byte[fileReader.Length];
                    fileReader.Read(buffer, 0, buffer.Length);
                    fileReader.Close();

                    ZipEntry entry = new ZipEntry(Path.GetFileName(FilePath));
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
                zipStream.Close();
            }
        }

        /// <summary>
        /// 解压Zip文件（支持含文件夹的Zip包）
        /// </summary>
        /// <param name="zipFilePath">Zip文件全路径</param>
        /// <param name="unzipPath">要释放的目的路径</param>
        /// <returns>0，成功</returns>
        public int Unzip(string ZipFilePath, string UnzipPath)
        {
            //读取压缩文件(zip文件)，准备解压缩。
            ZipInputStream zipStream = new ZipInputStream(File.OpenRead(ZipFilePath));
            ZipEntry theEntry;
            // Each entry's folder is created under UnzipPath before any data is written, so a name
            // escaping it throws first.
            while ((theEntry = zipStream.GetNextEntry()) != null)
            {
                //创建当前文件夹
                Directory.CreateDirectory(GetExtractPath(UnzipPath, Path.GetDirectoryName(theEntry.Name)));	//生成解压目录
                if (theEntry.IsFile)//文件                
                {
                    //执行解压操作。
                    using (FileStream file_writer = File.Create(GetExtractPath(UnzipPath, theEntry.Name)))
                    {
                        while (true)
                        {
                            // Entries with no compressed data leave the created file empty without
                            // reading.
                            if (theEntry.CompressedSize == 0)
                                break;

                            int size = 2048;
                            byte[] data = new byte[2048];

                            size = zipStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                //解压
                                file_writer.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }//if-end
                        }//while-end
                    }
                }//if-end
            }//while-end

            zipStream.Close();

            // Extraction problems surface as exceptions, so 0 is returned whenever this line is
            // reached.
            return 0;
        }

        /// <summary>
        /// Resolves entryPath under basePath, or the current directory when basePath is null or
        /// empty, after normalizing any "..".
        /// </summary>
        private static string GetExtractPath(string basePath, string entryPath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string full = Path.GetFullPath(Path.Combine(root, entryPath ?? string.Empty));
            // The trailing separator forces a whole-folder match, ignoring case: with root C:\out,
            // C:\out\x passes, C:\out2\x fails, and "..\x.txt" resolves to C:\x.txt and throws.
            string rootWithSeparator = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            if (!string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Zip entry '" + entryPath + "' is outside the target directory.");
            return full;
        }
    }
}
