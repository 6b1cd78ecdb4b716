/*
 * Runs once at start-up and sets up the shared RunTime managers in a fixed order before the main
 * window opens. The configuration is loaded first, or saved when loading fails, because the
 * language and skin initialisation read their names from it.
 */
using DorsaVio.Functions;
using System.Windows;

namespace DorsaVio
{
    /// <summary>
    /// Programmstart: Einstellungen, Sprache, Lizenz, Skin, dann das Hauptfenster
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!RunTime._configManager._loadUserConfig())
                RunTime._configManager._saveUserConfig();
            RunTime._languageManager._init(RunTime._configManager.__language);
            RunTime._speakManager._init();
            // Google sign-in counts as available only when a client secrets file exists in the
            // configuration folder.
            RunTime.__isGoogleOAuthEnabled = IO._existFile(System.IO.Path.Combine(RunTime.__applicationConfigPath, "googleoauth.json"));
            RunTime.__isLicenceValidOrTestPeriodValid = RunTime._licenseManager._isLicenceValidOrTestPeriodValid(RunTime.__registrationItemNumber);
            RunTime._skinManager._init(RunTime._configManager.__themeName);

            new MainWindow().Show();
        }
    }
}
