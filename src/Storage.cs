/*
 * Keeps the card data as one XDocument, read from GradFlash.xml on first use and cached in
 * _document. Load, Save, Replace, EnsureDataFile and the Document getter take _lock around the
 * file and the cache. Callers change the tree and set IsDirty; Save writes the tree back and
 * clears the flag. Imported media go under Media/ by plain file name, and restore points are files
 * under RestorePoints/ named by DateTime ticks. Replace writes a new document and drops the cache,
 * so the next access reads the new file.
 */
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
    /// <summary>The data store: one XML document (GradFlash holding CardGroups, their sets and Cards),
    /// imported files under Media/ and restore points under RestorePoints/.</summary>
    public static class Storage
    {
        internal const string DataFileName = "GradFlash.xml", MediaDirectory = "Media", RestorePointDirectory = "RestorePoints";

        /// <summary>
        /// The lock is re-entrant, so Save may run inside EnsureDataFile's lock and Document may be
        /// read inside Save's.
        /// </summary>
        static readonly object _lock = new object();
        /// <summary>
        /// Null until the first read, and null again after Replace.
        /// </summary>
        static XDocument _document;

        public static bool IsDirty { get; set; }

        public static List<CardGroup> Load()
        {
            // Load always rereads the file and replaces the cache, so unsaved changes in the
            // cached tree are dropped.
            lock (_lock)
                _document = ReadDocument();
            return _document.Root.Elements("CardGroup").Select(element => new CardGroup(element)).ToList();
        }

        public static void Save()
        {
            lock (_lock)
            {
                Write(Document);
                // Cleared only after Write returns, so a failed write leaves the store marked
                // dirty.
                IsDirty = false;
            }
        }

        public static CardGroup CreateCardGroup(string name)
        {
            var element = new XElement("CardGroup", new XAttribute(h.av.arg(12606), name));
            // The element is added to the cached tree only; it reaches the file at the next Save.
            Document.Root.Add(element);
            IsDirty = true;
            return new CardGroup(element);
        }

        /// <summary>Writes the text box's paragraphs into the template's RichTextBox element.</summary>
        public static void SaveTextAsset(XElement root, RichTextBox rtb)
        {
            // Searches the element itself and its descendants and creates a RichTextBox child when
            // none exists. RemoveNodes then clears the old paragraphs but keeps the element's
            // attributes.
            var element = root.DescendantsAndSelf("RichTextBox").FirstOrDefault();
            if (element == null)
                root.Add(element = new XElement("RichTextBox"));
            element.RemoveNodes();
            CardFace.WriteBlocks(element, rtb);
        }

        /// <summary>Copies the stream into Media/name; false when it could not be stored.</summary>
        public static bool ImportFile(Stream stream, string name)
        {
            if (stream == null || !IsFileName(name))
                return false;
            var storage = new StorageSystem();
            string path = MediaPath(name);
            try
            {
                // For a seekable stream, asks for room for the bytes left after the current
                // position. A refusal returns false before anything is written.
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

        public static Stream OpenMediaFileForReading(string name) => new StorageSystem().OpenFileForReading(MediaPath(name));

        /// <summary>
        /// An ImageAsset counts as linked when it has a Url attribute, anywhere in the tree.
        /// </summary>
        public static List<XElement> LinkedImageAssets => Document.Root.Descendants("ImageAsset").Where(element => element.Attribute("Url") != null).ToList();

        /// <summary>The linked image assets whose image is stored in Media/ under their Name.</summary>
        public static List<XElement> LoadedLinkedImageAssets => LinkedImageAssets.Where(IsLoaded).ToList();

        /// <summary>The linked image assets not stored; each one's Name is set to its encoded address.</summary>
        public static List<XElement> UnloadedLinkedImageAssets
        {
            get
            {
                // Reading this property changes the document and sets IsDirty when a Name differs.
                // For example, a Url containing "&" gives a Name containing "&amp;".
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

        /// <summary>The times of the restore points, newest first.</summary>
        public static List<DateTime> GetRestorePointList()
        {
            var points = new List<DateTime>();
            foreach (var fileName in new StorageSystem().GetFileNames(RestorePointDirectory))
            {
                long ticks;
                // Only names ending in .xml whose rest is all digits and within DateTime's range
                // count; NumberStyles.None allows no sign or spaces. This matches the names
                // RestorePointPath builds.
                if (Path.GetExtension(fileName) == ".xml"
                    && long.TryParse(Path.GetFileNameWithoutExtension(fileName), NumberStyles.None, CultureInfo.InvariantCulture, out ticks)
                    && ticks <= DateTime.MaxValue.Ticks)
                    points.Add(new DateTime(ticks));
            }
            return points.OrderByDescending(point => point).ToList();
        }

        static XDocument Document
        {
            get
            {
                lock (_lock)
                    return _document ?? (_document = ReadDocument());
            }
        }

        internal static string MediaPath(string name) => MediaDirectory + "/" + name;

        /// <summary>
        /// Invariant-culture ticks give a digits-only name, which GetRestorePointList parses back
        /// to the same tick count.
        /// </summary>
        internal static string RestorePointPath(DateTime time) => RestorePointDirectory + "/" + time.Ticks.ToString(CultureInfo.InvariantCulture) + ".xml";

        internal static bool IsStoredFile(string name) => IsFileName(name) && new StorageSystem().FileExists(MediaPath(name));

        /// <summary>
        /// Rejects empty names, "." and "..", and any name with a slash, backslash or colon, so the
        /// name stays a single entry inside Media/. For example, "a/b.png" fails.
        /// </summary>
        internal static bool IsFileName(string name) =>
            !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(new[] { '/', '\\', ':' }) < 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        /// <summary>Reads a document to replace the store's; it must have the store's root.</summary>
        internal static XDocument ReadDataDocument(Stream source, string error)
        {
            // The using disposes the caller's stream, even when loading or the root check throws.
            using (source)
            {
                var document = XDocument.Load(source);
                // A root not named GradFlash throws InvalidDataException with the caller's
                // message.
                if (document.Root?.Name != "GradFlash")
                    throw new InvalidDataException(error);
                return document;
            }
        }

        /// <summary>Writes the document as the store's, to be read again at its next use.</summary>
        internal static void Replace(XDocument document)
        {
            lock (_lock)
            {
                Write(document);
                // Dropping the cache makes the next Document access read the file just written.
                _document = null;
            }
        }

        /// <summary>Writes the document out when the store holds none yet, so there is a file to copy.</summary>
        internal static void EnsureDataFile()
        {
            lock (_lock)
            {
                // On a first run, Save writes the cached document, or a fresh empty GradFlash
                // root.
                if (!new StorageSystem().FileExists(DataFileName))
                    Save();
            }
        }

        static bool IsLoaded(XElement asset) => IsStoredFile((string)asset.Attribute("Name"));

        static void Write(XDocument document)
        {
            using (var stream = new StorageSystem().OpenFileForWriting(DataFileName))
                document.Save(stream);
        }

        static XDocument ReadDocument()
        {
            var storage = new StorageSystem();
            // A missing file gives an empty GradFlash root instead of an error. That root is not
            // written until Save.
            if (!storage.FileExists(DataFileName))
                return new XDocument(new XElement("GradFlash"));
            using (var stream = storage.OpenFileForReading(DataFileName))
                return XDocument.Load(stream);
        }
    }
}
