/*
 * Converts, resizes, re-encodes and inspects images, working across GDI+ (System.Drawing) and WPF
 * imaging types as well as base64 and byte-array forms. File-based helpers load through
 * _imageFromFile, which hands back a copy detached from the file. Several resize overloads then
 * overwrite that same file in place. The size queries, the percent resize and the base64 export
 * all route through that loader, and the URL loader treats the local file path as a download
 * cache. Many methods swallow exceptions and signal failure with null, zero or false, while the
 * resize, crop and base64-decode helpers let exceptions reach the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace DorsaVio.Functions
{
    public static class ImageFunctions
    {
        /// <summary>
        /// Maps a base64 string to a file extension by comparing its first five characters,
        /// uppercased, with fixed prefixes; any other prefix yields an empty string. The input must
        /// be non-null and at least five characters long, because Substring throws otherwise. It
        /// must also be raw base64, since a "data:" URI prefix matches no case.
        /// </summary>
        public static string _getFileExtensionFromBase64(string base64String)
        {
            switch (base64String.Substring(0, 5).ToUpper())
            {
                case "IVBOR":
                    return ".png";
                case "/9J/4":
                    return ".jpg";
                case "AAAAF":
                    return ".mp4";
                case "JVBER":
                    return ".pdf";
                case "AAABA":
                    return ".ico";
                case "UMFYI":
                    return ".rar";
                case "E1XYD":
                    return ".rtf";
                case "U1PKC":
                    return ".txt";
                case "MQOWM":
                // Two different prefixes both map to ".srt".
                case "77U/M":
                    return ".srt";
                default:
                    return string.Empty;
            }
        }

        #region GIF
        /// <summary>
        /// Returns the number of frames along the time dimension. A null image or any exception
        /// from GetFrameCount gives 0, so callers can treat 0 as "not a frame sequence".
        /// </summary>
        public static int _countFrameSequenceImages(Image image)
        {
            if (image != null)
            {
                try
                {
                    return image.GetFrameCount(FrameDimension.Time);
                }
                catch
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Copies every time frame of the image into its own Image. SelectActiveFrame changes which
        /// frame the source shows, so each frame is cloned right after it is selected, and after
        /// the loop the source is left on its last frame. The caller owns the returned clones.
        /// Unlike _countFrameSequenceImages, no exception is caught here.
        /// </summary>
        public static Image[] _getFrameSequenceImages(Image image, CYDANO.XAML.ProgressBarDialog progressBarDialog = null)
        {
            if (image == null)
            {
                return new Image[0];
            }
            int frameCount = image.GetFrameCount(FrameDimension.Time);
            var images = new Image[frameCount];
            for (int i = 0; i < frameCount; i++)
            {
                image.SelectActiveFrame(FrameDimension.Time, i);
                images[i] = (Image)image.Clone();
                if (progressBarDialog != null)
                {
                    // Progress is computed before the current frame counts as done, so it never
                    // reaches 100: with 4 frames the reported values are 0, 25, 50 and 75.
                    int percent = (i * 100) / frameCount;
                    progressBarDialog._setProgressBarValue(null, null, percent);
                }
            }
            return images;
        }

        /// <summary>
        /// Returns a clone of one frame, and an index past the last frame falls back to frame 0:
        /// index 7 on a 5-frame image gives frame 0. A negative index, a null image or an exception
        /// returns the source instance itself rather than a copy, so disposing the result then
        /// disposes the source.
        /// </summary>
        public static Image _getFrameSequenceImage(Image image, int sequenceIndex)
        {
            Image sequenceImage = image;
            try
            {
                if (image != null && sequenceIndex > -1)
                {
                    int frameCount = image.GetFrameCount(FrameDimension.Time);
                    if (sequenceIndex > (frameCount - 1))
                    {
                        sequenceIndex = 0;
                    }
                    image.SelectActiveFrame(FrameDimension.Time, sequenceIndex);
                    sequenceImage = (Image)image.Clone();
                }
            }
            catch
            {
                sequenceImage = image;
            }
            return sequenceImage;
        }
        #endregion

        /// <summary>
        /// Scales each axis on its own, so the aspect ratio follows the requested size: a 200x100
        /// image asked for 100x100 gets factors 0.5 and 1.0. The result is a TransformedBitmap over
        /// the original rather than a re-encoded copy.
        /// </summary>
        public static ImageSource _resizeBitmapImage(BitmapImage bitmapImage, int width, int height)
        {
            if (bitmapImage == null)
            {
                return null;
            }
            else
            {
                return new TransformedBitmap(bitmapImage, new ScaleTransform((double)width / bitmapImage.PixelWidth, (double)height / bitmapImage.PixelHeight));
            }
        }

        /// <summary>
        /// Quality level shared by _compressImage and the file-based resize overloads. Each level
        /// picks an encoder quality value and, for file resizes, a set of GDI+ rendering modes.
        /// </summary>
        public enum ConversionQualitity
        {
            low,
            medium,
            high
        }

        /// <summary>
        /// Decodes the base64 text and writes the bytes to filePath, overwriting any file there;
        /// invalid base64 or a write error returns false. Otherwise the result comes from
        /// IO._existFile on the path afterwards, so when nothing is written it reports on whatever
        /// is already at that path. The text must be raw base64, because Convert.FromBase64String
        /// rejects a "data:" prefix.
        /// </summary>
        public static bool _createImageFileFromBase64(string filePath, string base64String)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(base64String))
                {
                    File.WriteAllBytes(filePath, Convert.FromBase64String(base64String));
                }
            }
            catch { return false; }
            return IO._existFile(filePath);
        }

        /// <summary>
        /// Encodes a WPF bitmap in the format picked by the extension, compared case-insensitively.
        /// Only ".png", ".gif", ".bmp" and ".jpg" are handled, so ".jpeg" or any other value
        /// returns null, as does a null image or an empty extension. The image becomes the
        /// encoder's single frame.
        /// </summary>
        public static byte[] _bitmapImageToByteArray(BitmapImage bitmapImage, string fileExtension)
        {
            if (bitmapImage == null || string.IsNullOrEmpty(fileExtension))
            {
                return null;
            }
            byte[] r = null;
            BitmapEncoder encode = null;
            switch (fileExtension.ToLower())
            {
                case ".png":
                    encode = new PngBitmapEncoder();
                    break;
                case ".gif":
                    encode = new GifBitmapEncoder();
                    break;
                case ".bmp":
                    encode = new BmpBitmapEncoder();
                    break;
                case ".jpg":
                    encode = new JpegBitmapEncoder();
                    break;
            }
            if (encode != null)
            {
                encode.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (MemoryStream mss = new MemoryStream())
                {
                    encode.Save(mss);
                    mss.Seek(0, SeekOrigin.Begin);
                    r = mss.ToArray();
                }
            }
            return r;
        }

        /// <summary>
        /// Fits the image inside the requested box while keeping its aspect ratio, using the
        /// smaller of the two scale factors. For a portrait source the box's width and height are
        /// swapped first, so the box follows the image's orientation. For example, a 500x1000 image
        /// with size 400x300 uses 300x400, giving factors 0.6 and 0.4, and becomes 200x400. Scaling
        /// up is not prevented.
        /// </summary>
        public static Image _resizeImage(Image imgToResize, System.Drawing.Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;
            // Size is a struct passed by value, so this swap does not change the caller's value.
            if (sourceWidth < sourceHeight)
            {
                int buff = size.Width;
                size.Width = size.Height;
                size.Height = buff;
            }
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);
            // When one side truncates to zero it takes the other side's length, and the aspect
            // ratio is lost in that case. For example, a 1000x2 image scaled by 0.2 gives 200x0
            // and then 200x200.
            if (destWidth == 0)
            {
                destWidth = destHeight;
            }
            if (destHeight == 0)
            {
                destHeight = destWidth;
            }
            // If both sides are zero, the original instance is returned instead of a new Bitmap,
            // so the result may be the caller's own image.
            if (destWidth > 0 && destHeight > 0)
            {
                return new Bitmap(imgToResize, new System.Drawing.Size(destWidth, destHeight));
            }
            else
            {
                return imgToResize;
            }
        }

        /// <summary>
        /// Uses the same fitting and orientation swap as the Image-returning overload, but
        /// compresses the scaled bitmap to bytes with _compressImage and then disposes it. There is
        /// no positive-size check here, so a size that fits to 0x0 makes the Bitmap constructor
        /// throw.
        /// </summary>
        public static byte[] _resizeImage(Image imgToResize, System.Drawing.Size size, ConversionQualitity quality)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;
            if (sourceWidth < sourceHeight)
            {
                int buff = size.Width;
                size.Width = size.Height;
                size.Height = buff;
            }
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);
            if (destWidth == 0)
            {
                destWidth = destHeight;
            }
            if (destHeight == 0)
            {
                destHeight = destWidth;
            }
            // Assigning the new Bitmap to the parameter only rebinds the local name, so this using
            // block does not dispose the caller's image.
            using (imgToResize = new Bitmap(imgToResize, new System.Drawing.Size(destWidth, destHeight)))
            {
                return _compressImage(imgToResize, quality);
            }
        }

        /// <summary>
        /// Encodes the image as PNG into a byte array and passes the quality level as an encoder
        /// Quality parameter: low 25, medium 50, high 100.
        /// </summary>
        private static byte[] _compressImage(Image image, ConversionQualitity quality)
        {
            int imageCompressRatio = 100;
            switch (quality)
            {
                case ConversionQualitity.low:
                    imageCompressRatio = 25;
                    break;
                case ConversionQualitity.medium:
                    imageCompressRatio = 50;
                    break;
                case ConversionQualitity.high:
                    imageCompressRatio = 100;
                    break;
            }
            // First throws InvalidOperationException if no installed codec has the PNG format
            // GUID.
            ImageCodecInfo pngEncoder = ImageCodecInfo.GetImageDecoders().First(c => c.FormatID == ImageFormat.Png.Guid);
            EncoderParameters encoderParameters = new EncoderParameters(1) { Param = { [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)imageCompressRatio) } };
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, pngEncoder, encoderParameters);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Rewrites the file in place as a JPEG, whatever its extension, on a canvas of exactly the
        /// requested size at the given DPI. The image is fitted inside that canvas with its aspect
        /// ratio kept and drawn at the top-left corner, so the uncovered area stays black. For
        /// example, 1000x500 into 400x400 is drawn at 400x200, leaving the lower 200 rows black.
        /// For a portrait source the requested width and height are swapped first, so the canvas
        /// itself turns portrait.
        /// </summary>
        public static void _resizeImage(int newWidth, int newHeight, string filePath, float resolution = 200, ConversionQualitity quality = ConversionQualitity.medium)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                Image img = _imageFromFile(filePath);
                if (img == null) return;
                ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo encoder = null;
                var originalWidth = img.Width;
                var originalHeight = img.Height;
                if (originalWidth < originalHeight)
                {
                    int buff = newWidth;
                    newWidth = newHeight;
                    newHeight = buff;
                }
                float nPercent = 0;
                float nPercentW = 0;
                float nPercentH = 0;
                nPercentW = ((float)newWidth / (float)originalWidth);
                nPercentH = ((float)newHeight / (float)originalHeight);
                if (nPercentH < nPercentW)
                    nPercent = nPercentH;
                else
                    nPercent = nPercentW;
                int destWidth = (int)(originalWidth * nPercent);
                int destHeight = (int)(originalHeight * nPercent);
                // Format24bppRgb has no alpha channel, so the black Clear is the color that shows
                // behind any transparent source pixels.
                Bitmap destin = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                destin.SetResolution(resolution, resolution);
                Graphics graph = Graphics.FromImage(destin);
                graph.Clear(System.Drawing.Color.Black);
                // The parameterless EncoderParameters holds one slot. The switch fills it with the
                // quality value (10, 50 or 100) alongside the matching rendering modes.
                EncoderParameters encoderParameters = new EncoderParameters();
                switch (quality)
                {
                    case ConversionQualitity.low:
                        graph.InterpolationMode = InterpolationMode.Low;
                        graph.CompositingQuality = CompositingQuality.HighSpeed;
                        graph.SmoothingMode = SmoothingMode.HighSpeed;
                        graph.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 10L);
                        break;
                    case ConversionQualitity.medium:
                        graph.InterpolationMode = InterpolationMode.Default;
                        graph.CompositingQuality = CompositingQuality.Default;
                        graph.SmoothingMode = SmoothingMode.Default;
                        graph.PixelOffsetMode = PixelOffsetMode.Default;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L);
                        break;
                    case ConversionQualitity.high:
                        graph.InterpolationMode = InterpolationMode.HighQualityBilinear;
                        graph.CompositingQuality = CompositingQuality.HighQuality;
                        graph.SmoothingMode = SmoothingMode.HighQuality;
                        graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                        break;
                }
                // Picks the installed encoder whose MIME type is "image/jpeg"; if several match,
                // the last one wins.
                foreach (ImageCodecInfo t in info)
                {
                    if (t.MimeType == "image/jpeg")
                    {
                        encoder = t;
                    }
                }
                graph.DrawImage(img, new System.Drawing.Rectangle(0, 0, destWidth, destHeight), new System.Drawing.Rectangle(0, 0, originalWidth, originalHeight), GraphicsUnit.Pixel);
                graph.Dispose();
                img.Dispose();
                destin.Save(filePath, encoder, encoderParameters);
                destin.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the file in place as a 24-bit JPEG at the same pixel size, changing only DPI
        /// and quality. Transparent areas come out black because the canvas is cleared to black
        /// first. Quality levels and encoder choice match the sized overload above.
        /// </summary>
        public static void _resizeImage(string filePath, float resolution = 200, ConversionQualitity quality = ConversionQualitity.medium)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                Image img = _imageFromFile(filePath);
                if (img == null) return;
                ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo encoder = null;
                Bitmap destin = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                destin.SetResolution(resolution, resolution);
                Graphics graph = Graphics.FromImage(destin);
                graph.Clear(System.Drawing.Color.Black);
                EncoderParameters encoderParameters = new EncoderParameters();
                switch (quality)
                {
                    case ConversionQualitity.low:
                        graph.InterpolationMode = InterpolationMode.Low;
                        graph.CompositingQuality = CompositingQuality.HighSpeed;
                        graph.SmoothingMode = SmoothingMode.HighSpeed;
                        graph.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 10L);
                        break;
                    case ConversionQualitity.medium:
                        graph.InterpolationMode = InterpolationMode.Default;
                        graph.CompositingQuality = CompositingQuality.Default;
                        graph.SmoothingMode = SmoothingMode.Default;
                        graph.PixelOffsetMode = PixelOffsetMode.Default;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L);
                        break;
                    case ConversionQualitity.high:
                        graph.InterpolationMode = InterpolationMode.HighQualityBilinear;
                        graph.CompositingQuality = CompositingQuality.HighQuality;
                        graph.SmoothingMode = SmoothingMode.HighQuality;
                        graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                        break;
                }
                foreach (ImageCodecInfo t in info)
                {
                    if (t.MimeType == "image/jpeg")
                    {
                        encoder = t;
                    }
                }
                graph.DrawImage(img, new System.Drawing.Rectangle(0, 0, img.Width, img.Height), new System.Drawing.Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                graph.Dispose();
                img.Dispose();
                destin.Save(filePath, encoder, encoderParameters);
                destin.Dispose();
            }
        }

        /// <summary>
        /// Stretches the image to exactly newWidth x newHeight, scaling each axis on its own, so
        /// the aspect ratio is not kept: 800x600 asked for 400x400 uses factors 0.5 and about
        /// 0.667. The canvas is cleared white, drawn with bicubic interpolation and keeps the
        /// source's DPI. Calling Save without an encoder on a newly created Bitmap writes PNG data,
        /// whatever extension filePath has.
        /// </summary>
        public static void _resizeImage(int newWidth, int newHeight, string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                Image image = _imageFromFile(filePath);
                if (image == null) return;
                int originalWidth = image.Width;
                int originalHeight = image.Height;
                int sourceX = 0;
                int sourceY = 0;
                int destX = 0;
                int destY = 0;
                float nPercentW = 0;
                float nPercentH = 0;
                nPercentW = ((float)newWidth / (float)originalWidth);
                nPercentH = ((float)newHeight / (float)originalHeight);
                int destWidth = (int)(originalWidth * nPercentW);
                int destHeight = (int)(originalHeight * nPercentH);
                Bitmap bmp = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                Graphics graph = Graphics.FromImage(bmp);
                graph.Clear(System.Drawing.Color.White);
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.DrawImage(image,
                                new System.Drawing.Rectangle(destX, destY, destWidth, destHeight),
                                new System.Drawing.Rectangle(sourceX, sourceY, originalWidth, originalHeight),
                                GraphicsUnit.Pixel);
                graph.Dispose();
                image.Dispose();
                bmp.Save(filePath);
                bmp.Dispose();
            }
        }

        /// <summary>
        /// Shrinks the file to a percentage of its size while keeping the aspect ratio. Only 1 to
        /// 99 is accepted, so the call does nothing for 0, 100 or more. The sizes are read by
        /// loading the file twice and then passed to the stretching overload, which writes PNG data
        /// over the file.
        /// </summary>
        public static void _resizeImage(int percent, string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && percent > 0 && percent < 100)
            {
                int imageWidth = _getImageWidth(filePath);
                int imageHeight = _getImageHeight(filePath);
                // Convert.ToInt16 rounds the decimal to the nearest integer, with halves going to
                // the even number. A width of 801 at 50% gives 400.5 and then 400, while 803 gives
                // 401.5 and then 402. Values above 32767 throw OverflowException, which is not
                // caught here.
                short finalWidth = Convert.ToInt16(imageWidth * (Convert.ToDecimal(percent) / 100));
                imageHeight = Convert.ToInt16(imageHeight * (Convert.ToDecimal(percent) / 100));
                _resizeImage(finalWidth, imageHeight, filePath);
            }
        }

        /// <summary>
        /// Loads the whole image just to read its size, then disposes it at once. A missing file
        /// gives 0x0, and so does a file _imageFromFile cannot decode, because its null result
        /// makes the Width access throw into the catch.
        /// </summary>
        public static System.Drawing.Size _getImageSize(string filePath)
        {
            System.Drawing.Size result = new System.Drawing.Size(0, 0);
            try
            {
                if (IO._existFile(filePath))
                {
                    Image image = _imageFromFile(filePath);
                    result = new System.Drawing.Size(image.Width, image.Height);
                    image.Dispose();
                }
            }
            catch
            {
                result = new System.Drawing.Size(0, 0);
            }
            return result;
        }

        /// <summary>
        /// Uses the same approach as _getImageSize for the width alone; 0 means the file is missing
        /// or could not be decoded.
        /// </summary>
        public static int _getImageWidth(string filePath)
        {
            int result = 0;
            try
            {
                if (IO._existFile(filePath))
                {
                    Image image = _imageFromFile(filePath);
                    result = image.Width;
                    image.Dispose();
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Uses the same approach as _getImageSize for the height alone; 0 means the file is
        /// missing or could not be decoded.
        /// </summary>
        public static int _getImageHeight(string filePath)
        {
            int result = 0;
            try
            {
                if (IO._existFile(filePath))
                {
                    Image image = _imageFromFile(filePath);
                    result = image.Height;
                    image.Dispose();
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Loads a WPF bitmap from an absolute file path; a relative path makes the Uri constructor
        /// throw and the method returns null, as it does for a missing file. OnLoad reads all
        /// pixels during EndInit so the file is not kept open. IgnoreImageCache makes a changed
        /// file at the same path load fresh instead of from WPF's cache. With reduceMaxWidth the
        /// image is decoded at maxWidth pixels wide, and setting only the width lets the height
        /// follow the aspect ratio.
        /// </summary>
        public static BitmapImage _bitmapImageFromFile(string imageFilePath, bool reduceMaxWidth = false, int maxWidth = 240)
        {
            BitmapImage bitmapImage = null;
            try
            {
                if (!string.IsNullOrEmpty(imageFilePath) && IO._existFile(imageFilePath))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    if (reduceMaxWidth)
                    {
                        image.DecodePixelWidth = maxWidth;
                    }
                    image.UriSource = new Uri(imageFilePath, UriKind.Absolute);
                    image.EndInit();
                    bitmapImage = image.Clone();
                }
                return bitmapImage;
            }
            catch
            {
                bitmapImage = null;
            }
            return bitmapImage;
        }

        /// <summary>
        /// Returns the image from imageLocalFilePath if it already loads, so that path doubles as a
        /// cache. Otherwise a url not starting with "http" (in any case) is treated as a file path,
        /// and an http or https url is downloaded. After a successful download the bytes are
        /// written to imageLocalFilePath, so the next call loads from disk. Any exception,
        /// including a failed download or write, gives null.
        /// </summary>
        public static BitmapImage _bitmapImageFromUrl(string url, string imageLocalFilePath)
        {
            BitmapImage bitmapImage = null;
            try
            {
                bitmapImage = _bitmapImageFromFile(imageLocalFilePath, false, 240);
                if (bitmapImage == null && !string.IsNullOrEmpty(url))
                {
                    if (!url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(imageLocalFilePath))
                        {
                            bitmapImage = _bitmapImageFromFile(imageLocalFilePath, false, 240);
                        }
                        if (!string.IsNullOrEmpty(url) && bitmapImage == null)
                        {
                            bitmapImage = _bitmapImageFromFile(url, false, 240);
                        }
                    }
                    if (bitmapImage == null && url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The download runs on the thread pool and the caller blocks with Wait.
                        // This keeps the download's continuations off the caller's synchronization
                        // context, so blocking a UI thread here does not deadlock on that context.
                        Task<byte[]> task = Task.Run(async () => await HttpFunctions._downloadAsync(url));
                        task.Wait();
                        if (task != null && task.Result != null)
                        {
                            using (var ms = new MemoryStream(task.Result))
                            {
                                bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                // OnLoad makes EndInit read the whole stream, which is why the
                                // MemoryStream can be disposed as soon as the using block ends.
                                bitmapImage.StreamSource = ms;
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapImage.EndInit();
                            }
                            if (!string.IsNullOrEmpty(imageLocalFilePath))
                            {
                                File.WriteAllBytes(imageLocalFilePath, task.Result);
                            }
                        }
                    }
                }
            }
            catch
            {
                bitmapImage = null;
            }
            return bitmapImage;
        }

        /// <summary>
        /// Loads a GDI+ image from a file and returns a copy detached from the file, or null if the
        /// file is missing or cannot be decoded. Non-GIF files are redrawn into a new Bitmap. GIFs
        /// are reduced to their first frame unless gifExplicitFromFile is set, in which case all
        /// frames are kept.
        /// </summary>
        public static Image _imageFromFile(string imageFilePath, bool gifExplicitFromFile = false)
        {
            Image result = null;
            try
            {
                if (File.Exists(imageFilePath))
                {
                    // Only the extension decides the GIF handling, so GIF data under another
                    // extension takes the Bitmap path.
                    if (Path.GetExtension(imageFilePath).Trim().ToLower() == ".gif")
                    {
                        if (gifExplicitFromFile)
                        {
                            try
                            {
                                // The file is copied into memory, and the stream stays open
                                // because Image.FromStream needs its stream for the image's
                                // lifetime. FileShare.ReadWrite lets the read succeed while
                                // another process has the file open for writing.
                                MemoryStream ms = new MemoryStream();
                                using (var fileStream = new FileStream(imageFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    fileStream.CopyTo(ms);
                                }
                                ms.Position = 0;
                                if (ms != null)
                                {
                                    result = Image.FromStream(ms);
                                }
                                else
                                {
                                    result = Image.FromFile(imageFilePath);
                                }
                            }
                            catch
                            {
                            }
                            // Fallback for when the stream load failed: a uniquely named temp copy
                            // is loaded and cloned. The cleanup call is given the whole temp
                            // folder with the pattern "*.gif", not just this copy's name.
                            if (result == null)
                            {
                                string gifTempFile = Path.Combine(RunTime.__applicationTempPath, Guid.NewGuid().ToString() + ".gif");
                                IO._copyFile(imageFilePath, gifTempFile, true);
                                if (IO._existFile(gifTempFile))
                                {
                                    using (Image gifTemp = Image.FromFile(gifTempFile))
                                    {
                                        result = (Image)gifTemp.Clone();
                                    }
                                    IO._deleteFiles(Path.GetDirectoryName(gifTempFile), SearchOption.TopDirectoryOnly, "*.gif");
                                }
                                else
                                {
                                    result = Image.FromFile(imageFilePath);
                                }
                            }
                        }
                        else
                        {
                            // Selects frame 0 of the first frame dimension and redraws it into a
                            // standalone Bitmap. The result is a single still frame, and the file
                            // is released when gif is disposed.
                            Image gif = Image.FromFile(imageFilePath);
                            gif.SelectActiveFrame(new FrameDimension(gif.FrameDimensionsList[0]), 0);
                            using (Bitmap bitmap = new Bitmap(gif))
                            {
                                result = new Bitmap(bitmap);
                            }
                            gif.Dispose();
                        }
                    }
                    else
                    {
                        using (Bitmap bm = new Bitmap(imageFilePath))
                        {
                            result = new Bitmap(bm);
                        }
                    }
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Loads the file with gifExplicitFromFile set, so animated GIFs keep their frames, and
        /// returns a data-URI string. An empty path, an unreadable file or a conversion error gives
        /// null.
        /// </summary>
        public static string _imageToBase64(string filePath)
        {
            string base64String = null;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    using (System.Drawing.Image image = _imageFromFile(filePath, true))
                    {
                        base64String = _imageToBase64(image, true);
                    }
                }
            }
            catch
            {
            }
            return base64String;
        }

        /// <summary>
        /// Serializes the image with ImageConverter and base64-encodes the bytes. With prefix set,
        /// the result starts with "data:image/png;base64,", the same text for every input. A null
        /// image or a conversion error gives null.
        /// </summary>
        public static string _imageToBase64(System.Drawing.Image image, bool prefix = true)
        {
            string result = null;
            try
            {
                if (image != null)
                {
                    ImageConverter converter = new ImageConverter();
                    byte[] imageBytes = (byte[])converter.ConvertTo(image, typeof(byte[]));
                    if (prefix)
                    {
                        result = "data:image/png;base64," + Convert.ToBase64String(imageBytes);
                    }
                    else
                    {
                        result = Convert.ToBase64String(imageBytes);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Uses the same ImageConverter serialization as _imageToBase64 but returns the raw bytes;
        /// null input or an error gives null.
        /// </summary>
        public static byte[] _imageToByteArray(Image image)
        {
            try
            {
                if (image != null)
                {
                    ImageConverter converter = new ImageConverter();
                    return (byte[])converter.ConvertTo(image, typeof(byte[]));
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Wraps existing bytes in the same fixed data-URI prefix without inspecting or converting
        /// them.
        /// </summary>
        public static string _imageToBase64(byte[] imageBytes)
        {
            string result = null;
            try
            {
                if (imageBytes != null)
                {
                    result = "data:image/png;base64," + Convert.ToBase64String(imageBytes);
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Expects raw base64: Convert.FromBase64String throws FormatException on the ":" and ","
        /// of a data-URI prefix, so the prefixed output of _imageToBase64 cannot be passed in
        /// unchanged. Nothing is caught here, and an empty string returns null.
        /// </summary>
        public static Image _imageFromBase64(string base64String)
        {
            if (!string.IsNullOrEmpty(base64String))
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                // Stream bleibt offen: GDI+ liest das Bild bei Bedarf nach
                return Image.FromStream(new MemoryStream(bytes, 0, bytes.Length), true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Redraws the image into a new Bitmap and copies cropArea out of it in the same pixel
        /// format. The area must lie inside the image, because Bitmap.Clone throws otherwise. The
        /// temporary Bitmap is disposed and the source is left untouched.
        /// </summary>
        public static Image _cropImage(Image img, System.Drawing.Rectangle cropArea)
        {
            using (Bitmap bmpImage = new Bitmap(img))
            {
                return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
            }
        }

        /// <summary>
        /// Extension method that wraps a bitmap in a DrawingImage sized by its pixel count rather
        /// than its DPI-based size. A bitmap at other than 96 DPI therefore gets a different size
        /// than it would as a plain ImageSource.
        /// </summary>
        public static DrawingImage _toDrawingImage(this BitmapSource source)
        {
            var r = new Rect(0, 0, source.PixelWidth, source.PixelHeight);
            return new DrawingImage(new ImageDrawing(source, r));
        }

        /// <summary>
        /// Renders text on a background colour into a new Bitmap sized to fit it, and optionally
        /// saves it to a file. A throwaway 1x1 bitmap supplies the Graphics needed for
        /// MeasureString before the real size is known. The measured float size is truncated, so
        /// 120.7x18.4 becomes a 120x18 bitmap. On error the exception is logged and whatever result
        /// holds at that point is returned.
        /// </summary>
        public static Image _imageFromText(string text, System.Drawing.Font font, System.Drawing.Color textColor, System.Drawing.Color backColor, string saveFilePath = null)
        {
            Image result = null;
            try
            {
                result = new Bitmap(1, 1);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result);
                SizeF textSize = graphics.MeasureString(text, font);
                result.Dispose();
                graphics.Dispose();
                result = null; // wirft der Konstruktor (leerer Text), kein entsorgtes Bild zurückgeben
                result = new Bitmap((int)textSize.Width, (int)textSize.Height);
                graphics = System.Drawing.Graphics.FromImage(result);
                graphics.Clear(backColor);
                System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(textColor);
                graphics.DrawString(text, font, textBrush, 0, 0);
                graphics.Save();
                textBrush.Dispose();
                graphics.Dispose();
                if (!string.IsNullOrEmpty(saveFilePath))
                {
                    result.Save(saveFilePath);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ImageFunctions", "_imageFromText", ex);
            }
            return result;
        }

        /// <summary>
        /// Draws text onto an image loaded from a file and returns a new Bitmap, optionally saved.
        /// With enableShadow the shadow is drawn first, 5 pixels right and down, so the text lands
        /// on top of it. The result is copied from the drawn bitmap before the using block ends,
        /// which frees the loaded file, and the source file changes only if saveFilePath points to
        /// it. Errors, including a file that does not load as a Bitmap, are logged and give null
        /// unless they occur while saving.
        /// </summary>
        public static Bitmap _textOnImage(string imageFilePath, string text, System.Drawing.Font font, System.Drawing.Brush textColor, System.Drawing.Brush shadowColor, float posX, float posY, bool enableShadow = false, string saveFilePath = null)
        {
            Bitmap result = null;
            try
            {
                System.Drawing.PointF point = new System.Drawing.PointF(posX, posY);
                System.Drawing.PointF pointShadow = new System.Drawing.PointF(posX + 5, posY + 5);
                using (Bitmap bitmap = (Bitmap)Image.FromFile(imageFilePath))
                {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        if (enableShadow)
                        {
                            graphics.DrawString(text, font, shadowColor, pointShadow);
                        }
                        graphics.DrawString(text, font, textColor, point);
                    }
                    result = new Bitmap(bitmap);
                }
                if (!string.IsNullOrEmpty(saveFilePath))
                {
                    result.Save(saveFilePath);
                }
            }
            catch (Exception ex)
            {
                ErrorHandling._writeToLogFile("ImageFunctions", "_textOnImage", ex);
            }
            return result;
        }
    }
}
