/*
 * Saves an AppConfiguration, with a fractional Left, Maximised set and a theme, to a temporary
 * .layout file, reads it back and checks that every value survived.
 */
using System.IO;
using BibleWPF.Classes;
using Xunit;

namespace Bible.Tests
{
    public class ShellTests
    {
        [Fact]
        public void AppConfigurationSavedAndReadBack()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".layout");
            new AppConfiguration { Top = 10, Left = 20.5, Height = 600, Width = 900, Maximised = true, ApplicaitonTheme = AppThemeType.Black }
                .SaveConfiguration(file);
            AppConfiguration read = AppConfiguration.ReadConfiguration(file);
            // The file is deleted before the asserts, so a failure does not leave it behind.
            File.Delete(file);

            Assert.Equal(new[] { 10, 20.5, 600, 900 }, new[] { read.Top, read.Left, read.Height, read.Width });
            Assert.True(read.Maximised);
            Assert.Equal(AppThemeType.Black, read.ApplicaitonTheme);
        }
    }
}
