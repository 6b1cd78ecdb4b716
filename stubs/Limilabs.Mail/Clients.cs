// Stand-in for Limilabs Mail.dll (IMAP/POP3/SMTP clients): hands the work on to MailKit (ImapClient, Pop3Client, SmtpClient).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using Limilabs.Client.IMAP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace Limilabs.Client
{
    public class ClientSocket
    {
        private readonly MailService _client;
        internal ClientSocket(MailService client) { _client = client; }
        public bool Connected => _client.IsConnected;
        public EndPoint RemoteEndPoint { get; internal set; }
    }

    public class SslConfiguration
    {
        private readonly MailService _client;
        internal SslConfiguration(MailService client) { _client = client; }
        public SslProtocols EnabledSslProtocols { get => _client.SslProtocols; set => _client.SslProtocols = value; }
    }

    public abstract class ClientBase
    {
        internal readonly MailService _client;
        private readonly int _plainPort, _sslPort;
        private string _host;
        private int _port;

        protected ClientBase(MailService client, int plainPort, int sslPort)
        {
            _client = client;
            _plainPort = plainPort;
            _sslPort = sslPort;
            Socket = new ClientSocket(client);
            SSLConfiguration = new SslConfiguration(client);
        }

        public ClientSocket Socket { get; }
        public SslConfiguration SSLConfiguration { get; }

        public void Connect(string host) => Open(host, _plainPort, SecureSocketOptions.None);
        public void Connect(string host, int port) => Open(host, port > 0 ? port : _plainPort, SecureSocketOptions.None);
        public void ConnectSSL(string host) => Open(host, _sslPort, SecureSocketOptions.SslOnConnect);
        public void ConnectSSL(string host, int port) => Open(host, port > 0 ? port : _sslPort, SecureSocketOptions.SslOnConnect);

        // MailKit kann eine offene Verbindung nicht nachträglich absichern: neu verbinden mit STARTTLS
        public void StartTLS()
        {
            if (!_client.IsConnected) throw new InvalidOperationException("StartTLS: not connected.");
            if (_client.IsSecure) return;
            // Limilabs sends STARTTLS over the already open connection. This stub instead
            // disconnects and reconnects to the last host and port with StartTls, so the server
            // session starts over and an earlier login does not carry over.
            _client.Disconnect(true);
            Open(_host, _port, SecureSocketOptions.StartTls);
        }

        public virtual void UseBestLogin(string user, string password) => _client.Authenticate(user, password);

        public void Login(string user, string password)
        {
            _client.AuthenticationMechanisms.RemoveWhere(m => m != "LOGIN" && m != "PLAIN");
            _client.Authenticate(user, password);
        }

        public void LoginOAUTH2(string user, string accessToken) => _client.Authenticate(new SaslMechanismOAuth2(user, accessToken));

        public void Close()
        {
            _client.Disconnect(true);
            _client.Dispose();
        }

        private void Open(string host, int port, SecureSocketOptions options)
        {
            _host = host;
            _port = port;
            System.Net.Sockets.Socket socket = null;
            Exception last = null;
            foreach (IPAddress address in Dns.GetHostAddresses(host))
            {
                socket = new System.Net.Sockets.Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try { socket.Connect(address, port); break; }
                catch (SocketException ex) { last = ex; socket.Dispose(); socket = null; }
            }
            if (socket == null) throw last ?? new SocketException((int)SocketError.HostNotFound);
            try
            {
                Socket.RemoteEndPoint = (IPEndPoint)socket.RemoteEndPoint;
                _client.Connect(socket, host, port, options);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
    }
}

namespace Limilabs.Client.IMAP
{
    public class Imap : ClientBase
    {
        private IMailFolder _selected;

        public Imap() : base(new MailKit.Net.Imap.ImapClient(), 143, 993) { }

        private MailKit.Net.Imap.ImapClient Client => (MailKit.Net.Imap.ImapClient)_client;
        private IMailFolder Selected => _selected ?? throw new InvalidOperationException("No folder selected.");
        private FolderNamespace Namespace => Client.PersonalNamespaces.Count > 0 ? Client.PersonalNamespaces[0] : new FolderNamespace('/', "");
        private static UniqueId Uid(long uid) => new UniqueId((uint)uid);

        public List<FolderInfo> GetFolders()
        {
            List<IMailFolder> folders = Client.GetFolders(Namespace, false).ToList();
            if (!folders.Any(f => f.FullName.Equals(Client.Inbox.FullName, StringComparison.OrdinalIgnoreCase))) folders.Insert(0, Client.Inbox);
            List<FolderInfo> result = folders.Select(f => new FolderInfo(f)).ToList();
            foreach (FolderInfo folderInfo in result)
            {
                IMailFolder parent = folderInfo._folder.ParentFolder;
                folderInfo.Parent = parent == null || string.IsNullOrEmpty(parent.FullName) ? null : result.Find(x => x.Name == parent.FullName);
            }
            return result;
        }

        public void Select(FolderInfo folder) => Open(Client.GetFolder(folder.Name));
        public void SelectInbox() => Open(Client.Inbox);

        private void Open(IMailFolder folder)
        {
            folder.Open(FolderAccess.ReadWrite);
            _selected = folder;
        }

        public List<long> GetAll() => Selected.Search(SearchQuery.All).Select(u => (long)u.Id).ToList();
        public long? MoveByUID(long uid, string folderName) => Selected.MoveTo(Uid(uid), Client.GetFolder(folderName))?.Id;
        public long? CopyByUID(long uid, string folderName) => Selected.CopyTo(Uid(uid), Client.GetFolder(folderName))?.Id;
        public void MarkMessageSeenByUID(long uid) => Selected.AddFlags(Uid(uid), MessageFlags.Seen, true);
        public void MarkMessageUnseenByUID(long uid) => Selected.RemoveFlags(Uid(uid), MessageFlags.Seen, true);

        public void DeleteMessageByUID(long uid)
        {
            Selected.AddFlags(Uid(uid), MessageFlags.Deleted, true);
            if (Client.Capabilities.HasFlag(MailKit.Net.Imap.ImapCapabilities.UidPlus)) Selected.Expunge(new[] { Uid(uid) });
            else Selected.Expunge();
        }

        public long? UploadMessage(FolderInfo folder, IMail mail) => UploadMessage(folder.Name, mail);

        public long? UploadMessage(string folderName, IMail mail)
        {
            MimeMessage message = ((MimeMail)mail).Mime;
            IMailFolder folder = Client.GetFolder(folderName);
            UniqueId? uid = folder.Append(message, MessageFlags.Seen);
            if (uid == null && mail.MessageID != null)
            {
                // Server ohne UIDPLUS: neue UID über die Message-ID suchen
                Open(folder);
                IList<UniqueId> found = folder.Search(SearchQuery.HeaderContains("Message-ID", mail.MessageID));
                if (found.Count > 0) uid = found.Max();
            }
            return uid?.Id;
        }

        public void CreateFolder(string fullName)
        {
            (IMailFolder parent, string leaf) = Split(fullName);
            parent.Create(leaf, true);
        }

        public void RenameFolder(string oldName, string newName)
        {
            (IMailFolder parent, string leaf) = Split(newName);
            Client.GetFolder(oldName).Rename(parent, leaf);
        }

        public void DeleteFolderRecursively(string fullName) => Delete(Client.GetFolder(fullName));

        private static void Delete(IMailFolder folder)
        {
            foreach (IMailFolder sub in folder.GetSubfolders(false)) Delete(sub);
            folder.Delete();
        }

        // wie IMAP CREATE: fehlende übergeordnete Ordner werden angelegt
        private (IMailFolder, string) Split(string fullName)
        {
            int index = fullName.LastIndexOf(Namespace.DirectorySeparator);
            if (index < 0) return (Client.GetFolder(Namespace), fullName);
            string parentName = fullName.Substring(0, index);
            try { Client.GetFolder(parentName); }
            catch (FolderNotFoundException) { CreateFolder(parentName); }
            return (Client.GetFolder(parentName), fullName.Substring(index + 1));
        }
    }

    public class FolderInfo
    {
        internal readonly IMailFolder _folder;
        internal FolderInfo(IMailFolder folder) { _folder = folder; }

        public string Name => _folder.FullName;
        public string ShortName => _folder.Name;
        public char? SeparatorCharacter => _folder.DirectorySeparator == '\0' ? (char?)null : _folder.DirectorySeparator;
        public FolderInfo Parent { get; internal set; }
        internal FolderAttributes Attributes => _folder.Attributes;

        public override bool Equals(object obj) => obj is FolderInfo other && other.Name == Name;
        public override int GetHashCode() => Name.GetHashCode();
        public static bool operator ==(FolderInfo a, FolderInfo b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FolderInfo a, FolderInfo b) => !(a == b);
        public override string ToString() => Name;
    }

    public class CommonFolders
    {
        private readonly List<FolderInfo> _folders;

        public CommonFolders(List<FolderInfo> folders)
        {
            _folders = folders ?? new List<FolderInfo>();
            Inbox = _folders.Find(f => f.Name.Equals("INBOX", StringComparison.OrdinalIgnoreCase)) ?? Find(FolderAttributes.Inbox);
            Sent = Find(FolderAttributes.Sent, "sent", "sent items", "sent messages", "sent mail", "gesendet", "gesendete elemente", "gesendete objekte");
            Drafts = Find(FolderAttributes.Drafts, "drafts", "draft", "entwürfe", "entwurf");
            Trash = Find(FolderAttributes.Trash, "trash", "deleted items", "deleted messages", "papierkorb", "gelöscht", "gelöschte elemente", "gelöschte objekte");
            Spam = Find(FolderAttributes.Junk, "spam", "junk", "junk e-mail", "junk email", "junk-e-mail");
            Archive = Find(FolderAttributes.Archive, "archive", "archiv");
            AllMail = Find(FolderAttributes.All, "all mail", "alle nachrichten");
        }

        public FolderInfo Inbox { get; }
        public FolderInfo Sent { get; }
        public FolderInfo Drafts { get; }
        public FolderInfo Trash { get; }
        public FolderInfo Spam { get; }
        public FolderInfo Archive { get; }
        public FolderInfo AllMail { get; }

        private FolderInfo Find(FolderAttributes attribute, params string[] names)
            => _folders.Find(f => f.Attributes.HasFlag(attribute))
            ?? _folders.Find(f => names.Contains(f.ShortName.Trim().ToLowerInvariant()));
    }
}

namespace Limilabs.Client.POP3
{
    public class Pop3 : ClientBase
    {
        public Pop3() : base(new MailKit.Net.Pop3.Pop3Client(), 110, 995) { }

        private MailKit.Net.Pop3.Pop3Client Client => (MailKit.Net.Pop3.Pop3Client)_client;

        public List<string> GetAll() => Client.GetMessageUids().ToList();

        // wirkt beim QUIT in Close()
        public void DeleteMessageByUID(string uid) => Client.DeleteMessage(Client.GetMessageUids().IndexOf(uid));
    }
}

namespace Limilabs.Client.SMTP
{
    public enum SendMessageStatus { Accepted, PartiallyAccepted, Rejected }

    public interface ISendMessageResult
    {
        SendMessageStatus Status { get; }
    }

    internal class SendMessageResult : ISendMessageResult
    {
        public SendMessageStatus Status { get; set; }
        public string Response { get; set; }
        public List<string> Rejected { get; } = new List<string>();
        public override string ToString() => Status + ": " + Response + (Rejected.Count > 0 ? " Rejected: " + string.Join("; ", Rejected) : "");
    }

    public class Smtp : ClientBase
    {
        private class Client : SmtpClient
        {
            internal SendMessageResult Result;
            protected override void OnRecipientNotAccepted(MimeMessage message, MailboxAddress mailbox, SmtpResponse response)
                => Result.Rejected.Add(mailbox.Address + " (" + (int)response.StatusCode + " " + response.Response + ")");
        }

        public Smtp() : base(new Client(), 25, 465) { }

        public bool Connected => _client.IsConnected;

        // offene Relays bieten kein AUTH an
        public override void UseBestLogin(string user, string password)
        {
            if (((SmtpClient)_client).Capabilities.HasFlag(SmtpCapabilities.Authentication)) base.UseBestLogin(user, password);
        }

        public ISendMessageResult SendMessage(IMail mail)
        {
            MimeMail mimeMail = (MimeMail)mail;
            Client client = (Client)_client;
            SendMessageResult result = client.Result = new SendMessageResult();
            MailboxAddress sender = (mimeMail.EnvelopeFrom ?? mail.Sender ?? mail.From.FirstOrDefault())?.ToInternet() as MailboxAddress;
            IEnumerable<MailAddress> recipients = mimeMail.RcptTo.Count > 0 ? mimeMail.RcptTo.Cast<MailAddress>() : mail.To.Concat(mail.Cc).Concat(mail.Bcc);
            try
            {
                result.Response = client.Send(mimeMail.Mime, sender, recipients.SelectMany(r => r.GetMailboxes()).Select(b => (MailboxAddress)b.ToInternet()));
                result.Status = result.Rejected.Count == 0 ? SendMessageStatus.Accepted : SendMessageStatus.PartiallyAccepted;
            }
            catch (SmtpCommandException ex)
            {
                result.Status = SendMessageStatus.Rejected;
                result.Response = (int)ex.StatusCode + " " + ex.Message;
            }
            return result;
        }
    }
}
