/*
 * Loads the display settings for one assistant popup from an encrypted per-type config file, and
 * turns the GIF animations in an assistant folder into numbered PNG frames. _load first sets most
 * settings to fixed defaults. It then reads "<AssistentType>.cfg" from the assistant folder and
 * overrides settings key by key. If no image came from the file, it looks for an image named after
 * the type. _prepareGIFs works on its own: for each GIF it fills a sibling folder with one PNG per
 * frame, and skips GIFs whose folder already holds enough PNGs. Both methods log exceptions
 * instead of throwing them.
 */
using System;
using System.Drawing;
using System.IO;
using CYDANO;
using CYDANO.XAML;

namespace DorsaVio.Functions
{
    /// <summary>
    /// Holds one assistant's settings as public properties that _load fills; a new instance has
    /// only the type defaults (null, 0, false) until _load runs.
    /// </summary>
    public class AssistentManager
    {
            public System.Drawing.Image __image { get; set; }
            public string __imageFilePath { get; set; }
            public string __name { get; set; }
            public string __playSound { get; set; }
            public int __soundVolume { get; set; }
            public bool __playSoundEndless { get; set; }
            public string __textToSpeak { get; set; }
            public Color __backGroundColor { get; set; }
            public bool __autoClose { get; set; }
            public int __autoCloseSeconds { get; set; }
            public int __autoCloseRuns { get; set; }
            public int __voiceWaitingMilliSeconds { get; set; }
            public int __animationWaitingMilliSeconds { get; set; }
            public int __animationImageSteps { get; set; }
            public int __animationSpeed { get; set; }
            public int __width { get; set; }
            public int __height { get; set; }
            /// <summary>
            /// Private flag backing a private property; _load sets it from the config key
            /// mintomaxsizeanimation, and nothing outside this class can read it.
            /// </summary>
            private bool _minToMaxSizeAnimation;
            private bool __minToMaxSizeAnimation { get {return _minToMaxSizeAnimation; } set { _minToMaxSizeAnimation = value; } }
            private int _minToMaxSizeStartPercentage;
            private int __minToMaxSizeStartPercentage { get { return _minToMaxSizeStartPercentage; } set { _minToMaxSizeStartPercentage = value; } }
            private int _maxWidth;
            private int __maxWidth { get { return _maxWidth; } set { _maxWidth = value; } }
            private int _maxHeight;
            private int __maxHeight { get { return _maxHeight; } set { _maxHeight = value; } }



        /// <summary>
        /// Choices for the image fallback in _load. A specific value tries exactly one extension.
        /// With all, every name of this enum, including the word all itself, is passed as the
        /// extension list.
        /// </summary>
        public enum AssistentImageType
        {
            all,jpg,png,gif
        }



        /// <summary>
        /// Each name is used verbatim as a file base name, so PleaseWait reads PleaseWait.cfg and
        /// falls back to PleaseWait.&lt;ext&gt;.
        /// </summary>
        public enum AssistentType
        {
            newEMail, Logo, StartSequence, PleaseWait,SendMail,OnlineShop
        }

        public AssistentManager()
        { }


