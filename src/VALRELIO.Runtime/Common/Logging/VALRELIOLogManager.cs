/*
 * GetLogger returns a new logger tagged with a type, and WriteExceptionLog appends one timestamped
 * entry per exception to a single shared file.
 */
using System;
using System.IO;

namespace VALRELIO.Runtime.Common.Logging
{
    // 日志写入站点的 App_Data/valrelio.log
    public class VALRELIOLogManager : IGTPLog
    {
        /// <summary>
        /// Static, so all logger instances in the process take turns appending to the same file.
        /// </summary>
        private static readonly object oLock = new object();
        private Type type;

        public static IGTPLog GetLogger(Type type)
        {
            VALRELIOLogManager logger = new VALRELIOLogManager();
            logger.type = type;
            return logger;
        }

        public void WriteExceptionLog(Exception ex)
        {
            string sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            lock (oLock)
            {
                Directory.CreateDirectory(sDir);
                // Each entry is the time, the type's full name, a newline, the exception's
                // ToString text and a newline.
                File.AppendAllText(Path.Combine(sDir, "valrelio.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}{2}", DateTime.Now, type.FullName, Environment.NewLine, ex));
            }
        }
    }
}
