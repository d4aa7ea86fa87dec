/*
 * Extracts a zip file's entries into targetDir with SharpZipLib's FastZip, passing no file filter;
 * errors reach the caller.
 */
using ICSharpCode.SharpZipLib.Zip;

namespace CommonTools
{
    /// <summary>
    /// 解压（SharpZipLib）
    /// </summary>
    public static class UnCompression
    {
        public static void UnZip(string zipFile, string targetDir)
        {
            new FastZip().ExtractZip(zipFile, targetDir, null);
        }
    }
}
