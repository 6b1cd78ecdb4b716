/*
 * Wraps common file-system work in static helpers that never throw: file and folder queries,
 * listing with comma- or semicolon-separated extension filters, reading and writing text, copy,
 * move and delete, ACL grants, and ZIP and CAB extraction. Each method catches its own exceptions,
 * usually logs them through ErrorHandling._writeToLogFile, and returns a fallback such as false,
 * null, 0 or FileType.unknow. Callers must therefore check return values instead of relying on
 * exceptions. Several helpers build on each other: the pattern-based _deleteFiles lists through
 * _getStringArrayFileNames and deletes through _deleteFile, and the unzip and uncab methods
 * prepare target folders with _createFolder.
 */
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace DorsaVio.Functions
{
    /// <summary>
    /// There is no instance state. Apart from the three extension lists, every method works only on
    /// its arguments and the file system, so calls need no particular order.
    /// </summary>
    public static class IO
    {
        /// <summary>
        /// Media category taken purely from a path's extension. unknow is the fallback when no
        /// extension list matches or the path is empty.
        /// </summary>
        public enum FileType
        {
            image,
            video,
            audio,
            unknow
        }
        /// <summary>
        /// Extensions are stored upper case with their leading dot because they are compared
        /// against Path.GetExtension(...).ToUpperInvariant(). An entry without the dot, or in lower
        /// case, would never match. The field is readonly but the list itself can still be changed,
        /// so adding an entry changes classification for every caller.
        /// </summary>
        public static readonly List<string> __imageExtensions = new List<string>() { ".JPG", ".JPE", ".BMP", ".GIF", ".PNG", ".WEBP", ".JPEG" };
        /// <summary>
        /// The three lists share no entry, so _getFileType can test them one after another without
        /// one category overriding another.
        /// </summary>
        public static readonly List<string> __videoExtensions = new List<string>() { ".AVI", ".MP4", ".DIVX", ".WMV", ".WMF" };
        public static readonly List<string> __audioExtensions = new List<string>() { ".WAV", ".WMA", ".MP3", ".OGG", ".RMA" };
        /// <summary>
        /// Function which checks if a file has the same file type as input file type
        /// </summary>
        /// <param name="filePath">The file path which is tested</param>
        /// <param name="fileType">The input file type</param>
        /// <returns>Returns the check result</returns>
        public static bool _isFileType(string filePath, FileType fileType)
        {
            // The extension is upper-cased before the lookup, so "photo.jpeg" yields ".JPEG" and
            // matches the image list. A path without an extension gives an empty string, which
            // matches no list. FileType.unknow has no case, so it returns false as well.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    switch (fileType)
                    {
                        case FileType.image:
                            result = __imageExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant());
                            break;
                        case FileType.video:
                            result = __videoExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant());
                            break;
                        case FileType.audio:
                            result = __audioExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as a plain false, which looks the same as a
                // non-matching extension.
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_isFileType), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which returns a file type based ob the file path
        /// </summary>
        /// <param name="filePath">The file path which is checked</param>
        /// <returns>Returns file type</returns>
        public static FileType _getFileType(string filePath)
        {
            // Starts as unknow and is replaced only when an extension list matches. For example,
            // "clip.Mp4" becomes ".MP4" and ends as video, while "notes.txt" stays unknow.
            FileType result = FileType.unknow;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    // Each list is tested independently rather than with else-if. Because the
                    // lists are disjoint, at most one assignment happens.
                    if (__imageExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant()))
                    {
                        result = FileType.image;
                    }
                    if (__videoExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant()))
                    {
                        result = FileType.video;
                    }
                    if (__audioExtensions.Contains(Path.GetExtension(filePath).ToUpperInvariant()))
                    {
                        result = FileType.audio;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFileType), ex);
                result = FileType.unknow;
            }
            return result;
        }
        /// <summary>
        /// Function which checks whether it is a file or a directory
        /// </summary>
        /// <param name="filePath">The file path which is checked</param>
        /// <returns>Returns true if is it a file</returns>
        public static bool _isFile(string filePath)
        {
            // File.GetAttributes works for files and directories alike, but throws for a path that
            // does not exist. A nonexistent path therefore ends in the catch block, writes a log
            // entry, and returns false.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    FileAttributes fileAttributes = File.GetAttributes(filePath);
                    // Anything without the Directory flag counts as a file, including entries that
                    // carry other attributes such as ReadOnly or Hidden.
                    if (!(fileAttributes.HasFlag(FileAttributes.Directory)))
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_isFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which checks whether it is a directory or a file
        /// </summary>
        /// <param name="path">The path which is checked</param>
        /// <returns>Returns true if is it a directory</returns>
        public static bool _isDirectory(string path)
        {
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    FileAttributes fileAttributes = File.GetAttributes(path);
                    // As in _isFile, a missing path raises an exception and produces a log entry
                    // plus false. _existFolder reports a missing folder as false without writing
                    // to the log.
                    result = fileAttributes.HasFlag(FileAttributes.Directory);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_isDirectory), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function returns a list of string which contains all the file names in the sensor path
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="searchOption">The search option which is used</param>
        /// <returns>Returns the result</returns>
        public static string[] _getStringArrayFileNames(string filePath, SearchOption searchOption, string searchPattern = "*.*")
        {
            // Returns null, not an empty array, when the path is blank, the folder is missing, or
            // listing fails. An existing folder with no matching files yields an empty array.
            string[] result = null;
            try
            {
                if (filePath != null && filePath.Trim() != "" && Directory.Exists(filePath))
                {
                    // A pattern with no comma or semicolon is passed straight to
                    // Directory.GetFiles, so ordinary wildcards like "*.txt" or "data_??.csv" keep
                    // their usual meaning.
                    if (string.IsNullOrEmpty(searchPattern) || searchPattern.IndexOf(",") < 0 && searchPattern.IndexOf(";") < 0)
                    {
                        // With the default "*.*", Directory.GetFiles also matches names without a
                        // dot, so every file is returned.
                        result = Directory.GetFiles(filePath, searchPattern, searchOption);
                    }
                    else if (!string.IsNullOrEmpty(searchPattern))
                    {
                        string[] searchPatterns = null;
                        // List patterns are treated as suffixes, not wildcards. "*.jpg, *.png"
                        // becomes ".jpg, .png", is split into ".jpg" and " .png", and the trim and
                        // lower-casing below turn these into ".jpg" and ".png".
                        searchPattern = searchPattern.Replace("*.", ".");
                        // IndexOf > 0 requires the separator to appear after the first character
                        // of the pattern.
                        if (searchPattern.IndexOf(",") > 0)
                        {
                            searchPatterns = searchPattern.Split(',');
                        }
                        if (searchPattern.IndexOf(";") > 0)
                        {
                            searchPatterns = searchPattern.Split(';');
                        }
                        if (searchPatterns != null)
                        {
                            for (int i = 0; i < searchPatterns.Length; i++)
                            {
                                searchPatterns[i] = searchPatterns[i].Trim().ToLower();
                            }
                        }
                        // Every file under the folder is listed and kept when its lower-cased full
                        // path ends with any suffix, so "C:\in\Photo.PNG" matches ".png".
                        // Wildcards other than a leading "*." are not interpreted here, so
                        // "a?.txt" is taken literally as a suffix. ToArray runs the filter
                        // immediately, which keeps any exception it raises inside this try block.
                        result = Directory.GetFiles(filePath, "*", searchOption).Where((file) => { return searchPatterns.Any(file.ToLower().EndsWith); }).ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getStringArrayFileNames), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function returns a list of string which contains all the folder names in the sensor path
        /// </summary>
        /// <param name="filePath">The folder path</param>
        /// <param name="searchOption">The search option which is used</param>
        /// <returns>Returns the result</returns>
        public static string[] _getStringArrayFolderNames(string filePath, SearchOption searchOption, string searchPattern = "*.*")
        {
            // Mirrors _getStringArrayFileNames but lists directories. For example, "*.bak;*.old"
            // keeps folders whose names end in ".bak" or ".old".
            string[] result = null;
            try
            {
                if (filePath != null && filePath.Trim() != "" && Directory.Exists(filePath))
                {
                    if (string.IsNullOrEmpty(searchPattern) || searchPattern.IndexOf(",") < 0 && searchPattern.IndexOf(";") < 0)
                    {
                        result = Directory.GetDirectories(filePath, searchPattern, searchOption);
                    }
                    else
                    {
                        string[] searchPatterns = null;
                        if (!string.IsNullOrEmpty(searchPattern))
                        {
                            searchPattern = searchPattern.Replace("*.", ".");
                            if (searchPattern.IndexOf(",") > 0)
                            {
                                searchPatterns = searchPattern.Split(',');
                            }
                            if (searchPattern.IndexOf(";") > 0)
                            {
                                searchPatterns = searchPattern.Split(';');
                            }
                            if (searchPatterns != null)
                            {
                                for (int i = 0; i < searchPatterns.Length; i++)
                                {
                                    searchPatterns[i] = searchPatterns[i].Trim().ToLower();
                                }
                            }
                            // The suffix test runs on the whole lower-cased path, and a full path
                            // can only end with its last segment. A folder therefore matches only
                            // when its own name ends with one of the suffixes.
                            result = Directory.GetDirectories(filePath, "*", searchOption).Where((file) => { return searchPatterns.Any(file.ToLower().EndsWith); }).ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getStringArrayFolderNames), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the file stream from a file
        /// </summary>
        /// <param name="FilePath">The file path</param>
        /// <param name="encoding">The encoding which is used</param>
        /// <returns>Returns the selected file stream</returns>
        public static string _getFileStream(string FilePath, Encoding encoding = null)
        {
            // Returns the whole file as text, or null when the path is blank, the file is missing,
            // or reading fails.
            string result = null;
            try
            {
                if (FilePath != null && FilePath.Trim() != "" && File.Exists(FilePath))
                {
                    using FileStream fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // The reader wraps fileStream, which was opened with FileShare.ReadWrite, so
                    // the text can be read while another process still has the file open for
                    // writing.
                    StreamReader streamReader = null;
                    if (encoding == null)
                    {
                        // With no encoding given, a separate reader opened on the path is used
                        // only to sniff a byte-order mark. Peek forces the first read.
                        // CurrentEncoding then reports UTF-8, UTF-16 or UTF-32 when a BOM is
                        // present, and otherwise stays Encoding.Default. Encoding.Default is the
                        // system ANSI code page on .NET Framework and UTF-8 on .NET Core and
                        // later.
                        using (StreamReader r = new StreamReader(FilePath, Encoding.Default, true))
                        {
                            r.Peek();
                            encoding = r.CurrentEncoding;
                        }

                        if (encoding != null)
                        {
                            // The detected encoding is applied to the shared-access stream. The
                            // StreamReader skips a matching BOM at the start, so the BOM does not
                            // appear in the returned text.
                            streamReader = new StreamReader(fileStream, encoding);
                        }
                        else
                        {
                            streamReader = new StreamReader(fileStream, Encoding.Default);
                        }
                    }
                    else
                    {
                        // An explicit encoding is still overridden by a byte-order mark in the
                        // file, because this StreamReader constructor keeps BOM detection switched
                        // on.
                        streamReader = new StreamReader(fileStream, encoding);
                    }
                    // ReadToEnd loads the entire file into memory. The fileStream declared with
                    // using is closed when the enclosing if block ends.
                    result = streamReader.ReadToEnd();
                    streamReader.Close();
                    streamReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFileStream), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the file size in megabyte
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <returns>Returns the file size</returns>
        public static double _getFileSizeMB(string filePath)
        {
            // Size is in binary megabytes, bytes / 1024 / 1024, so 1,048,576 bytes gives 1.0 and
            // 524,288 gives 0.5. A missing file, an empty file and a failure all return 0, so 0
            // does not prove that the file exists.
            double result = 0;
            try
            {
                if (filePath != null && filePath.Trim() != "" && File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileInfo.Length > 0)
                    {
                        result = (fileInfo.Length / 1024.0) / 1024.0;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFileSizeMB), ex);
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the file name from the file path
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="withoutFileExtension">Whether to return the filename without file extension</param>
        /// <param name="withoutAllFileExtension">Whether to surpress all file extention</param>
        /// <returns>Returns the file name</returns>
        public static string _getFileName(string filePath, bool withoutFileExtension, bool withoutAllFileExtension = false)
        {
            // Returns null for a blank path or on failure. No existence check is made, so the
            // result is pure string handling on the path.
            string result = null;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    // Extensions are stripped only when requested and one is present. A path like
                    // "C:\data\README" falls through to GetFileName and returns "README".
                    if (withoutFileExtension && Path.HasExtension(filePath))
                    {
                        result = Path.GetFileNameWithoutExtension(filePath);
                        if (withoutAllFileExtension)
                        {
                            // Strips repeatedly until no extension remains. "backup.tar.gz" gives
                            // "backup.tar" after the first call and "backup" here. A name such as
                            // "v1.2.3.log" becomes "v1", because every dot counts as an extension
                            // separator.
                            while (Path.HasExtension(result))
                            {
                                result = Path.GetFileNameWithoutExtension(result);
                            }
                        }
                    }
                    else
                    {
                        result = Path.GetFileName(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFileName), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the folder size in megabyte
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>Returns the folder size</returns>
        public static double _getFolderSizeMB(string path)
        {
            // Sums the size of every file in the folder and all its subfolders, converting each to
            // megabytes before adding, so files of 1 MB and 512 KB give 1.5. A single unreadable
            // subfolder makes GetFiles throw, and the whole result falls back to 0 rather than a
            // partial sum.
            double result = 0;
            try
            {
                if (path != null && path.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    if (directoryInfo.Exists)
                    {
                        foreach (FileInfo fi in directoryInfo.GetFiles("*.*", SearchOption.AllDirectories))
                        {
                            result += (fi.Length / 1024.0) / 1024.0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFolderSizeMB), ex);
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the folder count files
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="searchOption">The search option</param>
        /// <param name="filter">The filter</param>
        /// <returns>Returns the folder count files</returns>
        public static int _getFolderCountFiles(string path, SearchOption searchOption, string filter = "*.*")
        {
            // Counts files matching filter in the folder, or in the whole tree with
            // SearchOption.AllDirectories. The filter follows normal wildcard rules, not the comma
            // or semicolon lists of _getStringArrayFileNames. A missing folder and a failure both
            // return 0.
            int result = 0;
            try
            {
                if (path != null && path.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    if (directoryInfo.Exists)
                    {
                        result = directoryInfo.GetFiles(filter, searchOption).Length;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getFolderCountFiles), ex);
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Function which deletes the files of a folder and sub folder
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="searchOption">The search option which is used</param>
        /// <returns>Returns the delete result</returns>
        public static bool _deleteFiles(string filePath, SearchOption searchOption, string searchPattern = "*.*")
        {
            // Accepts the same pattern forms as _getStringArrayFileNames, including comma- or
            // semicolon-separated suffix lists. Returns false when nothing matched, even though
            // nothing was left to delete.
            bool result = false;
            try
            {
                string[] files = _getStringArrayFileNames(filePath, searchOption, searchPattern);
                if (files != null && files.Length != 0)
                {
                    result = true;
                    // Every file is attempted even after one fails, so a false result can still
                    // mean most files were removed.
                    foreach (string file in files)
                    {
                        if (!_deleteFile(file))
                        {
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_deleteFiles), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which deletes the input files
        /// </summary>
        /// <param name="filePaths">The file paths</param>
        /// <param name="deleteFolder">Whether to delete the folder containing the file too</param>
        /// <returns>Returns the delete result</returns>
        public static bool _deleteFiles(string[] filePaths, bool deleteFolder = false)
        {
            // Returns false for a null or empty array. Otherwise it returns true only when every
            // file, and every folder if requested, was deleted.
            bool result = false;
            try
            {
                if (filePaths != null && filePaths.Length != 0)
                {
                    result = true;
                    foreach (string file in filePaths)
                    {
                        if (!_deleteFile(file))
                        {
                            result = false;
                        }
                    }
                    // Folders are removed only after all files were attempted. Each file's parent
                    // folder is deleted recursively, together with everything else in it. When
                    // several files share a folder, the later calls find it gone and _deleteFolder
                    // reports true, so shared folders do not fail the result.
                    if (deleteFolder)
                    {
                        foreach (string file in filePaths)
                        {
                            // A bare file name has an empty directory name, which _deleteFolder
                            // rejects as blank and reports as false.
                            if (!_deleteFolder(Path.GetDirectoryName(file)))
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_deleteFiles), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which deletes a file
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <returns>Returns the delete result</returns>
        public static bool _deleteFile(string filePath)
        {
            // Returns true only when an existing file was deleted and a refreshed FileInfo no
            // longer sees it. A path that does not exist returns false, unlike _deleteFolder,
            // which treats an absent folder as success.
            bool result = false;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                        // FileInfo caches its state, so Refresh is needed before Exists reflects
                        // the deletion.
                        fileInfo.Refresh();
                        result = !fileInfo.Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_deleteFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which deletes a folder
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        /// <returns>Returns the delete result</returns>
        public static bool _deleteFolder(string folderPath)
        {
            // Deletes the folder with all its files and subfolders. A folder that is already
            // absent counts as success, because the result comes from the refreshed Exists check
            // alone.
            bool result = false;
            try
            {
                if (folderPath != null && folderPath.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    if (directoryInfo.Exists)
                    {
                        directoryInfo.Delete(true);
                    }
                    directoryInfo.Refresh();
                    result = !directoryInfo.Exists;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_deleteFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which deletes sub folders in the folder path
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        /// <returns>Returns the delete result</returns>
        public static bool _deleteSubFolder(string folderPath)
        {
            // Removes every subfolder recursively but leaves the files that sit directly in
            // folderPath.
            bool result = false;
            try
            {
                if (folderPath != null && folderPath.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    if (directoryInfo.Exists && directoryInfo.GetDirectories() != null)
                    {
                        foreach (DirectoryInfo dir in directoryInfo.GetDirectories())
                        {
                            dir.Delete(true);
                        }
                    }
                    directoryInfo.Refresh();
                    // Succeeds when the folder itself is absent or now has no subfolders. A
                    // failing Delete throws and ends the loop, so the remaining subfolders stay
                    // and false is returned.
                    if (!directoryInfo.Exists || (directoryInfo.Exists && directoryInfo.GetDirectories().Length == 0))
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_deleteSubFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which renames a folder name
        /// </summary>
        /// <param name="folderPath">The folder path which will be renamed</param>
        /// <param name="folderName">The folder name</param>
        /// <returns>Returns the folder rename result</returns>
        public static bool _renameFolder(string folderPath, string folderName)
        {
            // Renames within the same parent: "C:\work\old" with folderName "new" moves to
            // "C:\work\new".
            bool result = false;
            try
            {
                if (folderPath != null && folderPath.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    if (directoryInfo.Exists)
                    {
                        directoryInfo.MoveTo(Path.Combine(directoryInfo.Parent.FullName, folderName));
                    }
                    // The result is whether a folder now exists under the new name. When the
                    // source was missing, this still returns true if a folder with that name
                    // already existed. A root folder has no Parent, so Parent.FullName throws and
                    // the call returns false.
                    directoryInfo = new DirectoryInfo(Path.Combine(directoryInfo.Parent.FullName, folderName));
                    directoryInfo.Refresh();
                    result = directoryInfo.Exists;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_renameFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which creates a folder
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        /// <param name="setFolderPermission">Whether to set full folder permission</param>
        /// <returns>Returns the operation result</returns>
        public static bool _createFolder(string folderPath, bool setFolderPermission = false)
        {
            // Returns true when the folder exists afterwards, whether it was created here or
            // already present. Permissions are applied only to a folder created by this call.
            bool result = false;
            try
            {
                if (folderPath != null && folderPath.Trim() != "")
                {
                    folderPath = folderPath.Trim();
                    // One trailing backslash is removed before the DirectoryInfo is built. A
                    // trailing forward slash is left as is.
                    if (folderPath.EndsWith("\\"))
                    {
                        folderPath = folderPath.Substring(0, folderPath.Length - 1);
                    }
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    if (!directoryInfo.Exists)
                    {
                        // Create also creates any missing parent folders, so "C:\a\b\c" works when
                        // only "C:\a" exists.
                        directoryInfo.Create();
                        // A fresh DirectoryInfo is built so that Exists reflects the disk after
                        // Create rather than the cached state.
                        directoryInfo = new DirectoryInfo(folderPath);
                        if (directoryInfo.Exists)
                        {
                            if (setFolderPermission)
                            {
                                // Grants full control to the current user and to Everyone.
                                // Failures there are logged inside _setFolderPermission and do not
                                // change the true result.
                                _setFolderPermission(folderPath);
                            }
                            directoryInfo.Refresh();
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_createFolder) + ":", ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which creates a text file. The default encoding is ANSI.
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="fileStream">The file stream</param>
        /// <param name="appendStream">Whether to append the file stream to the file content</param>
        /// <param name="encoding">The encoding which is used</param>
        /// <returns>Returns the operation result</returns>
        public static bool _createTextFile(string filePath, string fileStream, bool appendStream = false, Encoding encoding = null)
        {
            // Writes fileStream as text to filePath. The parent folder must already exist;
            // otherwise the StreamWriter constructor throws and false is returned.
            bool result = false;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // Without append, an existing file is deleted first so the new content fully
                    // replaces it.
                    if (!appendStream)
                    {
                        if (fileInfo.Exists)
                        {
                            fileInfo.Delete();
                            fileInfo.Refresh();
                        }
                    }
                    // Encoding.Default is the system ANSI code page on .NET Framework but UTF-8 on
                    // .NET Core and later, so the default output encoding depends on the runtime.
                    Encoding myEncoding = Encoding.Default;
                    if (encoding != null)
                    {
                        myEncoding = encoding;
                    }
                    using StreamWriter streamWriter = new StreamWriter(fileInfo.FullName, appendStream, myEncoding);
                    streamWriter.Write(fileStream);
                    // Flush pushes buffered text to disk before result is set, so a write failure
                    // surfaces as an exception here and yields false.
                    streamWriter.Flush();
                    streamWriter.Close();
                    streamWriter.Dispose();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_createTextFile) + ":", ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which creates an HTML file. UTF-8 encoding is used.
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="htmlStream">The file stream</param>
        /// <param name="appendStream">Whether to append the file stream to the file content</param>
        /// <returns>Returns the operation result</returns>
        public static bool _createHTMLFile(string filePath, string htmlStream, bool appendStream = false)
        {
            // Same flow as _createTextFile, but always encodes with Encoding.UTF8, which writes a
            // byte-order mark at the start of a new file.
            bool result = false;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (!appendStream)
                    {
                        if (fileInfo.Exists)
                        {
                            fileInfo.Delete();
                            fileInfo.Refresh();
                        }
                    }
                    using StreamWriter streamWriter = new StreamWriter(fileInfo.FullName, appendStream, Encoding.UTF8);
                    streamWriter.Write(htmlStream);
                    streamWriter.Flush();
                    streamWriter.Close();
                    streamWriter.Dispose();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_createHTMLFile) + ":", ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which copies an input file to a input file path
        /// </summary>
        /// <param name="fromFilePath">The from file path</param>
        /// <param name="toFilePath">The to file path</param>
        /// <param name="overWrite">Whether to overwrite the existing file</param>
        /// <returns>Returns the operation result</returns>
        public static bool _copyFile(string fromFilePath, string toFilePath, bool overWrite = true)
        {
            // Returns whether the destination exists after the copy. With overWrite, the
            // destination is deleted first. Without it, an existing destination makes CopyTo throw
            // and the method returns false.
            bool result = false;
            try
            {
                if (fromFilePath != null && fromFilePath.Trim() != "" && toFilePath != null && toFilePath.Trim() != "")
                {
                    FileInfo fileInfo = new FileInfo(fromFilePath);
                    if (fileInfo.Exists)
                    {
                        if (overWrite)
                        {
                            // The destination is cleared only when the source exists, so a missing
                            // source never removes an existing target.
                            _deleteFile(toFilePath);
                        }
                    }
                    // A missing source skips the copy and leaves result false.
                    if (_existFile(fromFilePath))
                    {
                        fileInfo.CopyTo(toFilePath, overWrite);
                        // A new FileInfo is built so that Exists reads the current disk state of
                        // the destination.
                        fileInfo = new FileInfo(toFilePath);
                        result = fileInfo.Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_copyFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which moves an input file to a input file path
        /// </summary>
        /// <param name="fromPath">The from file path</param>
        /// <param name="toPath">The to file path</param>
        /// <param name="overWrite">Whether to overwrite the existing file</param>
        /// <returns>Returns the operation result</returns>
        public static bool _moveFile(string fromPath, string toPath, bool overWrite = true)
        {
            // FileInfo.MoveTo is called without an overwrite flag, so replacing an existing target
            // relies on the _deleteFile call first. With overWrite false, an existing target makes
            // MoveTo throw and false is returned.
            bool result = false;
            try
            {
                if (fromPath != null && fromPath.Trim() != "" && toPath != null && toPath.Trim() != "")
                {
                    FileInfo fileInfo = new FileInfo(fromPath);
                    if (fileInfo.Exists)
                    {
                        if (overWrite)
                        {
                            _deleteFile(toPath);
                        }
                        fileInfo.MoveTo(toPath);
                        fileInfo = new FileInfo(toPath);
                        result = fileInfo.Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_moveFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which copies a folder
        /// </summary>
        /// <param name="fromPath">The from folder path</param>
        /// <param name="toPath">The to folder path</param>
        /// <param name="overWrite">Whether to overwrite the existing folder</param>
        /// <returns>Returns the operation result</returns>
        public static bool _copyFolder(string fromPath, string toPath, bool overWrite = true)
        {
            // Copies recursively. The target folder is created if needed, then the files directly
            // in fromPath are copied, and then each subfolder is copied by a recursive call into a
            // same-named folder under toPath.
            bool result = false;
            try
            {
                if (fromPath != null && fromPath.Trim() != "" && toPath != null && toPath.Trim() != "")
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(fromPath);
                    if (directoryInfo.Exists)
                    {
                        // Subfolders are listed before the target is created. If toPath lies
                        // inside fromPath, the newly created target is therefore not copied into
                        // itself.
                        DirectoryInfo[] dirs = directoryInfo.GetDirectories();
                        if (!Directory.Exists(toPath))
                        {
                            Directory.CreateDirectory(toPath);
                        }
                        foreach (FileInfo file in directoryInfo.GetFiles())
                        {
                            // With overWrite false, an existing file of the same name throws and
                            // aborts this level of the copy. Files already copied remain.
                            file.CopyTo(Path.Combine(toPath, file.Name), overWrite);
                        }
                        foreach (DirectoryInfo subdir in dirs)
                        {
                            // The recursive result is ignored. A failure inside a subfolder is
                            // logged by that call, and the parent continues with the remaining
                            // subfolders.
                            _copyFolder(subdir.FullName, Path.Combine(toPath, subdir.Name), overWrite);
                        }
                    }
                    // The result only says that the target folder exists. It is true even when
                    // some files failed, or when fromPath was missing but toPath already existed.
                    directoryInfo = new DirectoryInfo(toPath);
                    result = directoryInfo.Exists;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_copyFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which check whether a folder exist
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        /// <returns>Returns the check result</returns>
        public static bool _existFolder(string folderPath)
        {
            // A blank path returns false without touching the disk. A missing folder also returns
            // false, without a log entry.
            bool result = false;
            try
            {
                if (folderPath != null && folderPath.Trim() != "")
                {
                    result = new DirectoryInfo(folderPath).Exists;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_existFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which check whether a file exist
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <returns>Returns the check result</returns>
        public static bool _existFile(string filePath)
        {
            // A directory path returns false here, because FileInfo.Exists is true only for files.
            bool result = false;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    result = new FileInfo(filePath).Exists;
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_existFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which finds the first file in a path with input search pattern and file extension
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="searchPattern">The search pattern</param>
        /// <param name="fileExtension">The file extension</param>
        /// <returns>Returns the file fill path if exist</returns>
        public static string _findFirstFile(string filePath, string searchPattern, SearchOption searchOption, string[] fileExtension = null)
        {
            // Searches filePath with the wildcard searchPattern. With no extension list, the first
            // entry returned by Directory.GetFiles wins, and that order is not guaranteed to be
            // sorted.
            string result = null;
            try
            {
                if (filePath != null && filePath.Trim() != "")
                {
                    // A missing folder makes GetFiles throw, which is logged and returns null.
                    string[] files = Directory.GetFiles(filePath, searchPattern, searchOption);
                    if (files != null && files.Length != 0)
                    {
                        if (fileExtension == null)
                        {
                            result = files[0];
                        }
                        else
                        {
                            // Extensions act as a priority list: each extension is checked against
                            // all files before the next one is tried. With extensions {".xml",
                            // ".txt"} and files "a.txt" and "b.xml", the result is "b.xml".
                            foreach (string item in fileExtension)
                            {
                                // Stops scanning further extensions once a match has been found.
                                if (!string.IsNullOrEmpty(result))
                                {
                                    break;
                                }
                                foreach (string file in files)
                                {
                                    // Matching is case-insensitive and suffix-based, so an
                                    // extension given without a dot, such as "txt", matches any
                                    // name ending in those letters.
                                    if (file.Trim().ToLower().EndsWith(item.Trim().ToLower()))
                                    {
                                        result = file;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_findFirstFile), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which set folder permission
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        /// <param name="securityIdentifier">The security identifier</param>
        public static void _setFolderPermission(string folderPath, IdentityReference securityIdentifier)
        {
            // Adds an allow rule granting securityIdentifier full control on the folder, then
            // writes security settings to every subfolder at any depth. Nothing is returned, and
            // failures are only logged.
            try
            {
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(folderPath);
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                    // ObjectInherit and ContainerInherit let files and subfolders inherit the
                    // rule. NoPropagateInherit limits that inheritance to direct children, which
                    // is why deeper subfolders are handled explicitly below.
                    dSecurity.AddAccessRule(new FileSystemAccessRule(securityIdentifier, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                    string[] folders = Directory.GetDirectories(folderPath, "*.*", SearchOption.AllDirectories);
                    if (folders != null && folders.Length != 0)
                    {
                        // The root's updated descriptor is re-read and applied to each subfolder.
                        // Each subfolder therefore receives the access rules read from the root
                        // folder, plus the new rule.
                        dSecurity = dInfo.GetAccessControl();
                        FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(securityIdentifier, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                        foreach (string folder in folders)
                        {
                            dInfo = new DirectoryInfo(folder);
                            dSecurity.AddAccessRule(fileSystemAccessRule);
                            dInfo.SetAccessControl(dSecurity);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_setFolderPermission), ex);
            }
        }
        /// <summary>
        /// Function which set folder permission
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        public static void _setFolderPermission(string folderPath)
        {
            // Grants full control to the current Windows user and to Everyone (the well-known
            // world SID) on the folder, then applies both rules to every subfolder at any depth.
            // WindowsIdentity makes this Windows-only, and failures are only logged.
            try
            {
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    SecurityIdentifier sCurrentUser = WindowsIdentity.GetCurrent().User;
                    SecurityIdentifier sEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    DirectoryInfo dInfo = new DirectoryInfo(folderPath);
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule(sCurrentUser, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    // The descriptor is written and then re-read between the two rules, so the
                    // second rule is added on top of the stored result of the first.
                    dInfo.SetAccessControl(dSecurity);
                    dSecurity = dInfo.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule(sEveryone, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                    string[] folders = Directory.GetDirectories(folderPath, "*.*", SearchOption.AllDirectories);
                    if (folders != null && folders.Length != 0)
                    {
                        // Both descriptors are read from the root after both rules were applied
                        // there. Each subfolder is written twice, once with the current-user
                        // descriptor and once with the Everyone descriptor, and ends with the
                        // root's rules.
                        dSecurity = dInfo.GetAccessControl();
                        FileSystemAccessRule fileSystemAccessRuleCurrentUser = new FileSystemAccessRule(sCurrentUser, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                        DirectorySecurity dSecurityEveryone = dInfo.GetAccessControl();
                        FileSystemAccessRule fileSystemAccessRuleEveryone = new FileSystemAccessRule(sEveryone, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                        dSecurityEveryone.AddAccessRule(fileSystemAccessRuleEveryone);
                        foreach (string folder in folders)
                        {
                            dInfo = new DirectoryInfo(folder);
                            dSecurity.AddAccessRule(fileSystemAccessRuleCurrentUser);
                            dInfo.SetAccessControl(dSecurity);
                            dInfo.SetAccessControl(dSecurityEveryone);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_setFolderPermission), ex);
            }
        }
        /// <summary>
        /// Function which creates a zip file from a folder
        /// </summary>
        /// <param name="sourceDirectory">The source folder</param>
        /// <param name="zipFilePath">The zip file path</param>
        /// <param name="compressionLevel">The compression level</param>
        /// <param name="includeBaseDirectory">Whether to include base directory</param>
        /// <returns>Returns the operation result</returns>
        public static bool _createZipFromDirectory(string sourceDirectory, string zipFilePath, CompressionLevel compressionLevel, bool includeBaseDirectory)
        {
            // Creates a new archive only. If zipFilePath already exists, the method returns false
            // without touching it. sourceDirectory is not checked beforehand, so a missing source
            // surfaces as a logged exception.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(zipFilePath))
                {
                    if (!File.Exists(zipFilePath))
                    {
                        // When includeBaseDirectory is true, entries are stored under the source
                        // folder's name, for example "data/readme.txt" instead of "readme.txt".
                        ZipFile.CreateFromDirectory(sourceDirectory, zipFilePath, compressionLevel, includeBaseDirectory);
                        result = _existFile(zipFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_createZipFromDirectory), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which unzips a zip file
        /// </summary>
        /// <param name="zipFilePath">The zip file path</param>
        /// <param name="unzipFilePath">The unzip file path</param>
        /// <param name="overwrite">Whether to overwrite the existings files</param>
        /// <param name="ignoreError">Whether  to ignore the error. For example, if the unzip method is busy to unzip and create file or folder.</param>
        /// <returns>Returns the operation result</returns>
        public static bool _unzipFile(string zipFilePath, string unzipFilePath, bool overwrite, bool ignoreError)
        {
            // Extracts each archive entry below unzipFilePath. Returns true once all entries were
            // processed, even when ignoreError let some of them fail. Without ignoreError, the
            // first failure stops extraction, leaves earlier entries on disk, and returns false.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(zipFilePath))
                {
                    if (File.Exists(zipFilePath))
                    {
                        // The target folder is prepared first, but its result is not checked. A
                        // folder that cannot be created surfaces later as an extraction exception.
                        _createFolder(unzipFilePath);
                        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                        {
                            // rootPath ends with exactly one separator, so the prefix test below
                            // cannot match a sibling folder. With root "C:\out\", a path
                            // "C:\output\x" does not start with it.
                            string rootPath = Path.GetFullPath(unzipFilePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // GetFullPath resolves ".." segments in the entry name. An entry
                                // "../x.txt" extracted to "C:\out" resolves to "C:\x.txt", fails
                                // the prefix test, and is skipped without logging.
                                string filePath = Path.GetFullPath(Path.Combine(unzipFilePath, entry.FullName));
                                if (!filePath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                // Forward slashes are turned into backslashes and doubled
                                // backslashes are collapsed, giving a Windows-style path.
                                filePath = filePath.Replace("/", "\\").Replace("\\\\", "\\");
                                // An entry with an empty Name is a directory entry whose FullName
                                // ends with a slash. It only creates the folder.
                                if (string.IsNullOrEmpty(entry.Name))
                                {
                                    filePath = filePath.Trim();
                                    if (filePath.EndsWith("\\"))
                                    {
                                        filePath = filePath.Substring(0, filePath.Length - 1);
                                    }
                                    _createFolder(filePath);
                                }
                                else
                                {
                                    // In ignoreError mode, each file is wrapped in its own try, so
                                    // a locked or unwritable target is logged and the loop moves
                                    // on to the next entry.
                                    if (ignoreError)
                                    {
                                        try
                                        {
                                            if (overwrite)
                                            {
                                                // With overwrite, the existing file is deleted
                                                // first. ExtractToFile also receives the flag, so
                                                // without overwrite an existing target throws.
                                                _deleteFile(filePath);
                                            }
                                            // Parent folders are created for each file because an
                                            // archive need not contain explicit directory entries.
                                            _createFolder(Path.GetDirectoryName(filePath));
                                            entry.ExtractToFile(filePath, overwrite);
                                        }
                                        catch (Exception ex)
                                        {
                                            ErrorHandling._writeToLogFile(nameof(IO), nameof(_unzipFile), ex);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (overwrite)
                                        {
                                            _deleteFile(filePath);
                                        }
                                        _createFolder(Path.GetDirectoryName(filePath));
                                        entry.ExtractToFile(filePath, overwrite);
                                    }
                                }
                            }
                        }
                        // Set after the using block has closed the archive, so true means every
                        // entry was visited.
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_unzipFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which checks whether there is a destination folder in the zip file
        /// </summary>
        /// <param name="zipFilePath">The zip file path</param>
        /// <returns>Returns check result a boolean value</returns>
        public static bool _hasZipDestinationFolder(string zipFilePath)
        {
            // Starts true and turns false at the first entry whose FullName has no slash, meaning
            // an entry at the archive root. The result is true only when every entry sits inside
            // some folder; entries under different top-level folders still pass. A blank path, a
            // missing file and an empty archive also return true, while read errors return false.
            bool result = true;
            try
            {
                if (!string.IsNullOrEmpty(zipFilePath))
                {
                    if (File.Exists(zipFilePath))
                    {
                        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // Backslashes are normalized to slashes first, so both separator
                                // styles count: "docs\a.txt" and "docs/a.txt" are both inside a
                                // folder.
                                if (entry.FullName.Replace("\\", "/").IndexOf("/") < 0)
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_hasZipDestinationFolder), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which checks the zip file, whether it is a valid zip file
        /// </summary>
        /// <param name="zipFilePath">The zip file path</param>
        /// <returns>Returns boolean value based on the check result</returns>
        public static bool _checkZIPFile(string zipFilePath)
        {
            // Treats a file as a valid ZIP only when ZipFile.OpenRead succeeds and the archive has
            // at least one entry. An empty but well-formed archive returns false, and errors are
            // swallowed without logging.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(zipFilePath))
                {
                    if (File.Exists(zipFilePath))
                    {
                        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which returns a string list of zip entries' filenames
        /// </summary>
        /// <param name="zipFilePath">The zip file path</param>
        /// <returns>Returns a string list of zip entries' filenames</returns>
        public static List<string> _getZIPEntriesFileName(string zipFilePath)
        {
            // Has three outcomes: the list of FullName values; an empty list when the path is
            // blank or the file is missing; and null when opening or reading the archive fails.
            // Errors are not logged.
            List<string> result = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(zipFilePath))
                {
                    if (File.Exists(zipFilePath))
                    {
                        using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // FullName keeps the entry's folder path, so directory entries
                                // appear with a trailing slash alongside the files.
                                result.Add(entry.FullName);
                            }
                        }
                    }
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which unzips a cab file
        /// </summary>
        /// <param name="cabFilePath">The cab file path</param>
        /// <param name="unCabFilePath">The uncab file path</param>
        /// <returns>Returns the uncab operation result</returns>
        public static bool _unCabFile(string cabFilePath, string unCabFilePath)
        {
            // Extracts the whole CAB into unCabFilePath after making sure the folder exists. True
            // means Unpack completed without throwing; the extracted files themselves are not
            // checked.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(cabFilePath))
                {
                    if (File.Exists(cabFilePath))
                    {
                        _createFolder(unCabFilePath);
                        if (Directory.Exists(unCabFilePath))
                        {
                            CabInfo cabInfo = new CabInfo(cabFilePath);
                            cabInfo.Unpack(unCabFilePath);
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_unCabFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which returns the list of file infos in the cab file
        /// </summary>
        /// <param name="cabFilePath">The cab file path</param>
        /// <param name="searchPattern">An expression against which the file paths will be matched</param>
        /// <returns>Returns a list of file infos in the cab file</returns>
        public static IList<CabFileInfo> _getCabFiles(string cabFilePath, string searchPattern = "*.*")
        {
            // Lists the CAB contents matching searchPattern through CabInfo.GetFiles. Returns null
            // when the path is blank, the file is missing, or reading fails, so null does not
            // distinguish these cases.
            IList<CabFileInfo> result = null;
            try
            {
                if (!string.IsNullOrEmpty(cabFilePath))
                {
                    if (File.Exists(cabFilePath))
                    {
                        result = new CabInfo(cabFilePath).GetFiles(searchPattern);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_getCabFiles), ex);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Function which unpacks an input cab file
        /// </summary>
        /// <param name="cabFilePath">The cab file path</param>
        /// <param name="packedFileName">The packedFileName</param>
        /// <param name="extractFilePath">The extract file path</param>
        public static bool _unpackCabFile(string cabFilePath, string packedFileName, string extractFilePath)
        {
            // Extracts one entry, named as it appears in the CAB, to the full file path
            // extractFilePath. Success is judged by whether that target file exists afterwards, so
            // a file already there also yields true if UnpackFile does not throw.
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(cabFilePath))
                {
                    if (File.Exists(cabFilePath))
                    {
                        CabInfo cabInfo = new CabInfo(cabFilePath);
                        cabInfo.UnpackFile(packedFileName, extractFilePath);
                        result = _existFile(extractFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_unpackCabFile), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Function which unpacks an input cab file
        /// </summary>
        /// <param name="cabFilePath">The cab file path</param>
        /// <param name="extractFilePath">The extract file path</param>
        /// <returns>Returns the operation result</returns>
        public static bool _unpackCabFiles(string cabFilePath, string extractFilePath)
        {
            // Extracts every entry into extractFilePath, naming each target by the entry's Name.
            // Returns false for an empty CAB and on any extraction error; in that case, files
            // unpacked before the failure remain.
            bool result = false;
            int unpackedFilesCount = 0;
            try
            {
                if (!string.IsNullOrEmpty(cabFilePath))
                {
                    if (File.Exists(cabFilePath))
                    {
                        CabInfo cabInfo = new CabInfo(cabFilePath);
                        IList<CabFileInfo> cabFiles = cabInfo.GetFiles("*.*");
                        if (cabFiles != null && cabFiles.Count > 0)
                        {
                            foreach (CabFileInfo packedFileName in cabFiles)
                            {
                                cabInfo.UnpackFile(packedFileName.Name, Path.Combine(extractFilePath, packedFileName.Name));
                                unpackedFilesCount++;
                            }
                            if (cabFiles.Count == unpackedFilesCount)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile(nameof(IO), nameof(_unpackCabFiles), ex);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Returns the actual path of the file (Case-Sensitivity included)
        /// </summary>
        public static string _getRealPath(string inputPath)
        {
            // Returns the path with the file name spelled as stored on disk, while the directory
            // part keeps the caller's spelling. For "C:\Data\report.PDF" where the disk holds
            // "Report.pdf", it lists "C:\Data" with "*.PDF" and returns "C:\Data\Report.pdf". A
            // failure, no match, or a path without a directory part returns the input unchanged,
            // and nothing is logged.
            string result = inputPath;
            try
            {
                if (!string.IsNullOrEmpty(inputPath))
                {
                    // Listing by extension narrows the candidates. On Windows the pattern match is
                    // case-insensitive, so "*.PDF" still finds "Report.pdf".
                    string[] filePaths = Directory.GetFiles(Path.GetDirectoryName(inputPath), "*" + Path.GetExtension(inputPath));
                    if (filePaths != null &&filePaths.Length > 0)
                    {
                        foreach (string filePath in filePaths)
                        {
                            // File names are compared ordinally, ignoring case, and the first
                            // match wins.
                            if (!string.IsNullOrEmpty(filePath) && string.Equals(Path.GetFileName(filePath), Path.GetFileName(inputPath), StringComparison.OrdinalIgnoreCase))
                            {
                                result = filePath;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                result = inputPath;
            }
            return result;
        }
    }
}
