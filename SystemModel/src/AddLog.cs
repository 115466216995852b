/*
 * Appends a timestamped title line plus the text to Log/<yyyyMMdd>/<name>.txt under the
 * application base folder, so each day gets a new folder, and a process-wide lock wraps each
 * append.
 */
using System;
using System.IO;

namespace SystemModel.DisposeModel
{
    /// <summary>Appends dated entries to a log file per name under the application's folder.</summary>
    public class AddLog
    {
        private static readonly object fileLock = new object();

        public static void AddTxt(string text, string title, string name)
        {
            // IO and permission failures are swallowed so that they do not reach the caller; any
            // other exception still propagates.
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd"));
                Directory.CreateDirectory(folder);
                lock (fileLock)
                {
                    File.AppendAllText(Path.Combine(folder, name + ".txt"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + Environment.NewLine + text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
