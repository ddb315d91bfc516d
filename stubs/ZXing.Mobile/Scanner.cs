// Stand-in for ZXing.Net.Mobile (ZXing.Mobile): the scanner decodes the phone camera's current
// frame with ZXing.Net instead of a live preview.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using PhoneStandIn;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }

    public class ZxingOverlayView : Android.Views.View
    {
        public ZxingOverlayView(Context context) : base(context) { }
        public string TopText { get; set; }
        public string BottomText { get; set; }
    }

    public class MobileBarcodeScanner
    {
        bool torch;

        public static void Initialize(Application app) { }

        public bool UseCustomOverlay { get; set; }
        public Android.Views.View CustomOverlay { get; set; }

        public void ToggleTorch()
        {
            torch = !torch;
            Log.Info("ZXing", "torch " + (torch ? "on" : "off"));
        }

        /// <summary>The code in the camera's frame, or null when none of the formats is found.</summary>
        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            if (UseCustomOverlay && CustomOverlay is ZxingOverlayView overlay)
                Log.Info("ZXing", "scanning: " + overlay.TopText + " / " + overlay.BottomText);
            var frame = Phone.Current.CameraFrame == null ? null : BitmapFactory.DecodeFile(Phone.Current.CameraFrame);
            if (frame == null) return Task.FromResult<Result>(null);

            var pixels = new int[frame.Width * frame.Height];
            frame.GetPixels(pixels, 0, frame.Width, 0, 0, frame.Width, frame.Height);
            var bytes = new byte[pixels.Length * 4];
            System.Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = options.PossibleFormats;
            reader.Options.TryHarder = true;
            return Task.FromResult(reader.Decode(new RGBLuminanceSource(bytes, frame.Width, frame.Height, RGBLuminanceSource.BitmapFormat.BGRA32)));
        }
    }
}
