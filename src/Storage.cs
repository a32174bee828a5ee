using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// The data store: one XML document in isolated storage holding every card group, set and
    /// card, the imported files under Media/, and the restore points under RestorePoints/.
    /// </summary>
    /// <remarks>
    /// Document: a root element holding one element per card group (its name under the name
    /// attribute); a group holds its set elements, a set holds its Card elements; a card holds two
    /// Root elements (front, back) with the faces' XAML and keeps its play values as attributes.
    /// </remarks>
    public static class Storage
    {
        internal const string DataFileName = "GradFlash.xml";
        internal const string RootElementName = "GradFlash";
        internal const string CardGroupElementName = "CardGroup";
        internal const string MediaDirectory = "Media";
        internal const string RestorePointDirectory = "RestorePoints";
        const string RestorePointExtension = ".xml";

        static readonly object _lock = new object();
        static XDocument _document;

        /// <summary>
        /// Set when groups were added or removed and the document is to be written.
        /// </summary>
        public static bool IsDirty { get; set; }

        /// <summary>
        /// Reads the document from the store again (an empty one when there is none yet) and
        /// returns its card groups.
        /// </summary>
        public static List<CardGroup> Load()
        {
            lock (_lock)
                _document = ReadDocument();
            return _document.Root.Elements(CardGroupElementName).Select(element => new CardGroup(element)).ToList();
        }

        /// <summary>
        /// Writes the document into the store.
        /// </summary>
        public static void Save()
        {
            lock (_lock)
            {
                var document = Document;
                var storage = new StorageSystem();
                using (var stream = storage.OpenFileForWriting(DataFileName))
                    document.Save(stream);
                IsDirty = false;
            }
        }

        /// <summary>
        /// Adds a new, empty card group with the given name.
        /// </summary>
        public static CardGroup CreateCardGroup(string name)
        {
            var element = new XElement(CardGroupElementName, new XAttribute(h.av.arg(12606), name));
            Document.Root.Add(element);
            IsDirty = true;
            return new CardGroup(element);
        }

        /// <summary>
        /// Writes the text box's paragraphs into the RichTextBox element of a face template,
        /// in place of the paragraphs it holds.
        /// </summary>
        public static void SaveTextAsset(XElement root, RichTextBox rtb)
        {
            var element = root.DescendantsAndSelf(CardFace.RichTextBoxElementName).FirstOrDefault();
            if (element == null)
            {
                element = new XElement(CardFace.RichTextBoxElementName);
                root.Add(element);
            }
            element.RemoveNodes();
            CardFace.WriteBlocks(element, rtb);
        }

        /// <summary>
        /// Copies the stream into Media/name; false when it could not be stored.
        /// </summary>
        public static bool ImportFile(Stream stream, string name)
        {
            if (stream == null || !IsFileName(name))
                return false;
            var storage = new StorageSystem();
            string path = MediaPath(name);
            try
            {
                if (stream.CanSeek && !storage.RequestFreeSpace(stream.Length - stream.Position))
                    return false;
                storage.CreateDirectory(MediaDirectory);
                using (var target = storage.OpenFileForWriting(path))
                    StorageSystem.CopyStreams(stream, target);
                return true;
            }
            catch (Exception)
            {
                // Leaves no partial file behind.
                try { storage.DeleteFile(path); } catch (Exception) { }
                return false;
            }
        }

        /// <summary>
        /// Opens Media/name for reading.
        /// </summary>
        public static Stream OpenDataFileForReading(string name)
        {
            return new StorageSystem().OpenFileForReading(MediaPath(name));
        }

        /// <summary>
        /// All image assets that link to an address.
        /// </summary>
        public static List<XElement> LinkedImageAssets
        {
            get
            {
                return Document.Root.Descendants(CardFace.ImageAssetElementName)
                    .Where(element => element.Attribute("Url") != null)
                    .ToList();
            }
        }

        /// <summary>
        /// The linked image assets whose image is stored in Media/ (their Name is the file's name).
        /// </summary>
        public static List<XElement> LoadedLinkedImageAssets
        {
            get { return LinkedImageAssets.Where(IsLoaded).ToList(); }
        }

        /// <summary>
        /// The linked image assets whose image is not stored. Each one's Name is pointed (back) at
        /// its HTML-encoded address, where loading reads it.
        /// </summary>
        public static List<XElement> UnloadedLinkedImageAssets
        {
            get
            {
                var assets = LinkedImageAssets.Where(element => !IsLoaded(element)).ToList();
                foreach (var asset in assets)
                {
                    string address = HttpUtility.HtmlEncode((string)asset.Attribute("Url"));
                    if ((string)asset.Attribute("Name") != address)
                    {
                        asset.SetAttributeValue("Name", address);
                        IsDirty = true;
                    }
                }
                return assets;
            }
        }

        /// <summary>
        /// The times of the restore points, newest first.
        /// </summary>
        public static List<DateTime> GetRestorePointList()
        {
            var points = new List<DateTime>();
            foreach (var fileName in new StorageSystem().GetFileNames(RestorePointDirectory))
            {
                long ticks;
                if (Path.GetExtension(fileName) == RestorePointExtension
                    && long.TryParse(Path.GetFileNameWithoutExtension(fileName), NumberStyles.None, CultureInfo.InvariantCulture, out ticks)
                    && ticks <= DateTime.MaxValue.Ticks)
                    points.Add(new DateTime(ticks));
            }
            points.Sort((a, b) => b.CompareTo(a));
            return points;
        }

        /// <summary>
        /// The document in memory, read from the store the first time it is needed.
        /// </summary>
        internal static XDocument Document
        {
            get
            {
                lock (_lock)
                {
                    if (_document == null)
                        _document = ReadDocument();
                    return _document;
                }
            }
        }

        internal static string MediaPath(string name)
        {
            return MediaDirectory + "/" + name;
        }

        internal static string RestorePointPath(DateTime time)
        {
            return RestorePointDirectory + "/" + time.Ticks.ToString(CultureInfo.InvariantCulture) + RestorePointExtension;
        }

        /// <summary>
        /// True when the name names a file stored in Media/.
        /// </summary>
        internal static bool IsStoredFile(string name)
        {
            return IsFileName(name) && new StorageSystem().FileExists(MediaPath(name));
        }

        /// <summary>
        /// True when the text can be a file name inside a folder of the store (no folder parts).
        /// </summary>
        internal static bool IsFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(new[] { '/', '\\', ':' }) < 0
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// True when the document looks like this store's: its root is the store's root element.
        /// </summary>
        internal static bool IsDataDocument(XDocument document)
        {
            return document.Root != null && document.Root.Name == RootElementName;
        }

        /// <summary>
        /// Writes the document out when the store holds none yet, so there is a file to copy.
        /// </summary>
        internal static void EnsureDataFile()
        {
            lock (_lock)
            {
                if (!new StorageSystem().FileExists(DataFileName))
                    Save();
            }
        }

        /// <summary>
        /// Forgets the document in memory, so the next use reads the store again.
        /// </summary>
        internal static void Forget()
        {
            lock (_lock)
                _document = null;
        }

        static bool IsLoaded(XElement asset)
        {
            return IsStoredFile((string)asset.Attribute("Name"));
        }

        static XDocument ReadDocument()
        {
            var storage = new StorageSystem();
            if (!storage.FileExists(DataFileName))
                return new XDocument(new XElement(RootElementName));
            using (var stream = storage.OpenFileForReading(DataFileName))
                return XDocument.Load(stream);
        }
    }
}
