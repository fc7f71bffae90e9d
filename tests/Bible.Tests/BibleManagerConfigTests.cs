/*
 * Writes a BibleManager Configuration with XmlSerializer to a temp file, reads it back and checks
 * what returns. The data is two selected translations and a custom book layout. The layout's first
 * item is the group "$OT" holding two books, and its second is a single book with no children. The
 * writer's serializer is built from the runtime type and the reader's from typeof(Configuration),
 * so both must agree on the same XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Component.BibleManager.Data;
using Component.BibleManager.DockPanel;
using Xunit;

namespace Bible.Tests
{
    /// <summary>
    /// Component.BibleManager.xml, written and read back the way ManagerProxy's WriteConfiguration
    /// and ReadConfiguration do it.
    /// </summary>
    public class BibleManagerConfigTests
    {
        [Fact]
        public void ConfigurationWithCustomBookLayoutSurvivesWriteAndRead()
        {
            var configuration = new Configuration();
            configuration.SelectedBibles.Add("KJV");
            configuration.SelectedBibles.Add("WEB");
            var layout = new CustomGroupInformation { GroupName = "Law and Gospels" };
            var law = new Group { GroupItemType = GroupItemType.Group, Value = "$OT" };
            law.SubItems.Add(new Group { GroupItemType = GroupItemType.BibleBook, Value = "001" });
            law.SubItems.Add(new Group { GroupItemType = GroupItemType.BibleBook, Value = "002" });
            layout.BibleManagerGroups.Add(law);
            layout.BibleManagerGroups.Add(new Group { GroupItemType = GroupItemType.BibleBook, Value = "043" });
            configuration.ExplorerConfiguration.BibleManagerGroups.Add(layout);
            configuration.ExplorerConfiguration.GroupNameToShow = "Law and Gospels";

            // A folder with a Guid in its name keeps this file apart from other runs. The finally
            // block deletes the folder and everything in it even when an assert fails.
            string folder = Path.Combine(Path.GetTempPath(), "BibleManagerConfigTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string filename = Path.Combine(folder, "Component.BibleManager.xml");
            try
            {
                // The using block closes the writer before the FileStream opens the same file for
                // reading.
                using (TextWriter writer = new StreamWriter(filename))
                {
                    new XmlSerializer(configuration.GetType()).Serialize(writer, configuration);
                }

                Configuration read;
                using (var reader = new FileStream(filename, FileMode.Open))
                {
                    read = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(reader);
                }

                Assert.Equal(new[] { "KJV", "WEB" }, read.SelectedBibles);
                Assert.Equal("Law and Gospels", read.ExplorerConfiguration.GroupNameToShow);
                // Assert.Single also shows that reading creates no extra layout.
                var readLayout = Assert.Single(read.ExplorerConfiguration.BibleManagerGroups);
                Assert.Equal("Law and Gospels", readLayout.GroupName);
                Assert.Equal(new[] { GroupItemType.Group, GroupItemType.BibleBook }, readLayout.BibleManagerGroups.Select(g => g.GroupItemType));
                Assert.Equal("$OT", readLayout.BibleManagerGroups[0].Value);
                Assert.Equal(new[] { "001", "002" }, readLayout.BibleManagerGroups[0].SubItems.Select(g => g.Value));
                Assert.All(readLayout.BibleManagerGroups[0].SubItems, g => Assert.Equal(GroupItemType.BibleBook, g.GroupItemType));
                Assert.Equal("043", readLayout.BibleManagerGroups[1].Value);
                // A book item with no children reads back with an empty SubItems list, not null,
                // because Assert.Empty would fail on null.
                Assert.Empty(readLayout.BibleManagerGroups[1].SubItems);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
