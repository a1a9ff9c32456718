/*
 * Maps each cached file to a folder and a file name under CacheDir, chosen by its FileType and its
 * tour, station or message ids. GenerateFullPath chains the two steps: GenerateDirectoryName picks
 * and creates the folder, then GenerateFileName builds a name inside it, adding a counter until no
 * file of that name exists unless overwriting is allowed. Names taken from the file's own data for
 * report and archive documents are checked to stay inside their folder. The storage path helpers
 * create fixed subfolders of files/www/storage and throw when creation fails, while the directory
 * generator only logs such a failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess
{
    public static class FileStorageHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileStorageHelper));

        /// <summary>
        /// Read by every path method here and must be set before the first call, since Path.Combine
        /// throws on a null part; an empty value makes all paths relative to the working directory.
        /// </summary>
        public static string CacheDir { get; set; }

        public static string GenerateDirectoryName(IFile file)
        {
            string dir;

            // Tour types need both ToNr and TaNr; without them they fall through to the plain
            // files folder at the end. Example: ToNr 5, TaNr 7, StationId 3 gives
            // files/tours/5/7_3.
            if ((file.Type == FileType.TourDocument || file.Type == FileType.ActionConfirmation || file.Type == FileType.LoadingUnitsPhoto) && file.ToNr.HasValue && file.TaNr.HasValue)
            {
                dir = Path.Combine(CacheDir, "files", "tours", file.ToNr.Value.ToString(CultureInfo.InvariantCulture), $"{file.TaNr}_{file.StationId}");
            }
            else if (file.Type == FileType.Carlo && file.ToNr.HasValue && file.TaNr.HasValue)
            {
                dir = Path.Combine(CacheDir, "files", "Carlo", $"{file.ToNr}_{file.TaNr}");
            }
            else if (file.Type == FileType.DocumentGW)
            {
                var reportDir = Path.Combine(CacheDir, "files", "Report");
                dir = Path.Combine(reportDir, file.Checksum);

                // The checksum comes from the file's data, so a value containing parent-folder
                // segments that would leave files/Report is refused.
                if (!IsWithinDirectory(reportDir, dir))
                {
                    throw new InvalidOperationException("Checksum must not point outside of the report folder.");
                }
            }
            else if (file.Type == FileType.ChecklistPhoto)
            {
                // Uses "{ToNr}_{TaNr}" when there is no MessageGuid; the folder lies under
                // files/www/storage/Checklists.
                dir = GetChecklistStoragePath(file.MessageGuid?.ToString() ?? $"{file.ToNr}_{file.TaNr}");
            }
            else if (file.Type == FileType.Settings || file.Type == FileType.CarloHistory)
            {
                // A missing ToNr drops that folder level, leaving {TaNr}_{StationId} directly
                // under storage.
                dir = Path.Combine(CacheDir, "files", "www", "storage", file.ToNr?.ToString(CultureInfo.InvariantCulture) ?? string.Empty, $"{file.TaNr}_{file.StationId}");
            }
            else if (file.Type == FileType.ArchiveDocument)
            {
                dir = Path.Combine(CacheDir, "archive");
            }
            else if (file.Type == FileType.ChatPhoto || file.Type == FileType.ChatAudio || file.Type == FileType.VehicleReportPhoto)
            {
                dir = Path.Combine(CacheDir, "files", "attachments", file.Guid.ToString());
            }
            else
            {
                dir = Path.Combine(CacheDir, "files");
            }

            // A failure to create the folder is only logged here; the path is returned either way.
            TryCreateDirectory(dir);

            return dir;
        }

        public static string GenerateFileName(string dir, IFile file, bool overwrite)
        {
            if (dir == null)
            {
                throw new ArgumentNullException(nameof(dir));
            }
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            if (file.FileName == null)
            {
                throw new InvalidOperationException("FileName has to be set.");
            }

            //Check if filename should be used untouched. This is the case if the file should not be stored by FileType
            if (file.Type == FileType.DocumentGW || file.Type == FileType.ArchiveDocument)
            {
                // Report and archive documents keep their given name with no counter, so the same
                // path is returned whether or not a file already exists there.
                var untouchedPath = Path.Combine(dir, file.FileName);

                if (!IsWithinDirectory(dir, untouchedPath))
                {
                    throw new InvalidOperationException("FileName must not point outside of the target directory.");
                }

                return untouchedPath;
            }

            //Check if file should be stored with index on duplicate filename
            int i = 0;
            // Worked out once before the loop, so every candidate name gets the same extension.
            var extension = SanitizeExtension(file.Type, Path.GetExtension(file.FileName));
            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(file.FileName);

            string filenameWithPath;

            // Each pass builds one candidate; with overwrite true the first candidate is returned
            // at once, otherwise the loop runs until a name is free.
            do
            {
                switch (file.Type)
                {
                    case FileType.Carlo:
                    case FileType.ChatPhoto:
                    case FileType.ChatAudio:
                    case FileType.VehicleReportPhoto:
                        // The first pass keeps the original name without its directory; i is then
                        // 1 and the next pass increments it to 2, so the first numbered name is
                        // photo_2.jpg, not photo_1.jpg.
                        filenameWithPath = Path.Combine(dir, i++ == 0 ? Path.GetFileName(file.FileName) : $"{filenameWithoutExtension}_{i}{extension}");
                        break;
                    case FileType.Settings:
                        // Always numbered, starting at 1: config.json with ToNr 5 and TaNr 7 gives
                        // config_5_7_1.json.
                        filenameWithPath = Path.Combine(dir, $"{filenameWithoutExtension}_{file.ToNr}_{file.TaNr}_{++i}{extension}");
                        break;
                    case FileType.TourDocument:
                    case FileType.ActionConfirmation:
                    case FileType.LoadingUnitsPhoto:    //Source file may already contain ToNr_TaNr information (StationStorage)
                        // Compares the directory part of FileName with dir as plain strings, so
                        // the same folder written differently counts as another one.
                        if (Path.GetDirectoryName(file.FileName) == dir)  //Source file is already placed in final path (StationStorage)
                        {
                            var secondLastUnderscorePosition = file.FileName.LastIndexOf('_');
                            // FileName already holds the full path here, so the text before its
                            // last underscore is reused directly: dir/TourDocument_5_7_1.jpg stays
                            // the same on the first pass and becomes dir/TourDocument_5_7_2.jpg
                            // when that exists and overwrite is false. Without an underscore a
                            // fresh typed name is built inside dir.
                            filenameWithPath = secondLastUnderscorePosition > 0 ? $"{file.FileName.Substring(0, secondLastUnderscorePosition)}_{++i}{extension}" : Path.Combine(dir, $"{file.Type}_{file.ToNr}_{file.TaNr}_{++i}{extension}");
                        }
                        else
                        {
                            var preStamp = $"{file.Type}_{file.ToNr}_{file.TaNr}_";
                            // The prefix is added only once; a name already starting with it is
                            // kept. Example: scan.pdf as TourDocument with ToNr 5 and TaNr 7 gives
                            // TourDocument_5_7_scan_1.pdf.
                            filenameWithPath = Path.Combine(dir, $"{(filenameWithoutExtension.StartsWith(preStamp) ? filenameWithoutExtension : preStamp + filenameWithoutExtension)}_{++i}{extension}");
                        }
                        break;
                    case FileType.ChecklistPhoto:
                        // Unlike the Carlo branch, the first name is rebuilt from name plus
                        // sanitized extension, so a photo without extension is stored as
                        // photo.jpg.
                        filenameWithPath = Path.Combine(dir, i++ == 0 ? filenameWithoutExtension + extension : $"{filenameWithoutExtension}_{i}{extension}");
                        break;
                    default:
                        // Other types keep the original name first, then put type and counter in
                        // front: a taken report.pdf becomes the type name followed by
                        // _2_report.pdf.
                        filenameWithPath = Path.Combine(dir, i++ == 0 ? Path.GetFileName(file.FileName) : $"{file.Type}_{i}_{filenameWithoutExtension}{extension}");
                        break;
                }
            }
            while (!overwrite && File.Exists(filenameWithPath));

            return filenameWithPath;
        }

        public static string GenerateFullPath(IFile file, bool overwrite)
        {
            return GenerateFileName(GenerateDirectoryName(file), file, overwrite);
        }

        /// <summary>
        /// Reads the whole file and returns its MD5 hash as 32 upper-case hex digits without
        /// dashes; a missing file makes File.Open throw.
        /// </summary>
        public static string CalculateChecksum(string path)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.Open(path, FileMode.Open))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// Each storage path call creates its folder again; creating an existing folder succeeds,
        /// so repeated calls are harmless.
        /// </summary>
        public static string GetStorageBasePath()
        {
            return CreateDirectory(Path.Combine(CacheDir, "files", "www", "storage"));
        }

        public static string GetStoragePath(string objectId, StorageType type)
        {
            return CreateDirectory(Path.Combine(GetStorageBasePath(), objectId, type.ToString()));
        }

        public static string GetChecklistStoragePath(string objectId)
        {
            return CreateDirectory(Path.Combine(GetStorageBasePath(), "Checklists", objectId));
        }

        public static string GetTourStoragePath(int objectId)
        {
            return CreateDirectory(Path.Combine(GetStorageBasePath(), "StationStorage", objectId.ToString()));
        }

        public static string GetLoadingUnitsStoragePath(int stationId)
        {
            return CreateDirectory(Path.Combine(GetStorageBasePath(), "LoadingUnitsStorage", stationId.ToString()));
        }

        /// <summary>
        /// Fills in only a missing extension: .json for Settings, .jpg for the photo and tour
        /// document types; any other type, or a present extension, is returned unchanged.
        /// </summary>
        private static string SanitizeExtension(FileType type, string extension)
        {
            switch (type)
            {
                case FileType.Carlo:
                case FileType.ChatPhoto:
                case FileType.ChatAudio:
                case FileType.VehicleReportPhoto:
                    if (string.IsNullOrWhiteSpace(extension))
                    {
                        extension = ".jpg";
                    }

                    break;
                case FileType.Settings:
                    if (string.IsNullOrWhiteSpace(extension))
                    {
                        extension = ".json";
                    }

                    break;
                case FileType.TourDocument:
                case FileType.ActionConfirmation:
                case FileType.LoadingUnitsPhoto:
                    if (string.IsNullOrWhiteSpace(extension))
                    {
                        extension = ".jpg";
                    }

                    break;
                case FileType.ChecklistPhoto:
                    if (string.IsNullOrWhiteSpace(extension))
                    {
                        extension = ".jpg";
                    }

                    break;
            }

            return extension;
        }

        private static bool IsWithinDirectory(string baseDir, string path)
        {
            // The trailing separator makes the check match whole folder names, so files/Report2 is
            // not taken as inside files/Report; an empty base means the current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);

            // Ordinal comparison is case-sensitive, so only an exact prefix of the normalized path
            // counts.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Throwing counterpart of TryCreateDirectory, used by the storage path helpers so they
        /// never return a folder that does not exist.
        /// </summary>
        private static string CreateDirectory(string path)
        {
            if (TryCreateDirectory(path))
            {
                return path;
            }

            throw new InvalidOperationException($"Directory \"{path}\" could not be created.");
        }

        private static bool TryCreateDirectory(string path)
        {
            bool result = false;

            // A null, empty or blank path is never attempted and yields false.
            if (!string.IsNullOrWhiteSpace(path))
            {
                try
                {
                    DirectoryInfo directoryInfo = Directory.CreateDirectory(path.Trim());
                    // Surrounding blanks are trimmed before creating; success also requires the
                    // result to exist as a folder rather than a file.
                    result = directoryInfo.Exists && (directoryInfo.Attributes & FileAttributes.Directory) != 0;
                }
                catch (Exception e)
                {
                    log.Error($"An exception has been thrown while trying to create the directory '{path}'. ", e);
                }
            }

            return result;
        }
    }
}
