// Stand-in for Limilabs Mail.dll (IMail, MailBuilder, ReadReceiptBuilder): hands the work on to MimeKit (MimeMessage and its parts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.DispositionNotification;
using Limilabs.Mail.MIME;
using MimeKit;
using MimeKit.Text;
using MimeKit.Utils;

namespace Limilabs.Mail
{
    public interface IMail
    {
        string MessageID { get; set; }
        DateTime? Date { get; set; }
        IList<ReceivedHeader> Received { get; }
        IList<MailBox> From { get; }
        IList<MailAddress> To { get; }
        IList<MailAddress> Cc { get; }
        IList<MailAddress> Bcc { get; }
        IList<MailAddress> ReplyTo { get; }
        MailBox Sender { get; }
        IList<ReadReceipt> ReadReceipts { get; }
        string Subject { get; }
        string Text { get; }
        string Html { get; }
        MimeData HtmlData { get; }
        IList<MimeData> Attachments { get; }
        IList<MimeData> Visuals { get; }
        IList<MimeData> NonVisuals { get; }
        IList<MailBox> NotificationTo { get; }
        IList<MailBox> ReturnReceiptTo { get; }
        HeaderList Headers { get; }
        IList<string> ListOwner { get; }
        MailBox EnvelopeFrom { get; }
        IList<MailBox> EnvelopeTo { get; }
        IList<MailBox> RcptTo { get; }
        MimeImportance? Importance { get; }
        MimePriority? Priority { get; }
        MimeSensitivity? Sensitivity { get; }
        string InReplyTo { get; }
        long EstimateTransportSize();
        void Save(string path);
    }

    internal class MimeMail : IMail
    {
        private enum Role { Body, Alternative, Related, Mixed }

        private readonly MimeMessage _message;
        private readonly List<MimeEntity> _parts = new List<MimeEntity>(), _visuals = new List<MimeEntity>();
        private TextPart _html, _text;

