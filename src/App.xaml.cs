using System;
using System.Collections.Generic;
using System.Windows;

namespace GradFlash
{
    public partial class App : Application
    {
        /// <summary>
        /// The running application; set as soon as it is made.
        /// </summary>
        public static App Instance { get; private set; }

        /// <summary>
        /// The root visual: it holds the title bar and the MainContainer the views go into.
        /// </summary>
        public TestPage MainPage { get; private set; }

        public MainContent MainContent { get; private set; }

        public App()
        {
            Instance = this;
            Startup += Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainPage = new TestPage();
            RootVisual = MainPage;

            // Index 0 puts the editor below the page's ToolBar; StartPlay inserts the play view
            // at 1, between the two.
            MainContent = new MainContent();
            MainPage.MainContainer.Children.Insert(0, MainContent);

            MainContent.StorageBrowser.Load();
            LinkedImagesCheck.Check();
        }

        /// <summary>
        /// Writes every modified item into the storage document, marks them clean and saves the
        /// document.
        /// </summary>
        public void Save(bool prompt)
        {
            // A copy, since marking an item clean takes it out of the shared list.
            var items = new List<ISerialization>(ModifiedItemsContainer.Items);

            foreach (var item in items)
                item.Save();

            foreach (var item in items)
            {
                var editingItem = item as EditingBase;
                if (editingItem != null)
                    editingItem.IsDirty = false;
            }
            ModifiedItemsContainer.Items.Clear();

            Storage.Save();
        }
    }
}
