using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UBClient.com.urbandictionary.api;
using Xunit;

namespace UBClient.Tests
{
    // The proxy as MainWindow uses it, against the service's stand-in on 127.0.0.1.
    public class UrbanSearchTests
    {
        private const string Key = "TEST_KEY";
        /// <summary>
        /// Starts one service per test class on first use; its listener thread is a background
        /// thread and ends with the process.
        /// </summary>
        private static readonly int _port = StartService();

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is then released for the service to
            // take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static int StartService()
        {
            int port = FreePort();
            new UrbanService.Server("127.0.0.1", port, new[] { Key }).Start();
            return port;
        }

        private static UrbanSearch Search(int port)
        {
            // The listener serves every path under the root, so "/soap" is not required.
            return new UrbanSearch { Url = "http://127.0.0.1:" + port + "/soap" };
        }

        private static T Complete<T>(Action<TaskCompletionSource<T>> start)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            start(done);
            // Bounds the wait, so a callback that never comes fails the test instead of hanging
            // it.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)));
            return done.Task.Result;
        }

        private static Definition[] Lookup(UrbanSearch search, string term)
        {
            return Complete<lookupCompletedEventArgs>(done =>
            {
                // The handler is attached before the call starts, and each Search gives a new
                // proxy, so handlers never pile up.
                search.lookupCompleted += (sender, e) => done.SetResult(e);
                search.lookupAsync(Key, term);
            }).Result;
        }

        [Fact]
        public void LookupFindsAllDefinitionsOfTheWordInOrder()
        {
            UrbanSearch search = Search(_port);
            Assert.True(search.verify_key(Key));
            // Upper case checks that the lookup ignores case.
            Definition[] definitions = Lookup(search, "PROOF");
            Assert.Equal(2, definitions.Length);
            Assert.Equal("proof", definitions[0].word);
            // Entities and newlines come back raw, which is why ConvertToFlowDocument rewrites
            // &apos; and "\n".
            Assert.Contains("<b>no</b> room for doubt &amp; doesn&apos;t", definitions[0].definition);
            Assert.Contains("\n", definitions[0].definition);
            Assert.Equal("It's not a proof until the reviewer says so.", definitions[0].example);
            Assert.Equal("qed", definitions[0].author);
            Assert.Equal("https://www.urbandictionary.com/define.php?term=proof", definitions[0].url);
            Assert.Equal("barkeep", definitions[1].author);
        }

        [Fact]
        public void LookupOfAnUnknownWordFindsNone()
        {
            Assert.Empty(Lookup(Search(_port), "no such word"));
        }

        [Fact]
        public void WrongKeyIsRefused()
        {
            Assert.False(Search(_port).verify_key("WRONG_KEY"));
        }

        [Fact]
        public void DailyAndRandomWordsComeFromTheDictionary()
        {
            UrbanSearch search = Search(_port);
            Definition daily = Complete<get_daily_definitionCompletedEventArgs>(done =>
            {
                search.get_daily_definitionCompleted += (sender, e) => done.SetResult(e);
                search.get_daily_definitionAsync(Key);
            }).Result;
            Definition random = Complete<get_random_definitionCompletedEventArgs>(done =>
            {
                search.get_random_definitionCompleted += (sender, e) => done.SetResult(e);
                search.get_random_definitionAsync(Key);
            }).Result;
            // Daily and random each give any one entry, so only membership is checked.
            string[] words = { "proof", "Proof", "lemma", "algorithm" };
            Assert.Contains(daily.word, words);
            Assert.Contains(random.word, words);
            Assert.NotNull(random.url);
        }

        [Fact]
        public void FailureOfAnUnreachableServiceComesOutOfResult()
        {
            // Nothing listens on a fresh free port. Reading Result rethrows the failure wrapped,
            // with the WebException as its inner exception.
            Exception error = Assert.ThrowsAny<Exception>(() => Lookup(Search(FreePort()), "proof"));
            Assert.IsType<WebException>(error.InnerException);
        }
    }
}
