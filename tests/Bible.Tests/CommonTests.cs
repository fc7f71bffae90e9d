/*
 * Checks three helpers in Bible.Common. The shared settings bucket raises change events, XML
 * serialization round-trips a list through a file, and the INI parser splits a file into sections
 * of keys and values. Each test creates its own temporary file and deletes it before its asserts.
 */
using System.Collections.Generic;
using System.IO;
using Bible.Common;
using Bible.Common.Data;
using Bible.Common.XML;
using Xunit;

namespace Bible.Tests
{
    public class CommonTests
    {
        [Fact]
        public void SettingsBucketAnnouncesAddAndChange()
        {
            // Each event is recorded as "key:action", so the assert checks both the order and the
            // kind of the notifications.
            var seen = new List<string>();
            SettingsBucketChangedHandler handler = (s, e) => seen.Add(e.Key + ":" + e.ActionType);
            SettingsBucket.DataBucket.SettingsBucketChanged += handler;
            SettingsBucket.DataBucket.Add("TestKey", 1);
            SettingsBucket.DataBucket["TestKey"] = 2;
            // DataBucket is static and shared, so the handler is detached before the assert, and a
            // failure here cannot leave it attached for later tests.
            SettingsBucket.DataBucket.SettingsBucketChanged -= handler;
            Assert.Equal(new[] { "TestKey:add", "TestKey:change" }, seen);
        }

        [Fact]
        public void SerializationRoundTrip()
        {
            string file = Path.GetTempFileName();
            Serialization.XmlSerialize(new List<string> { "a", "b" }, file);
            Assert.Equal(new[] { "a", "b" }, Serialization.XmlDeserialize<List<string>>(file));
            File.Delete(file);
            // Once the file is gone, reading fails with FileNotFoundException rather than
            // returning null or an empty list.
            Assert.Throws<FileNotFoundException>(() => Serialization.XmlDeserialize<List<string>>(file));
        }

        [Fact]
        public void IniFileParserReadsSections()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "[SUBROOT]\nTITLE=Some book\n; note\n[CHAPTERS]\n1=ch01.txt\n2 = ch02.txt\n");
            // The file is deleted right after construction, so the parser must read everything in
            // its constructor.
            var parser = new IniFileParser(file);
            File.Delete(file);
            Assert.Equal("Some book", parser.GetSectionKeysAndValues("SUBROOT")["TITLE"]);
            // Spaces around '=' are trimmed, so "2 = ch02.txt" gives key "2" and value "ch02.txt";
            // the ';' line is skipped.
            Assert.Equal("ch02.txt", parser.GetSectionKeysAndValues("CHAPTERS")["2"]);
            // A section that is absent gives null, not an empty dictionary.
            Assert.Null(parser.GetSectionKeysAndValues("NAMES"));
        }
    }
}
