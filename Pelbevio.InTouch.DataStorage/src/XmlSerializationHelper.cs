/*
 * Persists an array of TElement as one gzip-compressed XML file in the personal folder and reads
 * it back. A save first puts the array in a pending slot under one lock. It then writes on the
 * thread pool under a second lock, so writes by one instance never overlap and each write takes
 * whatever array is pending at that moment. A write is tried up to ten times, and loading returns
 * an empty array when the file is missing or cannot be read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

#pragma warning disable SA1402 // File may only contain a single type
namespace Pelbevio.InTouch.DataStorage
{
    public sealed class XmlSerializationHelper<TElement> where TElement : class
    {
        private const int MaxRetries = 10;
        private static readonly Pelbevio.Mobile.Contracts.Logger.ILog log = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(XmlSerializationHelper<TElement>));
        private static readonly TElement[] emptyArray = Array.Empty<TElement>();
        private readonly string containerPath;
        /// <summary>
        /// Serializes the array type itself, so the file holds one root element that wraps all
        /// elements.
        /// </summary>
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(TElement[]));
        private readonly object locker = new object();
        private readonly object saveLocker = new object();

        private TElement[] arrayToSave;
        private DateTime? creationTime;

        internal XmlSerializationHelper(string fileName, string personalFolder)
        {
            // Appends .gz to the given name, e.g. name gps in folder /p gives /p/gps.gz.
            this.containerPath = System.IO.Path.Combine(personalFolder, fileName + ".gz");
        }

        /// <summary>
        /// The creation time of the xml file. DateTime.MinValue if the file doesn't exist
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                // Cached after the first lookup that finds the file, so a file recreated later
                // still reports the first time; File.GetCreationTime gives local time.
                if (!this.creationTime.HasValue && System.IO.File.Exists(this.containerPath))
                {
                    this.creationTime = System.IO.File.GetCreationTime(this.containerPath);
                }

                return this.creationTime ?? DateTime.MinValue;
            }
        }

        public System.Collections.Generic.IEnumerable<TElement> LoadCollectionFromXmlFile()
        {
            return this.Load();
        }

        public Task SaveArrayToXmlFileAsync(TElement[] array)
        {
            if (array == null)
            {
                throw new ArgumentException("array cannot be null");
            }

            // Only the first 1000 elements are kept, e.g. 1500 elements are cut to indices 0 to
            // 999.
            if (array.Length > 1000)
            {
                // because of data protection
                array = array.TakeWhile((e, i) => i < 1000).ToArray();
            }

            // If calls with arrays A and B both fill the slot before the first task starts
            // writing, that task writes B and the second task finds the slot empty, so A never
            // reaches disk.
            lock (this.locker)
            {
                this.arrayToSave = array;
            }

            return Task.Run(() =>
            {
                lock (this.saveLocker)
                {
                    this.Save();
                }
            });
        }

        private void Save()
        {
            TElement[] arrayToSave;
            lock (this.locker)
            {
                arrayToSave = this.arrayToSave;
                // Clearing the slot lets a later queued task see that its array has already been
                // taken.
                this.arrayToSave = null;
            }

            if (arrayToSave == null)
            {
                return;
            }

            log.Trace($"++Save {arrayToSave.Length} {this.containerPath}");

            bool success = false;
            // Up to MaxRetries attempts run back to back with no delay; failure after the last one
            // is only logged.
            for (int i = 0; i < MaxRetries && !success; ++i)
            {
                success = this.SaveFile(arrayToSave, this.containerPath);
            }

            log.Debug($"Save finished {success} {this.containerPath}");

            log.Trace($"--Save {arrayToSave.Length} {this.containerPath}");
        }

        private bool SaveFile(TElement[] array, string path)
        {
            try
            {
                // Create truncates an existing file, so no tail of an older, longer file remains
                // after the compressed data.
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (var stream = new Mobile.Common.Utils.CustomGZipStream(fileStream, System.IO.Compression.CompressionMode.Compress, false))
                    {
                        this.serializer.Serialize(stream, array);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error while serializing the collection to " + path + "!", ex);
                return false;
            }
        }

        private TElement[] Load()
        {
            var result = emptyArray;
            try
            {
                // A missing file or any exception while reading is logged and gives an empty
                // array, never null.
                if (File.Exists(this.containerPath))
                {
                    result = this.LoadFile(this.containerPath);
                }
            }
            catch (Exception e)
            {
                log.Error("Error during main file problem read " + this.containerPath, e);
            }

            log.Debug($"Load {result?.Length ?? -1}");
            return result ?? emptyArray;
        }

        private TElement[] LoadFile(string path)
        {
            TElement[] result;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var stream = new Mobile.Common.Utils.CustomGZipStream(fileStream, System.IO.Compression.CompressionMode.Decompress, false))
                {
                    using (var xmlReader = XmlReader.Create(stream))
                    {
                        result = (TElement[])this.serializer.Deserialize(xmlReader);
                        // The debug text is built only when Debug is enabled and lists at most the
                        // first 20 elements through their ToString.
                        if (log.Logger.IsEnabledFor(Pelbevio.Mobile.Contracts.Logger.Level.Debug))
                        {
                            var sb = new StringBuilder();
                            sb.Append("LoadFileEnd path:");
                            sb.Append(path);
                            sb.Append(" cnt:");
                            sb.Append(result.Length);
                            sb.AppendLine();
                            var showCnt = System.Math.Min(result.Length, 20);
                            for (var i = 0; i < showCnt; i++)
                            {
                                sb.Append("elem[");
                                sb.Append(i);
                                sb.Append("]:");
                                sb.Append(result[i]);
                                sb.AppendLine();
                            }

                            log.Debug(sb.ToString());
                        }
                    }
                }
            }

            return result;
        }
    }
}
