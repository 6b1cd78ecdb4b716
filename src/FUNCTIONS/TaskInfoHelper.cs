/*
 * Records task status messages in two places under the e-mail path: a "|"-delimited log,
 * taskinfomessage.ifo, and an HTML page, TaskInformations.html. _setTaskInfoMessage writes the log
 * line and, when asked, calls _appendTaskInformationFile. That method creates the page from a
 * template when it is missing and inserts the new entry right after the <!--START--> marker.
 * Before each insert, _removeOldMessages rebuilds the page, keeping at most 30 older entries.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DorsaVio.Functions
{
    public static class TaskInfoHelper
    {

        /// <summary>
        /// An empty title returns false without writing anything, and any exception is swallowed
        /// with false returned. The result reflects only the log line, not the HTML append.
        /// </summary>
        public static bool _setTaskInfoMessage(string title, string message, TaskInfoMessage.MessageType messageType = TaskInfoMessage.MessageType.Information, bool removeSpecialChar = true, bool addToTaskInformationFile = false)
        {
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(title) == false)
                {
                    if (message == null)
                    {
                        message = "";
                    }
                    if (removeSpecialChar)
                    {
                        // Characters invalid in file names are removed and "|" becomes ")", so
                        // neither field can add an extra separator to the line
                        // "<time>|<title>|<message>|<type>|". This only happens when
                        // removeSpecialChar is true.
                        char[] invalidFileChars = Path.GetInvalidFileNameChars();
                        title = Format._removeInvalidChars(title, invalidFileChars).Replace("|", ")");
                        message = Format._removeInvalidChars(message, invalidFileChars).Replace("|", ")");
                    }

                    string infoMessageFilePath = Path.Combine(RunTime.__applicationEMailPath, "taskinfomessage.ifo");
                    result = IO._createTextFile(infoMessageFilePath, Environment.NewLine + DateTimes._getFormatDateTime() + "|" + title + "|" + message + "|" + messageType.ToString() + "|" + Environment.NewLine, true, Encoding.UTF8);
                    if (addToTaskInformationFile)
                    {
                        _appendTaskInformationFile(title, message, messageType);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Writes the template from the application's Templates folder. If that template is missing
        /// or empty, it writes a built-in minimal page whose &lt;!--START--&gt;&lt;!--END--&gt;
        /// markers frame an empty entry list.
        /// </summary>
        public static bool _createNewTaskInformationFile()
        {
            bool result = false;
            try
            {
                string taskInformationFile = Path.Combine(RunTime.__applicationEMailPath, "TaskInformations.html");
                string templateFilePath = Path.Combine(RunTime.__applicationPath, "Templates", "TaskInformations.html");
                // Vorlage, falls es kein TaskInformation File gibt.
                string templateCode = IO._getFileStream(templateFilePath, null);
                if (string.IsNullOrEmpty(templateCode))
                {
                    templateCode = "<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>ZENLATEC</title></head><body><table><thead><tr><th><h1>ZENLATEC</h1></th></tr></thead><!--START--><!--END--></table></body></html>";
                }
                result = IO._createTextFile(taskInformationFile, templateCode);
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskInfoHelper", "_createNewTaskInformationFile", ex);
            }
            return result;
        }

        public static bool _appendTaskInformationFile(string title, string message, TaskInfoMessage.MessageType messageType = TaskInfoMessage.MessageType.Information)
        {
            bool result = false;
            try
            {
                // Both title and message are required, so a _setTaskInfoMessage call with an empty
                // message logs its line but adds no HTML entry.
                if (string.IsNullOrEmpty(title) == false && string.IsNullOrEmpty(message) == false)
                {
                    
                    string taskInformationFile = Path.Combine(RunTime.__applicationEMailPath, "TaskInformations.html");
                    if (IO._existFile(taskInformationFile) == false)
                    {
                        _createNewTaskInformationFile();
                    }
                    if (IO._existFile(taskInformationFile))
                    {
                        string taskInformationStream = IO._getFileStream(taskInformationFile, null);
                        //---------------------
                        // Neue Nachricht einfügen. Halten immer glich die ersten 30 Nachrichten am Anfang
                        //---------------------
                        if (string.IsNullOrEmpty(taskInformationStream) == false && taskInformationStream.IndexOf("<!--START-->") > 0)
                        {
                            // The title is passed through the language manager and the message is
                            // HTML-encoded. Error entries are shown in red and warnings in orange.
                            title = RunTime._languageManager._getText(title, true);
                            string style = "";
                            if (messageType == TaskInfoMessage.MessageType.Error)
                            {
                                style = "style=\"color:red;\"";
                            }
                            else
                                if (messageType == TaskInfoMessage.MessageType.Warning)
                            {
                                style = "style=\"color:orange;\"";
                            }
                            string newText = "<tr><td><h2>" + DateTimes._getFormatDateTime() + "</h2><h1>" + title + "</h1><span " + style + ">" + WebUtility.HtmlEncode(message) + "</span></td></tr>";
                            taskInformationStream = _removeOldMessages(taskInformationStream);
                            // The case-insensitive duplicate check covers the whole entry,
                            // including its timestamp, so only an entry with identical timestamp
                            // text is suppressed.
                            if (taskInformationStream.IndexOf(newText, StringComparison.InvariantCultureIgnoreCase) < 0)
                            {
                                taskInformationStream = taskInformationStream.Replace("<!--START-->", "<!--START-->" + newText);
                            }
                        }
                        result = IO._createTextFile(taskInformationFile, taskInformationStream);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskInfoHelper", "_appendTaskInformationFile", ex);
            }
            return result;
        }
        /// <summary>
        /// Rebuilds the page from everything up to the end of &lt;!--START--&gt; (12 characters),
        /// followed by fixed closing tags, so anything after &lt;!--END--&gt; is replaced. It then
        /// moves the entries across in order, up to 30. For example, with 35 entries the first 30
        /// are kept and 5 are dropped.
        /// </summary>
        private static string _removeOldMessages(string fileStream)
        {
            try
            {
                if ((string.IsNullOrEmpty(fileStream) == false) && (fileStream.IndexOf("<!--START-->") > 0) && (fileStream.IndexOf("<!--END-->") > 0))
                {
                    
                    string newTaskInformationHtml = fileStream.Substring(0, fileStream.IndexOf("<!--START-->") + 12);
                    newTaskInformationHtml = newTaskInformationHtml + "<!--END--></table></body></html>";
                    int maxMessagesCount = 0;
                    bool moreMessages = ((fileStream.IndexOf("<tr><td>") > 0) && (fileStream.IndexOf("</td></tr>") > 0));
                    while (moreMessages && maxMessagesCount < 30)
                    {
                        
                        maxMessagesCount++;
                        int messageStart = fileStream.IndexOf("<tr><td>");
                        int messageEnd = fileStream.IndexOf("</td></tr>") + 10;
                        // If the markers are out of order, nothing moves, but the counter still
                        // advances, so the loop ends after 30 passes.
                        if (messageEnd > messageStart)
                        {
                            string partToAdd = fileStream.Substring(messageStart, messageEnd - messageStart);
                            // Replace removes every identical copy of the entry, so repeated
                            // entries collapse into one.
                            fileStream = fileStream.Replace(partToAdd, "");
                            newTaskInformationHtml = newTaskInformationHtml.Replace("<!--END-->", partToAdd + "<!--END-->");
                            moreMessages = ((fileStream.IndexOf("<tr><td>") > 0) && (fileStream.IndexOf("</td></tr>") > 0));
                        }
                    }
                    return newTaskInformationHtml;
                }
            }
            catch
            {
                // On any exception, the page is recreated from the template and its fresh content
                // is returned, discarding all entries.
                _createNewTaskInformationFile();
                fileStream = IO._getFileStream(System.IO.Path.Combine(RunTime.__applicationEMailPath, "TaskInformations.html"), null);
            }
            return fileStream;
        }

    }
}
