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

        public static void Click(ButtonBase button) => button.PerformClick();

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

        public static T OpenWindow<T>() where T : ChildWindow => ChildWindow.OpenWindows.OfType<T>().LastOrDefault();
    }
}
