using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// Restore points (copies of the data document kept in the store) and backup files (the
    /// document and the Media files in one zip file). The window shows the outcome; Done reports
    /// it with its type: 1 backup, 2 restore, 3 delete, 4 export, 5 import.
    /// </summary>
    public class BackupRestore : ChildWindow
    {
        const string BackupFileFilter = "GradFlash backup (*.gfbackup)|*.gfbackup|All files (*.*)|*.*";

        readonly TextBlock _message;
        Action _pendingWork;

        public event EventHandler<BackupRestoreArgs> Done;

        public BackupRestore()
        {
            Title = "Backup and Restore";

            var panel = new StackPanel { Margin = new Thickness(10) };
            _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
            panel.Children.Add(_message);
            var okButton = new Button { Content = "OK", Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (sender, e) => DialogResult = true;
            panel.Children.Add(okButton);
            Content = panel;

            // A restore or delete is asked for first and runs once the window is shown.
            Loaded += BackupRestore_Loaded;
        }

        void BackupRestore_Loaded(object sender, RoutedEventArgs e)
        {
            var work = _pendingWork;
            _pendingWork = null;
            if (work != null)
                work();
        }

        /// <summary>
        /// Makes a restore point of the saved document, named by the time now.
        /// </summary>
        public bool Backup()
        {
            bool success;
            var time = DateTime.Now;
            try
            {
                var storage = new StorageSystem();
                Storage.EnsureDataFile();
                storage.CreateDirectory(Storage.RestorePointDirectory);
                // Two points made within one tick get distinct times.
                while (storage.FileExists(Storage.RestorePointPath(time)))
                    time = time.AddTicks(1);
                using (var source = storage.OpenFileForReading(Storage.DataFileName))
                using (var target = storage.OpenFileForWriting(Storage.RestorePointPath(time)))
                    StorageSystem.CopyStreams(source, target);
                _message.Text = "Restore point created: " + time.ToString();
                success = true;
            }
            catch (Exception ex)
            {
                _message.Text = "The restore point could not be created: " + ex.Message;
                success = false;
            }
            RaiseDone(1, success);
            return success;
        }

        /// <summary>
        /// Checks that the restore point exists; it replaces the data document once the window is
        /// shown.
        /// </summary>
        public bool Restore(DateTime? point)
        {
            if (!RestorePointExists(point))
                return false;
            DateTime time = point.Value;
            _pendingWork = () =>
            {
                bool success;
                try
                {
                    var storage = new StorageSystem();
                    // The point must be a data document before it replaces the current one.
                    XDocument document;
                    using (var source = storage.OpenFileForReading(Storage.RestorePointPath(time)))
                        document = XDocument.Load(source);
                    if (!Storage.IsDataDocument(document))
                        throw new InvalidDataException("The restore point holds no card data.");
                    using (var target = storage.OpenFileForWriting(Storage.DataFileName))
                        document.Save(target);
                    Storage.Forget();
                    _message.Text = "Restored the cards as they were at " + time.ToString() + ".";
                    success = true;
                }
                catch (Exception ex)
                {
                    _message.Text = "The restore point could not be restored: " + ex.Message;
                    success = false;
                }
                RaiseDone(2, success);
            };
            return true;
        }

        /// <summary>
        /// Checks that the restore point exists; it is deleted once the window is shown.
        /// </summary>
        public bool Delete(DateTime? point)
        {
            if (!RestorePointExists(point))
                return false;
            DateTime time = point.Value;
            _pendingWork = () =>
            {
                bool success;
                try
                {
                    new StorageSystem().DeleteFile(Storage.RestorePointPath(time));
                    _message.Text = "Deleted the restore point of " + time.ToString() + ".";
                    success = true;
                }
                catch (Exception ex)
                {
                    _message.Text = "The restore point could not be deleted: " + ex.Message;
                    success = false;
                }
                RaiseDone(3, success);
            };
            return true;
        }

        /// <summary>
        /// Writes the saved document and the Media files into a backup file the user chooses, and
        /// shows the outcome.
        /// </summary>
        public void ExportIsolatedStorage()
        {
            var dialog = new SaveFileDialog { Filter = BackupFileFilter };
            if (dialog.ShowDialog() != true)
                return;

            bool success;
            try
            {
                var storage = new StorageSystem();
                Storage.EnsureDataFile();
                using (var file = dialog.OpenFile())
                using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
                {
                    AddEntry(zip, Storage.DataFileName, storage, Storage.DataFileName);
                    foreach (var name in storage.GetFileNames(Storage.MediaDirectory))
                        AddEntry(zip, Storage.MediaPath(name), storage, Storage.MediaPath(name));
                }
                _message.Text = "The cards and their media were saved to the backup file.";
                success = true;
            }
            catch (Exception ex)
            {
                _message.Text = "The backup file could not be written: " + ex.Message;
                success = false;
            }
            RaiseDone(4, success);
            Show();
        }

        /// <summary>
        /// Reads a backup file the user chooses back into the store: its document replaces the data
        /// document and its Media files are stored. A file that is no backup changes nothing.
        /// </summary>
        public void ImportIsolatedStorage()
        {
            var dialog = new OpenFileDialog { Filter = BackupFileFilter, Multiselect = false };
            if (dialog.ShowDialog() != true)
            {
                RaiseDone(5, false);
                return;
            }

            bool success;
            try
            {
                using (var file = dialog.File.OpenRead())
                using (var zip = new ZipArchive(file, ZipArchiveMode.Read))
                {
                    // Everything is checked before anything in the store changes.
                    var dataEntry = zip.GetEntry(Storage.DataFileName);
                    if (dataEntry == null)
                        throw new InvalidDataException("The file is not a GradFlash backup.");
                    XDocument document;
                    using (var source = dataEntry.Open())
                        document = XDocument.Load(source);
                    if (!Storage.IsDataDocument(document))
                        throw new InvalidDataException("The file is not a GradFlash backup.");
                    var mediaEntries = new List<ZipArchiveEntry>();
                    foreach (var entry in zip.Entries)
                    {
                        string name = MediaEntryName(entry.FullName);
                        if (name != null)
                            mediaEntries.Add(entry);
                    }

                    var storage = new StorageSystem();
                    if (!storage.RequestFreeSpace(mediaEntries.Sum(entry => entry.Length) + dataEntry.Length))
                        throw new IOException("There is not enough room in the store.");
                    storage.CreateDirectory(Storage.MediaDirectory);
                    foreach (var entry in mediaEntries)
                    {
                        using (var source = entry.Open())
                        using (var target = storage.OpenFileForWriting(Storage.MediaPath(MediaEntryName(entry.FullName))))
                            StorageSystem.CopyStreams(source, target);
                    }
                    using (var target = storage.OpenFileForWriting(Storage.DataFileName))
                        document.Save(target);
                    Storage.Forget();
                }
                _message.Text = "The cards and their media were restored from the backup file.";
                success = true;
            }
            catch (Exception ex)
            {
                _message.Text = "The backup file could not be restored: " + ex.Message;
                success = false;
            }
            Show();
            RaiseDone(5, success);
        }

        static void AddEntry(ZipArchive zip, string entryName, StorageSystem storage, string path)
        {
            var entry = zip.CreateEntry(entryName);
            using (var source = storage.OpenFileForReading(path))
            using (var target = entry.Open())
                StorageSystem.CopyStreams(source, target);
        }

        /// <summary>
        /// The file name of a Media entry of a backup file; null for any other entry.
        /// </summary>
        static string MediaEntryName(string entryName)
        {
            string prefix = Storage.MediaDirectory + "/";
            if (!entryName.StartsWith(prefix, StringComparison.Ordinal))
                return null;
            string name = entryName.Substring(prefix.Length);
            return Storage.IsFileName(name) ? name : null;
        }

        static bool RestorePointExists(DateTime? point)
        {
            return point.HasValue && new StorageSystem().FileExists(Storage.RestorePointPath(point.Value));
        }

        void RaiseDone(int type, bool success)
        {
            var handler = Done;
            if (handler != null)
                handler(this, new BackupRestoreArgs(type, success));
        }
    }
}
