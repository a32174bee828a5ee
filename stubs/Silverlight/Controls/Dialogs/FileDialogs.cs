// Stand-in for Silverlight 4's System.Windows.Controls.OpenFileDialog and SaveFileDialog. The
// host has no screen, so ShowDialog speaks on the console: it writes the filter and reads a path
// from standard input; an empty line or end of input is a cancel (false).
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Controls
{
    internal static class FileDialogConsole
    {
        /// <summary>Writes the prompt and filter, reads a path; null when none was given.</summary>
        internal static string ReadPath(string title, string filter)
        {
            Console.WriteLine("[" + title + "] filter: " + (filter ?? string.Empty));
            Console.WriteLine("[" + title + "] path?");
            string line = Console.In.ReadLine();
            if (line == null)
                return null;
            line = line.Trim();
            if (line.Length == 0)
                return null;
            return Path.GetFullPath(line);
        }
    }

    public sealed class OpenFileDialog
    {
        FileInfo[] _files = new FileInfo[0];

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>The chosen file, or null before a successful ShowDialog.</summary>
        public FileInfo File
        {
            get { return _files.Length > 0 ? _files[0] : null; }
        }

        public IEnumerable<FileInfo> Files
        {
            get { return _files; }
        }

        /// <summary>
        /// Reads a path; like the real dialog it only returns a file that exists.
        /// </summary>
        public bool? ShowDialog()
        {
            string path = FileDialogConsole.ReadPath("OpenFileDialog", Filter);
            if (path == null || !System.IO.File.Exists(path))
            {
                _files = new FileInfo[0];
                return false;
            }
            _files = new[] { new FileInfo(path) };
            return true;
        }
    }

    public sealed class SaveFileDialog
    {
        string _path;

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public string DefaultExt { get; set; }

        /// <summary>The chosen file's name without its folder, as Silverlight gives it.</summary>
        public string SafeFileName
        {
            get { return _path == null ? string.Empty : Path.GetFileName(_path); }
        }

        /// <summary>
        /// Reads a path; a name without an extension gets DefaultExt, as the real dialog does.
        /// </summary>
        public bool? ShowDialog()
        {
            string path = FileDialogConsole.ReadPath("SaveFileDialog", Filter);
            if (path == null)
            {
                _path = null;
                return false;
            }
            if (string.IsNullOrEmpty(Path.GetExtension(path)) && !string.IsNullOrEmpty(DefaultExt))
                path = path + "." + DefaultExt.TrimStart('.');
            _path = path;
            return true;
        }

        /// <summary>Opens the chosen file for writing (created or truncated).</summary>
        public Stream OpenFile()
        {
            if (_path == null)
                throw new InvalidOperationException("No file was chosen.");
            return new FileStream(_path, FileMode.Create, FileAccess.ReadWrite);
        }
    }
}
