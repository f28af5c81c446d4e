/*
 * Checks that ImageCollection lists exactly the jpg, gif and png files under its Location,
 * including subfolders and upper-case extensions, and lists nothing once Location names a missing
 * folder.
 */
using System.IO;
using System.Linq;
using PhotoBook;
using Xunit;

namespace Program.Tests
{
    public class PhotoBookTests
    {
        [Fact]
        public void TheBookFolderGivesExactlyItsPictures()
        {
            string book = TestDir.New();
            Directory.CreateDirectory(Path.Combine(book, "第二章"));
            string[] pictures = { Path.Combine(book, "1.jpg"), Path.Combine(book, "2.GIF"), Path.Combine(book, "第二章", "3.png") };
            // The txt and bmp files sit beside the pictures, so the exact-match assertion fails if
            // either one is picked up.
            foreach (string file in pictures.Concat(new[] { Path.Combine(book, "说明.txt"), Path.Combine(book, "第二章", "4.bmp") }))
                File.WriteAllText(file, "");

            var collection = new ImageCollection { Location = book };
            Assert.Equal(pictures.OrderBy(p => p), collection.Images.OrderBy(p => p));

            collection.Location = Path.Combine(book, "没有");
            Assert.Empty(collection.Images);
        }
    }
}
