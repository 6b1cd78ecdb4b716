/*
 * Splits a file into consecutive part files of a fixed byte size and joins such parts back in
 * numeric order. Each part name is the source file name plus a zero-padded counter and '.part'.
 * The merge finds parts by that pattern and sorts them by the parsed number, so the padding width
 * does not affect the order. Both methods log errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorsaVio.Functions;

namespace FRAMEWORK.Global
{
    /// <summary>
    /// teilt eine Datei in nummerierte Teile "<Dateiname>.<Nummer>.part" und setzt sie wieder zusammen
    /// </summary>
    public class FilesComposer
    {
        /// <summary>
        /// The numeric value is used as the power of 1024, so the members must keep this order.
        /// </summary>
        public enum SizeType
        {
            Bytes = 0,
            KBytes,
            MBytes,
            GBytes
        }

        /// <summary>
        /// This is a minimum width only: PadLeft never truncates, so larger counters simply produce
        /// longer numbers.
        /// </summary>
        private int __digits;

        /// <param name="digits">Stellen der Teilnummer</param>
        public FilesComposer(int digits)
        {
            __digits = digits;
        }

        public List<string> _splitFileBySizeOfFiles(string sourceFilePath, string targetFolder, int size, SizeType sizeType)
        {
            List<string> result = new List<string>();
            try
            {
                // Example: size 5 with MBytes gives 5 * 1024^2 = 5,242,880 bytes per part. A size
                // of zero or less makes partSize non-positive, so no parts are written.
                long partSize = size * (long)Math.Pow(1024, (int)sizeType);
                byte[] buffer = new byte[81920];
                using (FileStream source = File.OpenRead(sourceFilePath))
                {
                    // The last part holds the remainder. For example, a 12 MB file in 5 MB parts
                    // gives parts of 5, 5 and 2 MB. An exact multiple produces no empty trailing
                    // part, because Position then equals Length.
                    while (partSize > 0 && source.Position < source.Length)
                    {
                        string partFilePath = Path.Combine(targetFolder, Path.GetFileName(sourceFilePath) + "." + (result.Count + 1).ToString().PadLeft(__digits, '0') + ".part");
                        using (FileStream part = File.Create(partFilePath))
                        {
                            int read;
                            // Each read asks for at most the smaller of the buffer size and the
                            // bytes still owed to this part, so no part exceeds partSize. A read
                            // of 0 ends the part early.
                            for (long rest = partSize; rest > 0 && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, rest))) > 0; rest -= read)
                            {
                                part.Write(buffer, 0, read);
                            }
                        }
                        // Only completed parts are listed, so after an exception the result holds
                        // the parts finished before it.
                        result.Add(partFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("FilesComposer", "_splitFileBySizeOfFiles", ex);
            }
            return result;
        }

        public bool _mergeFiles(string folderPath, string targetFileName, bool deleteParts)
        {
            bool result = false;
            try
            {
                // GetFileNameWithoutExtension drops '.part' and GetExtension then yields the
                // counter, so 'a.txt.10.part' sorts after 'a.txt.2.part'. A non-numeric counter
                // throws, and the method returns false.
                List<string> partFilePaths = Directory.GetFiles(folderPath, targetFileName + ".*.part")
                    .OrderBy(x => Convert.ToInt64(Path.GetExtension(Path.GetFileNameWithoutExtension(x)).TrimStart('.'))).ToList();
                if (partFilePaths.Count > 0)
                {
                    // File.Create overwrites an existing target file.
                    using (FileStream target = File.Create(Path.Combine(folderPath, targetFileName)))
                    {
                        foreach (string partFilePath in partFilePaths)
                        {
                            using (FileStream part = File.OpenRead(partFilePath))
                            {
                                part.CopyTo(target);
                            }
                        }
                    }
                    // Parts are deleted only after every part has been copied and the target has
                    // been closed.
                    if (deleteParts)
                    {
                        partFilePaths.ForEach(x => File.Delete(x));
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("FilesComposer", "_mergeFiles", ex);
            }
            return result;
        }
    }
}
