/*
 * Works out, and creates, the folders under a settable cache root where downloaded and captured
 * files are kept, and picks a file path in them that is not yet taken. GenerateFullPath chains the
 * two steps: GenerateDirectoryName chooses a folder from the file's type, tour and station
 * numbers, message GUID or checksum, then GenerateFileName adds a counter until File.Exists is
 * false. The storage-path getters all build on the "files/www/storage" base and create their
 * folder before returning it. CacheDir is shared static state and must be set before any path
 * method runs. A folder that cannot be created is only logged, so callers still get a path.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using InTouchService.Contracts;
    using InTouchService.Contracts.DataModel;
    using Mobile.Contracts.Logger;
    using Pelbevio.Mobile.Common.Logger;

    internal static class FileStorageHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(FileStorageHelper));

        /// <summary>
        /// Root of every path built here; Path.Combine throws ArgumentNullException while it is
        /// still null.
        /// </summary>
        public static string CacheDir { get; set; }

        public static string GenerateDirectoryName(IFile file)
        {
            string directory;
            // Branch order matters: a Route or Tour file without both numbers matches no later
            // branch and lands in the plain "files" folder. Example: ToNr 12, TaNr 3, StationId 7
            // gives CacheDir/files/tours/12/3_7.
            if ((file.Type == FileType.Route || file.Type == FileType.Tour) && file.ToNr.HasValue && file.TaNr.HasValue)
            {
                directory = Path.Combine(CacheDir, "files", "tours", file.ToNr.Value.ToString(CultureInfo.InvariantCulture), string.Format("{0}_{1}", file.TaNr, file.StationId));
            }
            else if (file.Type == FileType.Loose && file.ToNr.HasValue && file.TaNr.HasValue)
            {
                directory = Path.Combine(CacheDir, "files", "Carlo", string.Format("{0}_{1}", file.ToNr, file.TaNr));
            }
            else if (file.Type == FileType.Report)
            {
                // Path.GetFileName keeps only the last segment of the checksum, so the folder
                // always sits directly under Report.
                directory = Path.Combine(CacheDir, "files", "Report", Path.GetFileName(file.Checksum));
            }
            else if (file.Type == FileType.ChecklistPhoto)
            {
                // Without a GUID, a missing ToNr or TaNr formats as an empty string, so both
                // missing gives the folder "_". GetChecklistStoragePath has already created the
                // folder.
                directory = Path.Combine(new[] { GetChecklistStoragePath(file.MessageGuid?.ToString() ?? string.Format("{0}_{1}", file.ToNr, file.TaNr)) });
            }
            else if ((file.Type == FileType.Html || file.Type == FileType.Talk) && file.ToNr.HasValue)
            {
                // Html and Talk files need ToNr; otherwise they fall through to the plain "files"
                // folder.
                directory = Path.Combine(CacheDir, "files", "www", "storage", file.ToNr.Value.ToString(CultureInfo.InvariantCulture), string.Format("{0}_{1}", file.TaNr, file.StationId));
            }
            else if (file.Type == FileType.Archived)
            {
                directory = Path.Combine(CacheDir, "archive");
            }
            else if (file.Type == FileType.RegisteredPhoto || file.Type == FileType.UnRegisteredPhoto)
            {
                // Photos without a message GUID all share one folder named after Guid.Empty.
                directory = Path.Combine(CacheDir, "files", "attachments", file.MessageGuid?.ToString() ?? Guid.Empty.ToString());
            }
            else
            {
                directory = Path.Combine(CacheDir, "files");
            }

            // The result is ignored, so the path is returned even if the folder could not be made.
            TryCreateDirectory(directory);
            return directory;
        }

        public static string GenerateFileName(string dir, IFile file)
        {
            // These types skip the uniqueness loop, so the returned path may already exist.
            if (file.Type == FileType.Report || file.Type == FileType.Archived)
            {
                return Path.Combine(dir, Path.GetFileName(file.FileName));
            }

            int nr = 0;
            string path;
            do
            {
                if (file.Type == FileType.Loose || file.Type == FileType.UnRegisteredPhoto || file.Type == FileType.RegisteredPhoto)
                {
                    string ext = Path.GetExtension(file.FileName);
                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        ext = ".png";
                    }

                    // The post-increment makes the first pass use the bare name and the first
                    // suffix _2. Example: "photo.jpg" taken gives "photo.jpg_2.jpg", then
                    // "photo.jpg_3.jpg"; a name without extension gets ".png".
                    path = Path.Combine(dir, nr++ == 0 ? Path.GetFileName(file.FileName) : string.Format("{0}_{1}{2}", Path.GetFileName(file.FileName), nr, ext));
                }
                else if (file.Type == FileType.Html)
                {
                    string ext = Path.GetExtension(file.FileName);
                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        ext = ".json";
                    }

                    // Always numbered, starting at 1. Example: "page.html", ToNr 12, TaNr 3 gives
                    // "page.html_12_3_1.html".
                    path = Path.Combine(dir, string.Format("{4}_{2}_{3}_{0}{1}", ++nr, ext, file.ToNr, file.TaNr, Path.GetFileName(file.FileName)));
                }
                else if (file.Type == FileType.Route || file.Type == FileType.Tour)
                {
                    string ext = Path.GetExtension(file.FileName);
                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        ext = ".png";
                    }

                    // A file already stored in this folder is renumbered in place rather than
                    // given a new prefixed name.
                    if (Path.GetDirectoryName(file.FileName) == dir)
                    {
                        var lastIndex = file.FileName.LastIndexOf('_');
                        if (lastIndex > 0)
                        {
                            // FileName already holds the folder, so no Combine is needed. Example:
                            // "dir/Route_12_3_1.png" keeps "dir/Route_12_3", tries "_1.png"
                            // (itself, so taken), then returns "dir/Route_12_3_2.png".
                            path = string.Format("{0}_{1}{2}", file.FileName.Substring(0, lastIndex), ++nr, ext);
                        }
                        else
                        {
                            path = Path.Combine(dir, string.Format("{0}_{3}_{4}_{1}{2}", file.Type, ++nr, ext, file.ToNr, file.TaNr));
                        }
                    }
                    else
                    {
                        // Example: type Tour, ToNr 12, TaNr 3, FileName "map.jpg" gives
                        // "Tour_12_3_map_1.jpg".
                        path = Path.Combine(dir, string.Format("{0}_{3}_{4}_{5}_{1}{2}", file.Type, ++nr, ext, file.ToNr, file.TaNr, Path.GetFileNameWithoutExtension(file.FileName)));
                    }
                }
                else if (file.Type == FileType.ChecklistPhoto)
                {
                    string ext = Path.GetExtension(file.FileName);
                    if (string.IsNullOrWhiteSpace(ext))
                    {
                        ext = ".png";
                    }

                    // The first pass appends the extension to the full name, so "img" becomes
                    // "img.png" and "img.jpg" becomes "img.jpg.jpg". Later passes give "img_2.png"
                    // and so on.
                    path = Path.Combine(dir, nr++ == 0 ? Path.GetFileName(file.FileName) + ext : string.Format("{0}_{1}{2}", Path.GetFileName(file.FileName), nr, ext));
                }
                else
                {
                    // For other types, a second attempt prefixes type and counter. Example:
                    // "Talk_2_a.txt".
                    path = Path.Combine(dir, nr++ == 0 ? Path.GetFileName(file.FileName) : string.Format("{0}_{1}_{2}", file.Type, nr, Path.GetFileName(file.FileName)));
                }
            }
            while (File.Exists(path));

            return path;
        }

        public static string GenerateFullPath(IFile file)
        {
            return GenerateFileName(GenerateDirectoryName(file), file);
        }

        public static string CalculateChecksum(string path)
        {
            using (var md = MD5.Create())
            {
                using (Stream stream = File.Open(path, FileMode.Open))
                {
                    // MD5 of the whole file, as 32 uppercase hex characters without dashes.
                    // File.Open with only a mode asks for read/write access with no sharing, and
                    // throws if the file is missing.
                    return BitConverter.ToString(md.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the storage base path and create the directory
        /// </summary>
        /// <returns>
        /// Retrive the storage path where the offline cached data is stored. 
        /// </returns>
        public static string GetStorageBasePath()
        {
            var basePath = Path.Combine(CacheDir, "files", "www", "storage");
            TryCreateDirectory(basePath);
            return basePath;
        }

        /// <summary>
        /// Gets specific base type path where the offline cached data is stored.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        /// <param name="type">The type.</param>
        public static string GetStoragePath(string objectId, StorageType type)
        {
            // The enum member name becomes the folder name.
            var path = Path.Combine(GetStorageBasePath(), objectId, type.ToString());

            TryCreateDirectory(path);

            return path;
        }

        public static string GetChecklistStoragePath(string objectId)
        {
            var path = Path.Combine(GetStorageBasePath(), "Checklists", objectId);

            TryCreateDirectory(path);

            return path;
        }

        /// <summary>
        /// Gets specific base type path where the offline cached data is stored.
        /// </summary>
        /// <param name="objectId">The object identifier.</param>
        public static string GetStationStoragePath(int objectId)
        {
            var path = Path.Combine(GetStorageBasePath(), "StationStorage", objectId.ToString());
            TryCreateDirectory(path);
            return path;
        }

        public static string GetLoadingUnitsStoragePath(int stationId)
        {
            var path = Path.Combine(GetStorageBasePath(), "LoadingUnitsStorage", stationId.ToString());
            TryCreateDirectory(path);
            return path;
        }

        public static string GetReportStoragePath(IStation station)
        {
            // A station-keyed folder is used only if it already exists. Otherwise the tour layout
            // {CarloTourNr}/{TaNr}_{CarloStationId}, the same as GenerateDirectoryName's Html/Talk
            // branch, is created; that layout needs station.Tour to be non-null.
            var path = Path.Combine(GetStorageBasePath(), station.CarloStationId.ToString(CultureInfo.InvariantCulture), "ReportStorage");

            if (!Directory.Exists(path))
            {
                path = Path.Combine(GetStorageBasePath(), station.Tour.CarloTourNr.ToString(CultureInfo.InvariantCulture), string.Format("{0}_{1}", station.TaNr, station.CarloStationId), "ReportStorage");
            }

            TryCreateDirectory(path);

            return path;
        }

        public static string GetReportStorageCameraPath(IStation station)
        {
            // The same fallback as GetReportStoragePath, with "pictures" as the leaf folder.
            var path = Path.Combine(GetStorageBasePath(), station.CarloStationId.ToString(CultureInfo.InvariantCulture), "pictures");

            if (!Directory.Exists(path))
            {
                path = Path.Combine(GetStorageBasePath(), station.Tour.CarloTourNr.ToString(CultureInfo.InvariantCulture), string.Format("{0}_{1}", station.TaNr, station.CarloStationId), "pictures");
            }

            TryCreateDirectory(path);

            return path;
        }

        private static bool TryCreateDirectory(string path)
        {
            var success = false;
            if (!string.IsNullOrWhiteSpace(path))
            {
                try
                {
                    var info = Directory.CreateDirectory(path.Trim());
                    // CreateDirectory also succeeds when the folder already exists, so true means
                    // it is there now, not that it is new.
                    success = info.Exists && info.Attributes.HasFlag(FileAttributes.Directory);
                }
                catch (Exception ex)
                {
                    // Any exception is logged and turned into false. No caller here reads the
                    // result.
                    Logger.Error(string.Format("An exception has been thrown while trying to create the directory '{0}'. ", path), ex);
                }
            }

            return success;
        }
    }
}
