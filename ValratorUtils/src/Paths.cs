using System;
using System.IO;
using System.Reflection;

namespace Valrator.Utils
{
    public static class Paths
    {
        private static string _appFolderName;

        /// <summary>
        /// Runs once, on first use of Paths, and creates the folder so later writers can assume it
        /// exists.
        /// </summary>
        static Paths()
        {
            _appFolderName = Assembly.GetEntryAssembly().Location; // Full path with appname.exe 
            _appFolderName = Path.GetDirectoryName(_appFolderName); // Gets rid of app .exe file and returns just the path        
            _appFolderName = Path.GetFileName(_appFolderName); // This is how we can get our current program folder name

            Directory.CreateDirectory(GetAppFolderPath());
        }

        public static string GetAppFolderPath()
        {
            string sOut;

            // Shared across users, named after the install folder rather than the executable.
            sOut = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            sOut = Path.Combine(sOut, _appFolderName);

            return sOut;
        }
    }
}
