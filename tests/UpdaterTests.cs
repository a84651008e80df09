using System;
using System.IO;
using Valrator.Utils.AutoUpdate;
using Xunit;

namespace UBClient.Tests
{
    public class UpdaterTests
    {
        private static string UpdateFile(string xml)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            // A file URI lets Updater read a local file in place of a served one.
            return new Uri(file).AbsoluteUri;
        }

        [Fact]
        public void VersionIsTheOneTheFileGivesForTheApplication()
        {
            // Another application with a higher version comes first, to show that the version is
            // picked by Name.
            string url = UpdateFile("<Updates><Application Name=\"Other\" Version=\"9.0.0.0\" Url=\"http://127.0.0.1/Other.exe\"/>"
                + "<Application Name=\"UBClient\" Version=\"1.2.0.0\" Url=\"http://127.0.0.1/Setup.exe\"/></Updates>");
            Assert.Equal(new Version(1, 2, 0, 0), new Updater(url, "UBClient").Version);
        }

        [Fact]
        public void VersionIsNullWhenTheFileCantBeReadOrDoesntNameTheApplication()
        {
            // The GUID path does not exist, so the file cannot be read.
            Assert.Null(new Updater(new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).AbsoluteUri, "UBClient").Version);
            Assert.Null(new Updater(UpdateFile("<Updates><Application Name=\"Other\" Version=\"9.0.0.0\" Url=\"\"/></Updates>"), "UBClient").Version);
        }
    }
}
