/*
 * Checks that ZipHelper.Zip packs only config.ini and info.exe from a folder, leaving other files
 * out. It also checks that UnZip restores them under a folder named after the source.
 */
using System.IO;
using System.Linq;
using DataClass;
using Xunit;

namespace Program.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void ZipOfAFolderPacksOnlyConfigAndDatabaseAndUnZipsBack()
        {
            string dir = TestDir.New();
            string src = Path.Combine(dir, "data");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "config.ini"), "[a]\nb=1");
            File.WriteAllText(Path.Combine(src, "info.exe"), "database");
            // other.txt is the file that must not appear after the round trip.
            File.WriteAllText(Path.Combine(src, "other.txt"), "left out");
            string zip = Path.Combine(dir, "data.zip");

            Assert.True(ZipHelper.Zip(src, zip));
            string outDir = Path.Combine(dir, "out");
            ZipHelper.UnZip(zip, outDir);

            Assert.Equal(new[] { "config.ini", "info.exe" }, Directory.GetFiles(Path.Combine(outDir, "data")).Select(Path.GetFileName).OrderBy(n => n));
            // The content is checked too, so an empty entry with the right name would not pass.
            Assert.Equal("database", File.ReadAllText(Path.Combine(outDir, "data", "info.exe")));
        }
    }
}