        internal MimeMail(MimeMessage message)
        {
            _message = message;
            string listOwner = message.Headers["List-Owner"];
            if (listOwner != null)
            {
                ListOwner = Regex.Matches(listOwner, "<([^>]*)>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
                if (ListOwner.Count == 0) ListOwner.Add(listOwner.Trim());
            }
            EnvelopeFrom = HeaderValues.GetBoxes(message.Headers, "Return-Path").FirstOrDefault();
            EnvelopeTo = HeaderValues.GetBoxes(message.Headers, "Envelope-To");
            Analyse(message.Body, Role.Body);
        }

        // Körper (text/html, text/plain), eingebettete Bilder (multipart/related) und Anhänge trennen
        private void Analyse(MimeEntity entity, Role role)
        {
            bool body = role == Role.Body || role == Role.Alternative;
            if (entity is Multipart multipart)
            {
                MimeEntity root = (multipart as MultipartRelated)?.Root;
                for (int i = 0; i < multipart.Count; i++)
                {
                    if (multipart is MultipartAlternative) Analyse(multipart[i], body ? Role.Alternative : role);
                    else if (root != null) Analyse(multipart[i], multipart[i] == root ? role : Role.Related);
                    else Analyse(multipart[i], i == 0 && body ? role : Role.Mixed);
                }
                return;
            }
            bool attachment = entity?.ContentDisposition?.IsAttachment == true;
            if (entity == null || entity is MessageDispositionNotification) return;
            if (!attachment && body)
            {
                if (entity is TextPart html && html.IsHtml) { _html = _html ?? html; return; }
                if (entity is TextPart text && text.IsPlain) { _text = _text ?? text; return; }
                if (role == Role.Alternative) return;
            }
            _parts.Add(entity);
            if (role == Role.Related && !attachment) _visuals.Add(entity);
        }

        internal MimeMessage Mime
        {
            get
            {
                _message.Headers.RemoveAll("List-Owner");
                if (ListOwner.Count > 0) _message.Headers.Add("List-Owner", string.Join(", ", ListOwner.Select(o => "<" + o + ">")));
                return _message;
            }
        }

        public string MessageID
        {
            get => HeaderValues.GetId(_message.Headers, HeaderId.MessageId);
            set => HeaderValues.SetId(_message.Headers, HeaderId.MessageId, value);
        }

        public DateTime? Date
        {
            get => DateUtils.TryParse(_message.Headers[HeaderId.Date] ?? "", out DateTimeOffset date) ? date.LocalDateTime : (DateTime?)null;
            set
            {
                if (value == null) _message.Headers.RemoveAll(HeaderId.Date);
                else _message.Date = new DateTimeOffset(value.Value);
            }
        }

        public IList<ReceivedHeader> Received => _message.Headers.Where(h => h.Id == HeaderId.Received).Select(h => new ReceivedHeader(h.Value)).ToList();
        public IList<MailBox> From => _message.From.Mailboxes.Select(MailBox.From).ToList();
        public IList<MailAddress> To => _message.To.Select(MailAddress.From).ToList();
        public IList<MailAddress> Cc => _message.Cc.Select(MailAddress.From).ToList();
        public IList<MailAddress> Bcc => _message.Bcc.Select(MailAddress.From).ToList();
        public IList<MailAddress> ReplyTo => _message.ReplyTo.Select(MailAddress.From).ToList();
        public MailBox Sender => MailBox.From(_message.Sender);
        public IList<ReadReceipt> ReadReceipts => _message.BodyParts.OfType<MessageDispositionNotification>().Select(n => new ReadReceipt(n)).ToList();
        public string Subject => _message.Subject;
        public string Text => _text?.Text ?? (_html == null ? null : HtmlToText(_html.Text));
        public string Html => _html?.Text;
        public MimeData HtmlData => _html == null ? null : new MimeData(_html);
        public IList<MimeData> Attachments => _parts.Select(p => new MimeData(p)).ToList();
        public IList<MimeData> Visuals => _visuals.Select(p => new MimeData(p)).ToList();
        public IList<MimeData> NonVisuals => _parts.Except(_visuals).Select(p => new MimeData(p)).ToList();
        public IList<MailBox> NotificationTo => HeaderValues.GetBoxes(_message.Headers, "Disposition-Notification-To");
        public IList<MailBox> ReturnReceiptTo => HeaderValues.GetBoxes(_message.Headers, "Return-Receipt-To");
        public HeaderList Headers => _message.Headers;
        public IList<string> ListOwner { get; } = new List<string>();
        public MailBox EnvelopeFrom { get; internal set; }
        public IList<MailBox> EnvelopeTo { get; internal set; }
        public IList<MailBox> RcptTo { get; internal set; } = new List<MailBox>();
        public MimeImportance? Importance => HeaderValues.GetEnum<MimeImportance>(_message.Headers, "Importance");
        public MimePriority? Priority => HeaderValues.GetEnum<MimePriority>(_message.Headers, "Priority");
        public MimeSensitivity? Sensitivity => HeaderValues.GetEnum<MimeSensitivity>(_message.Headers, "Sensitivity");
        public string InReplyTo => HeaderValues.GetId(_message.Headers, HeaderId.InReplyTo);

        public long EstimateTransportSize()
        {
            using (MimeKit.IO.MeasuringStream stream = new MimeKit.IO.MeasuringStream())
            {
                Mime.WriteTo(stream);
                return stream.Length;
            }
        }

        public void Save(string path) => Mime.WriteTo(path);

        private static string HtmlToText(string html)
        {
            StringBuilder text = new StringBuilder();
            HtmlTokenizer tokenizer = new HtmlTokenizer(new StringReader(html));
            bool skip = false;
            while (tokenizer.ReadNextToken(out HtmlToken token))
            {
                if (token is HtmlTagToken tag)
                {
                    if (tag.Id == HtmlTagId.Script || tag.Id == HtmlTagId.Style || tag.Id == HtmlTagId.Head) skip = !tag.IsEndTag;
                    else if (tag.Id == HtmlTagId.Br || tag.Id == HtmlTagId.P || tag.Id == HtmlTagId.Div || tag.Id == HtmlTagId.TR || tag.Id == HtmlTagId.LI) text.AppendLine();
                }
                else if (token is HtmlDataToken data && !skip) text.Append(Regex.Replace(data.Data, @"\s+", " "));
            }
            return Regex.Replace(text.ToString(), @"[ \t]*(\r?\n)[ \t]*", "$1").Trim();
        }
    }

