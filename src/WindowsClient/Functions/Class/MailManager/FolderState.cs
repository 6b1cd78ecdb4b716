/*
 * Holds display settings for one mail folder: hidden flag, replacement name, column layout and
 * folder type. They live in a FolderState.ifo file of key:value lines inside the folder. _load
 * resets to defaults and then reads whatever known keys the file has; _save writes all four keys,
 * but only when no file exists or overwrite asks for the old one to be deleted.
 */
using System;
using System.IO;

namespace DorsaVio.Functions
{
    public class FolderState
    {


        #region properties

        public bool __hidden { get; set; }

        public string __newFolderName { get; set; }

        /// <summary>
        /// Column layout split on '|' from the columnstate line; null when that line is empty or
        /// missing.
        /// </summary>
        public string[] __columnState { get; set; }

        public MailManager.EMailFolderType __eMailFolderType { get; set; }

        #endregion


        #region constructors

        public FolderState()
        {
            _reset();
        }

        #endregion


        #region methods

        public void _reset()
        {
            __hidden = false;
            __newFolderName = null;
            __columnState = null;
            __eMailFolderType = MailManager.EMailFolderType.InBox;
        }

        /// <summary>
        /// Takes a folder path or a path ending in folderstate.ifo, compared case-insensitively
        /// after lower-casing. Returns true once the text is split into lines, even if no key
        /// matched; a missing file, empty text or text without a line break returns false and
        /// leaves the reset defaults. Keys are matched case-sensitively at the line start.
        /// </summary>
        public bool _load(string filePath)
        {
            bool b_Return = false;

            try
            {
                //reset
                _reset();

                //check the arguments
                if (!string.IsNullOrEmpty(filePath))
                {
                    //check if the filePath is a folder and set the filePath as the folderstate.ifo file inside it
                    if (!filePath.Trim().ToLower().EndsWith("folderstate.ifo"))
                    {
                        filePath = System.IO.Path.Combine(filePath, "folderstate.ifo");
                    }

                    //check the filePath
                    if (IO._existFile(filePath))
                    {
                        //load the file as text
                        string fileText = IO._getFileStream(filePath);

                        //check if the filetext have more than one line
                        if (!string.IsNullOrEmpty(fileText) && fileText.IndexOf(System.Environment.NewLine) > -1)
                        {
                            //get every line of the file
                            string[] split_t = fileText.Split(System.Environment.NewLine.ToCharArray());

                            //check if the file have more than one line
                            if (split_t != null && split_t.Length > 0)
                            {
                                //loop through the file lines
                                foreach (string s in split_t)
                                {
                                    //check if the line is formated correctly
                                    if (s.StartsWith("emailfoldertype:"))
                                    {
                                        // Enum.Parse is case-sensitive and throws on an unknown
                                        // name; the catch logs it and false is returned, with keys
                                        // already read kept.
                                        __eMailFolderType = (MailManager.EMailFolderType)Enum.Parse(typeof(MailManager.EMailFolderType), s.Split(':')[1]);
                                    }
                                    if (s.StartsWith("hiddenstate:"))
                                    {
                                        __hidden = Format._convertToBool(s.Split(':')[1]);
                                    }
                                    if (s.StartsWith("newfoldername:"))
                                    {
                                        // Substring keeps any colons in the name, while the other
                                        // keys use Split(':')[1] and drop anything after a second
                                        // colon.
                                        __newFolderName = s.Substring("newfoldername:".Length);
                                    }
                                    if (s.StartsWith("columnstate:") && s.Split(':')[1].Trim().Length > 0)
                                    {
                                        // An empty columnstate value skips this, leaving
                                        // __columnState null.
                                        __columnState = s.Split(':')[1].Trim().Split('|');
                                    }
                                }

                                //return true
                                b_Return = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                //write to the log file
                ErrorHandling._writeToLogFile("MailManager.FolderState", "_load", e1);
            }

            //return the value
            return b_Return;
        }

        /// <summary>
        /// Writes FolderState.ifo into an existing folder. With overwrite false and a file already
        /// present, nothing is written and false is returned; with overwrite the old file is
        /// deleted first. The four lines are in the form _load reads back.
        /// </summary>
        public bool _save(string folderPath, bool overwrite = false)
        {
            bool b_Return = false;

            try
            {
                //check the arguments
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    //set the filePath
                    string filePath = System.IO.Path.Combine(folderPath, "FolderState.ifo");

                    //delete the existing file if it should be overwritten
                    if (overwrite)
                    {
                        IO._deleteFile(filePath);
                    }

                    //check the filePath
                    if (!IO._existFile(filePath))
                    {
                        //map up the file text
                        string fileText = "hiddenstate:" + __hidden.ToString();

                        fileText += System.Environment.NewLine;

                        // A null or empty array is written as an empty value, which _load turns
                        // back into null.
                        if (__columnState != null && __columnState.Length != 0)
                        {
                            fileText += "columnstate:" + string.Join("|", __columnState);
                        }
                        else
                        {
                            fileText += "columnstate:";
                        }

                        fileText += System.Environment.NewLine;

                        // Stored by enum name, the form Enum.Parse in _load expects.
                        fileText += "emailfoldertype:" + __eMailFolderType.ToString();

                        fileText += System.Environment.NewLine;

                        // _load reads this line back with Substring, so an empty value comes back
                        // as an empty string, not null.
                        fileText += "newfoldername:" + Format._replaceIsNullOrEmpty(__newFolderName, "");

                        fileText += System.Environment.NewLine;

                        //save the folderState
                        b_Return = IO._createTextFile(filePath, fileText);
                    }
                }
            }
            catch (Exception e1)
            {
                //write to the log file
                ErrorHandling._writeToLogFile("MailManager.FolderState", "_save", e1);
            }

            //return the value
            return b_Return;
        }

        #endregion

    }
}
