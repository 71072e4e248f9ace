using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Norrelix.Log.Producer.Common;

namespace Norrelix.Log.Producer
{
    /// <summary>
    /// Writes the log as an XML file: a root element "Log" with one "Entry" element per entry.
    /// The file is only open while it is written, so several producers may use the same file one
    /// after the other.
    /// </summary>
    public class XmlLogProducer : ILogProducer
    {
        private readonly object _sync = new object();
        private readonly string _fileName;
        private readonly int _maxEntries;
        private readonly LogEntryType _minimumEntryType;
        private readonly bool _includeTimestamp;
        private readonly bool _saveAfterEachEntry;
        private readonly List<XElement> _entries = new List<XElement>();

        /// <param name="fileName">The XML file; a relative name is taken from the working folder.</param>
        /// <param name="maxEntries">The most entries the file keeps; older ones are dropped first.</param>
        /// <param name="minimumEntryType">Entries of a lower type are not written.</param>
        /// <param name="appendToExistingFile">Keeps the entries already in the file, else starts it anew.</param>
        /// <param name="includeTimestamp">Gives each entry the time it was logged.</param>
        /// <param name="saveAfterEachEntry">Writes the file after every entry, else only on <see cref="CloseLog"/>.</param>
        public XmlLogProducer(string fileName, int maxEntries, LogEntryType minimumEntryType,
            bool appendToExistingFile, bool includeTimestamp, bool saveAfterEachEntry)
        {
            _fileName = fileName;
            _maxEntries = maxEntries;
            _minimumEntryType = minimumEntryType;
            _includeTimestamp = includeTimestamp;
            _saveAfterEachEntry = saveAfterEachEntry;

            if (appendToExistingFile && File.Exists(fileName))
            {
                _entries.AddRange(XDocument.Load(fileName).Root.Elements("Entry"));
                TrimToMaxEntries();
            }
        }

        public void LogError(string message)
        {
            Write(LogEntryType.Error, message);
        }

        public void LogWarning(string message)
        {
            Write(LogEntryType.Warning, message);
        }

        public void LogInfo(string message)
        {
            Write(LogEntryType.Info, message);
        }

        public void CloseLog()
        {
            lock (_sync)
            {
                Save();
            }
        }

        private void Write(LogEntryType type, string message)
        {
            if (type < _minimumEntryType)
            {
                return;
            }

            var entry = new XElement("Entry", new XAttribute("Type", type), message);
            if (_includeTimestamp)
            {
                entry.Add(new XAttribute("Time", DateTime.Now.ToString("o")));
            }

            lock (_sync)
            {
                _entries.Add(entry);
                TrimToMaxEntries();
                if (_saveAfterEachEntry)
                {
                    Save();
                }
            }
        }

        private void TrimToMaxEntries()
        {
            if (_entries.Count > _maxEntries)
            {
                _entries.RemoveRange(0, _entries.Count - _maxEntries);
            }
        }

        private void Save()
        {
            new XDocument(new XElement("Log", _entries.Select(x => new XElement(x)))).Save(_fileName);
        }
    }
}
