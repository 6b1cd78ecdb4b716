/*
 * Watches the file taskinfomessage.ifo in RunTime.__applicationEMailPath and turns each line
 * written to it into a TaskInfoMessage. On every write notification, _getTaskInfoMessage reads the
 * whole file, empties it, and parses lines of the form "date|title|message" with an optional
 * fourth type field. New entries go into __taskInfoMessages, skipping any whose title and message
 * are already present. The watcher raises its events on a background thread, so the list changes
 * outside the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Die TaskInfoMessage-Class...
    /// </summary>
    public class TaskInfoMessage
    {
        /// <summary>
        /// Parsed from the fourth field ignoring case. Unknown or missing text gives Information.
        /// </summary>
        public enum MessageType { Information, Error, Warning, ToolTip }

        public MessageType __messageType;

        /// <summary>
        /// Taken from the first field through DateTimes._getFormatDateTime.
        /// </summary>
        public DateTime __creationDateTime { get; set; }

        public string __Title { get; set; }

        public string __Message { get; set; }
    }

    /// <summary>
    /// Die TaskInfoManager-Class...
    /// </summary>
    public class TaskInfoManager
    {
        /// <summary>
        /// Grows only: entries are added by the watcher and never removed here, so consumers must
        /// clear handled messages themselves.
        /// </summary>
        public List<TaskInfoMessage> __taskInfoMessages;
        private FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Time of the last handled change notification, written before each read.
        /// </summary>
        private DateTime __latestChange = DateTime.MinValue;

        /// <summary>
        /// Die TaskInfoManager-Class...
        /// </summary>
        public TaskInfoManager()
        {
            __taskInfoMessages = new List<TaskInfoMessage>();
            // Only write-time changes to this one file are reported. A missing folder makes the
            // FileSystemWatcher throw here, in the constructor.
            fileSystemWatcher = new FileSystemWatcher
            {
                Path = RunTime.__applicationEMailPath,
                NotifyFilter = NotifyFilters.LastWrite,
                Filter = "taskinfomessage.ifo"
            };

            // Add event handlers.
            fileSystemWatcher.Changed += FileSystemWatcher_Changed;

            // Begin watching.
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void FileSystemWatcher_Changed(object source, FileSystemEventArgs e)
        {
            // True whenever the clock has moved on since the stored time. The time is recorded
            // before reading.
            if ((DateTime.Now - __latestChange).TotalSeconds > 0)
            {
                __latestChange = DateTime.Now;
                _getTaskInfoMessage();
            }
        }

        private void _getTaskInfoMessage()
        {
            try
            {
                if (__taskInfoMessages == null) { __taskInfoMessages = new List<TaskInfoMessage>(); }

                string fileName = Path.Combine(RunTime.__applicationEMailPath, "taskinfomessage.ifo");
                if (IO._existFile(fileName))
                {
                    string loadedMessages;
                    // FileShare.ReadWrite allows reading while another writer still has the file
                    // open.
                    using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        loadedMessages = new StreamReader(fs, Encoding.UTF8).ReadToEnd();
                    }
                    // The file is left untouched unless it holds at least one line break, so a
                    // last line without a terminator waits for the next write.
                    if (!string.IsNullOrEmpty(loadedMessages) && loadedMessages.IndexOf(Environment.NewLine) > -1)
                    {
                        // Emptying the file stops the same lines being read again. This write
                        // raises another change event, which finds an empty file and does nothing.
                        File.WriteAllText(fileName, "");
                        // Splitting on '\r' and '\n' separately creates empty pieces, which the
                        // check below skips.
                        var arrayMessages = loadedMessages.Split(Environment.NewLine.ToCharArray());
                        if (arrayMessages != null && arrayMessages.Length > 0)
                        {
                            foreach (string arrayMessage in arrayMessages)
                            {
                                // Needs at least three fields and a non-empty date. Example:
                                // "d|T|M|warning" gives title T, message M and type Warning.
                                if (!string.IsNullOrEmpty(arrayMessage) && arrayMessage.IndexOf("|") > 0 && arrayMessage.Split('|').Length > 2)
                                {
                                    TaskInfoMessage taskInfoMessage = new TaskInfoMessage
                                    {
                                        __creationDateTime = DateTimes._getFormatDateTime(arrayMessage.Split('|')[0]),
                                        __Message = arrayMessage.Split('|')[2],
                                        __Title = arrayMessage.Split('|')[1],
                                        __messageType = TaskInfoMessage.MessageType.Information //as default
                                    };

                                    if (arrayMessage.Split('|').Length > 3)
                                    {
                                        try
                                        {
                                            taskInfoMessage.__messageType = (TaskInfoMessage.MessageType)Enum.Parse(typeof(TaskInfoMessage.MessageType), arrayMessage.Split('|')[3], true);
                                        }
                                        catch
                                        {
                                            taskInfoMessage.__messageType = TaskInfoMessage.MessageType.Information;
                                        }
                                    }

                                    // Duplicates are detected by title and message only, so the
                                    // same text with a new date is dropped.
                                    if (__taskInfoMessages.Find(x => x.__Title == taskInfoMessage.__Title && x.__Message == taskInfoMessage.__Message) == null)
                                    {
                                        __taskInfoMessages.Add(taskInfoMessage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
