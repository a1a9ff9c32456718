using System;
using System.Text;

namespace Pelbevio.Mobile.Common.Utils
{
    public static class ExceptionUtils
    {
        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception, one after
        /// the other, as one text for the log.
        /// </summary>
        public static string FlattenException(this Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                text.Append(current.GetType().FullName).Append(": ").AppendLine(current.Message).AppendLine(current.StackTrace);
            }

            return text.ToString();
        }
    }
}
