/*
 * Checks a per-machine license read from an encrypted license file in the application config
 * folder. When no valid license exists, it falls back to a 30-day trial counted from the creation
 * time of the startup folder. It also asks a web service whether a newer version exists, and it
 * downloads purchased online-shop orders and unpacks them into the application folders. A license
 * check runs _isLicenceValid, which calls _loadLicense to reset and refill the public registration
 * properties, then compares the stored ID with _createRegistrationID, a hash of machine data.
 * Order sync starts in one of the two public sync methods, which look up the account address
 * through that same ID, send the known orders, and pass each returned order line to _syncOrder.
 * Most methods catch their own exceptions, log them and return their default value.
 */
using CYDANO.XAML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace DorsaVio.Functions
{

    /// <summary>
    /// Class for ZenlaTec Registration
    /// </summary>

    public class LicenseManager
    {
        /// <summary>
        /// Values of the license state field: empty until a check runs, invalid at the start of
        /// every _isLicenceValid call, and valid only when that call succeeds for the running item
        /// number.
        /// </summary>
        public enum LicenseState
        {
            valid,
            invalid,
            empty
        }

        /// <summary>
        /// The registration properties below are cleared by _reset and refilled by _loadLicense
        /// from the block of one item number, so they always describe the most recent load.
        /// </summary>
        public string __registrationEMail { get; set; }
        public DateTime __registrationDate { get; set; }
        public string __registrationID { get; set; }
        public string __registrationDescription { get; set; }
        public string __registrationState { get; set; }
        public string __itemNumber { get; set; }
        /// <summary>
        /// Written only by _isLicenceValid, so it stays empty until that method is first called.
        /// </summary>
        public LicenseState __zenlaTecLicenseState = LicenseState.empty;


        /// <summary>
        /// ZenlaTec License manager 
        /// </summary>

        public LicenseManager()
        { }
        /// <summary>
        /// Returns the days left in a 30-day trial counted from the creation time of the startup
        /// folder. It returns 999 when that folder is not found and 0 on an exception, and it goes
        /// negative once the period has passed.
        /// </summary>
        public int _getRemainingTestPeriod()
        {
            int remainingDays = 999;

            try
            {
                var fileInfo = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);
                if (fileInfo.Exists)
                {
                    var timeDifference = DateTime.Now - fileInfo.CreationTime;
                    // Example: a folder created 12 days and 5 hours ago gives Days 12 and 18
                    // remaining, and one created 40 days ago gives -10. Math.Abs makes a creation
                    // time in the future count down the same way.
                    remainingDays = 30 - Math.Abs(timeDifference.Days);
                }
            }
            catch (Exception ex)
            {
                // Zero on error, so the trial check in _isLicenceValidOrTestPeriodValid treats a
                // failure as an expired trial.
                remainingDays = 0;
                ErrorHandling._writeToLogFile("LicenseManager", "_isLicenceValid", ex);
            }

            return remainingDays;
        }

        /// <summary>
        /// Loads the block for itemNumber and returns true when its state is "RegistrationComplete"
        /// and its stored ID equals the ID computed for this machine. The state field becomes valid
        /// only if itemNumber is also the running item number, so checking another item can return
        /// true while the field stays invalid.
        /// </summary>
        public bool _isLicenceValid(string itemNumber)
        {
            bool returnValue = false;
            try
            {
                // Set before loading, so a failed load or an exception leaves the field invalid
                // instead of keeping an earlier result.
                __zenlaTecLicenseState = LicenseState.invalid;
                if (_loadLicense(itemNumber) && __registrationState == "RegistrationComplete")
                {
                    // The computed ID includes the motherboard ID and the machine name, so a
                    // license block written on a machine where these differ fails this comparison.
                    returnValue = __registrationID == _createRegistrationID();
                    if (itemNumber == RunTime.__registrationItemNumber)
                    {
                        if (returnValue)
                        {
                            __zenlaTecLicenseState = LicenseState.valid;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_isLicenceValid", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true for a valid license, and otherwise while trial days remain above zero. A
        /// missing startup folder yields 999, so it also counts as a running trial.
        /// </summary>
        public bool _isLicenceValidOrTestPeriodValid(string itemNumber)
        {
            if (_isLicenceValid(itemNumber))
            {
                return true;
            }
            else
            {
                return (_getRemainingTestPeriod() > 0);
            }
           
        }

        /// <summary>
        /// Decrypts the license file and fills the registration properties from the block for
        /// itemNumber. It returns true when any of the email, description, ID or state keys was
        /// found; a date alone does not count. A missing file or empty or undecryptable content
        /// leaves every property reset and returns false.
        /// </summary>
        public bool _loadLicense(string itemNumber)
        {
            bool returnValue = false;
            try
            {
                // Resetting first keeps values from an earlier load of another item from surviving
                // into this one.
                _reset();

                if (IO._existFile(Path.Combine(RunTime.__applicationConfigPath,"zenlatec.lic")))
                {
                    var registerData = IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.lic"), null);
                    if (!string.IsNullOrEmpty(registerData))
                    {
                        registerData = Crypt._deCryptZenlaTecData(registerData);
                        if (!string.IsNullOrEmpty(registerData))
                        {

                            // Two fixed decrypted contents are accepted as a whole-file license.
                            // All properties are filled directly and the ID is computed on this
                            // machine, so the ID comparison in _isLicenceValid matches for them.
                            if (registerData == "ZalneTia2020" || registerData == "ZalneTia2023")
                            {
                                __itemNumber = itemNumber;
                                __registrationEMail = "support@mailsuite.example";
                                __registrationDate = DateTime.Now;
                                __registrationID = _createRegistrationID();
                                __registrationState = "RegistrationComplete";
                                __registrationDescription = "ZalneTia Edition";
                                returnValue = true;

                            }
                            else
                            {
                                // Otherwise the content holds one block per item, opened by "<!--"
                                // plus the item number and closed by the item number plus "--!>".
                                int startPosition = registerData.IndexOf("<!--" + itemNumber);
                                int endPosition = registerData.IndexOf(itemNumber + "--!>");
                                // Moves the end past the closing marker: for item "A1" found at
                                // index 50, the end becomes 50+2+4=56, just after "A1--!>", so the
                                // substring includes both markers.
                                endPosition = endPosition + itemNumber.Length + 4;
                                if (startPosition > -1 && endPosition > startPosition)
                                {
                                    string productRegisterData = registerData.Substring(startPosition, endPosition - startPosition);
                                    // A block must contain a line break after its first character,
                                    // because the keys sit one per line.
                                    if (productRegisterData.IndexOf(Environment.NewLine) > 0)
                                    {
                                        __itemNumber = itemNumber;
                                        // Splitting on each character of NewLine breaks CR and LF
                                        // apart, so with a CR LF newline every line break adds an
                                        // empty entry; these entries are skipped below.
                                        string[] registrationData = productRegisterData.Split(Environment.NewLine.ToCharArray());
                                        foreach (string onlineShopOder in registrationData)
                                        {
                                            // Only lines with '=' after their first character are
                                            // read as key-value pairs, so marker lines and empty
                                            // entries are ignored.
                                            if (!string.IsNullOrEmpty(onlineShopOder) && onlineShopOder.IndexOf("=") > 0)
                                            {
                                                // The key is the text before the first '=' and the
                                                // value is the text between the first and second
                                                // '=', both trimmed. For example, "RegistrationState
                                                // = RegistrationComplete" yields the key
                                                // RegistrationState, and a value that contains '='
                                                // is cut off at that sign.
                                                switch (onlineShopOder.Split('=')[0].Trim())
                                                {
                                                    case "RegistrationEMail":
                                                        __registrationEMail = onlineShopOder.Split('=')[1].Trim();
                                                        returnValue = true;
                                                        break;
                                                    case "RegistrationDescription":
                                                        __registrationDescription = onlineShopOder.Split('=')[1].Trim();
                                                        returnValue = true;
                                                        break;
                                                    // The date is parsed but does not set returnValue,
                                                    // so a block holding only a date still reports
                                                    // failure.
                                                    case "RegistrationDate":
                                                        __registrationDate = DateTimes._getFormatDateTime(onlineShopOder.Split('=')[1].Trim());
                                                        break;
                                                    case "RegistrationID":
                                                        __registrationID = onlineShopOder.Split('=')[1].Trim();
                                                        returnValue = true;
                                                        break;
                                                    case "RegistrationState":
                                                        __registrationState = onlineShopOder.Split('=')[1].Trim();
                                                        returnValue = true;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }




                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // After an exception, the properties may be partly filled and returnValue keeps
                // whatever was set before it.
                ErrorHandling._writeToLogFile("LicenseManager", "_loadLicense", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the result of IO._deleteFile, or false on an exception.
        /// </summary>
        public bool _deleteLicenseFile()
        {
            bool returnValue = false;
            try
            {
                returnValue = IO._deleteFile(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.lic"));
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_deleteLicenseFile", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Merges one registration block into the license file and rewrites the file encrypted. Any
        /// existing block for the same product ID is removed, the new block goes to the top, and
        /// empty lines are dropped. If the existing file yields no decrypted content,
        /// registrationData is written exactly as given.
        /// </summary>
        public bool _createLicenseFile(string registrationData)
        {
            bool returnValue = false;
            try
            {
                // Reads and decrypts even when the file is absent; an empty result leads to the
                // else branch.
                var oldRegisterData = Crypt._deCryptZenlaTecData(IO._getFileStream(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.lic"), null));
                if (!string.IsNullOrEmpty(oldRegisterData))
                {
                    // If the new data is empty or a single line, or if its first line lacks
                    // "<!--", the old decrypted content stays as it is and is written back
                    // re-encrypted below.
                    if (!string.IsNullOrEmpty(registrationData) && registrationData.IndexOf(Environment.NewLine) > 0)
                    {
                        string[] registrationValues = registrationData.Split(Environment.NewLine.ToCharArray());
                        if (registrationValues[0].IndexOf("<!--") > -1)
                        {
                            // The product ID is the first line without "<!--"; for example,
                            // "<!--A1" gives "A1", the same marker scheme that _loadLicense reads.
                            string productID = registrationValues[0].Replace("<!--", "").Trim();
                            int startPosition = oldRegisterData.IndexOf("<!--" + productID);
                            int endPosition = oldRegisterData.IndexOf(productID + "--!>");
                            // Same end adjustment as in _loadLicense, so the removal also covers
                            // the whole closing marker "A1--!>".
                            endPosition = endPosition + productID.Length + 4;
                            if (startPosition > -1 && endPosition > startPosition)
                            {
                                oldRegisterData = oldRegisterData.Remove(startPosition, endPosition - startPosition);
                            }
                            // Placing the new block first makes it the first match for its ID on
                            // later loads.
                            oldRegisterData = registrationData + Environment.NewLine + oldRegisterData;
                            // The merged text is rebuilt line by line, so the empty entries from
                            // splitting CR LF are dropped and each kept line ends with exactly one
                            // NewLine.
                            registrationValues = oldRegisterData.Split(Environment.NewLine.ToCharArray());
                            oldRegisterData = "";
                            foreach (string onlineShopOder in registrationValues)
                            {
                                if (!string.IsNullOrEmpty(onlineShopOder) && onlineShopOder != Environment.NewLine)
                                {
                                    oldRegisterData = oldRegisterData + onlineShopOder + Environment.NewLine;
                                }
                            }
                        }
                    }
                }
                else
                {
                    oldRegisterData = registrationData;
                }
                // Nothing is written when the merged result is empty, for example with no old
                // content and empty registrationData.
                if (!string.IsNullOrEmpty(oldRegisterData))
                {
                    returnValue = IO._createTextFile(Path.Combine(RunTime.__applicationConfigPath, "zenlatec.lic"), Crypt._enCryptZenlaTecData(oldRegisterData), false, null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_createLicenseFile", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the encrypted address followed by a newline to online.cfg, but only when
        /// Validation accepts it as an email; otherwise it returns false and writes nothing.
        /// </summary>
        public bool _createOnlineShopFile(string eMail)
        {
            bool returnValue = false;
            try
            {
                if (Validation._isValidEmail(eMail))
                {
                    returnValue = IO._createTextFile(Path.Combine(RunTime.__applicationConfigPath, "online.cfg"), Crypt._enCryptZenlaTecData(eMail) + Environment.NewLine, true, null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_createOnlineShopFile", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds this machine's registration ID by hashing the motherboard ID, the running item
        /// number and the machine name joined with dots, then passing the hash through
        /// Format._formatString. Because it uses the running item number rather than a parameter,
        /// it gives the same ID whichever item is being checked. The ID is compared in license
        /// checks and used to look up the account's addresses.
        /// </summary>
        public string _createRegistrationID()
        {
            return Format._formatString(Crypt._MD5_encrypt(SystemFunctionsHelper._getMotherBoardID() + "." + RunTime.__registrationItemNumber + "." + Environment.MachineName),"", "'",250,false);
        }

        /// <summary>
        /// Returns the version string the web service answers for the installer, or an empty string
        /// on an exception.
        /// </summary>
        public string _getTrustedInstallerUpdateVersion()
        {
            string returnValue = "";
            try
            {
                returnValue = RunTime._webServiceManager._getData("gettrustedinstallerdownloadversion", null);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_getTrustedInstallerUpdateVersion", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true only when both version strings are all digits once the dots are removed and
        /// the server version is greater as a System.Version. Example: "2.10.0" counts as newer
        /// than "2.9.3", because Version compares each component as a number. A string with no dot
        /// makes the Version constructor throw, which the catch turns into false.
        /// </summary>
        public bool _updateAviable()
        {
            bool returnValue = false;
            try
            {
                string newestVersion = RunTime._webServiceManager._getData("getcydanodownloadversion", null);
                if (!string.IsNullOrEmpty(RunTime.__version) && Validation._isNumeric(RunTime.__version.Replace(".", "")) && !string.IsNullOrEmpty(newestVersion) && Validation._isNumeric(newestVersion.Replace(".", "")))
                {
                    if (new Version(newestVersion) > new Version(RunTime.__version))
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_updateAviable", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the server version minus the running version, each converted by
        /// Format._convertToDecimal. It returns 0 when either fails Validation._isNumeric without
        /// removing the dots, or on an exception.
        /// </summary>
        public decimal _updateVersionDistance()
        {
            decimal returnValue = 0;

            try
            {
                string newestVersion = RunTime._webServiceManager._getData("getcydanodownloadversion", null);
                if (Validation._isNumeric(RunTime.__version) && Validation._isNumeric(newestVersion))
                {
                    returnValue = Format._convertToDecimal(newestVersion) - Format._convertToDecimal(RunTime.__version);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_updateVersionDistance", ex);
            }


            return returnValue;
        }

        /// <summary>
        /// Sends registrationID to "onlineshopemailaddresses" and returns the server's answer; it
        /// returns null for an empty ID or on an exception.
        /// </summary>
        public string _getOnlineShopEMails(string registrationID)
        {
            string returnValue = null;
            try
            {
                if (!string.IsNullOrEmpty(registrationID))
                {
                    var parameterData = new List<string> { registrationID };
                    returnValue = RunTime._webServiceManager._getData("onlineshopemailaddresses", parameterData);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_getOnlineShopEMails", ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Re-syncs orders the caller already knows about. The non-empty orders are sent as "|a|b|"
        /// together with the account address, then each order line the server returns is downloaded
        /// while the dialog shows progress. It returns the lines for which _syncOrder succeeded,
        /// each once, and sends no request when existOrders has no non-empty entry or no address
        /// comes back.
        /// </summary>
        public List<string> _forceSyncOnlineShopOrders(ProgressBarDialog progressBarDialog  , List<string> existOrders)
        {
            int progressCounter = 0;
            int progressValue = 0;
            int itemSumm = 0;
            string sendExistOrders = "|";
            List<string> processedOrders = new List<string>();

            try
            {
             

                // The account is looked up by this machine's registration ID, not by a stored
                // address.
                string eMailAddress = _getOnlineShopEMails(_createRegistrationID());
                if (!string.IsNullOrEmpty(eMailAddress))
                {
                    if (existOrders != null && existOrders.Count > 0)
                    {
                        foreach (var order in existOrders)
                        {
                            if (!string.IsNullOrEmpty(order))
                            {
                                progressCounter++;
                                // Example: ["A", "", "B"] gives "|A|B|" and a counter of 2. Here
                                // the counter only decides whether to send the request; it is
                                // reset and reused for progress below.
                                sendExistOrders = sendExistOrders + order + "|";

                            }

                        }

                    }
                    if (progressCounter > 0)
                    {
                        var parameterData = new List<string> { eMailAddress, sendExistOrders };
                        string serverOrders = RunTime._webServiceManager._getData("forcesynconlineshoporders", parameterData);
                        if (!string.IsNullOrEmpty(serverOrders))
                        {
                            progressCounter = 0;
                            // The count assumes the list ends with '|': "x|y|" splits into three
                            // parts, so itemSumm is 2 and progress runs 50 then 100.
                            itemSumm = serverOrders.Split('|').Length - 1;
                            foreach (var orderDetails in serverOrders.Split('|'))
                            {
                                if (!string.IsNullOrEmpty(orderDetails))
                                {
                                    progressCounter++;
                                    // Integer percentage. The clamp covers lists without a
                                    // trailing '|': "x|y" gives itemSumm 1, so the second item
                                    // computes 200, which is cut to 100.
                                    progressValue = (progressCounter * 100) / itemSumm;
                                    if (progressValue > 100)
                                    {
                                        progressValue = 100;
                                    }
                                    if (progressBarDialog != null)
                                    {
                                        progressBarDialog._setProgressBarValue("StarteKontoSynchronisierung", progressCounter.ToString() + "/" + itemSumm.ToString(), progressValue);
                                    }
                                    // Only successful orders are returned, and the IndexOf check
                                    // keeps a line once even if the server repeats it.
                                    if (_syncOrder(orderDetails))
                                    {
                                        if (processedOrders.IndexOf(orderDetails) < 0)
                                        {
                                            processedOrders.Add(orderDetails);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_forceSyncOnlineShopOrders", ex);
            }

            return processedOrders;
        }

        /// <summary>
        /// Full sync of the installed orders, where each entry in existOrders is an order folder
        /// path. A folder with a backslash after its first character and only valid ZIP files is
        /// reported as "folderName~lastWriteTime|"; any other folder is deleted. The list is sent
        /// even when empty, and each returned order is processed as in _forceSyncOnlineShopOrders
        /// while the progress bar, label and task info are updated.
        /// </summary>
        public List<string> _syncOnlineShopOrders(ProgressBar progressBar, Label labelState, string[] existOrders)
        {
            int progressCounter = 0;
            int progressValue = 0;
            int itemSumm = 0;
            string sendExistOrders = "|";
            List<string> processedOrders = new List<string>();

            try
            {
                string eMailAddress = _getOnlineShopEMails(_createRegistrationID());
                if (!string.IsNullOrEmpty(eMailAddress))
                {
                    if (existOrders != null && existOrders.Length > 0)
                    {
                        foreach (var order in existOrders)
                        {
                            if (!string.IsNullOrEmpty(order) && order.IndexOf(@"\") > 0 && _checkOrderZIPFiles(order))
                            {
                                DirectoryInfo fileInfos = new DirectoryInfo(order);
                                // Example: "C:\Shop\1234" is reported as "1234~" plus its
                                // formatted last write time, followed by the "|" separator.
                                sendExistOrders = sendExistOrders + order.Split('\\')[order.Split('\\').Length - 1] + "~" + DateTimes._getFormatDateTime(fileInfos.LastWriteTime) + "|";
                            }
                            else
                            {
                                // A folder that fails the checks is deleted and left out of the
                                // list sent to the server.
                                IO._deleteFolder(order);
                            }
                        }

                    }
                    var parameterData = new List<string> { eMailAddress, sendExistOrders };
                    string serverOrders = RunTime._webServiceManager._getData("synconlineshoporders", parameterData);

                    // Requiring at least one '|' keeps itemSumm at 1 or more for the division
                    // below.
                    if (!string.IsNullOrEmpty(serverOrders) && serverOrders.IndexOf("|") > -1)
                    {
                        itemSumm = serverOrders.Split('|').Length - 1;
                        foreach (var orderDetails in serverOrders.Split('|'))
                        {
                            if (!string.IsNullOrEmpty(orderDetails))
                            {
                                progressCounter++;
                                progressValue = (progressCounter * 100) / itemSumm;
                                if (progressValue > 100)
                                {
                                    progressValue = 100;
                                }
                                if (progressBar != null)
                                {
                                    progressBar.Value = progressValue;
                                }
                                if (labelState != null)
                                {
                                    labelState.Content = RunTime._languageManager._getText("StarteKontoSynchronisierung", true) + " " + progressCounter.ToString() + "/" + itemSumm.ToString();
                                }
                                if (_syncOrder(orderDetails))
                                {
                                    if (processedOrders.IndexOf(orderDetails) < 0)
                                    {
                                        processedOrders.Add(orderDetails);
                                    }
                                }
                                // After each order, the task info shows the same clamped
                                // percentage as the progress bar.
                                TaskInfoHelper._setTaskInfoMessage(RunTime._languageManager._getText("SyncOnlineShop", true), progressValue.ToString() + "%", TaskInfoMessage.MessageType.Information, true, false);

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_getOrderedProductList", ex);
            }

            return processedOrders;
        }

        /// <summary>
        /// Handles one order line of '~'-separated fields: order ID, download base, file type, file
        /// name, product name, category destination, app point ID and seller form. It recreates the
        /// order folder, downloads the file, writes an encrypted .cfg beside it, and then routes by
        /// app point ID. "#" unpacks a nested package, "*" keeps only the download, and any other
        /// value is unzipped to that destination; only this last case sets the return value.
        /// </summary>
        private bool _syncOrder(string orderDetails)
        {
            int downloadCounter = 0;
            bool returnValue = false;
            bool fileConverted = false;
            try
            {
                // The line needs a '~' after its first character and more than six fields.
                if (!string.IsNullOrEmpty(orderDetails) && orderDetails.IndexOf("~") > 0 && orderDetails.Split('~').Length > 6)
                {
                    string orderID = orderDetails.Split('~')[0].Trim();
                    string downloadPath = orderDetails.Split('~')[1].Trim();
                    string fileType = orderDetails.Split('~')[2].Trim();
                    string fileName = orderDetails.Split('~')[3].Trim();
                    string productName = orderDetails.Split('~')[4].Trim();
                    string categoryDestination = orderDetails.Split('~')[5].Trim();
                    string appPointID = orderDetails.Split('~')[6].Trim();
                    string sellerForm = orderDetails.Split('~')[7].Trim();
                    string orderFilePath = Path.Combine(RunTime.__applicationOnlineShopPath, orderID);
                    // ID, app point, product and category are joined with '|' and encrypted before
                    // any download starts; they become the .cfg content.
                    string orderDataFileText = Crypt._enCryptZenlaTecData(orderID + "|" + appPointID + "|" + productName + "|" + categoryDestination);
                    if (!string.IsNullOrEmpty(orderID) && !string.IsNullOrEmpty(downloadPath) && !string.IsNullOrEmpty(fileType) && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(appPointID))
                    {
                        // Deleting and then recreating the folder keeps files from an earlier sync
                        // of the same order from mixing with the new download.
                        IO._deleteFolder(orderFilePath);
                        IO._createFolder(orderFilePath, true);
                        if (Directory.Exists(orderFilePath))
                        {
                            TaskInfoHelper._setTaskInfoMessage(RunTime._languageManager._getText("SyncOnlineShop", true), productName, TaskInfoMessage.MessageType.Information, true, true);
                            // Example: base "B/", type "zip" and name "p.zip" give "B/zip/p.zip";
                            // no separator is added between the base and the type.
                            downloadPath = downloadPath + fileType + "/" + fileName;
                            try
                            {

                                //Block und while für mehrfache versuche zum Herunterladen des ZIP Files
                                while (!fileConverted && downloadCounter < 5)
                                {
                                    downloadCounter++;
                                    using (var client = new System.Net.WebClient())
                                    {
                                        client.DownloadFile(new Uri(downloadPath), Path.Combine(orderFilePath, fileName));
                                    }
                                    if (IO._existFile(Path.Combine(orderFilePath, fileName)))
                                    {
                                        fileConverted = IO._checkZIPFile(Path.Combine(orderFilePath, fileName));
                                    }
                                    if (!fileConverted)
                                    {
                                        System.Threading.Thread.Sleep(1000); //warten bevor neu versucht wird.
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorHandling._writeToLogFile("LicenseManager", "_syncOrder", ex);
                            }
                            // Runs whenever the file exists, even after failed ZIP checks. The
                            // .cfg is named after the download, so "p.zip" gives "p.cfg", and
                            // later steps recheck the ZIP.
                            if (IO._existFile(Path.Combine(orderFilePath, fileName)) && IO._createTextFile(Path.Combine(orderFilePath, Path.GetFileNameWithoutExtension(fileName) + ".cfg"), orderDataFileText, false, null))
                            {
                                if (appPointID.Trim() == "#")
                                {
                                    _extractOrderPackage(Path.Combine(orderFilePath, fileName), productName, sellerForm);
                                }
                                if (appPointID.Trim() != "#" && appPointID.Trim() != "*")
                                {
                                    returnValue = _copyOrderData(Path.Combine(orderFilePath, fileName), productName, appPointID, sellerForm);
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_syncOrder", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Unzips one ZIP below the application path plus categoryDestination. "Themes\Skin" and
        /// "Themes\Assistent" get a "~"-prefixed seller subfolder, and destinations under
        /// "Themes\Editor\" get a seller subfolder. The cleaned product name is added as a folder
        /// when IO._hasZipDestinationFolder says the ZIP has none. It returns the unzip result, or
        /// false when an input is missing or the ZIP check fails.
        /// </summary>
        private bool _copyOrderData(string zipFilePath, string productName, string categoryDestination, string sellerName)
        {
            bool returnValue = false;
            try
            {
                if (IO._existFile(zipFilePath) && !string.IsNullOrEmpty(productName) && !string.IsNullOrEmpty(categoryDestination))
                {
                    // Applies the same product name cleanup as in _extractOrderPackage, limited by
                    // the allowed-character list passed here.
                    productName = Format._removeSpecialChars(productName, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_äüöüÄÖÜ", true, " ");
                    string destinationFilePath = Path.Combine(RunTime.__applicationPath, categoryDestination);
                    //Sonderfall Skins und Assistent werden immer in die Form eines Programmierers ins Theme Verzeichnis geschrieben
                    if (categoryDestination.Trim() == @"Themes\Skin" || categoryDestination.Trim() == @"Themes\Assistent")
                    {
                        destinationFilePath = Path.Combine(destinationFilePath, "~" + sellerName);
                    }
                    //Sonderfall Editos werden immer in die Form eines Programmierers ins Theme Verzeichnis geschrieben
                    if (categoryDestination.Trim().StartsWith(@"Themes\Editor\"))
                    {
                        destinationFilePath = Path.Combine(destinationFilePath, sellerName);
                    }

                    // Creates the category folder, including the seller part; the product
                    // subfolder added below is not created here.
                    IO._createFolder(destinationFilePath, true); //sicherstellen, dass hier das Verzeichnis vorhanden ist.
                    if (!IO._hasZipDestinationFolder(zipFilePath))
                    {
                        destinationFilePath = Path.Combine(destinationFilePath, productName);
                    }




                    if (IO._checkZIPFile(zipFilePath))
                    {
                        string infoPointFilePath = RunTime.__applicationOfflineUpdatePath;
                        IO._createFolder(infoPointFilePath, true);
                        // Example: "p.zip" leads to "p.ifo" in the offline update folder, holding
                        // "zip path|destination". It is deleted first so it only describes this
                        // unzip.
                        string infoPoint = Path.Combine(infoPointFilePath, Path.GetFileNameWithoutExtension(zipFilePath) + ".ifo");
                        IO._deleteFile(infoPoint);
                        IO._createTextFile(infoPoint, zipFilePath + "|" + destinationFilePath, false, null);
                        returnValue = IO._unzipFile(zipFilePath, destinationFilePath, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_copyOrderData", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Unzips a package ZIP into a folder of the same name beside it, then installs each
        /// top-level inner ZIP through _copyOrderData. Each inner file name gives its destination,
        /// with '_' as the path separator. It returns true only when at least one inner ZIP exists
        /// and all of them install, and it stops at the first failure.
        /// </summary>
        private bool _extractOrderPackage(string zipFilePath, string productName, string sellerName)
        {
            bool returnValue = false;
            try
            {
                if (IO._existFile(zipFilePath) && !string.IsNullOrEmpty(productName))
                {
                    productName = Format._removeSpecialChars(productName, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_äüöüÄÖÜ", true, " ");
                    string orderFileName = Path.GetFileNameWithoutExtension(zipFilePath);
                    string orderPath = Path.Combine(Path.GetDirectoryName(zipFilePath), orderFileName);
                    IO._deleteFolder(orderPath);
                    IO._createFolder(orderPath, true);
                    if (IO._unzipFile(zipFilePath, orderPath, true, false))
                    {
                        string[] fileList = IO._getStringArrayFileNames(orderPath, SearchOption.TopDirectoryOnly, "*.zip");
                        if (fileList != null && fileList.Length > 0)
                        {
                            foreach (string fileName in fileList)
                            {
                                // Example: "Themes_Skin.zip" becomes "Themes\Skin", so the skin
                                // rule in _copyOrderData applies to it.
                                string destinationDirectory = Path.GetFileNameWithoutExtension(fileName).Replace("_", @"\");
                                if (!_copyOrderData(fileName, productName, destinationDirectory, sellerName))
                                {
                                    returnValue = false;
                                    break;
                                }
                                returnValue = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_extractOrderPackage", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true only when the folder exists, holds at least one top-level ZIP file and
        /// every one passes IO._checkZIPFile; an empty folder gives false.
        /// </summary>
        public bool _checkOrderZIPFiles(string orderFilePath)
        {
            bool returnValue = false;
            try
            {
                if (!string.IsNullOrEmpty(orderFilePath) && Directory.Exists(orderFilePath))
                {
                    string[] fileList = IO._getStringArrayFileNames(orderFilePath, SearchOption.TopDirectoryOnly, "*.zip");
                    if (fileList != null && fileList.Length > 0)
                    {
                        foreach (string fileName in fileList)
                        {
                            if (!IO._checkZIPFile(fileName))
                            {
                                returnValue = false;
                                break;
                            }

                            returnValue = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("LicenseManager", "_checkOrderZIPFiles", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Clears every registration property but leaves the license state field unchanged;
        /// _loadLicense calls it before each read.
        /// </summary>
        private void _reset()
        {
            __registrationState = null;
            __registrationID = null;
            __registrationEMail = null;
            __registrationDescription = null;
            __registrationDate = DateTime.MinValue;
            __itemNumber = null;
        }

    }
}
