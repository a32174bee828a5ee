using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GradFlash.Tests
{
    /// <summary>
    /// Starts the program as the host does, on a fresh store, and works its controls.
    /// </summary>
    static class Harness
    {
        [ModuleInitializer]
        internal static void PointStoreAtTempFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "gradflash-tests-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>Empties the isolated store and reads the (default) settings again.</summary>
        public static void WipeStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var directory in new[] { "Media", "RestorePoints" })
                    if (store.DirectoryExists(directory))
                    {
                        foreach (var file in store.GetFileNames(directory + "/*"))
                            store.DeleteFile(directory + "/" + file);
                    }
                foreach (var file in store.GetFileNames("*"))
                    store.DeleteFile(file);
            }
            Settings.Instance.Reload();
            ModifiedItemsContainer.Items.Clear();
        }

        /// <summary>Starts the App as the plug-in does; the console answers with the given lines.</summary>
        public static App Start(params string[] answers)
        {
            foreach (var window in ChildWindow.OpenWindows.ToList())
                window.Close();
            Answer(answers);
            var app = new App();
            app.RaiseStartup();
            return app;
        }

        /// <summary>Restarts on the same store.</summary>
        public static App Restart(params string[] answers) => Start(answers);

        public static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));

        /// <summary>Runs the action and returns what it wrote on the console.</summary>
        public static string Output(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { action(); }
            finally { Console.SetOut(previous); }
            return writer.ToString();
        }

        /// <summary>A fresh store holding one group "G" with the given sets, each with cards whose front texts are given; the App restarted on it.</summary>
        public static App StartWithSets(params string[][] setsOfFronts)
        {
            WipeStore();
            var app = Start();
            var group = Storage.CreateCardGroup("G");
            for (int i = 0; i < setsOfFronts.Length; i++)
            {
                var set = group.AddCardSet();
                set.Name = "S" + (i + 1);
                foreach (var front in setsOfFronts[i])
                {
                    var card = set.AddCard();
                    var rtb = (RichTextBox)card.FrontFace.Canvas.Children[0];
                    rtb.Selection.Text = front;
                    card.IsDirty = true;
                }
            }
            app.Save(false);
            return Restart();
        }

        /// <summary>The plain text of a face's first text box.</summary>
        public static string Text(CardFace face) => face.GetCanvas().Children.OfType<RichTextBox>().First().Selection.Text;

        /// <summary>Shows a set in the editor as a click on its name does.</summary>
        public static void ShowSet(CardSet set)
        {
            SelectInTree(set);
            App.Instance.MainContent.StorageBrowser.FindText(set.Name).RaiseMouseLeftButtonDown(new Point());
        }

        /// <summary>Clicks as the UI thread does: never while a timer tick runs.</summary>
        public static void Click(ButtonBase button)
        {
            lock (System.Windows.Threading.Dispatcher.Gate)
                button.PerformClick();
        }

        public static object Call(object target, string method, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                var found = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (found != null)
                    return found.Invoke(target is Type ? null : target, args);
            }
            throw new MissingMethodException(method);
        }

        public static T Field<T>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Chooses the item showing the text in the open pop-up Menu (its list is the dialog's content).</summary>
        public static void ChooseMenuItem(string text)
        {
            var popup = Popup.OpenPopups.Last();
            var list = ((Grid)popup.Child).Children.OfType<ListBox>().Single();
            list.SelectedIndex = list.Items.IndexOf(text);
        }

        /// <summary>Selects a group or set in the storage tree as a click on it does.</summary>
        public static void SelectInTree(EditingBase item) => App.Instance.MainContent.StorageBrowser.TreeViewStorage.SelectedItem = item;

        /// <summary>The first TextBlock showing the text, found by walking the visual tree.</summary>
        public static TextBlock FindText(this DependencyObject root, string text)
        {
            if (root is TextBlock block && block.Text == text)
                return block;
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var found = FindText(System.Windows.Media.VisualTreeHelper.GetChild(root, i), text);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T OpenWindow<T>() where T : ChildWindow => ChildWindow.OpenWindows.OfType<T>().LastOrDefault();
    }
}
