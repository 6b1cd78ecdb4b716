/*
 * Obtains a Google OAuth2 user credential with full mail scope for one address and blocks the
 * caller until authorisation completes, fails or five minutes pass. Tokens are kept per address in
 * a file store under the configuration folder, so later calls reuse them without a new browser
 * sign-in. Any failure is logged and gives null, including a missing secrets file, a refused
 * consent or the timeout.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Google-Anmeldung (Installed App) für IMAP/POP3/SMTP per XOAUTH2; Client-ID und Secret aus Config\googleoauth.json (Format von Googles client_secret.json), Tokens in Config\GoogleOAuth
    /// </summary>
    public class GoogleOAuth2Manager
    {
        public UserCredential _getCredential(string eMailAddress)
        {
            UserCredential result = null;
            try
            {
                ClientSecrets clientSecrets = GoogleClientSecrets.FromFile(Path.Combine(RunTime.__applicationConfigPath, "googleoauth.json")).Secrets;
                FileDataStore fileDataStore = new FileDataStore(Path.Combine(RunTime.__applicationConfigPath, "GoogleOAuth"), true);
                CancellationToken cancellationToken = new CancellationTokenSource(TimeSpan.FromMinutes(5)).Token;
                // Task.Run runs the async flow on a thread-pool thread, so blocking on Result does
                // not wait for the caller's dispatcher thread. Errors arrive wrapped in an
                // AggregateException and end in the catch.
                result = Task.Run(async () =>
                {
                    UserCredential credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets, new[] { "https://mail.google.com/" }, eMailAddress, cancellationToken, fileDataStore);
                    // ein gespeichertes, abgelaufenes Token wird nicht von selbst erneuert
                    if (credential.Token.IsStale)
                    {
                        await credential.RefreshTokenAsync(cancellationToken);
                    }
                    return credential;
                }).Result;
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("GoogleOAuth2Manager", "_getCredential", ex);
            }
            return result;
        }
    }
}
