/*
 * Maintains the global RunTime.__youTubeIDs list from a list file chosen by language.
 * _loadYouTubeListFromServer downloads the list page for the configured language and saves it as
 * youtube_list.cfg or youtube_list_en.cfg in the application folder. It then calls
 * _loadYouTubeList, which parses that file into YouTubeID entries from lines of the form
 * "<type>|<id>=<description>". The two getters filter the loaded list by type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace DorsaVio.Functions
{
    public static class YouTubeHelper
    {

        public static bool __enableLatestYoutubeIDs = true;
        public static void _loadYouTubeListFromServer(bool async = true)
        {
            try
            {
                string fileName = "youtube_list";
                // Any language other than de uses the _en file. _loadYouTubeList applies the same
                // rule, so both methods read and write the same file.
                if (RunTime._configManager.__language != RunTime.__languages.de)
                {
                    fileName = "youtube_list_en";
                }
                string url = "https://www.newsfeed.example/html/news/" + fileName + ".html";
                if (async)
                {
                    using (var wc = new WebClient())
                    {
                        wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        // Runs when the download finishes. It saves and reloads only when there is
                        // no error and the text contains both "|" and "=", so a failed download
                        // leaves the old file and list untouched.
                        wc.DownloadStringCompleted += (s2, e2) =>
                        {
                            if (e2 != null && e2.Error == null && e2.Result != null && string.IsNullOrEmpty(e2.Result) == false && e2.Result.IndexOf("|") > -1 && e2.Result.IndexOf("=") > -1)
                            {
                                bool success = IO._createTextFile(Path.Combine(RunTime.__applicationPath, fileName + ".cfg"), e2.Result);
                                if (success)
                                {
                                    _loadYouTubeList();
                                }
                            }
                        };
                        wc.DownloadStringAsync(new Uri(url));
                    }
                }
                else
                {
                    using (var wc = new WebClient())
                    {
                        wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        // Synchronous path: exceptions from the download are logged by the outer
                        // catch, and the existing file is kept.
                        string response = wc.DownloadString(url);
                        if (response != null && string.IsNullOrEmpty(response) == false && response.IndexOf("|") > -1 && response.IndexOf("=") > -1)
                        {
                            bool success = IO._createTextFile(Path.Combine(RunTime.__applicationPath, fileName + ".cfg"), response);
                            if (success) _loadYouTubeList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("YouTubeHelper", "_loadYouTubeListFromServer", ex);
            }
        }


        public static void _loadYouTubeList()
        {
            try
            {
                // The list is replaced before the file is read, so a missing or invalid file
                // leaves an empty list rather than the previous one.
                RunTime.__youTubeIDs = new List<YouTubeID>();
                string fileName = "youtube_list";
                if (RunTime._configManager.__language != RunTime.__languages.de)
                {
                    fileName = "youtube_list_en";
                }
                string fileStream = IO._getFileStream(Path.Combine(RunTime.__applicationPath, fileName + ".cfg"));
                if (string.IsNullOrEmpty(fileStream) == false
                    && fileStream.IndexOf("|") > -1 && fileStream.IndexOf("=") > -1)
                {
                    if (fileStream.IndexOf(Environment.NewLine) < 0)
                    {
                        fileStream = fileStream + Environment.NewLine;
                    }
                    string[] allLines = fileStream.Split(Environment.NewLine.ToCharArray());
                    if (allLines != null && allLines.Length > 0)
                    {
                        foreach (string currentLine in allLines)
                        {
                            if (currentLine != null && currentLine.IndexOf("|") > -1 && currentLine.IndexOf("=") > -1)
                            {
                                try
                                {
                                    YouTubeID.YouTubeType currentType;
                                    // The type before "|" must parse as a YouTubeType name
                                    // (case-sensitive). For example, "Video|abc123=Intro clip"
                                    // gives id "abc123" and description "Intro clip", if Video is
                                    // a member. A line like "a=b|c" throws on the missing "=" part
                                    // and is skipped by the inner catch.
                                    if (Enum.TryParse(currentLine.Split('|')[0].Trim(), out currentType))
                                    {
                                        YouTubeID currentYouTubeID = new YouTubeID();
                                        currentYouTubeID.youTubeType = currentType;
                                        currentYouTubeID.id = currentLine.Split('|')[1].Trim().Split('=')[0].Trim();
                                        currentYouTubeID.description = currentLine.Split('|')[1].Trim().Split('=')[1].Trim();
                                        RunTime.__youTubeIDs.Add(currentYouTubeID);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("YouTubeHelper", "_loadYouTubeList", ex);
            }
        }


        /// <summary>
        /// Always returns a list: empty when nothing is loaded or nothing matches, otherwise a new
        /// list that holds the same YouTubeID objects as the global list.
        /// </summary>
        public static List<YouTubeID> _getYouTubeIDs(YouTubeID.YouTubeType youTubeType)
        {
            List<YouTubeID> youTubeIdsFound = new List<YouTubeID>();
            try
            {
                if (RunTime.__youTubeIDs != null && RunTime.__youTubeIDs.Count > 0)
                {
                    List<YouTubeID> youTubesFound = RunTime.__youTubeIDs.Where(x => x.youTubeType == youTubeType).ToList();
                    if (youTubesFound != null && youTubesFound.Count > 0)
                    {
                        youTubeIdsFound = youTubesFound;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("YouTubeHelper", "_getYouTubeIDs", ex);
            }
            return youTubeIdsFound;
        }

        public static List<YouTubeControlElement> _getYouTubeControlElements(YouTubeID.YouTubeType youTubeType)
        {
            List<YouTubeControlElement> list = new List<YouTubeControlElement>();
            try
            {
                if(RunTime.__youTubeIDs != null && RunTime.__youTubeIDs.Count > 0)
                {
                    List<YouTubeID> youTubesFound = RunTime.__youTubeIDs.Where(x => x.youTubeType == youTubeType).ToList();
                    if (youTubesFound != null && youTubesFound.Count > 0)
                    {
                        foreach(YouTubeID youTubeID in youTubesFound)
                        {
                            // Entries with an empty id or description are skipped, so the result
                            // can be shorter than _getYouTubeIDs for the same type.
                            if (youTubeID != null && string.IsNullOrEmpty(youTubeID.id) == false && string.IsNullOrEmpty(youTubeID.description) == false)
                            {
                                YouTubeControlElement youTubeControlElement = new YouTubeControlElement(youTubeID.id, youTubeID.description);
                                list.Add(youTubeControlElement);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("YouTubeHelper", "_getYouTubeControlElements", ex);
            }
            return list;
        }
    }
}
