/*
 * Runs four data-safety operations against the isolated store and reports each one through Done as
 * a numeric type and a success flag: restore points, restoring or deleting one, and exporting or
 * importing a zip backup. Backup, export and import do their work at once. Restore and Delete only
 * check that the point exists and queue the work, which the Loaded handler runs, so the window
 * must be shown after a true result. Every operation passes through Try, which fills the single
 * message block with the outcome, and Report, which raises Done.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>Restore points (copies of the data document) and backup files (a zip of it and Media/).
    /// The window shows the outcome; Done reports it: type 1 backup, 2 restore, 3 delete, 4 export, 5 import.</summary>
    public class BackupRestore : ChildWindow
    {
        /// <summary>
        /// Both file dialogs share this filter; NoBackup is the failure text when an import's zip
        /// has no data entry or an unreadable one.
        /// </summary>
        const string Filter = "GradFlash backup (*.gfbackup)|*.gfbackup|All files (*.*)|*.*", NoBackup = "The file is not a GradFlash backup.";

        /// <summary>
        /// The only text the window shows; each operation overwrites it with its success or failure
        /// message.
        /// </summary>
        readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
        readonly StorageSystem _storage = new StorageSystem();
        /// <summary>
        /// Set by Later, consumed by the Loaded handler; null while nothing waits.
        /// </summary>
        Action _pendingWork;

        /// <summary>
        /// Export raises nothing when its dialog is cancelled. Restore and Delete raise nothing
        /// when the point is missing.
        /// </summary>
        public event EventHandler<BackupRestoreArgs> Done;

        public BackupRestore()
        {
            Title = "Backup and Restore";
            var okButton = new Button { Content = "OK", Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (sender, e) => DialogResult = true;
            Content = new StackPanel { Margin = new Thickness(10), Children = { _message, okButton } };
            // A restore or delete runs once the window is shown.
            Loaded += (sender, e) =>
            {
                // Taking and clearing the work before running it keeps a second Loaded from
                // repeating it.
                var work = _pendingWork;
                _pendingWork = null;
                work?.Invoke();
            };
        }

        /// <summary>Makes a restore point of the saved document, named by the time now.</summary>
        public bool Backup()
        {
            var time = DateTime.Now;
            // Report passes on Try's result, so the caller gets true only when the copy finished
            // without an exception.
            return Report(1, Try("The restore point could not be created: ", () =>
            {
                Storage.EnsureDataFile();
                _storage.CreateDirectory(Storage.RestorePointDirectory);
                // Two points made within one tick get distinct times.
                while (_storage.FileExists(Storage.RestorePointPath(time)))
                    time = time.AddTicks(1);
                // Copy disposes both the opened data file and the new point file, even when the
                // copy throws.
                Copy(_storage.OpenFileForReading(Storage.DataFileName), Storage.RestorePointPath(time));
                return "Restore point created: " + time;
            }));
        }

        /// <summary>
        /// True means only that the point exists and the work is queued. The point's document is
        /// parsed first, and only a readable one reaches Storage.Replace.
        /// </summary>
        public bool Restore(DateTime? point) => Later(point, 2, "The restore point could not be restored: ", time =>
        {
            Storage.Replace(Storage.ReadDataDocument(_storage.OpenFileForReading(Storage.RestorePointPath(time)), "The restore point holds no card data."));
            return "Restored the cards as they were at " + time + ".";
        });

        /// <summary>
        /// Queued in the same way as Restore; the file is deleted only when the window loads.
        /// </summary>
        public bool Delete(DateTime? point) => Later(point, 3, "The restore point could not be deleted: ", time =>
        {
            _storage.DeleteFile(Storage.RestorePointPath(time));
            return "Deleted the restore point of " + time + ".";
        });

        public void ExportIsolatedStorage()
        {
            // A cancelled dialog writes nothing, shows nothing and raises no Done.
            var dialog = new SaveFileDialog { Filter = Filter };
            if (dialog.ShowDialog() != true)
                return;
            bool success = Try("The backup file could not be written: ", () =>
            {
                Storage.EnsureDataFile();
                using (var file = dialog.OpenFile())
                using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
                {
                    // The data file goes first, then each Media file. Entries are named by their
                    // store paths, which is what import's GetEntry and MediaEntryName look for.
                    foreach (var path in _storage.GetFileNames(Storage.MediaDirectory).Select(Storage.MediaPath).Prepend(Storage.DataFileName))
                    {
                        var entry = zip.CreateEntry(path);
                        using (var source = _storage.OpenFileForReading(path))
                        using (var target = entry.Open())
                            StorageSystem.CopyStreams(source, target);
                    }
                }
                return "The cards and their media were saved to the backup file.";
            });
            // The window is shown only after the work, with the outcome already in the message,
            // and then Done is raised.
            Show();
            Report(4, success);
        }

        /// <summary>Reads a backup file the user chooses into the store; a file that is no backup changes nothing.</summary>
        public void ImportIsolatedStorage()
        {
            var dialog = new OpenFileDialog { Filter = Filter, Multiselect = false };
            if (dialog.ShowDialog() != true)
            {
                // Unlike export, a cancelled import is reported as a failed type 5.
                Report(5, false);
                return;
            }
            bool success = Try("The backup file could not be restored: ", () =>
            {
                using (var file = dialog.File.OpenRead())
                using (var zip = new ZipArchive(file, ZipArchiveMode.Read))
                {
                    // Everything is checked before anything in the store changes.
                    var data = zip.GetEntry(Storage.DataFileName) ?? throw new InvalidDataException(NoBackup);
                    var document = Storage.ReadDataDocument(data.Open(), NoBackup);
                    var media = zip.Entries.Where(entry => MediaEntryName(entry) != null).ToList();
                    // ZipArchiveEntry.Length is the uncompressed size. For example, two 1,000-byte
                    // media entries and a 500-byte data entry ask for 2,500 bytes.
                    if (!_storage.RequestFreeSpace(media.Sum(entry => entry.Length) + data.Length))
                        throw new IOException("There is not enough room in the store.");
                    _storage.CreateDirectory(Storage.MediaDirectory);
                    // Media files are written before the document is replaced, so a failed copy
                    // stops the import before Replace runs.
                    foreach (var entry in media)
                        Copy(entry.Open(), Storage.MediaPath(MediaEntryName(entry)));
                    Storage.Replace(document);
                }
                return "The cards and their media were restored from the backup file.";
            });
            Show();
            Report(5, success);
        }

        bool Later(DateTime? point, int type, string failure, Func<DateTime, string> work)
        {
            // A null point, or one with no file, queues nothing and reports nothing.
            if (!point.HasValue || !_storage.FileExists(Storage.RestorePointPath(point.Value)))
                return false;
            // The queued work goes through Try and Report, so it fills the message and raises Done
            // with this type.
            _pendingWork = () => Report(type, Try(failure, () => work(point.Value)));
            return true;
        }

        /// <summary>Shows the text the work returns, or the failure and the error.</summary>
        bool Try(string failure, Func<string> work)
        {
            // Any exception is caught and nothing is rethrown; the caller learns the outcome only
            // from the returned flag.
            try
            {
                _message.Text = work();
                return true;
            }
            catch (Exception ex)
            {
                _message.Text = failure + ex.Message;
                return false;
            }
        }

        bool Report(int type, bool success)
        {
            Done?.Invoke(this, new BackupRestoreArgs(type, success));
            return success;
        }

        /// <summary>
        /// Takes ownership of source and disposes it together with the file written at path.
        /// </summary>
        void Copy(Stream source, string path)
        {
            using (source)
            using (var target = _storage.OpenFileForWriting(path))
                StorageSystem.CopyStreams(source, target);
        }

        /// <summary>The file name of a Media entry; null for any other entry.</summary>
        static string MediaEntryName(ZipArchiveEntry entry)
        {
            string prefix = Storage.MediaDirectory + "/", name = entry.FullName;
            // The comparison is ordinal, so case matters. With MediaDirectory "Media", the entry
            // "Media/a.png" gives "a.png" if IsFileName accepts it. The data entry, or any entry
            // outside that prefix, gives null.
            return name.StartsWith(prefix, StringComparison.Ordinal) && Storage.IsFileName(name = name.Substring(prefix.Length)) ? name : null;
        }
    }
}