    public class MailBuilder
    {
        private readonly List<MimeEntity> _attachments = new List<MimeEntity>(), _visuals = new List<MimeEntity>(), _alternatives = new List<MimeEntity>();
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private bool _readReceipt;

        public IList<MailAddress> To { get; } = new List<MailAddress>();
        public IList<MailAddress> Cc { get; } = new List<MailAddress>();
        public IList<MailAddress> Bcc { get; } = new List<MailAddress>();
        public IList<MailAddress> ReplyTo { get; } = new List<MailAddress>();
        public IList<MailBox> From { get; } = new List<MailBox>();
        public IList<MailBox> NotificationTo { get; } = new List<MailBox>();
        public IList<MailBox> ReturnReceiptTo { get; } = new List<MailBox>();
        public MailBox Sender { get; set; }
        public string Subject { get; set; }
        public DateTime? Date { get; set; }
        public string MessageID { get; set; }
        public string InReplyTo { get; set; }
        public string Html { get; set; }
        public MimeImportance? Importance { get; set; }
        public MimePriority? Priority { get; set; }
        public MimeSensitivity? Sensitivity { get; set; }
        public MailBox EnvelopeFrom { get; set; }
        public IList<MailBox> EnvelopeTo { get; set; } = new List<MailBox>();
        public IList<MailBox> RcptTo { get; set; } = new List<MailBox>();

        public IMail CreateFromEml(byte[] eml) => new MimeMail(MimeMessage.Load(new MemoryStream(eml)));
        public IMail CreateFromEmlFile(string path) => new MimeMail(MimeMessage.Load(path));

        public void RequestReadReceipt() => _readReceipt = true;
        public void PriorityHigh() => Priority = MimePriority.Urgent;
        public void AddCustomHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value));

        public MimeData AddAttachment(string path)
        {
            MimePart part = NewPart(MimeTypes.GetMimeType(path), File.ReadAllBytes(path), ContentDisposition.Attachment, Path.GetFileName(path));
            _attachments.Add(part);
            return new MimeData(part);
        }

        public MimeData AddAttachment(MimeData data)
        {
            if (!_attachments.Contains(data._entity) && !_visuals.Contains(data._entity)) _attachments.Add(data._entity);
            return data;
        }

        public MimeData AddVisual(byte[] data) => AddVisual(new MimeData(NewVisual(Sniff(data), data, null)));

        // ein Teil, der schon als Anhang kam, wird zum eingebetteten Bild
        public MimeData AddVisual(MimeData data)
        {
            _attachments.Remove(data._entity);
            if (!_visuals.Contains(data._entity)) _visuals.Add(data._entity);
            return data;
        }

        public MimeData AddAlternative(byte[] data)
        {
            MimePart part = NewPart("application/octet-stream", data, null, null);
            _alternatives.Add(part);
            return new MimeData(part);
        }

