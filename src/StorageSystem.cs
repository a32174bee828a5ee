using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace GradFlash
{
    /// <summary>
    /// File work in the user's isolated storage: folders, files and the quota.
    /// </summary>
    public class StorageSystem
    {
        static IsolatedStorageFile OpenStore()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }

        public void CreateDirectory(string path)
        {
            using (var store = OpenStore())
            {
                if (!store.DirectoryExists(path))
                    store.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Creates the file, or empties it when it exists, and opens it for writing.
        /// </summary>
        public Stream OpenFileForWriting(string path)
        {
            using (var store = OpenStore())
                return new IsolatedStorageFileStream(path, FileMode.Create, FileAccess.Write, store);
        }

        internal Stream OpenFileForReading(string path)
        {
            using (var store = OpenStore())
                return new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, store);
        }

        /// <summary>
        /// Deletes the file when it exists.
        /// </summary>
        public void DeleteFile(string path)
        {
            using (var store = OpenStore())
            {
                if (store.FileExists(path))
                    store.DeleteFile(path);
            }
        }

        internal bool FileExists(string path)
        {
            try
            {
                using (var store = OpenStore())
                    return store.FileExists(path);
            }
            catch (Exception)
            {
                // A name that is no valid path names no stored file.
                return false;
            }
        }

        /// <summary>
        /// The names (without folder) of the files in a folder; none when it does not exist.
        /// </summary>
        internal List<string> GetFileNames(string directory)
        {
            using (var store = OpenStore())
            {
                if (!store.DirectoryExists(directory))
                    return new List<string>();
                return new List<string>(store.GetFileNames(Path.Combine(directory, "*")));
            }
        }

        /// <summary>
        /// Makes sure the store has room for the given number of bytes, asking for a larger quota
        /// when the free space is short; true when there is enough room.
        /// </summary>
        public bool RequestFreeSpace(long size)
        {
            using (var store = OpenStore())
            {
                long available = store.AvailableFreeSpace;
                if (available >= size)
                    return true;
                try
                {
                    return store.IncreaseQuotaTo(store.Quota + (size - available));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Copies the rest of the source into the target.
        /// </summary>
        public static void CopyStreams(Stream source, Stream target)
        {
            var buffer = new byte[64 * 1024];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                target.Write(buffer, 0, count);
        }
    }
}
