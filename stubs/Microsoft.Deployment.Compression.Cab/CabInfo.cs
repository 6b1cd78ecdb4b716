// Stand-in for Microsoft.Deployment.Compression.Cab (WiX DTF), which no registry here serves.
// Only the members DorsaVio's IO.cs calls. The cabinet work is handed on to the program
// `cabextract` (Debian package cabextract), which must be on PATH: list with -l, unpack with -d/-F.
// (The callers' `using Microsoft.Deployment.Compression;` resolves as the parent namespace.)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.Compression.Cab
{
    public class CabFileInfo
    {
        /// <summary>Name im Cabinet, wie cabextract ihn auflistet (Unterordner mit '/').</summary>
        public string Name { get; }

        public CabFileInfo(string name) { Name = name; }
    }

    public class CabInfo
    {
        private readonly string _path;

        public CabInfo(string path) { _path = Path.GetFullPath(path); }

        public void Unpack(string folder) => _cabextract("-q", "-d", folder, _path);

        public IList<CabFileInfo> GetFiles(string pattern)
        {
            Regex match = new Regex("^" + Regex.Escape(pattern == "*.*" ? "*" : pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            // Zeilen der Liste: "      Größe | Datum Zeit | Name"
            return _cabextract("-l", _path).Split('\n')
                .Select(line => line.Split(new[] { '|' }, 3))
                .Where(cols => cols.Length == 3 && cols[0].Trim().All(char.IsDigit) && cols[0].Trim().Length > 0)
                .Select(cols => cols[2].Trim())
                .Where(name => match.IsMatch(Path.GetFileName(name)))
                .Select(name => new CabFileInfo(name)).ToList();
        }

        public void UnpackFile(string packedName, string targetPath)
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(tempFolder);
                _cabextract("-q", "-d", tempFolder, "-F", packedName, _path);
                string unpacked = Directory.GetFiles(tempFolder, "*", SearchOption.AllDirectories).FirstOrDefault()
                    ?? throw new FileNotFoundException("Not in cabinet: " + packedName, packedName);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
                File.Copy(unpacked, targetPath, true);
            }
            finally
            {
                if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
            }
        }

        private static string _cabextract(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("cabextract", string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
            };
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new IOException("cabextract: " + error.Result.Trim());
                return output;
            }
        }
    }
}
