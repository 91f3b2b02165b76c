/*
 * Checks the engine wrappers against the stub engine using throwaway books in the temp folder, and
 * its static helpers also serve CallClassTests. A book counts as protected when it holds
 * META-INF/encryption.xml, or, for a PDF, when its text contains /Encrypt. A licence that is given
 * is checked by its rights.start and rights.end dates.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

public class WrapperTests
{
    /// <summary>
    /// Ends far in the future so the date checks pass; renaming end to start gives a licence that
    /// has not yet started.
    /// </summary>
    public const string Future = "{\"rights\": {\"end\": \"2999-01-01T00:00:00Z\"}}";

    public static string Book(bool drm)
    {
        string path = Path.GetTempFileName();
        // GetTempFileName creates the file, and ZipFile.Open in Create mode throws on an existing
        // file, so it is deleted first.
        File.Delete(path);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            using (Stream entry = zip.CreateEntry("OEBPS/text.xhtml").Open())
                entry.Write(Encoding.ASCII.GetBytes("<p>text</p>"), 0, 11);
            if (drm)
                zip.CreateEntry("META-INF/encryption.xml");
        }
        return path;
    }

    public static string Pdf(string body)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "%PDF-1.4\n" + body + "\n%%EOF\n");
        return path;
    }

    public static string Folder()
    {
        // A random name gives each call a fresh folder, and a.txt holds the ten bytes 0 to 9 that
        // the seek test counts on.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        File.WriteAllText(Path.Combine(folder, "a.txt"), "0123456789");
        return folder;
    }

    [Fact]
    public void FolderResourceSeeksAndReads()
    {
        using (OpensFolder book = new OpensFolder())
        {
            Assert.Equal(OpensResult.success, book.open(Folder(), ""));
            using (OpensResource resource = book.getResource("a.txt"))
            {
                Assert.True(resource.isOpen());
                Assert.Equal(10u, resource.getSize());
                // From size 10: end minus 3 is 7, then current minus 2 is 5, then start plus 2 is
                // 2.
                Assert.Equal(7u, resource.seek(-3, OpensSeek.end));
                Assert.Equal(5u, resource.seek(-2, OpensSeek.cur));
                Assert.Equal(2u, resource.seek(2, OpensSeek.set));
                byte[] buffer = new byte[4];
                Assert.Equal(4, resource.read(buffer));
                Assert.Equal("2345", Encoding.ASCII.GetString(buffer));
                // Only four bytes, 6 to 9, remain, and reaching the end leaves the resource open.
                Assert.Equal(4, resource.read(new byte[8]));
                Assert.True(resource.isOpen());
            }
        }
    }

    [Fact]
    public void MissingBookOrEntryIsNotFound()
    {
        using (OpensEpub book = new OpensEpub())
        {
            Assert.Equal(OpensResult.notFound, book.open("/no/such.epub", ""));
            Assert.Equal(OpensResult.success, book.open(Book(false), ""));
            using (OpensResource resource = book.getResource("OEBPS/none.xhtml"))
            {
                Assert.False(resource.isOpen());
                Assert.Equal(OpensResult.notFound, resource.getLastError());
            }
        }
    }

    [Fact]
    public void RefusedBookServesNothing()
    {
        using (OpensEpub book = new OpensEpub())
        using (OpensPdf pdf = new OpensPdf())
        {
            Assert.Equal(OpensResult.noLicense, book.open(Book(true), ""));
            Assert.False(book.getResource("OEBPS/text.xhtml").isOpen());
            Assert.Equal(OpensResult.noLicense, pdf.open(Pdf("<< /Encrypt 5 0 R >>"), ""));
            Assert.Equal(0u, pdf.getResource().getSize());
            // The book is unprotected, yet a licence that is given still has its dates checked.
            Assert.Equal(OpensResult.licenseNotStarted, book.open(Book(false), Future.Replace("end", "start")));
        }
    }

    [Fact]
    public void DrmAndLicenseAnswerFromWhatWasOpened()
    {
        using (OpensEpub book = new OpensEpub())
        using (OpensPdf pdf = new OpensPdf())
        {
            Assert.Equal(OpensResult.success, book.open(Book(true), Future));
            Assert.True(book.isOpensDRM());
            Assert.True(book.getLicenseDoc().isOpen());
            // Reopening the same object makes the DRM and licence answers follow the new,
            // unprotected book.
            book.open(Book(false), "");
            Assert.False(book.isOpensDRM());
            Assert.False(book.getLicenseDoc().isOpen());
            Assert.Equal(OpensResult.success, pdf.open(Pdf("<< /Encrypt 5 0 R >>"), Future));
            Assert.True(pdf.isEncrypted());
            Assert.True(pdf.getResource().isOpen());
            pdf.open(Pdf(""), "");
            Assert.False(pdf.isEncrypted());
        }
    }
}
