/*
 * Calls the general helper functions directly with small inputs and checks the results: rewriting
 * links and addresses in HTML, shrinking images in proportion with a PNG base64 round trip,
 * finding files by several patterns, and reading contacts from key=value contact files and from
 * VCF imports. The file and contact tests each work in a new GUID-named folder under the temp path
 * and delete it at the end, so the tests do not share files.
 */
using System;
using System.Drawing;
using System.IO;
using DorsaVio.Functions;
using Xunit;

namespace DorsaVio.Tests
{
    public class FrameworkJobTests
    {
        [Fact]
        public void LinksInADisplayedEMailBecomeClickableButTagsStayAsTheyAre()
        {
            string html = "<p>Siehe https://example.org/a?b=1 und <a href=\"https://x.example/\">x</a></p>";

            // The bare URL ends at the "<" of the closing tag and gets its own anchor. The
            // existing anchor is left alone, and no anchor is built inside its href.
            string linked = HtmlParserHelper._convertUrlsToLinks(html);

            Assert.Contains("<a href=\"https://example.org/a?b=1\">https://example.org/a?b=1</a>", linked);
            Assert.Contains("<a href=\"https://x.example/\">x</a>", linked);
            Assert.DoesNotContain("href=\"<a", linked);
            // An already encoded "&amp;" must stay as it is. A raw quote in the URL is encoded as
            // "&quot;" so it cannot close the href attribute early.
            Assert.Contains("<a href=\"https://example.org/a?b=1&amp;c=&quot;d\">", HtmlParserHelper._convertUrlsToLinks("<p>https://example.org/a?b=1&amp;c=\"d</p>"));
        }

        [Fact]
        public void EMailAddressesBecomeMailToLinksOrMessagesToTheNewEMailWindow()
        {
            string html = "<td title=\"info@example.org\">Schreib an info@example.org</td>";

            // The address inside the title attribute stays untouched; only the one in the text
            // becomes a mailto link.
            Assert.Equal("<td title=\"info@example.org\">Schreib an <a href=\"mailto:info@example.org\">info@example.org</a></td>",
                HtmlParserHelper._convertEmailAddressesToMailToLinks(html));
            // With the second argument true, the link posts "mailto|address" to the hosting window
            // instead of using a mailto href.
            Assert.Contains("postMessage('mailto|info@example.org')", HtmlParserHelper._convertEmailAddressesToMailToLinks(html, true));
        }

        [Fact]
        public void AnInsertedPictureIsShrunkInItsProportionsAndSurvivesTheBase64RoundTrip()
        {
            using (Bitmap landscape = new Bitmap(400, 200))
            using (Bitmap portrait = new Bitmap(200, 400))
            using (Image shrunk = ImageFunctions._resizeImage(landscape, new Size(100, 100)))
            using (Image shrunkPortrait = ImageFunctions._resizeImage(portrait, new Size(100, 50)))
            {
                // 400x200 into a 100x100 box scales by a quarter to 100x50, which keeps the 2:1
                // ratio.
                Assert.Equal(new Size(100, 50), shrunk.Size);
                // A strict fit of 200x400 into 100x50 would give 25x50. The test instead expects
                // 50x100, the same quarter scale as in the landscape case.
                Assert.Equal(new Size(50, 100), shrunkPortrait.Size);

                // At half scale, 400x200 becomes 200x100, which is encoded at medium quality as a
                // PNG data URI.
                string base64 = ImageFunctions._imageToBase64(ImageFunctions._resizeImage(landscape, new Size(200, 100), ImageFunctions.ConversionQualitity.medium));
                Assert.StartsWith("data:image/png;base64,", base64);
                // The data-URI prefix is cut off first, because _imageFromBase64 is given only the
                // bare base64 text.
                using (Image image = ImageFunctions._imageFromBase64(base64.Substring("data:image/png;base64,".Length)))
                {
                    Assert.Equal(new Size(200, 100), image.Size);
                }
            }
        }

        [Fact]
        public void FilesOfSeveralTypesAreFoundInSubfoldersToo()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DorsaVioTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.png"), "");
            File.WriteAllText(Path.Combine(folder, "sub", "b.jpg"), "");

            // Patterns are separated by semicolons. The empty files match by name alone: one at
            // the top level and one in "sub".
            Assert.Equal(2, IO._getStringArrayFileNames(folder, SearchOption.AllDirectories, "*.png;*.jpg").Length);
            // Without recursion, only a.png is found.
            Assert.Single(IO._getStringArrayFileNames(folder, SearchOption.TopDirectoryOnly, "*.png;*.jpg"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AContactKeepsItsWholeNoteAndImportedContactsOnlyTheirOwnPhoto()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DorsaVioTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The values contain "=" themselves, so each line must be split at its first "=" only.
            File.WriteAllText(Path.Combine(folder, "anna@example.org.vcd"), "FirstName=Anna" + Environment.NewLine + "Note=1+1=2" + Environment.NewLine + "Alias=A=B" + Environment.NewLine);
            File.WriteAllText(Path.Combine(folder, "kontakte.vcf"),
                "BEGIN:VCARD\r\nVERSION:2.1\r\nN:Beispiel;Anna\r\nPHOTO;TYPE=JPEG;ENCODING=BASE64:/9j/4AAQ\r\nEND:VCARD\r\n" +
                "BEGIN:VCARD\r\nVERSION:2.1\r\nN:Muster;Bernd\r\nEND:VCARD\r\n");

            VisitCard card = new VisitCardManager()._loadVCard(Path.Combine(folder, "anna@example.org.vcd"));
            Assert.Equal("1+1=2", card.__note);
            Assert.Equal("A=B", card.__alias);

            var imported = new VisitCardManager()._loadVisitCardsFromVCF(Path.Combine(folder, "kontakte.vcf"));
            // The first card's base64 PHOTO value arrives unchanged in __imageImportStream.
            Assert.Equal("/9j/4AAQ", imported[0].__imageImportStream);
            // The second card has no PHOTO line and must not take over the first card's photo.
            Assert.True(string.IsNullOrEmpty(imported[1].__imageImportStream));
            Directory.Delete(folder, true);
        }
    }
}
