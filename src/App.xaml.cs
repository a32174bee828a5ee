using System.Collections.Generic;
using System.Windows;

namespace GradFlash
{
    public partial class App : Application
    {
        public static App Instance { get; private set; }

        /// <summary>The root visual: title bar and the MainContainer the views go into.</summary>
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
            // Index 0 is below the page's ToolBar; StartPlay inserts the play view at 1, between them.
            MainContent = new MainContent();
            MainPage.MainContainer.Children.Insert(0, MainContent);
            MainContent.StorageBrowser.Load();
            LinkedImagesCheck.Check();
        }

        /// <summary>Writes every modified item into the storage document, marks them clean and saves the document.</summary>
        public void Save(bool prompt)
        {
            // A copy: marking an item clean takes it out of the shared list.
            var items = new List<ISerialization>(ModifiedItemsContainer.Items);
            foreach (var item in items)
                item.Save();
            foreach (var item in items)
                if (item is EditingBase)
                    ((EditingBase)item).IsDirty = false;
            ModifiedItemsContainer.Items.Clear();
            Storage.Save();
        }
    }
}
