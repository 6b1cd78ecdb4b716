using System;
using System.Security.Authentication;
using Limilabs.Client.IMAP;
using Limilabs.Client.POP3;
using Limilabs.Client.SMTP;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Settings of one mail account. _save writes them as one "|"-separated line;
    /// EMailAccountManager._loadAllEMailAccounts reads the same field order back.
    /// </summary>
    public class EMailAccount
    {
        /// <summary>
        /// gets or sets the smtp client
        /// </summary>
        public Smtp __smtp { get; set; }
        /// <summary>
        /// gets or sets the imap client
        /// </summary>
        public Imap __imap { get; set; }
        /// <summary>
        /// gets or sets the pop3 client
        /// </summary>
        public Pop3 __pop3 { get; set; }
        /// <summary>
        /// gets or sets the incoming server
        /// </summary>
        public string __serverIncoming { get; set; }
        /// <summary>
        /// gets or sets the outgoing server
        /// </summary>
        public string __serverOutgoing { get; set; }
        /// <summary>
        /// gets or sets the incoming port
        /// </summary>
        public int __serverIncomingPort { get; set; }
        /// <summary>
        /// gets or sets the outgoing port
        /// </summary>
        public int __serverOutgoingPort { get; set; }
        /// <summary>
        /// gets or sets the user name to login to the server
        /// </summary>
        public string __userName { get; set; }
        /// <summary>
        /// gets or sets the email address
        /// </summary>
        public string __eMailAddress { get; set; }
        /// <summary>
        /// gets or sets the email addrewss alias
        /// </summary>
        public string __eMailAddressAlias { get; set; }
        /// <summary>
        /// gets or sets the account name
        /// </summary>
        public string __accountName { get; set; }
        /// <summary>
        /// gets or sets the password to login to the email account
        /// </summary>
        public string __password { get; set; }
        /// <summary>
        /// gets or sets if the account should be configured by the auto configuration
        /// </summary>
        public bool __autoConfig { get; set; }
        /// <summary>
        /// gets or sets if the account has been disabled
        /// </summary>
        public bool __inActive { get; set; }
        /// <summary>
        /// gets or sets if on acrtive email we should pause incoming
        /// </summary>
        public bool __pauseInBox { get; set; }
        /// <summary>
        /// gets or sets if the account will delete emails only local
        /// </summary>
        public bool __deleteOnlyLocal { get; set; }
        /// <summary>
        /// gets or sets the connection type
        /// </summary>
        public ConnectionType __connectionType { get; set; }
        /// <summary>
        /// gets or sets the incoming ssl/tls (auto ssl/tls is default)
        /// </summary>
        public SslProtocols __serverIncomingSSLTLS { get; set; }
        /// <summary>
        /// gets or sets the outgoing ssl/tsl (auto ssl/tls is default)
        /// </summary>
        public SslProtocols __serverOutgoingSSLTLS { get; set; }
        /// <summary>
        /// gets or sets if the server needs the start tls 
        /// </summary>
        public bool __serverOutgoingSTARTTLS { get; set; }
        /// <summary>
        /// gets or sets if the server needs the start tls
        /// </summary>
        public bool __serverIncomingSTARTTLS { get; set; }
        /// <summary>
        /// gets or sets the url
        /// </summary>
        public string __url { get; set; }
        /// <summary>
        /// gets or sets a description
        /// </summary>
        public string __description { get; set; }
        /// <summary>
        /// gets or sets the oauth access token
        /// </summary>
        public string __OAuthAccessToken { get; set; }
        /// <summary>
        /// gets or sets the oauth id token
        /// </summary>
        public string __OAuthIdToken { get; set; }
        /// <summary>
        /// gets or sets the oauth refresh token
        /// </summary>
        public string __OAuthRefreshToken { get; set; }
        /// <summary>
        /// gets or sets the token timeout
        /// </summary>
        public DateTime __OAuthTokenTimeout { get; set; }

        /// <summary>
        /// 0 or less means unset; the getter then reports 999, so unset accounts sort after
        /// positioned ones and are saved as 999.
        /// </summary>
        private int ___position;
        /// <summary>
        /// gets or sets the position when sorting the email accounts
        /// </summary>
        public int __position
        {
            get
            {
                if (___position < 1)
                {
                    return 999;
                }
                else
                {
                    return ___position;
                }
            }
            set
            {
                ___position = value;
            }
        }

        public enum ConnectionType
        {
            /// <summary>
            /// IMAP is 0 and so the default of a new account.
            /// </summary>
            IMAP = 0,
            POP3
        }

        public bool _isGoogleGMailAccount
        {
            get
            {
                return RunTime.__isGoogleOAuthEnabled && (__eMailAddress != null && (__eMailAddress.Trim().ToLower().IndexOf("@googlemail.") >-1 || __eMailAddress.Trim().ToLower().IndexOf("@gmail.") > -1));
            }
        }

        /// <summary>
        /// Returns false for an invalid address or on any error. __serverIncoming, __serverOutgoing
        /// and __userName must not be null, since Trim on null throws and is caught here; a null
        /// password is stored as empty.
        /// </summary>
        public bool _save()
        {
            try
            {
                if(Validation._isValidEmail(__eMailAddress))
                {
                    if(__password == null)
                    {
                        __password = "";
                    }

                    // Field order must match the indexes in _loadAllEMailAccounts: 0 address, 1
                    // name, 2-3 servers, 4 user, 5 password, 6 auto config, 7-8 ports, 9 type,
                    // 10-11 SSL, 12 inactive, 13 local delete, 14 alias, 15-16 tokens, 17 ticks,
                    // 18 id token, 19 position, 20 pause, 21-22 STARTTLS.
                    string strAccount = __eMailAddress.Trim().Replace("|", "-") + "|";
                    strAccount += Format._replaceIsNullOrEmpty(__accountName, __eMailAddress).Trim().Replace("|", "-") + "|";
                    strAccount += __serverIncoming.Trim().Replace("|", "-") + "|";
                    strAccount += __serverOutgoing.Trim().Replace("|", "-") + "|";
                    strAccount += __userName.Trim().Replace("|", "-") + "|";
                    // Text fields swap "|" for "-" so they cannot shift the field indexes; the
                    // password is trimmed too.
                    strAccount += __password.Trim().Replace("|", "-") + "|";
                    strAccount += Format._convertBoolToYesNo(__autoConfig, "1", "0") + "|";
                    strAccount += __serverIncomingPort.ToString().Trim().Replace("|", "-") + "|";
                    strAccount += __serverOutgoingPort.ToString().Trim().Replace("|", "-") + "|";
                    strAccount += __connectionType.ToString() + "|";
                    strAccount += __serverIncomingSSLTLS.ToString().Replace("AUTO Ssl/Tls", "Default") + "|";
                    strAccount += __serverOutgoingSSLTLS.ToString().Replace("AUTO Ssl/Tls", "Default") + "|";
                    strAccount += Format._convertBoolToYesNo(__inActive, "1", "0") + "|";
                    strAccount += Format._convertBoolToYesNo(__deleteOnlyLocal, "1", "0") + "|";
                    strAccount += Format._replaceIsNullOrEmpty(__eMailAddressAlias, __eMailAddress).Trim().Replace("|", "-") + "|";
                    // Tokens are encrypted per field, in addition to the whole-file encryption in
                    // EMailAccountManager.
                    strAccount += Crypt._enCryptJalsaVelMailData(__OAuthAccessToken) + "|";
                    strAccount += Crypt._enCryptJalsaVelMailData(__OAuthRefreshToken) + "|";
                    strAccount += __OAuthTokenTimeout.Ticks.ToString() + "|";
                    strAccount += Crypt._enCryptJalsaVelMailData(__OAuthIdToken) + "|";
                    // Writes 999 for an unset position, via the __position getter.
                    strAccount += __position.ToString() + "|";
                    strAccount += Format._convertBoolToYesNo(__pauseInBox, "1", "0") + "|";
                    strAccount += Format._convertBoolToYesNo(__serverIncomingSTARTTLS, "1", "0") + "|";
                    // Every field ends with "|", so a full line splits into 24 parts, the last one
                    // empty.
                    strAccount += Format._convertBoolToYesNo(__serverOutgoingSTARTTLS, "1", "0") + "|";

                    // Replaces any stored line with the same address and rewrites the whole file.
                    EMailAccountManager _eMailAccountManager = new EMailAccountManager();
                    return _eMailAccountManager._addEMailAccount(__eMailAddress, strAccount);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("EMailAccount", "save", ex);
            }
            return false;
        }

    }
}
