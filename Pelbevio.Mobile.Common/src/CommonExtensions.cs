using System.IO;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Common
{
    public static class CommonExtensions
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonExtensions));

        /// <summary>
        /// Deletes the file in the background; a failure is logged, never thrown.
        /// </summary>
        public static Task DeleteSafelyAsync(this FileInfo file)
        {
            return Task.Run(() =>
            {
                try
                {
                    file.Delete();
                }
                catch (System.Exception e)
                {
                    log.Error("Deleting " + file.FullName + " failed", e);
                }
            });
        }

        /// <summary>
        /// Appends the extension as given (".jpg", "_0.png"); a bare "jpg" gets its dot.
        /// </summary>
        public static string AppendExtension(this string name, string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return name;
            }

            return extension.Contains('.') ? name + extension : name + "." + extension;
        }
    }
}
