/*
 * Writes through XmlLogProducer to temp files and reads the Entry elements back as XML. The tests
 * check level filtering, the entry cap, and that re-initializing Logging on the same file keeps
 * earlier entries.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Norrelix.Log.Producer;
using Norrelix.Log.Producer.Common;
using Xunit;

namespace TourManager.Tests.Norrelix
{
    public class XmlLogProducerTests
    {
        private static string[] Messages(string file)
        {
            return XDocument.Load(file).Root.Elements("Entry").Select(x => x.Value).ToArray();
        }

        [Fact]
        public void WritesEntriesAtAndAboveItsLevelAndKeepsAtMostItsCap()
        {
            var file = Path.GetTempFileName();
            // Cap 2 and level Warning: info is filtered out and the warning is written. The two
            // errors then push the warning out, leaving only the last two entries.
            var producer = new XmlLogProducer(file, 2, LogEntryType.Warning, false, true, true);

            producer.LogInfo("info");
            producer.LogWarning("warning");
            producer.LogError("error 1");
            producer.LogError("error 2");

            Assert.Equal(new[] { "error 1", "error 2" }, Messages(file));
            Assert.Equal("Error", XDocument.Load(file).Root.Element("Entry").Attribute("Type").Value);
        }

        [Fact]
        public void SecondInitializeOnTheSameFileKeepsLogging()
        {
            var file = Path.GetTempFileName();
            // GetTempFileName creates an empty file; deleting it lets the first producer create
            // the log itself.
            File.Delete(file);

            Logging.Initialize(new XmlLogProducer(file, 100, LogEntryType.Debug, true, true, true));
            Logging.Log.LogInfo("first");
            Logging.Initialize(new XmlLogProducer(file, 100, LogEntryType.Debug, true, true, true));
            Logging.Log.LogInfo("second");
            Logging.Log.CloseLog();

            Assert.Equal(new[] { "first", "second" }, Messages(file));
        }
    }
}
