/*
 * Keeps a queue of pending mail tasks as lines in tasks.ifo under the e-mail path; each line is a
 * "|"-separated record that starts with "Task=<name>". _createTask builds a record from a task
 * kind, an account address and values. For move and delete kinds it marks the affected mails
 * through EMailStateHelper, then adds the line unless an identical one is already queued.
 * _getTasks reads the non-blank lines and _removeTask rewrites the file without one of them.
 * _errorTask records a failed task with a timestamp in errortasks.ifo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CYDANO;

namespace DorsaVio.Functions
{
    public static class TaskHelper
    {


        /// <summary>
        /// Each name is written verbatim after "Task=" in a record, so renaming a value changes the
        /// file format.
        /// </summary>
        public enum Tasks
        {
            DragDrop, DragDropOffline, DeleteFromLocalFolder, DeleteFromServer, DeleteToTrash, DeleteFromTrash, MarkAsRead, MarkAsUnread, MarkAsUnreadExplicit, AccountRefresh, AccountFolderRefresh, EmptyTrash, SendEMail, AccountRefreshExplicit, ShopRefreshExplicit
        }

        /// <summary>
        /// Returns false without writing when _getTasks returns null. If the task is not in the
        /// list, the file is rewritten with the same lines.
        /// </summary>
        public static bool _removeTask(string task)
        {
            bool result = false;
            try
            {
                string taskFilePath = Path.Combine(RunTime.__applicationEMailPath, "tasks.ifo");
                List<string> tasks = _getTasks();
                if (tasks != null)
                {
                    // List.Remove drops only the first line that matches exactly, so a string that
                    // differs in spacing or case is kept.
                    tasks.Remove(task);
                    string newFileContent = "";
                    if (tasks.Count > 0)
                    {
                        foreach (string taskNew in tasks)
                        {
                            newFileContent = newFileContent + taskNew + Environment.NewLine;
                        }
                    }
                    // Single pass that collapses doubled CRLF pairs; when no tasks remain, the
                    // content written is empty.
                    newFileContent = newFileContent.Replace("\r\n\r\n", "\r\n");
                    result = IO._createTextFile(taskFilePath, newFileContent);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskHelper", "_removeTask", ex);
            }
            return result;
        }

        public static bool _errorTask(string task)
        {
            bool result = false;
            try
            {
                // SendEMail tasks are never recorded as errors. Any other non-empty task is
                // written as a blank line, a timestamp line and the task line.
                if (!string.IsNullOrEmpty(task) 
                    && task.IndexOf("Task=SendEMail") < 0)
                    {
                    string errorTaskFilePath = Path.Combine(RunTime.__applicationEMailPath, "errortasks.ifo");
                    result = IO._createTextFile(errorTaskFilePath, Environment.NewLine + DateTimes._getFormatDateTime() + Environment.NewLine + task, true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskHelper", "_errorTask", ex);
            }
            return result;
        }

        public static bool _createTask(Tasks tasks, string eMailAccountAddress, List<string> values)
        {
            bool result = false;
            string newTask = null;
            try
            {
                // These account-level kinds need no valid address; every other kind goes through
                // the address check below.
                if ((tasks == Tasks.AccountRefresh) || (tasks == Tasks.AccountFolderRefresh) || (tasks == Tasks.AccountRefreshExplicit) || (tasks == Tasks.EmptyTrash) || (tasks == Tasks.DeleteFromLocalFolder) || (tasks == Tasks.ShopRefreshExplicit))
                {
                    newTask = "Task=" + tasks.ToString() + "|";
                    if (tasks != Tasks.EmptyTrash && tasks != Tasks.DeleteFromLocalFolder)
                    {
                        if ((tasks == Tasks.AccountRefreshExplicit) & Validation._isValidEmail(eMailAccountAddress))
                        {
                            newTask = newTask + eMailAccountAddress;
                        }
                        else if (tasks == Tasks.ShopRefreshExplicit)
                        {
                            newTask = "Task=" + Tasks.ShopRefreshExplicit.ToString() + "|";
                        }
                        else
                        {
                            newTask = "Task=" + Tasks.AccountFolderRefresh.ToString() + "|";
                        }
                    }
                    // DeleteFromLocalFolder appends its first value; EmptyTrash stays
                    // "Task=EmptyTrash|".
                    if (tasks == Tasks.DeleteFromLocalFolder && values != null && values.Count > 0)
                    {
                        newTask = newTask + values[0].Trim();
                    }
                }
                else if (Validation._isValidEmail(eMailAccountAddress))
                {
                    // Kinds not listed here, or a wrong number of values, leave newTask null, so
                    // nothing is written and false is returned.
                    switch (tasks)
                    {
                        case Tasks.DragDrop:
                        case Tasks.DragDropOffline:
                            if (values != null && values.Count == 2)
                            {
                                newTask = "Task=" + tasks.ToString() + "|" + eMailAccountAddress + "|" + values[0].Trim() + "|" + values[1].Trim();
                                if (values[0].Trim().IndexOf("#") > 0)
                                {
                                    foreach (string eMailUid in values[0].Trim().Split('#'))
                                    {
                                        EMailStateHelper._setEmailStateInfo(eMailUid, MailManager.EMailState.Delete, true);
                                    }
                                }
                                else
                                {
                                    EMailStateHelper._setEmailStateInfo(values[0].Trim(), MailManager.EMailState.Delete, true);
                                }
                            }
                            break;

                        case Tasks.DeleteFromServer:
                        case Tasks.DeleteToTrash:
                            if (values != null && values.Count == 2)
                            {
                                newTask = "Task=" + tasks.ToString() + "|" + eMailAccountAddress + "|" + values[0].Trim() + "|" + values[1].Trim();
                                if (values[0].Trim().IndexOf("#") > 0)
                                {
                                    foreach (string eMailUid in values[0].Trim().Split('#'))
                                    {
                                        EMailStateHelper._setEmailStateInfo(eMailUid, MailManager.EMailState.Delete, true);
                                    }
                                }
                                else
                                {
                                    EMailStateHelper._setEmailStateInfo(values[0].Trim(), MailManager.EMailState.Delete, true);
                                }
                            }
                            break;

                        case Tasks.DeleteFromTrash:
                        case Tasks.MarkAsRead:
                        case Tasks.MarkAsUnread:
                        case Tasks.MarkAsUnreadExplicit:
                        case Tasks.SendEMail:
                            // Only the first value is used, even if more are passed.
                            if (values != null && values.Count >= 1)
                            {
                                newTask = "Task=" + tasks.ToString() + "|" + eMailAccountAddress + "|" + values[0].Trim();
                            }
                            break;
                    }
                }
                if ((newTask != null) && newTask.IndexOf("|") > 0)
                {
                    List<string> tasksOld = _getTasks();
                    // The duplicate check compares the record without its line break, because
                    // _getTasks returns lines without one.
                    if (tasksOld == null || tasksOld.IndexOf(newTask) < 0)
                    {
                        newTask = newTask + Environment.NewLine;
                        string taskFilePath = Path.Combine(RunTime.__applicationEMailPath, "tasks.ifo");
                        result = IO._createTextFile(taskFilePath, newTask, true);
                    }
                    else
                    {
                        // An identical task is already queued: the content is left unchanged, only
                        // the file's last write time is set to now, and the call counts as
                        // success.
                        DateTime lastTaskWriteDateTime = DateTime.Now;
                        File.SetLastWriteTime(Path.Combine(RunTime.__applicationEMailPath, "tasks.ifo"), lastTaskWriteDateTime);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskHelper", "_createTask", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the file content could not be read, and an empty list when it holds
        /// only blank lines. Lines are kept untrimmed, so _removeTask and the duplicate check match
        /// them exactly.
        /// </summary>
        public static List<string> _getTasks()
        {
            List<string> result = null;
            try
            {
                string taskFilePath = Path.Combine(RunTime.__applicationEMailPath, "tasks.ifo");
                string taskfileStream = IO._getFileStream(taskFilePath);
                if (taskfileStream != null)
                {
                    result = new List<string>();
                    foreach (string line in taskfileStream.Split(Environment.NewLine.ToCharArray()))
                    {
                        if (line != null && line.Trim() != "")
                        {
                            result.Add(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("TaskHelper", "_getTasks", ex);
            }
            return result;
        }
    }
}
