/*
 * Declares byte-array compress and uncompress plus whole-file zip and unzip operations,
 * implemented by ZipLib.
 */
using System.Collections;

namespace MISAREN.Zip
{
    public interface IZip
    {
        byte[] UnCompress(byte[] Bytes);

        byte[] Compress(byte[] Bytes);

        void CompressSeveralFilesToOneZipFile(ArrayList FilePathCollection, string ZipFilePath);

        int Unzip(string _zipFilePath, string _unzipPath);
    }
}
