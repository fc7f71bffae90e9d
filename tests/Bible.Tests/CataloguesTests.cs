/*
 * Writes the images and multimedia catalogues with Serialization.XmlSerialize and reads them back
 * with XmlDeserialize. The checks cover nested Group and SourceFile items, which must come back as
 * their own types with their names, item types, descriptions and file locations. Each test
 * instance makes a temp folder named by a Guid for the catalogue file, and Dispose deletes the
 * folder with its contents.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Bible.Common.XML;
using Xunit;
using Images = Component.Images.Objects;
using Multimedia = Component.Multimedia.Objects;

namespace Bible.Tests
{
    /// <summary>
    /// The images (018) and multimedia (020) catalogues: a folder's groups and files in a
    /// SourceFileLocation, saved to its Location with Serialization.XmlSerialize as the panel's
    /// SaveConfiguration does, and read back with XmlDeserialize&lt;Collection&lt;BaseFileItem&gt;&gt;
    /// as the panel's folder scan does. The scan and the tree live in the WPF panels and are not run.
    /// </summary>
    public class CataloguesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own folder through the
        /// constructor and shares no file with other tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public CataloguesTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ImagesCatalogueKeepsNestedGroupsAndFiles()
        {
            // As the scan builds it for Images\Maps\Old: group chain Maps > Old holding the files.
            Images.SourceFileLocation saved = new Images.SourceFileLocation { Location = Path.Combine(_folder, "Default.mgmp") };
            Images.Group maps = new Images.Group { ItemType = Images.ItemType.Folder, Name = "Maps" };
            Images.Group old = new Images.Group { ItemType = Images.ItemType.Folder, Name = "Old" };
            maps.ChildGroups.Add(old);
            // Files sit in a group's ChildGroups next to subgroups, so one collection holds both
            // kinds of BaseFileItem. FileLocation is a relative path with backslashes and must
            // come back unchanged.
            old.ChildGroups.Add(new Images.SourceFile { ItemType = Images.ItemType.Drawing, Name = "Jerusalem", Description = "Jerusalem", FileLocation = @"Images\Maps\Old\Old000001.jpg" });
            old.ChildGroups.Add(new Images.SourceFile { ItemType = Images.ItemType.Map, Name = "Exodus", Description = "Route", FileLocation = @"Images\Maps\Old\Old000002.png" });
            saved.LocalImagesGroups.Add(maps);

            Serialization.XmlSerialize(saved.LocalImagesGroups, saved.Location);
            Images.SourceFileLocation read = new Images.SourceFileLocation { Location = saved.Location };
            // Reading through Collection<BaseFileItem> has to give back each item as Group or
            // SourceFile, which Assert.IsType checks below.
            read.LocalImagesGroups = Serialization.XmlDeserialize<Collection<Images.BaseFileItem>>(read.Location);

            Images.Group readMaps = Assert.IsType<Images.Group>(Assert.Single(read.LocalImagesGroups));
            Assert.Equal("Maps", readMaps.Name);
            Images.Group readOld = Assert.IsType<Images.Group>(Assert.Single(readMaps.ChildGroups));
            Assert.Equal(Images.ItemType.Folder, readOld.ItemType);
            // Cast throws if a child is not a SourceFile, so it checks the item type too. The name
            // comparison also checks that the file order is kept.
            Images.SourceFile[] files = readOld.ChildGroups.Cast<Images.SourceFile>().ToArray();
            Assert.Equal(new[] { "Jerusalem", "Exodus" }, files.Select(f => f.Name));
            Assert.Equal(new[] { Images.ItemType.Drawing, Images.ItemType.Map }, files.Select(f => f.ItemType));
            Assert.Equal(@"Images\Maps\Old\Old000002.png", files[1].FileLocation);
            Assert.Equal("Route", files[1].Description);
        }

        [Fact]
        public void MultimediaCatalogueKeepsGroupsAndTracks()
        {
            // Same round trip with one level: the group Psalms holds one Music track. The
            // collection read back is checked directly instead of being assigned to a
            // SourceFileLocation.
            Multimedia.SourceFileLocation saved = new Multimedia.SourceFileLocation { Location = Path.Combine(_folder, "Default.mdia") };
            Multimedia.Group psalms = new Multimedia.Group { ItemType = Multimedia.ItemType.Folder, Name = "Psalms" };
            psalms.ChildGroups.Add(new Multimedia.SourceFile { ItemType = Multimedia.ItemType.Music, Name = "Psalm 23", Description = "Psalm 23", FileLocation = @"Multimedia\Psalms\Psalms000001.mp3" });
            saved.LocalMultimediaGroups.Add(psalms);

            Serialization.XmlSerialize(saved.LocalMultimediaGroups, saved.Location);
            Collection<Multimedia.BaseFileItem> read = Serialization.XmlDeserialize<Collection<Multimedia.BaseFileItem>>(saved.Location);

            Multimedia.Group readPsalms = Assert.IsType<Multimedia.Group>(Assert.Single(read));
            Assert.Equal("Psalms", readPsalms.Name);
            Multimedia.SourceFile track = Assert.IsType<Multimedia.SourceFile>(Assert.Single(readPsalms.ChildGroups));
            Assert.Equal(Multimedia.ItemType.Music, track.ItemType);
            Assert.Equal("Psalm 23", track.Name);
            Assert.Equal(@"Multimedia\Psalms\Psalms000001.mp3", track.FileLocation);
        }
    }
}
