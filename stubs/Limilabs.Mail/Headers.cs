// Stand-in for Limilabs Mail.dll (addresses, header values, MIME parts): hands the work on to MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Limilabs.Mail.Headers;
using MimeKit;
using MimeKit.Utils;

namespace Limilabs.Mail.Headers
{
    public enum HeaderRenderMode { Display, Readable }
    public enum MimeImportance { Low, Normal, High }
    public enum MimePriority { NonUrgent, Normal, Urgent }
    public enum MimeSensitivity { Personal, Private, CompanyConfidential }
    public enum MimeEncoding { SevenBit, EightBit, Binary, Base64, QuotedPrintable }

    public abstract class MailAddress
    {
        public string Name { get; protected set; }
        public abstract IList<MailBox> GetMailboxes();
        /// <summary>
        /// The mode argument is ignored here and both modes give MimeKit's ToString output, whereas
        /// the library chooses the rendering by mode.
        /// </summary>
        public string Render(HeaderRenderMode mode) => ToInternet().ToString();
        public override string ToString() => ToInternet().ToString();
        internal abstract InternetAddress ToInternet();

        internal static MailAddress From(InternetAddress address) => address is GroupAddress group
            ? new MailGroup(group.Name, group.Members.Mailboxes.Select(b => new MailBox(b.Address, b.Name)))
            : (MailAddress)MailBox.From((MailboxAddress)address);
    }

    public class MailBox : MailAddress
    {
        public MailBox(string address) : this(address, null) { }
        public MailBox(string address, string name) { Address = address; Name = name; }

        public string Address { get; }
        public string LocalPart => Address != null && Address.LastIndexOf('@') > 0 ? Address.Substring(0, Address.LastIndexOf('@')) : Address;
        public override IList<MailBox> GetMailboxes() => new List<MailBox> { this };
        internal override InternetAddress ToInternet() => new MailboxAddress(Name, Address);
        internal static MailBox From(MailboxAddress box) => box == null ? null : new MailBox(box.Address, string.IsNullOrEmpty(box.Name) ? null : box.Name);
    }

    public class MailGroup : MailAddress
    {
        private readonly List<MailBox> _members;
        public MailGroup(string name, IEnumerable<MailBox> members) { Name = name; _members = members.ToList(); }
        public override IList<MailBox> GetMailboxes() => _members;
        internal override InternetAddress ToInternet() => new GroupAddress(Name, _members.Select(b => b.ToInternet()));
    }

    public class ReceivedHeader
    {
        internal ReceivedHeader(string value)
        {
            int index = value.LastIndexOf(';');
            if (index >= 0 && DateUtils.TryParse(value.Substring(index + 1).Trim(), out DateTimeOffset date)) Date = date.LocalDateTime;
        }

        public DateTime? Date { get; }
    }

    public sealed class ContentType
    {
        public static readonly ContentType TextHtml = new ContentType("text", "html");

        internal ContentType(string type, string subtype) { Type = type; SubType = subtype; }
        public string Type { get; }
        public string SubType { get; }
        public override string ToString() => Type + "/" + SubType;
    }

    public class LoadHtmlConfiguration
    {
        public bool ConvertDataUris { get; set; }
        public bool ConvertLocalPaths { get; set; }
        public string RootFolder { get; set; }
    }

    internal static class HeaderValues
    {
        // Message-ID, In-Reply-To: roh schreiben, damit auch GUIDs und Zahlen ohne '@' gehen
        internal static string GetId(HeaderList headers, HeaderId id)
        {
            string value = headers[id];
            return value == null ? null : value.Trim().Trim('<', '>').Trim();
        }

        internal static void SetId(HeaderList headers, HeaderId id, string value)
        {
            if (value == null) headers.RemoveAll(id);
            else headers[id] = "<" + value.Trim().Trim('<', '>') + ">";
        }

        internal static T? GetEnum<T>(HeaderList headers, string field) where T : struct
            => Enum.TryParse(headers[field]?.Replace("-", "").Trim(), true, out T value) ? value : (T?)null;

        internal static void SetEnum<T>(HeaderList headers, string field, T? value, bool lower) where T : struct
        {
            headers.RemoveAll(field);
            if (value == null) return;
            string text = Regex.Replace(value.ToString(), "(?<=.)([A-Z])", "-$1");
            headers.Add(field, lower ? text.ToLowerInvariant() : text);
        }

        internal static List<MailBox> GetBoxes(HeaderList headers, string field)
            => headers.Where(h => h.Field.Equals(field, StringComparison.OrdinalIgnoreCase))
                .SelectMany(h => InternetAddressList.TryParse(h.Value, out InternetAddressList list) ? list.Mailboxes : Enumerable.Empty<MailboxAddress>())
                .Select(MailBox.From).ToList();

        internal static void SetBoxes(HeaderList headers, string field, IEnumerable<MailBox> boxes)
        {
            if (boxes != null && boxes.Any()) headers.Add(field, string.Join(", ", boxes.Select(b => b.ToInternet().ToString())));
        }
    }
}

namespace Limilabs.Mail.MIME
{
    public class MimeData
    {
        internal readonly MimeEntity _entity;
        internal MimeData(MimeEntity entity) { _entity = entity; }

        // FileName setzt nur den Namen, keine Content-Disposition: so wird der HTML-Teil kein Anhang
        public string FileName
        {
            get => _entity.ContentDisposition?.FileName ?? _entity.ContentType.Name;
            set
            {
                _entity.ContentType.Name = value;
                if (_entity.ContentDisposition != null) _entity.ContentDisposition.FileName = value;
            }
        }

        public bool HasFileName => !string.IsNullOrEmpty(FileName);

        public string SafeFileName
            => HasFileName ? new string(FileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c) && c != '\\' && c != '/' && c != ':').ToArray()) : null;

        public string ContentId
        {
            get => HeaderValues.GetId(_entity.Headers, HeaderId.ContentId);
            set => HeaderValues.SetId(_entity.Headers, HeaderId.ContentId, value);
        }

        public MimeEncoding ContentTransferEncoding
        {
            get => Enum.TryParse(((MimePart)_entity).ContentTransferEncoding.ToString(), out MimeEncoding e) ? e : MimeEncoding.SevenBit;
            set => ((MimePart)_entity).ContentTransferEncoding = (ContentEncoding)Enum.Parse(typeof(ContentEncoding), value.ToString());
        }

        public Headers.ContentType ContentType
        {
            get => new Headers.ContentType(_entity.ContentType.MediaType, _entity.ContentType.MediaSubtype);
            set
            {
                _entity.ContentType.MediaType = value.Type;
                _entity.ContentType.MediaSubtype = value.SubType;
            }
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                if (_entity is MessagePart message) message.Message.WriteTo(stream);
                else ((MimePart)_entity).Content?.DecodeTo(stream);
            }
        }
    }
}
