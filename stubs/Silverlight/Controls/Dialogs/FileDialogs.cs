// Stand-in for Silverlight 4's OpenFileDialog and SaveFileDialog. There is no screen: ShowDialog writes the filter
// and reads a path from standard input; an empty line or end of input is a cancel (false).
using System.IO;

namespace System.Windows.Controls;

public sealed class OpenFileDialog
{
    public string Filter { get; set; }
    public bool Multiselect { get; set; }

    // The chosen file, or null; like the real dialog, only an existing file.
    public FileInfo File { get; private set; }

    public bool? ShowDialog() => (File = ReadPath("OpenFileDialog", Filter) is string p && System.IO.File.Exists(p) ? new FileInfo(p) : null) != null;

    internal static string ReadPath(string title, string filter)
    {
        Console.WriteLine("[" + title + "] filter: " + filter);
        Console.WriteLine("[" + title + "] path?");
        string line = Console.In.ReadLine()?.Trim();
        return string.IsNullOrEmpty(line) ? null : Path.GetFullPath(line);
    }
}

public sealed class SaveFileDialog
{
    string _path;

    public string Filter { get; set; }

    public bool? ShowDialog() => (_path = OpenFileDialog.ReadPath("SaveFileDialog", Filter)) != null;

    public Stream OpenFile() => new FileStream(_path, FileMode.Create, FileAccess.ReadWrite);
}
