// Stand-in for MixERP.Net.VCards, which no registry here serves. Only the members DorsaVio's
// VisitCardManager._loadVisiCarsdFromVCF reads. The served FolkerKinzel.VCards 8.2.0 cannot be
// used: for net48 it needs Portable.System.DateTimeOnly, which no registry here serves. So the
// parsing (vCard 2.1/3.0/4.0 text per RFC 6350: line folding, escapes, QUOTED-PRINTABLE) is done
// here with System.Text.RegularExpressions and System.Text.Encoding only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MixERP.Net.VCards
{
    public class Address { public string Street { get; set; } public string Locality { get; set; } public string PostalCode { get; set; } public string Country { get; set; } }
    public class Telephone { public string Number { get; set; } }
    public class Email { public string EmailAddress { get; set; } }
    public class Photo { /// <summary>Bilddaten als Base64-Text (oder die URL, wenn das Bild nur verlinkt ist).</summary>
        public string Contents { get; set; } }

    public class VCard
    {
        public string NickName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Note { get; set; }
        public DateTime? BirthDay { get; set; }
        // Listen bleiben null, wenn die Karte keinen solchen Eintrag hat.
        public List<Address> Addresses { get; set; }
        public List<Telephone> Telephones { get; set; }
        public List<Email> Emails { get; set; }
        public Photo Photo { get; set; }
    }

    public static class Deserializer
    {
        public static IEnumerable<VCard> Deserialize(string path)
        {
            List<VCard> cards = new List<VCard>();
            VCard card = null;
            // Entfalten: Zeilenumbruch + Leerzeichen/Tab (RFC) und QUOTED-PRINTABLE-Softumbruch "=" am Zeilenende
            string text = Regex.Replace(File.ReadAllText(path), @"\r?\n[ \t]|(?<=QUOTED-PRINTABLE(?:[^\r\n]*=\r?\n)*[^\r\n]*)=\r?\n", "", RegexOptions.IgnoreCase);
            foreach (string line in Regex.Split(text, @"\r?\n"))
            {
                int colon = line.IndexOf(':');
                if (colon < 1) continue;
                string[] parameters = line.Substring(0, colon).Split(';');
                string name = parameters[0].Substring(parameters[0].LastIndexOf('.') + 1).ToUpperInvariant();
                string value = line.Substring(colon + 1);
                if (parameters.Any(p => p.Equals("ENCODING=QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase) || p.Equals("QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase)))
                {
                    string charset = parameters.FirstOrDefault(p => p.StartsWith("CHARSET=", StringComparison.OrdinalIgnoreCase))?.Substring(8);
                    value = _decodeQuotedPrintable(value, charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset));
                }
                if (name == "BEGIN" && value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase)) card = new VCard();
                if (card == null) continue;
                string[] parts = Regex.Split(value, @"(?<!\\);").Select(_unescape).ToArray();
                string part(int i) => i < parts.Length ? parts[i] : "";
                switch (name)
                {
                    case "END": cards.Add(card); card = null; break;
                    case "N": card.LastName = part(0); card.FirstName = part(1); break;
                    case "NICKNAME": card.NickName = _unescape(value); break;
                    case "NOTE": card.Note = _unescape(value); break;
                    case "BDAY":
                        Match date = Regex.Match(value, @"^(\d{4})-?(\d{2})-?(\d{2})");
                        if (date.Success && DateTime.TryParseExact(date.Groups[1].Value + date.Groups[2].Value + date.Groups[3].Value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birthDay)) card.BirthDay = birthDay;
                        break;
                    case "ADR": (card.Addresses ??= new List<Address>()).Add(new Address { Street = part(2), Locality = part(3), PostalCode = part(5), Country = part(6) }); break;
                    case "TEL": (card.Telephones ??= new List<Telephone>()).Add(new Telephone { Number = Regex.Replace(_unescape(value), "^tel:", "", RegexOptions.IgnoreCase) }); break;
                    case "EMAIL": (card.Emails ??= new List<Email>()).Add(new Email { EmailAddress = _unescape(value) }); break;
                    case "PHOTO": card.Photo = new Photo { Contents = Regex.Replace(value.Trim(), @"^data:[^,]*;base64,", "", RegexOptions.IgnoreCase) }; break;
                }
            }
            return cards;
        }

        private static string _unescape(string value) =>
            Regex.Replace(value, @"\\(.)", m => m.Groups[1].Value == "n" || m.Groups[1].Value == "N" ? "\n" : m.Groups[1].Value);

        private static string _decodeQuotedPrintable(string value, Encoding encoding)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '=' && i + 2 < value.Length && Uri.IsHexDigit(value[i + 1]) && Uri.IsHexDigit(value[i + 2]))
                {
                    bytes.Add(Convert.ToByte(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(encoding.GetBytes(value[i].ToString()));
            }
            return encoding.GetString(bytes.ToArray());
        }
    }
}
