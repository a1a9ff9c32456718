using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataStorage.Objects;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
    internal class ReportStorage :
        LocalDictionaryGeneric<ReportValueEx, string, ReportValueEx>,
        IReportStorage
    {
        private string reportFile;

        /// <summary>
        /// The first three keys are read from the defaults in the constructor; SentStatusKey is
        /// stored in the dictionary itself once the report is generated.
        /// </summary>
        private const string SendMessageTemplateKey = "SendMessageTemplate";
        private const string ReportDisplayNameKey = "MenuName";
        private const string MandatoryKey = "Mandatory";
        private const string SentStatusKey = "SentStatus";

        private readonly string picturePath;
        /// <summary>
        /// Station defaults by key; this class only looks them up and never changes them.
        /// </summary>
        private readonly IDictionary<string, IReportValue> defaults; 

        /// <summary>
        /// The base receives the key selector, a factory for new values and the action that stores
        /// a value under its key; the logged count is what the base holds after it is constructed.
        /// </summary>
        private ReportStorage(string path, string personalFolder, string reportFile, string picturePath, IEnumerable<IReportValue> defaults, string reportName)
            : base(path, personalFolder, v => v.Key, () => new ReportValueEx(), (d, v) => d[v.Key] = v, null)
        {
            log.DebugFormat("ReportStorage path {0} reportFile = {1} reportName = {2} Count = {3}", path, reportFile, reportName, Values.Count);
            this.reportFile = reportFile;
            // A null default list becomes an empty dictionary; duplicate keys in the list make
            // ToDictionary throw.
            this.defaults = defaults?.ToDictionary(v => v.Key)?? new Dictionary<string, IReportValue>(0);
            // The display name starts as the report name and is overridden below only by a
            // String-typed MenuName default.
            this.ReportName = this.ReportDisplayName = reportName;
            this.picturePath = picturePath;

            IReportValue val;

            if (this.defaults.TryGetValue(ReportStorage.SendMessageTemplateKey, out val))
            {
                if (val.Type == ReportValueType.String)
                {
                    this.SendMessageTemplate = val.Value;
                }
            }

            if (this.defaults.TryGetValue(ReportStorage.MandatoryKey, out val))
            {
                if (val.Type == ReportValueType.String)
                {
                    // Any non-whitespace text in a String-typed Mandatory default makes the report
                    // mandatory; a missing or non-String default leaves it false.
                    this.Mandatory = !string.IsNullOrWhiteSpace(val.Value);
                }
            }

            if (this.defaults.TryGetValue(ReportStorage.ReportDisplayNameKey, out val))
            {
                if (val.Type == ReportValueType.String)
                {
                    this.ReportDisplayName = val.Value;
                }
            }
        }

        public string ReportName { get; }

        public string ReportDisplayName { get; }

        public string SendMessageTemplate { get; }

        public bool Mandatory { get; }

        public bool WasSent => ContainsKey(SentStatusKey);

        /// <summary>
        /// Returns the timestamp that GenerateReportAsync stored in round-trip "O" format, or "NOT
        /// SENT" before the first generation.
        /// </summary>
        public string SentStatus
        {
            get
            {
                if (!ContainsKey(SentStatusKey))
                    return "NOT SENT";
                return this[SentStatusKey].Value;
            }
        }

        /// <summary>
        /// Returns null when CheckReportFiles fails, for example when the archive cannot be opened
        /// or extracted.
        /// </summary>
        public static ReportStorage CreateInstance(IStation station, IFile reportFile, string reportName, string personalFolder)
        {
            log.DebugFormat("ReportStorage CreateInstance {0} {1}", station.CarloStationId, reportFile.FileName);
            String storagePath = FileStorageHelper.GetReportStoragePath(station);
            String picturePath = FileStorageHelper.GetReportStorageCameraPath(station);

            string checkedReportFile = CheckReportFiles(reportFile, reportName);

            if (String.IsNullOrWhiteSpace(checkedReportFile))
                return null;

            return new ReportStorage(storagePath, personalFolder, checkedReportFile, picturePath, station.DefaultReportValues, reportName);
        }

        /// <summary>
        /// Recomputes the report URL, which may extract the archive again, and reports whether it
        /// still equals the URL this storage holds; a failed check yields null.
        /// </summary>
        public static bool CheckStorage(IStation station, IFile reportFile, string reportName, ReportStorage reportStorage)
        {
            log.DebugFormat("ReportStorage CheckStorage {0} {1}", station.CarloStationId, reportFile.FileName);
            String picturePath = FileStorageHelper.GetReportStorageCameraPath(station);

            string checkedReportFile = CheckReportFiles(reportFile, reportName);

            return reportStorage.reportFile == checkedReportFile;
        }

        public void RemoveValue(string key)
        {
            log.DebugFormat("RemoveValue key {0}", key);

            // Removal goes through the IDictionary interface; a missing key is ignored.
            var dict = (IDictionary<string, ReportValueEx>)this;
            if (dict.ContainsKey(key))
                dict.Remove(key);
        }

        public void SaveValue(string id, string value, ReportValueType type)
        {
            
            // For an existing key only the value changes. The passed type is ignored, so a stored
            // entry keeps its type.
            if(ContainsKey(id))
            {
                if (this[id].Value != value)
                {
                    this[id].Value = value;

                    log.DebugFormat("saveValue id = {0} value = '{1}'", id, value);
                }
            }
            else
            {
                // A new key takes its type from a matching default when one exists, so the
                // caller's type applies only to keys without a default.
                if (defaults.TryGetValue(id, out var val))
                {
                    log.DebugFormat("saveValue id = {0} value = '{1}' type {2} defType {3}", id, value, type, val.Type);
                    var newVal = this.Create();
                    newVal.Key = id;
                    newVal.Value = value;
                    newVal.Type = val.Type;
                    AddElem(newVal);
                }
                else
                {
                    log.DebugFormat("saveValue id = {0} value = '{1}' type {2}", id, value, type);
                    var newVal = this.Create();
                    newVal.Key = id;
                    newVal.Value = value;
                    newVal.Type = type;
                    AddElem(newVal);
                }
            }
        }

        public string LoadValue(string id)
        {
            ReportValueEx tmp;
            // Lookup order: the stored value first. Next, a String default, returned as is and not
            // stored. Next, any other default, generated and stored by GenerateDefaultValue so
            // that a later call finds it stored. Unknown keys give null.
            if (TryGetValue(id, out tmp))
                return tmp.Value;

            if(defaults.TryGetValue(id, out var fromDef))
            {
                if (fromDef.Type == ReportValueType.String)
                    return fromDef.Value;

                if (!ContainsKey(id))
                    return GenerateDefaultValue(fromDef);
            }

            return null;
        }

        public void ClearStorage()
        {
            this.Clear();
        }

        public async Task<string> SaveImageAsync(string key, Action<Stream> streamCallback)
        {
            // Picks a file name not yet on disk, lets the caller's callback write the file, and
            // only then records the path under the key as an Image value. No step awaits, so the
            // work is done before the task is returned.
            string output = this.GetImageOutput(key);
            using (Stream stream = new FileStream(output, FileMode.Create, FileAccess.Write))
            {
                streamCallback(stream);
                log.DebugFormat("SaveImage {1} {2}", 1, key, output);
            }

            this.SaveValue(key, output, ReportValueType.Image);
            return output;
        }

        public Task<bool> SaveBarcodeAsync(string key, string barcode)
        {
            // Stores the barcode under the key with Barcode type and reports success at once.
            this.SaveValue(key, barcode, ReportValueType.Barcode);
            return Task.FromResult(true);
        }

        public Task<bool> RemoveImageAsync(string signId)
        {
            // Only a key removed here has its file deleted, on a background task that yields false
            // if the deletion throws; an absent key counts as success.
            if (TryRemove(signId, out var val) )
            {
                return Task.Factory.StartNew(() => 
                {
                    try
                    {
                        File.Delete(val.Value);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
            }

            return Task.FromResult(true);
        }

        public Task GenerateReportAsync(Func<IStation, string, FileType, Task<string>> addReportAuxFileAsync, Func<IStation, string, byte[], Task> addReportMainFileAsync, IStation station)
        {
            // Runs on a thread-pool task; each upload is waited on through Result, one after the
            // other.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    log.DebugFormat("GenerateReportAsync {0} Values.Count() {1} CarloStationId {2}", ReportName, Values.Count(), station.CarloStationId);
                    List<IReportValue> imagesAndSigns = new List<IReportValue>();

                    // ImageUnique values are uploaded as report attachments. The returned URLs are
                    // not put into the JSON, which carries the ImageUnique entries unchanged.
                    foreach (var val in Values.Where(r => r.Type == ReportValueType.ImageUnique))
                    {
                        log.DebugFormat("GenerateReportAsync ++auxFile Attachment {0} {1}", val.Key, val.Value);
                        string attachUrl = addReportAuxFileAsync(station, val.Value, FileType.Report).Result;
                        log.DebugFormat("GenerateReportAsync --auxFile Attachment {0} {1}", val.Key, attachUrl);
                    }

                    // Image values are uploaded in low quality, and the copies sent in the JSON
                    // carry the returned URL instead of the local path; the stored entries keep
                    // their path.
                    foreach (var val in Values.Where(r => r.Type == ReportValueType.Image))
                    {
                        log.DebugFormat("GenerateReportAsync ++auxFile {0} {1}", val.Key, val.Value);
                        string imgUrl = addReportAuxFileAsync(station, val.Value, FileType.ImageLowQuality).Result;
                        imagesAndSigns.Add(new ReportValueEx() { Key = val.Key, Value = imgUrl, Type = ReportValueType.Image });
                        log.DebugFormat("GenerateReportAsync --auxFile {0} {1}", val.Key, imgUrl);
                    }

                    // Every Date or Time default is regenerated, which overwrites the stored
                    // values with the current date or time before they are serialized.
                    foreach (var val in defaults.Values.Where(r => r.Type == ReportValueType.Date || r.Type == ReportValueType.Time))
                    {
                        GenerateDefaultValue(val);
                    }

                    // Concat is lazy, so this sequence is enumerated only during serialization and
                    // therefore also includes the SentStatus entry added next.
                    var resultValues = imagesAndSigns.Concat(Values.Where(r => r.Type != ReportValueType.Image));

                    // The report is marked as sent before saving, so WasSent is true even if the
                    // upload fails afterwards.
                    this[ReportStorage.SentStatusKey] = new ReportValueEx() { Key = SentStatusKey, Type = ReportValueType.String, Value= DateTime.Now.ToString("O") };
                    Save();

                    JsonSerializer jsonSerializer = new JsonSerializer();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The writers are disposed before the buffer is read, which flushes the
                        // JSON and the gzip trailer into the memory stream.
                        using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress))
                        {
                            using (StreamWriter sw = new StreamWriter(zipStream))
                            {
                                using (JsonTextWriter textWriter = new JsonTextWriter(sw))
                                {
                                    jsonSerializer.Serialize(textWriter, resultValues);
                                }
                            }
                        }

                        if (!ms.TryGetBuffer(out var buffer))
                        {
                            throw new Exception("TryGetBuffer failed");
                        }

                        // The buffer's array can be longer than the data written, so exactly Count
                        // bytes are copied, starting at Offset.
                        byte[] data = new byte[buffer.Count];
                        Array.Copy(buffer.Array, buffer.Offset, data, 0, buffer.Count);
                        // Returns the inner upload task from the outer task, which is unwrapped so a
                        // caller awaiting it waits until the upload has finished.
                        return addReportMainFileAsync(station, this.ReportName, data);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and rethrown, so the returned task faults.
                    log.Error(ex);
                    throw;
                }
            }).Unwrap();
        }

        /// <summary>
        /// Tries Camera{id}_0.jpeg, Camera{id}_1.jpeg and so on in the picture folder until a name
        /// is not on disk. Every '#' in the path becomes '_', so id "sign#001" gives
        /// Camerasign_001_0.jpeg when that file is absent.
        /// </summary>
        public string GetImageOutput(string id)
        {
            string path = this.picturePath;
            string imagePath;
            int nextNumber = 0;

            do
            {
                imagePath = Path.Combine(path, string.Format("Camera{0}_{1}.jpeg", id, nextNumber++));
                imagePath = imagePath.Replace('#', '_');
            }
            while (File.Exists(imagePath));

            return imagePath;
        }

        /// <summary>
        /// Finds the first free key of the form id#NNN: with "photos#000" already stored, "photos"
        /// yields "photos#001". The new entry stores the path without setting its type.
        /// </summary>
        public string AddImageFileToList(string imageListId, string path)
        {
            int nextNumber = 0;
            string newKey;

            do
            {
                newKey = $"{imageListId}#{nextNumber++:D3}";
            }
            while (ContainsKey(newKey));

            this[newKey] = new ReportValueEx() { Key = newKey, Value = path  };
            log.DebugFormat("AddImageFileToList {0} {1}", newKey, path);
            return newKey;
        }

        public string GetUrl()
        {
            log.DebugFormat("GetUrl {0}", reportFile);
            return reportFile;
        }

        /// <summary>
        /// Refreshes the report URL, which becomes null when the check fails.
        /// </summary>
        public void CheckReportFile(IFile file, string reportName)
        {
            reportFile = CheckReportFiles(file, reportName);
        }

        private static string CheckReportFiles(IFile reportFile, string reportName)
        {
            // The HTML page is expected next to the archive file and is named after the report.
            string basePath = Path.GetDirectoryName(reportFile.FileName);
            string html = Path.Combine(basePath, reportName + ".html");
            
            // Extraction happens only when the page is missing; afterwards the URL is returned
            // whether or not the archive contained that page.
            if(!File.Exists(html))
            {
                try
                {
                    string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
                    // The trailing separator keeps a sibling such as /data/r2 from passing the
                    // prefix test for /data/r.
                    if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        baseFullPath += Path.DirectorySeparatorChar;
                    }

                    using (ZipArchive archive = new ZipArchive(new FileStream(reportFile.FileName, FileMode.Open), ZipArchiveMode.Read))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            string fn = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
                            // Entries whose resolved path leaves the base folder, such as "../x",
                            // are skipped.
                            if (!fn.StartsWith(baseFullPath, StringComparison.Ordinal))
                            {
                                log.DebugFormat("CheckReportFiles skipping entry outside target folder {0}", entry.FullName);
                                continue;
                            }

                            string dir = Path.GetDirectoryName(fn);
                            // Directory entries (those ending in "/") and entries with no
                            // compressed data are not written; folders are created only as files
                            // need them.
                            if (entry.CompressedLength > 0 && !entry.FullName.EndsWith("/"))
                            {
                                Directory.CreateDirectory(dir);
                                using (Stream ostrm = new FileStream(fn, FileMode.Create))
                                {
                                    entry.Open().CopyTo(ostrm);
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    log.Error(ex);
                    // Any failure while opening or extracting is logged and turns into a null URL.
                    return null;
                }
            }

            return "file://" + html;
        }

        /// <summary>
        /// Builds a value from a default's type, stores it under the default's key and returns it.
        /// The stored type is String, except that ImageUnique keeps its type. Image defaults return
        /// a file path and store nothing.
        /// </summary>
        private string GenerateDefaultValue(IReportValue val)
        {
            string val1 = string.Empty;
            ReportValueType resultType = ReportValueType.String;
            switch (val.Type)
            {
                case ReportValueType.Date:
                    val1 = DateTime.Now.ToString("yyyy-MM-dd");
                    break;
                case ReportValueType.Time:
                    // "t" is the current culture's short time pattern.
                    val1 = DateTime.Now.ToString("t");
                    break;
                // Phone numbers are not generated: an error is logged and an empty String value is
                // stored, as for any type not listed here.
                case ReportValueType.PhoneNumber:
                    log.ErrorFormat("GenerateDefaultValue phone number is disbled");
                    break;
                case ReportValueType.DateTime:
                    val1 = DateTime.Now.ToString(CultureInfo.CurrentUICulture); // Include Date and Time
                    break;
                case ReportValueType.Image:
                    return GenerateDefaultFile(val);
                case ReportValueType.ImageUnique:
                    resultType = ReportValueType.ImageUnique;
                    break;
            }

            this[val.Key] = new ReportValueEx() { Key = val.Key, Type = resultType, Value = val1 };
            return val1;
        }

        private string GenerateDefaultFile(IReportValue val)
        {
            // Replaces "~" in the default's value with the directory of the report URL, then drops
            // every "file:" so the result is a plain path.
            var dirName = Path.GetDirectoryName(this.reportFile);
            return val.Value.Replace("~", dirName).Replace("file:", string.Empty);
        }
    }
}
