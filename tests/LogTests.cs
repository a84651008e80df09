using System;
using System.IO;
using Valrator.Utils;
using Xunit;

namespace UBClient.Tests
{
    public class LogTests
    {
        [Fact]
        public void LinesAreAppendedWithTimestampToTheNamedFile()
        {
            string file = Path.GetTempFileName();
            // Log's file name is static. xUnit does not run tests of one class in parallel by
            // default, so each test sets the name again.
            Log.SetLogFileName(file);
            Log.WriteLine("first");
            Log.WriteLine("second");
            string[] lines = File.ReadAllLines(file);
            // Each line is a timestamp followed by the text. " first" is 6 characters, so removing
            // them must leave a parseable date.
            Assert.Contains(lines, l => l.EndsWith(" first") && DateTime.TryParse(l.Substring(0, l.Length - 6), out DateTime _));
            Assert.True(Array.FindIndex(lines, l => l.EndsWith(" first")) < Array.FindIndex(lines, l => l.EndsWith(" second")));
        }

        [Fact]
        public void ExceptionIsOneLineOfTextMessagesAndOuterStack()
        {
            string file = Path.GetTempFileName();
            Log.SetLogFileName(file);
            Exception error;
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("middle", new Exception("inner")));
            }
            catch (Exception e)
            {
                error = e;
            }
            Log.WriteException("Failed:", error);
            // Messages run from outer to inner, joined by " > ", followed by the outer exception's
            // stack trace and a newline.
            Assert.Contains(" Failed: outer > middle > inner Stack: " + error.StackTrace + Environment.NewLine, File.ReadAllText(file));
        }

        [Fact]
        public void FailedWriteDoesNotThrow()
        {
            // The GUID folder is never created, so every write fails. The test passes if neither
            // call throws.
            Log.SetLogFileName(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "missing", "x.log"));
            Log.WriteLine("lost");
            Log.WriteException(new Exception("lost"));
        }
    }

    public class PathsTests
    {
        [Fact]
        public void AppFolderIsUnderCommonApplicationDataNamedAfterEntryFolderAndExists()
        {
            // Paths reads the entry assembly, which the test host lacks: this assembly's Main
            // becomes it in a domain of its own.
            AppDomain domain = AppDomain.CreateDomain("Paths", null, AppDomain.CurrentDomain.SetupInformation);
            domain.ExecuteAssembly(typeof(PathsTests).Assembly.Location);
            string folder = (string)domain.GetData("AppFolderPath");
            AppDomain.Unload(domain);
            // This is the name of the folder holding this assembly, not its full path.
            string entryFolder = Path.GetFileName(Path.GetDirectoryName(typeof(PathsTests).Assembly.Location));
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), entryFolder), folder);
            Assert.True(Directory.Exists(folder));
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            // Runs only inside the domain created by the test, where this assembly is the entry
            // assembly.
            AppDomain.CurrentDomain.SetData("AppFolderPath", Paths.GetAppFolderPath());
        }
    }
}
