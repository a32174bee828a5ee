/*
 * Runs the loading and unloading of linked images against a local HTTP server.
 * StoreWithLinkedImages saves a card whose front links two images the server has and one it
 * answers with 404. Restarting then brings up the LinkedImagesCheck window, whose choice either
 * starts the download window or is remembered in Settings. WaitDone waits for that progress window
 * to enable its OK button before the tests read its message and the counts kept by Storage.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class LinkedImagesTests
    {
        /// <summary>Serves /a.png and /b.png on 127.0.0.1; any other path is 404.</summary>
        static HttpListener Serve(out string prefix)
        {
            // Binding to port 0 lets the system pick a free port; the socket is stopped so
            // HttpListener can take that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Requests are served on a background thread, which doesn't keep the test process
            // alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request comes; once the listener is closed it
                        // throws, the catch swallows it, and the loop ends because IsListening is
                        // false.
                        var context = listener.GetContext();
                        var path = context.Request.Url.AbsolutePath;
                        if (path == "/a.png" || path == "/b.png")
                            context.Response.OutputStream.Write(new byte[] { 137, 80, 78, 71 }, 0, 4);
                        else
                            context.Response.StatusCode = 404;
                        // Closing the response sends it, with either the written bytes or the 404
                        // status.
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static App StoreWithLinkedImages(string prefix)
        {
            var app = StartWithSets(new[] { "x" });
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            foreach (var name in new[] { "a.png", "b.png", "missing.png" })
                app.MainContent.ImportImageAsset(prefix + name, app.MainContent.DesignerFront);
            app.Save(false);
            return app;
        }

        static LinkedImagesWindow WaitDone()
        {
            var window = OpenWindow<LinkedImagesWindow>();
            // OK becoming enabled marks the window as done; the wait gives up after 10000 ms and
            // the assert then fails.
            Assert.True(SpinWait.SpinUntil(() => window.OKButton.IsEnabled, 10000));
            return window;
        }

        [Fact]
        public void StartAsksThenLoadsAndUnloadsLinkedImages()
        {
            using (Serve(out var prefix))
            {
                StoreWithLinkedImages(prefix);
                var app = Restart();
                var check = OpenWindow<LinkedImagesCheck>();
                Assert.NotNull(check);
                Click(check.YesButton);
                var window = WaitDone();
                // Two of three loaded: a.png and b.png, while missing.png got 404.
                Assert.Contains("Completed downloading 2 of 3 assets.", window.ProgressMessage.Text);
                Assert.Contains("Some assets could not be loaded.", window.ProgressMessage.Text);
                Assert.Equal(2, Storage.LoadedLinkedImageAssets.Count);
                Assert.Single(Storage.UnloadedLinkedImageAssets);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    Assert.Equal(2, store.GetFileNames("Media/*").Length);
                Click(window.OKButton);

                Click(app.MainPage.ToolBar.BtnSettings);
                var settings = OpenWindow<SettingsWindow>();
                Assert.Equal("3", settings.LinkedImagesTotal.Text);
                Assert.Equal("2", settings.LinkedImagesLoaded.Text);
                // Load stays enabled while one of the three images is still unloaded.
                Assert.True(settings.btnLoadLinkedImages.IsEnabled);
                Click(settings.btnUnloadLinkedImages);
                window = WaitDone();
                Assert.Contains("All done!", window.ProgressMessage.Text);
                Assert.Empty(Storage.LoadedLinkedImageAssets);
                // Unloading moves all three back to the unloaded list and empties Media.
                Assert.Equal(3, Storage.UnloadedLinkedImageAssets.Count);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    Assert.Empty(store.GetFileNames("Media/*"));
            }
        }

        [Fact]
        public void NoRemembersTheCheckBoxAndCancelDoesNot()
        {
            StoreWithLinkedImages("http://127.0.0.1:1/");
            Restart();
            var check = OpenWindow<LinkedImagesCheck>();
            check.chkCheckLinkedImages.IsChecked = false;
            Click(check.CancelButton);
            // Cancel ignores the cleared box: the setting stays true.
            Assert.True(Settings.Instance.CheckLinkedImages);

            Restart();
            check = OpenWindow<LinkedImagesCheck>();
            check.chkCheckLinkedImages.IsChecked = false;
            Click(check.NoButton);
            // Reload reads the setting back from the store, so false here shows that No saved it.
            Settings.Instance.Reload();
            Assert.False(Settings.Instance.CheckLinkedImages);

            Restart();
            // With the setting off, a restart shows no check window and leaves all three images
            // unloaded.
            Assert.Null(OpenWindow<LinkedImagesCheck>());
            Assert.Equal(3, Storage.UnloadedLinkedImageAssets.Count);
        }
    }
}
