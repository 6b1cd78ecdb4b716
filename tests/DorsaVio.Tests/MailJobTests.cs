/*
 * Runs the mail storage helpers against real .eml files written into a temp folder for each test.
 * The tests cover reading a grid row from a message and from its ".ext" summary, renaming offline
 * mails to a GUID, the per-folder state file, folder settings, merging split mails, copying with a
 * state, and unpacking skin images from a cabinet. Most tests build their files from __eml, a
 * multipart message with one text part and one PDF attachment; the split test uses generated
 * bytes. The constructor creates the folder, and Dispose removes it with everything in it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DorsaVio.Functions;
using FRAMEWORK.Global;
using Limilabs.Mail;
using Xunit;

namespace DorsaVio.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty folder from the
    /// constructor and loses it again in Dispose.
    /// </summary>
    public class MailJobTests : IDisposable
    {
        // klein geschrieben: _copyMoveEMailToLocalFolder schreibt die Pfade klein
        private readonly string __folder = Path.Combine(Path.GetTempPath(), "dorsaviotests", Guid.NewGuid().ToString());

        /// <summary>
        /// The message ID, sender, receiver, subject, text and single attachment are the values the
        /// grid test reads back. The Received line is five minutes after Date, which keeps the
        /// receive time apart from the send time.
        /// </summary>
        private const string __eml =
            "Received: from mx.example.org by mail.example.net; Tue, 03 Mar 2026 10:05:00 +0000\r\n" +
            "Message-ID: <4711@example.org>\r\n" +
            "Date: Tue, 03 Mar 2026 10:00:00 +0000\r\n" +
            "From: Anna Beispiel <anna@example.org>\r\n" +
            "To: Bernd <bernd@example.net>\r\n" +
            "Subject: Angebot\r\n" +
            "MIME-Version: 1.0\r\n" +
            "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
            "--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nHallo Bernd\r\n" +
            "--b1\r\nContent-Type: application/pdf; name=\"angebot.pdf\"\r\nContent-Disposition: attachment; filename=\"angebot.pdf\"\r\nContent-Transfer-Encoding: base64\r\n\r\nJVBERi0xLjQK\r\n" +
            "--b1--\r\n";

        public MailJobTests()
        {
            Directory.CreateDirectory(__folder);
        }

        public void Dispose()
        {
            Directory.Delete(__folder, true);
        }

        [Fact]
        public void AGridRowIsReadFromTheEMailAndItsSummaryReadsBackTheSame()
        {
            string eMailFilePath = Path.Combine(__folder, "4711.eml");
            // A pipe character in the subject must survive both the .eml read and the summary
            // round trip.
            File.WriteAllText(eMailFilePath, __eml.Replace("Subject: Angebot", "Subject: Angebot | 2026"));

            EMailGridObject row = new EMailGridObject();
            // Loaded with false, true, the mail keeps its name and ID, and the call leaves a
            // ".ext" summary next to the file for the summary check below.
            Assert.True(row._loadFromEML(eMailFilePath, false, true));

            Assert.Equal("4711@example.org", row.__messageID);
            Assert.Equal("anna@example.org", row.__sender);
            Assert.Equal("Anna Beispiel", row.__senderName);
            Assert.Equal("bernd@example.net", row.__receiver);
            Assert.Equal("Angebot | 2026", row.__subject);
            Assert.Equal("Hallo Bernd", row.__text.Trim());
            Assert.Equal(1, row.__countAttachments);
            // Both times are given in UTC in the headers and expected in local time. The send time
            // matches the Date header, and the receive time matches the Received line.
            Assert.Equal(new DateTime(2026, 3, 3, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), row.__sendDate);
            Assert.Equal(new DateTime(2026, 3, 3, 10, 5, 0, DateTimeKind.Utc).ToLocalTime(), row.__receiveDate);

            EMailGridObject summary = new EMailGridObject();
            Assert.True(summary._loadFromEXT(eMailFilePath + ".ext"));
            Assert.Equal(row.__subject, summary.__subject);
            Assert.Equal(row.__sendDate, summary.__sendDate);
            Assert.Equal(row.__receiveDate, summary.__receiveDate);
            // The summary alone must give the same subject, times and size as the full .eml.
            Assert.Equal(row.__eMailSize, summary.__eMailSize);

            // A missing file yields false instead of an exception.
            Assert.False(new EMailGridObject()._loadFromEML(Path.Combine(__folder, "fehlt.eml"), false, true));
        }

        [Fact]
        public void AnOfflineEMailGetsAGuidAsMessageIdAndItsFileName()
        {
            string eMailFilePath = Path.Combine(__folder, "4711.eml");
            File.WriteAllText(eMailFilePath, __eml);

            EMailGridObject row = new EMailGridObject();
            // Loaded as offline with true, false, the mail gets a new GUID as its ID and is
            // renamed to that GUID. A summary is written beside it, and the old file name no
            // longer exists.
            row._loadFromEML(eMailFilePath, true, false);

            Assert.True(Validation._isGUID(row.__messageID));
            Assert.Equal(Path.Combine(__folder, row.__messageID + ".eml"), row.__eMailFilePath);
            Assert.True(File.Exists(row.__eMailFilePath));
            Assert.True(File.Exists(row.__eMailFilePath + ".ext"));
            Assert.False(File.Exists(eMailFilePath));
        }

        [Fact]
        public void TheStateOfAnEMailIsWrittenOncePerMailAndReadByTheGrid()
        {
            string eMailFilePath = Path.Combine(__folder, "4711.eml");
            File.WriteAllText(eMailFilePath, __eml);
            File.WriteAllText(Path.Combine(__folder, "4712.eml"), __eml);

            // A state can be set through the ".ext" path with the flag true or through the .eml
            // path; both must reach the same mail "4711".
            Assert.True(EMailStateHelper._setEmailStateInfo(eMailFilePath + ".ext", MailManager.EMailState.Read, true));
            Assert.True(EMailStateHelper._setEmailStateInfo(Path.Combine(__folder, "4712.eml"), MailManager.EMailState.Delete));
            // This overwrites the Read entry for 4711, so the later state wins. The state file
            // keeps one line per mail, which makes two lines for two mails.
            Assert.True(EMailStateHelper._setEmailStateInfo(eMailFilePath, MailManager.EMailState.UnreadExplicit));

            EMailGridObject row = new EMailGridObject();
            // The grid looks up states by folder and by file name without extension.
            Assert.Equal("UnreadExplicit", row._loadEMailState(__folder, "4711"));
            Assert.Equal("Delete", row._loadEMailState(__folder, "4712"));
            Assert.Equal(2, File.ReadAllLines(Path.Combine(__folder, "emailState.ifo")).Count(x => x.Length > 0));
        }

        [Fact]
        public void AFolderStateKeepsAllColumnsTypeAndHiddenFlag()
        {
            // The three columns, the Sent type and the hidden flag all differ from a new
            // FolderState, so each one must be written and read back for the test to pass.
            FolderState folderState = new FolderState { __hidden = true, __columnState = new[] { "subject", "sender", "date" }, __eMailFolderType = MailManager.EMailFolderType.Sent };
            // _save takes the folder and writes FolderState.ifo into it, the file that _load then
            // reads.
            Assert.True(folderState._save(__folder));

            FolderState loaded = new FolderState();
            Assert.True(loaded._load(Path.Combine(__folder, "FolderState.ifo")));
            Assert.True(loaded.__hidden);
            Assert.Equal(MailManager.EMailFolderType.Sent, loaded.__eMailFolderType);
            Assert.Equal(new[] { "subject", "sender", "date" }, loaded.__columnState);
        }

        [Fact]
        public void AReceivedSplitEMailIsMergedBackOnlyWhenAllPartsAreThere()
        {
            string splitFolder = Path.Combine(__folder, "split");
            string partsFolder = Path.Combine(__folder, "parts");
            Directory.CreateDirectory(splitFolder);
            Directory.CreateDirectory(partsFolder);
            // 2500 KB of patterned bytes split into 1 MB parts gives 1024 + 1024 + 452 KB, the
            // three parts counted below.
            byte[] original = Enumerable.Range(0, 2500 * 1024).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(partsFolder, "gross.eml"), original);

            // so wie EMailOperationHelper._splitEMailBySize die Teile verschickt
            int uid = 0;
            foreach (string partFilePath in new FilesComposer(3)._splitFileBySizeOfFiles(Path.Combine(partsFolder, "gross.eml"), partsFolder, 1, FilesComposer.SizeType.MBytes))
            {
                MailBuilder builder = new MailBuilder();
                // "#~n-3~#" marks part n of 3. The ListOwner entry is set to "gross", the name the
                // merged file is expected to get.
                builder.Subject = "#~" + (++uid) + "-3~#";
                // ein Absender, der den Ordner im Namen des Anhangs mitschickt
                builder.AddAttachment(partFilePath).FileName = (uid == 3 ? "teile/" : "") + Path.GetFileName(partFilePath);
                IMail part = builder.Create();
                part.ListOwner.Add("gross");
                part.Save(Path.Combine(splitFolder, uid + ".eml"));
            }
            Assert.Equal(3, uid);
            Assert.True(EMailOperationHelper._isSplittedEMail("#~1-3~#"));

            // A plain mail without a split subject lies among the parts. While it is there, the
            // merge returns an empty string.
            File.WriteAllText(Path.Combine(splitFolder, "4.eml"), __eml.Replace("angebot.pdf", "x").Replace("multipart/mixed", "text/plain"));
            Assert.Equal("", EMailOperationHelper._mergeSplittedEMail(splitFolder));

            File.Delete(Path.Combine(splitFolder, "4.eml"));
            // Once only the three parts remain, the merge succeeds.
            string merged = EMailOperationHelper._mergeSplittedEMail(splitFolder);

            // The merged file lands one level above the split folder, even though the third
            // attachment name carries a "teile/" prefix, and it must match the original byte for
            // byte.
            Assert.Equal(Path.Combine(__folder, "gross.eml"), merged);
            Assert.Equal(original, File.ReadAllBytes(merged));
        }

        [Fact]
        public void ACopiedEMailStaysUnmarkedInItsFolder()
        {
            string eMailFilePath = Path.Combine(__folder, "4711.eml");
            string copyFolder = Path.Combine(__folder, "kopie");
            File.WriteAllText(eMailFilePath, __eml);

            // The call copies rather than moves, so the source stays, and the target subfolder
            // does not exist beforehand.
            Assert.True(new MailManager()._copyMoveEMailToLocalFolder(eMailFilePath, Path.Combine(copyFolder, "4711.eml"), true, MailManager.EMailState.Read, false, false));
            Assert.True(File.Exists(eMailFilePath));
            // The Read state is written only to the target folder's state file. The source folder
            // gets no entry, so its lookup returns null.
            Assert.Equal("Read", new EMailGridObject()._loadEMailState(copyFolder, "4711"));
            Assert.Null(new EMailGridObject()._loadEMailState(__folder, "4711"));
        }

        [Fact]
        public void SkinImagesAreUnpackedFromTheCabinet()
        {
            File.WriteAllText(Path.Combine(__folder, "Logo.png"), "logo");
            File.WriteAllText(Path.Combine(__folder, "Menu.png"), "menu");
            // Builds images.kim from the two PNGs with an external cabinet tool and waits for the
            // tool to exit, so the archive is complete before it is read.
            Process.Start(new ProcessStartInfo("gcab", "-c images.kim Logo.png Menu.png") { WorkingDirectory = __folder, UseShellExecute = false }).WaitForExit();
            string cabFilePath = Path.Combine(__folder, "images.kim");

            // The names are sorted so the check does not depend on their order inside the archive.
            Assert.Equal(new[] { "Logo.png", "Menu.png" }, IO._getCabFiles(cabFilePath, "*.png").Select(x => x.Name).OrderBy(x => x));
            // Unpacking a single entry also creates the missing "skin" folder.
            Assert.True(IO._unpackCabFile(cabFilePath, "Menu.png", Path.Combine(__folder, "skin", "Menu.png")));
            Assert.Equal("menu", File.ReadAllText(Path.Combine(__folder, "skin", "Menu.png")));
            // Unpacking everything writes each entry under its own name into "all".
            Assert.True(IO._unpackCabFiles(cabFilePath, Path.Combine(__folder, "all")));
            Assert.Equal("logo", File.ReadAllText(Path.Combine(__folder, "all", "Logo.png")));
            // An entry that is not in the archive yields false.
            Assert.False(IO._unpackCabFile(cabFilePath, "Fehlt.png", Path.Combine(__folder, "skin", "Fehlt.png")));
        }
    }
}
