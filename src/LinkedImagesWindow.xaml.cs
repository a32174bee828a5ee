/*
 * Runs two background jobs in one child window: downloading linked image assets into local media
 * storage, and deleting those local copies again. Each job has its own BackgroundWorker whose
 * DoWork loop walks a list of XElement assets taken from Storage. The worker talks to the UI
 * thread by posting a report, then spinning on a flag until the matching handler clears it. During
 * a download the worker also spins until the WebClient completion handler clears
 * isDownloadInProgress, so one request is in flight at a time. A stored asset's Name attribute is
 * rewritten to a new GUID file name, or removed when unloading, and Storage is saved; when either
 * job ends, its completion handler reloads the storage browser and enables OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Threading;
using System.Windows.Media.Animation;


namespace GradFlash
{
    public partial class LinkedImagesWindow : ChildWindow
    {
        StorageSystem storage;
        BackgroundWorker loadLinkedImagesBackgroundWorker;
        WebClient downloader;
        /// <summary>
        /// Assets still to fetch; replaced from Storage.UnloadedLinkedImageAssets on each
        /// LoadLinkedImages call and walked by DoWork.
        /// </summary>
        List<XElement> assetsToDownload;
        /// <summary>
        /// The asset whose request is in flight; OpenReadCompleted rewrites its Name attribute, so
        /// DoWork sets it before starting the request.
        /// </summary>
        XElement assetBeingDownloaded;
        /// <summary>
        /// Failures counted by AssetDownloadCompleted reports: a request error, a write failure, a
        /// refused space request, or an exception caught in DoWork.
        /// </summary>
        int failedDownloads;
        int totalAssetsToDownload;
        /// <summary>
        /// Counts assets as they are started, not as they succeed; RunWorkerCompleted subtracts
        /// failedDownloads to get the successful count.
        /// </summary>
        int totalAssetsDownloaded;
        /// <summary>
        /// Length of the response stream, set by OpenReadCompleted before it asks the UI thread for
        /// that much space.
        /// </summary>
        long bytesToDownload;
        /// <summary>
        /// Answer to the last space request; false ends DoWork after the current asset.
        /// </summary>
        bool enoughSpaceOnDisk;
        /// <summary>
        /// Set by DoWork before each request and cleared at the end of OpenReadCompleted; DoWork
        /// polls it between assets.
        /// </summary>
        bool isDownloadInProgress;
        /// <summary>
        /// Set before a blocking report and cleared by ProgressChanged; the poll in
        /// ReportBothProgress holds the worker until then.
        /// </summary>
        bool isProgressReportPending;

        BackgroundWorker unloadLinkedImagesBackgroundWorker;
        List<XElement> assetsToRemove;
        XElement assetBeingRemoved;
        /// <summary>
        /// Number of assets the remove loop has reached, counting the current one;
        /// RemoveProgressChanged uses it as the numerator of the bar.
        /// </summary>
        int assetsRemoveStatus;
        int totalAssetsToRemove;
        /// <summary>
        /// Same handshake as isProgressReportPending, between RemoveWork and RemoveProgressChanged.
        /// </summary>
        bool isRemoveInProgress;

        /// <summary>
        /// What a report from the loading worker tells the window.
        /// </summary>
        enum Progress
        {
            /// <summary>
            /// Sent without waiting, carrying the WebClient's percentage for the current asset.
            /// </summary>
            AssetProgressChanged,
            /// <summary>
            /// Sent once per asset at the start of its turn; raises the started count and the
            /// overall bar.
            /// </summary>
            TotalProgressChanged,
            /// <summary>
            /// Sent only on failure paths, where it adds one to failedDownloads.
            /// </summary>
            AssetDownloadCompleted,
            /// <summary>
            /// Asks the UI thread to call RequestFreeSpace with bytesToDownload and store the
            /// answer.
            /// </summary>
            AssetSpaceRequested
        }

        public LinkedImagesWindow() {
            InitializeComponent();
            storage = new StorageSystem();
            assetsToDownload = new List<XElement>();
            assetsToRemove = new List<XElement>();
            downloader = new WebClient();
            loadLinkedImagesBackgroundWorker = new BackgroundWorker();
            InitializeLoadLinkedImagesBackgroundWorker();
            unloadLinkedImagesBackgroundWorker = new BackgroundWorker();
            // Each Initialize call also runs its reset, so after construction the unloader panel
            // is the visible one until LoadLinkedImages resets again.
            InitializeUnloadLinkedImagesBackgroundWorker();
            Closing += ChildWindow_Closing;
        }

        // Stop all pending work when the window is closing.
        void ChildWindow_Closing(object sender, CancelEventArgs e) {
            if (downloader.IsBusy) {
                downloader.CancelAsync();
            }
            // The workers see cancellation only between assets, when they check
            // CancellationPending.
            if (loadLinkedImagesBackgroundWorker.IsBusy) {
                loadLinkedImagesBackgroundWorker.CancelAsync();
            }
            if (unloadLinkedImagesBackgroundWorker.IsBusy) {
                unloadLinkedImagesBackgroundWorker.CancelAsync();
            }
        }

        // Download all linked image assets that are not stored locally yet.
        public void LoadLinkedImages() {
            // Resets before the new list is assigned, because the reset clears assetsToDownload
            // and zeroes every counter.
            ResetProgressBar();
            assetsToDownload = Storage.UnloadedLinkedImageAssets;
            // TotalProgressChanged divides by this, which only happens when the list has at least
            // one asset.
            totalAssetsToDownload = assetsToDownload.Count;
            // OK stays disabled until RunWorkerCompleted enables it again.
            OKButton.IsEnabled = false;
            base.Show();
            // RunWorkerAsync throws if the worker is still busy from an earlier call.
            loadLinkedImagesBackgroundWorker.RunWorkerAsync();
        }

        // Initialize BackgroundWorker for loading asset files.
        void InitializeLoadLinkedImagesBackgroundWorker() {
            ResetProgressBar();
            loadLinkedImagesBackgroundWorker.WorkerReportsProgress = true;
            loadLinkedImagesBackgroundWorker.WorkerSupportsCancellation = true;
            // Handlers are attached once here, so repeated LoadLinkedImages calls reuse the worker
            // without stacking handlers.
            loadLinkedImagesBackgroundWorker.ProgressChanged += ProgressChanged;
            loadLinkedImagesBackgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            loadLinkedImagesBackgroundWorker.DoWork += DoWork;
        }

        // Reset all progress bar properties.
        void ResetProgressBar() {
            LoaderProgressBar1.Value = 0.0;
            LoaderProgressBar2.Value = 0.0;
            LoaderProgressBar2.IsIndeterminate = false;
            failedDownloads = 0;
            totalAssetsDownloaded = 0;
            totalAssetsToDownload = 0;
            bytesToDownload = 0;
            // Starts true so the loop keeps going until a space request is refused.
            enoughSpaceOnDisk = true;
            isDownloadInProgress = false;
            isProgressReportPending = false;
            this.assetsToDownload.Clear();
            assetBeingDownloaded = null;
            this.ProgressMessage.Text = "";
            // The loader and unloader panels share the window, so each reset shows its own panel
            // and hides the other.
            this.LoaderStatus.Visibility = Visibility.Visible;
            this.UnloaderStatus.Visibility = Visibility.Collapsed;
        }

        // Report back from background worker thread and wait until the report has been handled.
        void ReportBothProgress(Progress state) {
            // The flag is set before posting, so a handler that runs before the loop starts still
            // ends the wait.
            isProgressReportPending = true;
            this.loadLinkedImagesBackgroundWorker.ReportProgress(0, state);
            // The poll relies on ProgressChanged running on another thread than the caller; on the
            // UI thread the handler could never run.
            while (isProgressReportPending) {
                Thread.Sleep(1);
            }
        }

        void ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Reports whose UserState is not a Progress value are ignored. The handler still has
            // to clear the pending flag on every path that a worker waits on.
            Progress? progress = e.UserState as Progress?;
            if (progress == null) {
                return;
            }
            switch (progress.GetValueOrDefault()) {
                case Progress.AssetProgressChanged:
                    // ProgressPercentage here is the WebClient's value, passed through
                    // DownloadProgressChanged.
                    LoaderProgressBar2.Value = e.ProgressPercentage;
                    LoaderProgressBar2.IsIndeterminate = false;
                    // No worker waits on this report, so it leaves the pending flag to the report
                    // that is awaited.
                    return;
                case Progress.TotalProgressChanged:
                    totalAssetsDownloaded ++;
                    // Integer division: the 3rd of 8 assets gives 300 / 8 = 37.
                    LoaderProgressBar1.Value = 100 * totalAssetsDownloaded / totalAssetsToDownload;
                    LoaderProgressBar2.Value = 0.0;
                    // The per-asset bar stays indeterminate until the first download progress
                    // report for this asset arrives.
                    LoaderProgressBar2.IsIndeterminate = true;
                    this.LoaderStatusText.Text = "Assets Loaded: " + totalAssetsDownloaded.ToString() + " of " + totalAssetsToDownload.ToString() + "...";
                    break;
                case Progress.AssetDownloadCompleted:
                    failedDownloads ++;
                    break;
                case Progress.AssetSpaceRequested:
                    // Runs on the UI thread; OpenReadCompleted reads the answer once its wait
                    // ends.
                    enoughSpaceOnDisk = storage.RequestFreeSpace(bytesToDownload);
                    break;
            }
            // This must run for every case the worker waits on, or it would wait forever in
            // ReportBothProgress.
            isProgressReportPending = false;
        }

        // Display result of background worker completion.
        void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Both bars go to full whether the run finished, failed or was cancelled.
            LoaderProgressBar1.Value = 100.0;
            LoaderProgressBar2.Value = 100.0;
            LoaderProgressBar2.IsIndeterminate = false;

            // Display message of download results on the progress log
            if (failedDownloads < totalAssetsDownloaded)
            {
                // With 5 assets started and 2 failed, the warning is added and then "Completed
                // downloading 3 of 5 assets."
                if (failedDownloads > 0) this.ProgressMessage.Text += "\nSome assets could not be loaded.";
                this.ProgressMessage.Text += "\nCompleted downloading " + (totalAssetsDownloaded - failedDownloads).ToString() +
                    " of " + totalAssetsToDownload.ToString() + " assets.";
            }
            else
            {
                // Also reached when the list was empty, since 0 < 0 is false.
                this.ProgressMessage.Text += "\nNone of the assets could be downloaded. Please try later again.";
            }

            // e.Result must not be read for a cancelled run, because RunWorkerCompletedEventArgs
            // throws then.
            if (!e.Cancelled)
            {
                Exception error = e.Result as Exception;
                if (error != null)
                {
                    MessageBox.Show(error.Message);
                }
            }

            // Refresh the asset browser.
            App.Instance.MainContent.StorageBrowser.Unload();
            // Reloaded because Name attributes and media files may have changed during the run.
            App.Instance.MainContent.StorageBrowser.Load();
            OKButton.IsEnabled = true;
        }

        // The background worker thread that does the loading - downloads the linked image files.
        void DoWork(object sender, DoWorkEventArgs e) {
            e.Result = null;
            try {
                BackgroundWorker worker = sender as BackgroundWorker;
                foreach (XElement asset in assetsToDownload) {
                    // Counted before the Name check, so an asset without a Name counts as done but
                    // not as failed.
                    ReportBothProgress(Progress.TotalProgressChanged);
                    XAttribute assetFileName = asset.Attribute("Name");
                    if (assetFileName != null) {
                        // The HTML-decoded Name value is used as the request URI, relative or
                        // absolute.
                        string targetUri = HttpUtility.HtmlDecode(assetFileName.Value);
                        // OpenReadCompleted removes both handlers each time it runs, so they are
                        // attached again for every asset.
                        downloader.OpenReadCompleted += OpenReadCompleted;
                        downloader.DownloadProgressChanged += DownloadProgressChanged;
                        this.assetBeingDownloaded = asset;
                        // Set before OpenReadAsync so a fast completion cannot clear it before the
                        // wait starts.
                        isDownloadInProgress = true;
                        downloader.OpenReadAsync(new Uri(targetUri, UriKind.RelativeOrAbsolute));
                        while (isDownloadInProgress) {
                            Thread.Sleep(1);
                        }
                    }
                    // Checked only after the current asset's request has ended.
                    if (worker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }
                    // A refused space request stops the run after that asset is counted as failed;
                    // e.Result stays null, so no error box appears.
                    if (!enoughSpaceOnDisk) {
                        return;
                    }
                }
            } catch (Exception ex) {
                // The exception reaches RunWorkerCompleted through e.Result, and one more failure
                // is counted.
                e.Result = ex;
                ReportBothProgress(Progress.AssetDownloadCompleted);
            }
        }

        void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            // Forwards the WebClient percentage through the loading worker so the bar is updated
            // on the UI thread without holding up the download.
            this.loadLinkedImagesBackgroundWorker.ReportProgress(e.ProgressPercentage, Progress.AssetProgressChanged);
        }

        void OpenReadCompleted(object sender, OpenReadCompletedEventArgs e) {
            WebClient client = sender as WebClient;
            // Without this, DoWork's re-attach for every asset would stack handlers and run this
            // several times per request.
            client.OpenReadCompleted -= OpenReadCompleted;
            client.DownloadProgressChanged -= DownloadProgressChanged;
            if (e.Error == null) {
                Stream output = e.Result;
                try {
                    // Each stored file gets a fresh GUID name in the media directory, so downloads
                    // do not overwrite each other.
                    string guid = Guid.NewGuid().ToString();
                    string resourcePath = Path.Combine(Storage.MediaDirectory, guid);
                    storage.CreateDirectory(Storage.MediaDirectory);
                    try {
                        // If reading Length throws, the catch below deletes the path and counts a
                        // failure.
                        this.bytesToDownload = output.Length;
                        ReportBothProgress(Progress.AssetSpaceRequested);
                        if (enoughSpaceOnDisk) {
                            using (Stream target = storage.OpenFileForWriting(resourcePath)) {
                                StorageSystem.CopyStreams(output, target);
                            }
                            // The Name attribute now holds the local file name instead of the URI;
                            // RemoveWork later joins it with MediaDirectory.
                            assetBeingDownloaded.SetAttributeValue("Name", guid);
                            Storage.Save();
                        } else {
                            ReportBothProgress(Progress.AssetDownloadCompleted);
                        }
                    } catch {
                        // Removes a partly written file; it also runs when the failure came before
                        // the file was created.
                        storage.DeleteFile(resourcePath);
                        ReportBothProgress(Progress.AssetDownloadCompleted);
                    }
                } finally {
                    if (output != null) {
                        output.Dispose();
                    }
                }
            } else {
                ReportBothProgress(Progress.AssetDownloadCompleted);
            }
            // Cleared last, after any blocking report, so DoWork moves on only once this asset's
            // outcome is recorded.
            this.isDownloadInProgress = false;
        }


        public void UnloadLinkedImages() {
            ResetRemoveProgressBar();
            assetsToRemove = Storage.LoadedLinkedImageAssets;
            // RemoveProgressChanged divides by this, which only happens when the list has at least
            // one asset.
            totalAssetsToRemove = assetsToRemove.Count;
            OKButton.IsEnabled = false;
            base.Show();
            unloadLinkedImagesBackgroundWorker.RunWorkerAsync();
        }

        // Initialize BackgroundWorker for removing asset files.
        void InitializeUnloadLinkedImagesBackgroundWorker() {
            ResetRemoveProgressBar();
            unloadLinkedImagesBackgroundWorker.WorkerReportsProgress = true;
            unloadLinkedImagesBackgroundWorker.WorkerSupportsCancellation = true;
            unloadLinkedImagesBackgroundWorker.ProgressChanged += RemoveProgressChanged;
            unloadLinkedImagesBackgroundWorker.RunWorkerCompleted += RemoveWorkerCompleted;
            unloadLinkedImagesBackgroundWorker.DoWork += RemoveWork;
        }

        void ResetRemoveProgressBar() {
            this.assetsToRemove.Clear();
            assetBeingRemoved = null;
            assetsRemoveStatus = 0;
            totalAssetsToRemove = 0;
            isRemoveInProgress = false;
            this.ProgressMessage.Text = "";
            UnloaderProgressBar.Value = 0.0;
            this.LoaderStatus.Visibility = Visibility.Collapsed;
            this.UnloaderStatus.Visibility = Visibility.Visible;
        }

        void RemoveProgressChanged(object sender, ProgressChangedEventArgs e) {
            this.UnloaderStatusText.Text = "Assets Removed: " + assetsRemoveStatus.ToString() + " of " + totalAssetsToRemove.ToString() + "...";
            // Integer division: the 2nd of 3 assets gives 200 / 3 = 66.
            UnloaderProgressBar.Value = 100 * assetsRemoveStatus / totalAssetsToRemove;
            // Clearing the flag lets RemoveWork go on to delete the current asset.
            isRemoveInProgress = false;
        }

        // Display result of background worker completion.
        void RemoveWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            UnloaderProgressBar.Value = 100.0;
            // Added even after cancellation or a caught exception.
            this.ProgressMessage.Text += "\nAll done!";

            if (!e.Cancelled)
            {
                Exception error = e.Result as Exception;
                if (error != null)
                {
                    MessageBox.Show(error.Message);
                }
            }

            // Refresh the asset browser.
            App.Instance.MainContent.StorageBrowser.Unload();
            App.Instance.MainContent.StorageBrowser.Load();
            OKButton.IsEnabled = true;

        }

        // The background worker thread that does the removing - deletes the local copies of the linked image files.
        void RemoveWork(object sender, DoWorkEventArgs e) {
            e.Result = null;
            try {
                BackgroundWorker worker = sender as BackgroundWorker;
                foreach (XElement asset in assetsToRemove) {
                    this.assetBeingRemoved = asset;
                    assetsRemoveStatus++;
                    this.isRemoveInProgress = true;
                    // The worker waits until the UI has shown this asset's count before it touches
                    // the file.
                    worker.ReportProgress(0);
                    while (isRemoveInProgress) {
                        Thread.Sleep(1);
                    }

                    XAttribute assetFileName = asset.Attribute("Name");
                    if (assetFileName != null) {
                        string assetFilePath = Path.Combine(Storage.MediaDirectory, assetFileName.Value);
                        // The attribute is removed and Storage saved before the file is deleted,
                        // so a failing delete leaves the asset without a Name while its file stays
                        // on disk.
                        assetFileName.Remove();
                        Storage.Save();
                        storage.DeleteFile(assetFilePath);
                    }
                    // Cancellation takes effect between assets.
                    if (worker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }
                }
            } catch (Exception ex) {
                // The loop stops at the failing asset; RemoveWorkerCompleted shows the message
                // unless the run was cancelled.
                e.Result = ex;
            }
        }

        void OKButton_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the ChildWindow, which raises Closing and cancels any
            // running work.
            DialogResult = true;
        }

        void CancelButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
    }
}