        public void LoadHtml(string html, LoadHtmlConfiguration configuration)
        {
            Dictionary<string, string> contentIds = new Dictionary<string, string>();
            Html = Regex.Replace(html ?? "", @"(\bsrc\s*=\s*)([""'])(.*?)\2", match =>
            {
                string source = match.Groups[3].Value;
                try
                {
                    if (!contentIds.TryGetValue(source, out string contentId))
                    {
                        MimePart part = LoadResource(source, configuration);
                        if (part == null) return match.Value;
                        contentIds[source] = contentId = HeaderValues.GetId(part.Headers, HeaderId.ContentId);
                    }
                    return match.Groups[1].Value + match.Groups[2].Value + "cid:" + contentId + match.Groups[2].Value;
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IOException)
                {
                    return match.Value;
                }
            }, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private MimePart LoadResource(string source, LoadHtmlConfiguration configuration)
        {
            Match data = Regex.Match(source, @"^\s*data:([^;,]*)((?:;[^;,]*)*),(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (data.Success)
            {
                if (!configuration.ConvertDataUris) return null;
                byte[] bytes = data.Groups[2].Value.IndexOf(";base64", StringComparison.OrdinalIgnoreCase) >= 0
                    ? Convert.FromBase64String(Regex.Replace(data.Groups[3].Value, @"\s", ""))
                    : Encoding.UTF8.GetBytes(Uri.UnescapeDataString(data.Groups[3].Value));
                return NewVisual(data.Groups[1].Value.Length > 0 ? data.Groups[1].Value : "text/plain", bytes, null);
            }
            if (!configuration.ConvertLocalPaths || Regex.IsMatch(source, @"^\s*([a-z][a-z0-9+.-]+:(?!\\)|//)", RegexOptions.IgnoreCase) && !source.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
            string path = source.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(source).LocalPath : Uri.UnescapeDataString(source);
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return null;
            if (!Path.IsPathRooted(path)) path = Path.Combine(configuration.RootFolder ?? ".", path);
            return File.Exists(path) ? NewVisual(MimeTypes.GetMimeType(path), File.ReadAllBytes(path), Path.GetFileName(path)) : null;
        }

        private MimePart NewVisual(string mimeType, byte[] data, string fileName)
        {
            MimePart part = NewPart(mimeType, data, ContentDisposition.Inline, fileName);
            HeaderValues.SetId(part.Headers, HeaderId.ContentId, MimeUtils.GenerateMessageId());
            _visuals.Add(part);
            return part;
        }

        private static MimePart NewPart(string mimeType, byte[] data, string disposition, string fileName)
        {
            MimePart part = new MimePart(mimeType) { Content = new MimeContent(new MemoryStream(data)), ContentTransferEncoding = ContentEncoding.Base64 };
            if (disposition != null) part.ContentDisposition = new ContentDisposition(disposition) { FileName = fileName };
            return part;
        }

        private static string Sniff(byte[] d)
            => d.Length > 3 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' ? "image/png"
            : d.Length > 2 && d[0] == 0xFF && d[1] == 0xD8 ? "image/jpeg"
            : d.Length > 3 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F' ? "image/gif"
            : d.Length > 1 && d[0] == 'B' && d[1] == 'M' ? "image/bmp"
            : "application/octet-stream";

        public IMail Create()
        {
            MimeMessage message = new MimeMessage();
            message.From.AddRange(From.Select(b => b.ToInternet()));
            message.To.AddRange(To.Select(a => a.ToInternet()));
            message.Cc.AddRange(Cc.Select(a => a.ToInternet()));
            message.Bcc.AddRange(Bcc.Select(a => a.ToInternet()));
            message.ReplyTo.AddRange(ReplyTo.Select(a => a.ToInternet()));
            if (Sender != null) message.Sender = (MailboxAddress)Sender.ToInternet();
            message.Subject = Subject ?? "";
            if (Date != null) message.Date = new DateTimeOffset(Date.Value);
            HeaderValues.SetId(message.Headers, HeaderId.MessageId, MessageID ?? MimeUtils.GenerateMessageId("mail." + System.Net.Dns.GetHostName()));
            if (InReplyTo != null) HeaderValues.SetId(message.Headers, HeaderId.InReplyTo, InReplyTo);
            HeaderValues.SetEnum(message.Headers, "Importance", Importance, true);
            HeaderValues.SetEnum(message.Headers, "Priority", Priority, true);
            HeaderValues.SetEnum(message.Headers, "Sensitivity", Sensitivity, false);
            if (Priority == MimePriority.Urgent) message.XPriority = XMessagePriority.Highest;
            foreach (KeyValuePair<string, string> header in _headers) message.Headers.Add(header.Key, header.Value);
            List<MailBox> notificationTo = NotificationTo.ToList();
            MailBox self = From.FirstOrDefault() ?? Sender;
            if (_readReceipt && notificationTo.Count == 0 && self != null) notificationTo.Add(self);
            HeaderValues.SetBoxes(message.Headers, "Disposition-Notification-To", notificationTo);
            HeaderValues.SetBoxes(message.Headers, "Return-Receipt-To", ReturnReceiptTo);

            MimeEntity body = Html == null ? null : new TextPart(TextFormat.Html) { Text = Html, ContentTransferEncoding = ContentEncoding.QuotedPrintable };
            body = Wrap(new MultipartAlternative(), _alternatives, body, true);
            body = Wrap(new MultipartRelated(), _visuals, body, false);
            body = Wrap(new Multipart("mixed"), _attachments, body, false);
            message.Body = body ?? new TextPart(TextFormat.Plain) { Text = "" };
            return new MimeMail(message) { EnvelopeFrom = EnvelopeFrom, EnvelopeTo = EnvelopeTo, RcptTo = RcptTo ?? new List<MailBox>() };
        }

        private static MimeEntity Wrap(Multipart multipart, List<MimeEntity> parts, MimeEntity body, bool bodyLast)
        {
            if (parts.Count == 0) return body;
            if (body != null && !bodyLast) multipart.Add(body);
            parts.ForEach(multipart.Add);
            if (body != null && bodyLast) multipart.Add(body);
            return multipart;
        }
    }
}

namespace Limilabs.Mail.Headers.DispositionNotification
{
    public class ReadReceipt
    {
        internal ReadReceipt(MessageDispositionNotification notification)
        {
            string value = notification.Fields["Final-Recipient"];
            FinalRecipient = value == null ? null : value.Substring(value.IndexOf(';') + 1).Trim();
        }

        public string FinalRecipient { get; }
    }

    // baut eine Lesebestätigung (MDN, RFC 8098) zur ursprünglichen Mail
    public class ReadReceiptBuilder
    {
        private readonly IMail _original;
        private MailBox _displayedBy;

        public ReadReceiptBuilder(IMail original) { _original = original; }

        public ReadReceiptBuilder WasDisplayed(MailBox displayedBy)
        {
            _displayedBy = displayedBy;
            return this;
        }

        public IMail Create()
        {
            MailBox to = _original.NotificationTo.FirstOrDefault() ?? _original.ReturnReceiptTo.FirstOrDefault() ?? _original.From.FirstOrDefault() ?? _original.Sender;
            MessageDispositionNotification notification = new MessageDispositionNotification();
            notification.Fields.Add("Final-Recipient", "rfc822;" + _displayedBy.Address);
            if (_original.MessageID != null) notification.Fields.Add("Original-Message-ID", "<" + _original.MessageID + ">");
            notification.Fields.Add("Disposition", "manual-action/MDN-sent-manually; displayed");
            MultipartReport report = new MultipartReport("disposition-notification")
            {
                new TextPart(TextFormat.Plain) { Text = "The message \"" + _original.Subject + "\" sent to " + _displayedBy.Address + " was displayed." },
                notification
            };
            MailBuilder builder = new MailBuilder { Subject = "Read: " + _original.Subject, InReplyTo = _original.MessageID };
            builder.From.Add(_displayedBy);
            if (to != null) builder.To.Add(to);
            MimeMail mail = (MimeMail)builder.Create();
            mail.Mime.Body = report;
            return new MimeMail(mail.Mime);
        }
    }
}
