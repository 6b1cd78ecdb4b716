/*
 * Talks to one web service whose address comes from the config manager, sending form-encoded POST
 * requests through WebClient. _getData builds an action plus numbered p1, p2 parameters and
 * returns the raw reply, which _getEMailAccountData parses from one pipe-separated line into an
 * EMailAccount. The tracing call sends its values without waiting for a reply, and the profile
 * call uploads a file and checks for an ok answer. Each request method catches exceptions, logs
 * them through ErrorHandling and returns null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace DorsaVio.Functions
{
    public class WebServiceManager
    {

        /// <summary>
        /// The class holds no state and both the constructor and _init have empty bodies, so any
        /// instance behaves like any other.
        /// </summary>
        public WebServiceManager()
        {
        }


        public void _init()
        {

        }


        /// <summary>
        /// Returns the service reply, or null when the request throws; the reply content is not
        /// checked here apart from the marker trimming below.
        /// </summary>
        public string _getData(string action, List<string> param)
        {
            string result = null;

            try
            {
                string data = "";

                // With an empty action, data begins directly with the first parameter and so
                // starts with '&', for example '&p1=x'.
                if (!string.IsNullOrEmpty(action))
                {
                    data = ("action=" + action);
                }


                // Numbering counts only non-empty entries, so a list of 'a', '' and 'b' gives
                // '&p1=a&p2=b'; the values are appended as given.
                if (param != null && param.Count > 0)
                {
                    int i = 0;

                    foreach (string obj in param)
                    {
                        if (!string.IsNullOrEmpty(obj))
                        {
                            i++;
                            data = data + "&p" + (i.ToString() + ("=" + obj));
                        }
                    }
                }

                // The using block disposes the client once the synchronous upload has returned.
                using (WebClient webclient = new WebClient())
                {
                    webclient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    result = webclient.UploadString(RunTime._configManager.__webServiceURL, "POST", data);
                }

                // When the '--!>' marker appears after position 0, everything after it is cut off
                // and the marker is kept: 'abc--!>tail' gives IndexOf 3, Substring(0, 7) and
                // 'abc--!>'. A marker at position 0 or no marker leaves the reply unchanged.
                if (!string.IsNullOrEmpty(result) && result.IndexOf("--!>") > 0)
                {
                    result = result.Substring(0, result.IndexOf("--!>") + 4);
                }
            }
            catch (Exception ex)
            {
                // Network and server errors end here, so the caller only sees null.
                ErrorHandling._writeToLogFile("WebServiceManager", "_getData", ex);
            }

            return result;
        }


        /// <summary>
        /// Returns true as soon as the asynchronous upload has been started; the server's answer
        /// and any later failure are not observed. An empty entry returns false without sending
        /// anything.
        /// </summary>
        public bool _addWebSiteTracing(string traceEntry)
        {
            bool result = false;

            try
            {
                if (!string.IsNullOrEmpty(traceEntry))
                {
                    // The action and url values are fixed; only the value field carries the
                    // caller's entry.
                    var table = new NameValueCollection
                    {
                           { "action", "websitetracing" },
                           { "url", "KUNOMAIL 2022" },
                           { "value", traceEntry}
                    };

                    using (WebClient webclient = new WebClient())
                    {
                        webclient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        webclient.UploadValuesAsync(new Uri(RunTime._configManager.__webServiceURL), "POST", table);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("WebServiceManager", "_addWebSiteTracing", ex);
            }

            return result;
        }



        /// <summary>
        /// Looks up provider settings by mail domain and connection type and builds an EMailAccount
        /// from the reply, or returns null when the address is invalid, the reply is empty, the
        /// reply has no '|' after its first character, or parsing throws.
        /// </summary>
        public EMailAccount _getEMailAccountData(string eMailAddress, string connectionType = "IMAP")
        {
            EMailAccount result = null;

            try
            {
                if (Validation._isValidEmail(eMailAddress) && !string.IsNullOrEmpty(connectionType))
                {
                    string eMailAddressDomain = ("@" + eMailAddress.Split('@')[1].Trim().ToLower());
                    List<string> param = new List<string> { eMailAddressDomain, connectionType };
                    string eMailAccountSettings = _getData("getemailaccountdata", param);

                    // IndexOf > 0 rejects a reply that starts with '|'. The reply must hold at
                    // least 16 pipe-separated fields, indexes 0 to 15; fewer fields throw
                    // IndexOutOfRangeException, which the catch turns into null.
                    if (!string.IsNullOrEmpty(eMailAccountSettings) && eMailAccountSettings.IndexOf("|") > 0)
                    {
                        EMailAccount eMailAccount = new EMailAccount();
                        // Both STARTTLS flags start false, so only the reply can turn them on.
                        eMailAccount.__serverOutgoingSTARTTLS = false;
                        eMailAccount.__serverIncomingSTARTTLS = false;
                        eMailAccount.__accountName = eMailAccountSettings.Split('|')[0].Trim();
                        eMailAccount.__autoConfig = Format._convertToBool(eMailAccountSettings.Split('|')[1]);
                        // result is assigned before parsing finishes, but the catch resets it to
                        // null, so a half-filled account is never returned.
                        result = eMailAccount;

                        // Only the exact texts 'IMAP' and 'POP3' set the connection type; any
                        // other text leaves the value the new EMailAccount already had.
                        switch (eMailAccountSettings.Split('|')[2])
                        {
                            case "IMAP":
                                result.__connectionType = EMailAccount.ConnectionType.IMAP;
                                break;

                            case "POP3":
                                result.__connectionType = EMailAccount.ConnectionType.POP3;
                                break;
                        }

                        result.__description = eMailAccountSettings.Split('|')[3].Trim();
                        result.__eMailAddress = eMailAccountSettings.Split('|')[4].Trim();
                        // Password and incoming server are taken without Trim, unlike most other
                        // text fields.
                        result.__password = eMailAccountSettings.Split('|')[5];
                        result.__serverIncoming = eMailAccountSettings.Split('|')[6];
                        result.__serverIncomingPort = Format._convertToInt(eMailAccountSettings.Split('|')[7]);
                        // Field 8 selects the incoming protocol; 'STARTTLS' sets None and turns
                        // the STARTTLS flag on, and an unlisted text leaves __serverIncomingSSLTLS
                        // unchanged.
                        switch (eMailAccountSettings.Split('|')[8])
                        {
                            case "STARTTLS":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.None;
                                result.__serverIncomingSTARTTLS = true;
                                break;

                            case "Default":
                            case "AUTO Ssl/Tls":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Ssl2":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Ssl3":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Tls":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls;
                                break;

                            case "Tls11":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls11;
                                break;

                            case "Tls12":
                                result.__serverIncomingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;
                        }

                        // Field 9 is applied after the switch, so it decides the final incoming
                        // STARTTLS flag even when field 8 was 'STARTTLS'.
                        result.__serverIncomingSTARTTLS = Format._convertToBool(eMailAccountSettings.Split('|')[9].Trim());
                        result.__serverOutgoing = eMailAccountSettings.Split('|')[10].Trim();
                        result.__serverOutgoingPort = Format._convertToInt(eMailAccountSettings.Split('|')[11].Trim());
                        // Field 12 maps the outgoing protocol with the same table as field 8.
                        switch (eMailAccountSettings.Split('|')[12])
                        {
                            case "STARTTLS":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.None;
                                result.__serverOutgoingSTARTTLS = true;
                                break;

                            case "Default":
                            case "AUTO Ssl/Tls":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Ssl2":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Ssl3":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;

                            case "Tls":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls;
                                break;

                            case "Tls11":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls11;
                                break;

                            case "Tls12":
                                result.__serverOutgoingSSLTLS = System.Security.Authentication.SslProtocols.Tls12;
                                break;
                        }

                        // As with field 9, field 13 is applied last and decides the final outgoing
                        // STARTTLS flag.
                        result.__serverOutgoingSTARTTLS = Format._convertToBool(eMailAccountSettings.Split('|')[13].Trim());
                        result.__url = eMailAccountSettings.Split('|')[14];
                        result.__userName = eMailAccountSettings.Split('|')[15];
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                ErrorHandling._writeToLogFile("WebServiceManager", "_getEMailAccountSettings", ex);
            }

            return result;
        }


        /// <summary>
        /// Uploads the file at profileFilePath with the registration ID and e-mail as escaped query
        /// parameters, and returns true only when the reply body, decoded as UTF-8, equals 'ok'
        /// ignoring case.
        /// </summary>
        public bool _addCONTACTStartPageProfile(string registrationID, string registrationEMail, string profileFilePath)
        {
            bool result = false;

            try
            {
                // If any of the three inputs fails its check, no request is made and false is
                // returned.
                if (!string.IsNullOrEmpty(registrationID)
                    && !string.IsNullOrEmpty(profileFilePath)
                    && Validation._isValidEmail(registrationEMail))
                {
                    using (WebClient webclient = new WebClient())
                    {
                        webclient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        var responseAsByteArray = webclient.UploadFile(RunTime._configManager.__webServiceURL + "?action=addCONNECTStartPageProfile&rID=" + Uri.EscapeDataString(registrationID) + "&rEMail=" + Uri.EscapeDataString(registrationEMail), "POST", profileFilePath);

                        var response = Encoding.UTF8.GetString(responseAsByteArray);

                        result = (!string.IsNullOrEmpty(response) && response.Equals("ok", StringComparison.InvariantCultureIgnoreCase));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("WebServiceManager", "_addCONTACTStartPageProfile", ex);
            }

            return result;
        }


    }
}
