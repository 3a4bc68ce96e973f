/*
 * Crops a rectangle out of an image file that is already on disk and saves the crop into the
 * screenshot folder of the game that belongs to the calling process. DoExecuteAsync finds the game
 * window for the pid, reads the Region from the JSON and builds a timestamped target path. It then
 * hands the crop to a thread-pool task. The crop decodes the source file, picks an encoder from
 * the configured image type, creates the game folder if it is missing and writes one cropped
 * frame.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using System.Windows;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.System;
using System.IO;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class CaptureWindowedScreenRegionHandler : BaseHandler
    {
        /// <summary>
        /// Set by DoExecuteAsync before the crop starts and read by CroppedImage to choose the
        /// encoder, so CroppedImage depends on DoExecuteAsync having run first.
        /// </summary>
        private ScreenshotConfig screenshotConfig;

        public override string Command { get { return "CaptureWindowedScreenRegion"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var xsplitGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            // An unknown pid yields a failed result rather than null, unlike several other
            // handlers.
            if (xsplitGame == null) return new HandleResult(false, null);
            var region = JsonHelper.JsonDeserialize<Region>(json);
            string gameName = FPSService.Instance.RemoveInvalidChars(xsplitGame.wndname);
            screenshotConfig = FPSConfigManager.AllConfig.CaptureConfig.ScreenshotConfig;
            // The path has the form SaveDirectory\gameName\stamp.ext. The stamp uses the invariant
            // culture, so digits and separators do not change with the locale. FFF drops trailing
            // zero fractional digits, so the length of the name can vary. The extension is the
            // ImageType enum name, for example Png.
            string savePath = Path.Combine(screenshotConfig.SaveDirectory, gameName, string.Format("{0}.{1}", DateTime.Now.ToString("yyyy-MM-dd_HHmmssFFF", System.Globalization.CultureInfo.InvariantCulture), screenshotConfig.ImageType.ToString()));
            var isOk = await CroppedImageAsync(region, savePath);
            return new HandleResult(isOk, null);
        }
        private Task<bool> CroppedImageAsync(Region data, string savePath)
        {
            return Task.Run(() => {
                return CroppedImage(data, savePath);
            });
        }
        private bool CroppedImage(Region data, string savePath)
        {
            // Tag carries the path of the source image. A missing or empty path, or a file that
            // does not exist, gives false rather than an exception.
            string sourceFilePath = data.Tag;
            if (string.IsNullOrEmpty(sourceFilePath)) return false;
            if (!File.Exists(sourceFilePath)) return false;
            FileStream fs = File.OpenRead(sourceFilePath);
            BitmapImage sourceImage = new BitmapImage();
            try
            {
                sourceImage.BeginInit();
                sourceImage.StreamSource = fs;
                // OnLoad makes EndInit decode the whole image into memory, which is why the file
                // stream can be disposed right after it in the finally block.
                sourceImage.CacheOption = BitmapCacheOption.OnLoad;
                sourceImage.EndInit();
            }
            finally
            {
                fs.Dispose();
            }
            BitmapEncoder encoder = null;
            switch (screenshotConfig.ImageType)
            {
                case ImageType.Bmp:
                    BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
                    encoder = bmpEncoder;
                    break;
                case ImageType.Jpeg:
                    JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                    encoder = jpgEncoder;
                    break;
                case ImageType.Png:
                    PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                    encoder = pngEncoder;
                    break;
            }
            var savePathFileInfo = new FileInfo(savePath);
            // Creates the per-game folder on first use.
            if (!Directory.Exists(savePathFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(savePathFileInfo.DirectoryName);
            }
            // FileMode.Create replaces any file that already exists at the same timestamped path.
            using (FileStream destinationStream = new FileStream(savePath, FileMode.Create))
            {
                // X, Y, Width and Height from the request are used as pixel coordinates in the
                // decoded source image.
                CroppedBitmap croppedBitmap = new CroppedBitmap(sourceImage,
                    new Int32Rect(){ X = data.X, Y = data.Y, Width = data.Width, Height = data.Height});
                BitmapFrame bmpFrame = BitmapFrame.Create(croppedBitmap);
                encoder.Frames.Add(bmpFrame);
                encoder.Save(destinationStream);
            }
            return true;
        }

    }
}
