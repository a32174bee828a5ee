using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace GradFlash
{
    /// <summary>File work in the user's isolated storage: folders, files and the quota.</summary>
    public class StorageSystem
    {
        static IsolatedStorageFile Store => IsolatedStorageFile.GetUserStoreForApplication();

        public void CreateDirectory(string path)
        {
            using (var store = Store)
            {
                if (!store.DirectoryExists(path))
                    store.CreateDirectory(path);
            }
        }

        public Stream OpenFileForWriting(string path)
        {
            using (var store = Store)
                return new IsolatedStorageFileStream(path, FileMode.Create, FileAccess.Write, store);
        }

        internal Stream OpenFileForReading(string path)
        {
            using (var store = Store)
                return new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, store);
        }

        public void DeleteFile(string path)
        {
            using (var store = Store)
            {
                if (store.FileExists(path))
                    store.DeleteFile(path);
            }
        }

        internal bool FileExists(string path)
        {
            try
            {
                using (var store = Store)
                    return store.FileExists(path);
            }
            catch (Exception)
            {
                // A name that is no valid path names no stored file.
                return false;
            }
        }

        /// <summary>The names of the files in a folder; none when it does not exist.</summary>
        internal List<string> GetFileNames(string directory)
        {
            using (var store = Store)
                return new List<string>(store.DirectoryExists(directory) ? store.GetFileNames(Path.Combine(directory, "*")) : new string[0]);
        }

        /// <summary>True when the store has room for size bytes, asking for more quota if needed.</summary>
        public bool RequestFreeSpace(long size)
        {
            using (var store = Store)
            {
                long available = store.AvailableFreeSpace;
                try
                {
                    return available >= size || store.IncreaseQuotaTo(store.Quota + (size - available));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static void CopyStreams(Stream source, Stream target)
        {
            var buffer = new byte[64 * 1024];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                target.Write(buffer, 0, count);
        }
    }
}
