/*
 * Drives the storage browser and settings window to check restore points and file backups. Restore
 * points are made with the backup button, listed newest first, restored and deleted. The whole
 * store is also exported to a file and restored from it. Each test starts from a fresh store
 * holding group "G". File paths reach the program's dialogs through Answer, which puts them on the
 * console before the button is clicked.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Names of the browser's card groups in tree order; the tests compare these to tell which
        /// store is loaded.
        /// </summary>
        static string[] GroupNames(App app) => app.MainContent.StorageBrowser.CardGroups.Select(g => g.Name).ToArray();

        [Fact]
        public void RestorePointsAreMadeListedRestoredAndDeleted()
        {
            var app = StartWithSets(new[] { "a" });
            var browser = app.MainContent.StorageBrowser;
            Click(browser.BtnBackup);
            Assert.NotNull(OpenWindow<BackupRestore>());
            OpenWindow<BackupRestore>().Close();

            // The two points are compared by time below, so the pause keeps the second point's
            // time after the first.
            Thread.Sleep(20);
            Storage.CreateCardGroup("Later");
            app.Save(false);
            Click(browser.BtnBackup);
            OpenWindow<BackupRestore>().Close();

            Click(app.MainPage.ToolBar.BtnSettings);
            var settings = OpenWindow<SettingsWindow>();
            // The settings list shows both points newest first, so points[1] is the one made
            // before "Later" was created.
            var points = settings.lbPoints.Items.Cast<DateTime>().ToList();
            Assert.Equal(2, points.Count);
            Assert.True(points[0] > points[1]);

            // Restoring the older point brings back the store without the later group.
            settings.lbPoints.SelectedItem = points[1];
            Click(settings.btnRestore);
            Assert.Equal(new[] { "G" }, GroupNames(app));
            // Restart reads the store anew, so "G" alone there shows the restore was saved and not
            // only shown.
            Assert.Equal(new[] { "G" }, GroupNames(Restart()));

            // Restart made a new App, so the settings button is taken from App.Instance rather
            // than from app.
            Click(App.Instance.MainPage.ToolBar.BtnSettings);
            settings = OpenWindow<SettingsWindow>();
            settings.lbPoints.SelectedItem = points[0];
            Click(settings.btnDelete);
            Assert.Equal(new[] { points[1] }, settings.lbPoints.Items.Cast<DateTime>());
            Assert.Equal(new[] { points[1] }, Storage.GetRestorePointList());
        }

        [Fact]
        public void StoreIsExportedToFileAndRestoredFromIt()
        {
            var app = StartWithSets(new[] { "a", "b" });
            var browser = app.MainContent.StorageBrowser;
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gfbackup");
            Answer(file);
            Click(browser.BtnExport);
            Assert.True(File.Exists(file));

            Storage.CreateCardGroup("Changed");
            app.Save(false);
            Click(browser.BtnUnloadCards);
            // Unloading clears the tree's source; loading again reads the saved store, now with
            // "Changed" after "G".
            Assert.Null(browser.TreeViewStorage.ItemsSource);
            Click(browser.BtnLoadCards);
            Assert.Equal(new[] { "G", "Changed" }, GroupNames(app));

            Answer(file);
            Click(browser.BtnRestoreFile);
            // Restoring the file brings back the store as exported: "Changed" is gone and set S1
            // again holds its two cards.
            Assert.Equal(new[] { "G" }, GroupNames(app));
            Assert.Equal(2, browser.CardGroups[0].CardSets[0].Cards.Count);
        }

        [Fact]
        public void RestoreFromFileThatIsNoBackupFailsAndLeavesTreeUnloaded()
        {
            var app = StartWithSets(new[] { "a" });
            var browser = app.MainContent.StorageBrowser;
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "not a backup");
            Answer(file);
            Click(browser.BtnRestoreFile);
            // The failed restore leaves the tree unloaded; loading again shows the old store
            // unchanged.
            Assert.Null(browser.TreeViewStorage.ItemsSource);
            Click(browser.BtnLoadCards);
            Assert.Equal(new[] { "G" }, GroupNames(app));
        }
    }
}
