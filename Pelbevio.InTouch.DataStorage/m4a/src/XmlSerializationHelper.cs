/*
 * Keeps one gzip XML container per instance. LoadCollectionFromXmlFile reads it back, and
 * SaveArrayToXmlFile writes it either directly or through the posted callback. Both paths take the
 * same lock, so a load on this instance never reads a file that a save is still writing. Failures
 * on either path are logged and swallowed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Xml.Serialization;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// Keeps an array of TElement as gzip-compressed XML in one file of the personal folder. Saving runs on
    /// the given synchronization context (the database's thread), or at once when there is none; a missing
    /// or unreadable file loads as empty.
    /// </summary>
    public sealed class XmlSerializationHelper<TElement> where TElement : class
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(XmlSerializationHelper<TElement>));

        private readonly XmlSerializer serializer = new XmlSerializer(typeof(TElement[]));

        private readonly string containerPath;

        private readonly SynchronizationContext synchronizationContext;

        private readonly object locker = new object();

        public XmlSerializationHelper(string fileName, string personalFolder, SynchronizationContext synchronizationContext)
        {
            // The ".gz" suffix is appended to the given name, so "filecontainer.xml" is stored as
            // "filecontainer.xml.gz" inside personalFolder.
            this.containerPath = Path.Combine(personalFolder, fileName + ".gz");
            this.synchronizationContext = synchronizationContext;
        }

        public TElement[] LoadCollectionFromXmlFile()
        {
            try
            {
                if (File.Exists(this.containerPath))
                {
                    lock (this.locker)
                    {
                        using (var stream = new GZipStream(File.OpenRead(this.containerPath), CompressionMode.Decompress))
                        {
                            // A null result from deserializing becomes an empty array, so callers
                            // never receive null.
                            return (TElement[])this.serializer.Deserialize(stream) ?? Array.Empty<TElement>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while reading " + this.containerPath, ex);
            }

            // Reached when the file does not exist or when reading or deserializing threw.
            return Array.Empty<TElement>();
        }

        public void SaveArrayToXmlFile(TElement[] array)
        {
            if (this.synchronizationContext == null)
            {
                this.Save(array);
            }
            else
            {
                // The lambda captures the array reference, so the save writes the array's contents
                // as they are when the posted callback runs.
                this.synchronizationContext.Post(state => this.Save(array), null);
            }
        }

        private void Save(TElement[] array)
        {
            try
            {
                lock (this.locker)
                {
                    // File.Create truncates any existing container, so each save replaces the
                    // whole file.
                    using (var stream = new GZipStream(File.Create(this.containerPath), CompressionMode.Compress))
                    {
                        this.serializer.Serialize(stream, array);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while serializing the collection to " + this.containerPath + "!", ex);
            }
        }
    }
}