        /// <summary>
        /// Returns true only when the config file exists, decrypts to text with a line break after
        /// its first character, and is parsed. The defaults and the image fallback still apply when
        /// it returns false, so callers get usable settings either way. __image is not reset here,
        /// so on a reused instance an image from an earlier load skips the fallback search at the
        /// end.
        /// </summary>
        public bool _load(string assistentName, AssistentType assistentType, AssistentImageType assistentImageType, LanguageManager languageManager, bool loadFromAssistentCreator = false)
        {
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(assistentName) == false)
                {
                    // Names without a leading "~" get a fixed default subfolder prefix: "Bot"
                    // becomes that prefix plus "/Bot", while "~Custom/Bot" is kept as is.
                    assistentName = assistentName.Trim();
                    if (!assistentName.StartsWith("~"))
                    {
                        assistentName = "~ZENLATEC/" + assistentName;
                    }
                    this.__name = assistentName;
                    // Defaults applied before the file is read, so any key missing from the config
                    // keeps them: 400x200, transparent background, auto close after 5 seconds for
                    // 1 run, sound repeating, one animation step.
                    this.__autoClose = true;
                    this.__autoCloseRuns = 1;
                    this.__autoCloseSeconds = 5;
                    this.__backGroundColor = Color.Transparent;
                    this.__height = 200;
                    this.__width = 400;
                    this.__playSound = null;
                    this.__textToSpeak = null;
                    this.__voiceWaitingMilliSeconds = 1500;
                    this.__animationWaitingMilliSeconds = 50;
                    this.__animationSpeed = 50;
                    this.__playSoundEndless = true;
                    this.__animationImageSteps = 1;
                    // Muster laden 
                    string assistentFolder = Path.Combine(RunTime.__applicationAssistentPath, assistentName);
                    // The prefix brings a forward slash into the combined path, so slashes are
                    // turned into backslashes and one level of doubled backslashes is collapsed,
                    // e.g. "base\~X/Bot" becomes "base\~X\Bot".
                    assistentFolder = assistentFolder.Replace("/", "\\").Replace("\\\\", "\\");
                    if(loadFromAssistentCreator)
                    {
                        // The two GetParent calls climb from the application path to its
                        // grandparent, e.g. C:\Proj\bin\Debug gives C:\Proj. The assistant is then
                        // read from Themes\Assistent\<name> under it, with the name still carrying
                        // any prefix added above.
                        assistentFolder = Directory.GetParent(Directory.GetParent(RunTime.__applicationPath).FullName).FullName;
                        assistentFolder = Path.Combine(assistentFolder, "Themes", "Assistent", assistentName);
                    }
                    if (IO._existFile(Path.Combine(assistentFolder, assistentType.ToString() + ".cfg")))
                    {
                        string assistentFileStream = IO._getFileStream(Path.Combine(assistentFolder, assistentType.ToString() + ".cfg"));
                        // Content of 10 characters or fewer is treated as no config, and result
                        // stays false.
                        if (assistentFileStream != null && assistentFileStream.Length > 10)
                        {
                            assistentFileStream = Crypt._deCryptZenlaTecData(assistentFileStream);
                            // IndexOf > 0 requires a line break after the first character, so a
                            // single-line config is never parsed, even after successful
                            // decryption.
                            if (assistentFileStream != null && assistentFileStream.IndexOf(Environment.NewLine) > 0)
                            {
                                // Splitting on both \r and \n leaves empty entries between them
                                // for CRLF text; the empty check below skips those.
                                string[] assistentFileStreamLines = assistentFileStream.Split(Environment.NewLine.ToCharArray());
                                if (assistentFileStreamLines != null && assistentFileStreamLines.Length > 0)
                                {
                                    foreach (string assistentFileStreamLine in assistentFileStreamLines)
                                    {
                                        // IndexOf > 0 also skips lines that start with "=". Only
                                        // the text between the first and second "=" is taken as
                                        // the value, so "texttospeak=a=b" yields "a". Keys are
                                        // trimmed and compared in lowercase, and unknown keys are
                                        // ignored.
                                        if (!string.IsNullOrEmpty(assistentFileStreamLine) && assistentFileStreamLine.IndexOf("=") > 0)
                                        {
                                            switch (assistentFileStreamLine.Split('=')[0].Trim().ToLower())
                                            {
                                                case "mintomaxsizeanimation":
                                                    this.__minToMaxSizeAnimation = Format._convertToBool(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "autoclose":
                                                    this.__autoClose = Format._convertToBool(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "animationspeed":
                                                    this.__animationSpeed = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "animationimagesteps":
                                                    this.__animationImageSteps = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "autocloseruns":
                                                    this.__autoCloseRuns = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "autocloseseconds":
                                                    this.__autoCloseSeconds = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "backgroundcolor":
                                                    this.__backGroundColor = SkinControlsHelper._getColor(assistentFileStreamLine.Split('=')[1].Trim(), Color.Transparent);
                                                    break;
                                                case "height":
                                                    this.__height = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "width":
                                                    this.__width = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                // Keys match only as spelled in these cases,
                                                // including the single l in "miliseconds".
                                                case "voicewaitingmiliseconds":
                                                    this.__voiceWaitingMilliSeconds = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "animationwaitingmiliseconds":
                                                    this.__animationWaitingMilliSeconds = Format._convertToInt(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "playsound":
                                                    if (!string.IsNullOrEmpty(assistentFileStreamLine.Split('=')[1].Trim()))
                                                    {
                                                        // The sound path is relative to the assistant
                                                        // folder. For any language other than de, a sibling
                                                        // file with _en before the extension replaces it if
                                                        // that file exists, e.g. hello.wav becomes
                                                        // hello_en.wav. An empty value leaves __playSound
                                                        // null.
                                                        this.__playSound = Path.Combine(assistentFolder, assistentFileStreamLine.Split('=')[1].Trim());
                                                        if (languageManager.__activeLanguage != RunTime.__languages.de
                                                        && IO._existFile(Path.Combine(assistentFolder, Path.GetFileNameWithoutExtension(assistentFileStreamLine.Split('=')[1].Trim()) + "_en" + Path.GetExtension(assistentFileStreamLine.Split('=')[1].Trim()))))
                                                        {
                                                            this.__playSound = Path.Combine(assistentFolder, Path.GetFileNameWithoutExtension(assistentFileStreamLine.Split('=')[1].Trim()) + "_en" + Path.GetExtension(assistentFileStreamLine.Split('=')[1].Trim()));
                                                        }
                                                    }
                                                    break;
                                                case "playsoundendless":
                                                    this.__playSoundEndless = Format._convertToBool(assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                                case "texttospeak":
                                                    this.__textToSpeak = assistentFileStreamLine.Split('=')[1].Trim();
                                                    break;
                                                case "image":
                                                    //Default Bild
                                                    this.__image = ImageFunctions._imageFromFile(Path.Combine(assistentFolder, assistentFileStreamLine.Split('=')[1].Trim()), true);
                                                    this.__imageFilePath = Path.Combine(assistentFolder, assistentFileStreamLine.Split('=')[1].Trim());
                                                    break;
                                            }
                                        }
                                    }
                                    // Set after the loop whatever keys matched, so a file holding
                                    // only unknown keys still counts as loaded.
                                    result = true;
                                }
                            }
                        }
                    }
                    //-------------------------------
                    // Kein Bild in der ConfigDatei vorhanden, dann nach der Erweiterung suchen.
                    //-------------------------------
                    if (this.__image == null)
                    {
                        if (assistentImageType == AssistentImageType.all)
                        {
                            // Searches only the top level of the assistant folder for "<type>.*"
                            // and passes the enum names as the allowed extension list; the first
                            // match returned is loaded.
                            string imageFileLoad = IO._findFirstFile(assistentFolder, assistentType.ToString() + ".*", System.IO.SearchOption.TopDirectoryOnly, Enum.GetNames(typeof(AssistentImageType)));
                            if (IO._existFile(imageFileLoad))
                            {
                                this.__image = ImageFunctions._imageFromFile(imageFileLoad, true);
                            }
                        }
                        else
                        {
                            // Only the exact file "<type>.<ext>" is tried, e.g. Logo.png for
                            // AssistentType.Logo with AssistentImageType.png.
                            if (IO._existFile(Path.Combine(assistentFolder, assistentType.ToString() + "." + assistentImageType.ToString())))
                            {
                                this.__image = ImageFunctions._imageFromFile(Path.Combine(assistentFolder, assistentType.ToString() + "." + assistentImageType.ToString()), true);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Settings applied before the exception stay on the instance, and the method
                // returns false.
                ErrorHandling._writeToLogFile("Assistent", "_load", ex);
            }
            return result;
        }



        /// <summary>
        /// Names containing "|" are skipped. Unlike _load, no prefix is added, so the name must
        /// already be the folder path under the assistant directory. Each GIF is handled on its
        /// own, and its frames are written only when they are missing or incomplete.
        /// </summary>
        public void _prepareGIFs(string assistentName, ProgressBarDialog progressBarDialog)
        {
            try
            {
                if (string.IsNullOrEmpty(assistentName) == false && assistentName.IndexOf("|") < 0)
                {
                    string[] gifFiles = IO._getStringArrayFileNames(Path.Combine(RunTime.__applicationAssistentPath, assistentName).Replace("/", "\\").Replace("\\\\", "\\"), System.IO.SearchOption.TopDirectoryOnly, "*.gif");
                    if (gifFiles != null && gifFiles.Length > 0)
                    {
                        int i = 0;
                        foreach (string gifFile in gifFiles)
                        {
                            i++;
                            Image image = ImageFunctions._imageFromFile(gifFile, true);
                            if (image != null)
                            {
                                // Frames go into a folder named after the GIF without its
                                // extension: Wave.gif gets Wave\1.png, Wave\2.png, and so on.
                                string gifFolder = Path.Combine(Path.GetDirectoryName(gifFile), Path.GetFileNameWithoutExtension(gifFile));
                                gifFolder = gifFolder.Replace("/", "\\").Replace("\\\\", "\\");
                                int countFrames = ImageFunctions._countFrameSequenceImages(image);
                                int countPngFiles = 0;
                                string[] pngfiles = IO._getStringArrayFileNames(gifFolder, SearchOption.TopDirectoryOnly, "*.png");
                                if (pngfiles != null && pngfiles.Length > 0)
                                {
                                    countPngFiles = pngfiles.Length;
                                }
                                // Frames are written again when the folder is missing or holds
                                // fewer PNGs than the GIF has frames. For example, 12 frames and 8
                                // PNGs causes all 12 to be written, overwriting the numbered files
                                // already there.
                                if (!Directory.Exists(gifFolder) || countPngFiles < countFrames)
                                {
                                    IO._createFolder(gifFolder, true);
                                    Image[] imagesToConvert = ImageFunctions._getFrameSequenceImages(image, progressBarDialog);
                                    if (imagesToConvert != null && imagesToConvert.Length > 0)
                                    {
                                        countPngFiles = 0;
                                        foreach (Image imageToConvert in imagesToConvert)
                                        {
                                            countPngFiles++;
                                            if (progressBarDialog != null)
                                            {
                                                // Integer percentage of frames saved so far; for
                                                // frame 3 of 8 it is 300 / 8 = 37.
                                                int percent = (countPngFiles * 100) / imagesToConvert.Length;
                                                progressBarDialog._setProgressBarValue(null, null, percent);
                                            }
                                            imageToConvert.Save(Path.Combine(gifFolder, countPngFiles.ToString() + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                                            // Each frame is disposed right after saving. If its
                                            // file does not appear, the whole frame folder is
                                            // deleted and the loop stops, so the next run finds no
                                            // folder and starts over.
                                            imageToConvert.Dispose();
                                            if (!IO._existFile(Path.Combine(gifFolder, countPngFiles.ToString() + ".png")))
                                            {
                                                IO._deleteFolder(gifFolder);
                                                break;
                                            }

                                        }
                                    }
                                }
                                // The source GIF is disposed only after its frames have been
                                // extracted and saved.
                                image.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("Assistent", "_prepareGIFs", ex);
            }
        }
    }
}
