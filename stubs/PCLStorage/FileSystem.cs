// Stands in for PCLStorage's FileSystem (not served): the app's files, looked up by path; its resource ids.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public interface IFile
    {
        string Path { get; }
    }

    public interface IFileSystem
    {
        /// <summary>
        /// The file at the path, or null when there is none.
        /// </summary>
        Task<IFile> GetFileFromPathAsync(string path);
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; private set; } = new DesktopFileSystem();

        public static void SetFileSystem(IFileSystem fileSystem) => Current = fileSystem;
    }

    /// <summary>The files of the machine's file system.</summary>
    public class DesktopFileSystem : IFileSystem
    {
        public Task<IFile> GetFileFromPathAsync(string path)
        {
            return Task.FromResult<IFile>(File.Exists(path) ? new LocalFile(path) : null);
        }

        private sealed class LocalFile : IFile
        {
            public LocalFile(string path)
            {
                this.Path = path;
            }

            public string Path { get; }
        }
    }

    public class Resource
    {
        public class String
        {
            public static int ApplicationName, Hello;
        }
    }
}
