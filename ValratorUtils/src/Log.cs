/*
 * Appends timestamped lines to one log file, whose path is set on the first write from the entry
 * assembly's file name inside Paths.GetAppFolderPath(), unless SetLogFileName gave one. The
 * exception overloads flatten an exception chain into one line and send it through WriteLine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Valrator.Utils
{
    public class Log
    {
        private static string _logFileName = null;

        public static void WriteLine(string text)
        {
            // Any failure, including resolving the path, is swallowed, so logging never throws to
            // callers.
            try
            {
                if (_logFileName == null)
                {
                    // For an entry assembly "app.exe" this yields "app.log".
                    _logFileName = Path.Combine(
                        Paths.GetAppFolderPath(),
                        Path.ChangeExtension(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location), "log"));
                }

                lock (_logFileName)
                {
                    using (StreamWriter sw = new StreamWriter(_logFileName, true))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + " " + text);
                    }
                }
            }
            catch { }
        }

        private static string GetExceptionString(Exception e)
        {
            Exception ex = e;
            string sOut = e.Message;

            // An exception "A" with inner "B" gives "A > B Stack: " followed by the outer
            // exception's trace only.
            ex = e.InnerException;
            while (ex != null)
            {
                sOut = sOut + " > " + ex.Message;
                ex = ex.InnerException;
            }

            // Put stack trace at the end
            sOut = sOut + " Stack: " + e.StackTrace;

            return sOut;
        }

        public static void WriteException(string text, Exception e)
        {
            WriteLine(text + " " + GetExceptionString(e));
        }

        public static void WriteException(Exception e)
        {
            WriteLine(GetExceptionString(e));
        }

        public static void SetLogFileName(string fileName)
        {
            _logFileName = fileName;
        }
    }
}
