using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using System;
using System.IO;

namespace TelbeLia
{
    [Application]
    public class FenlelinApplication : Application
    {
        public FenlelinApplication(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }
        public override void OnCreate()
        {
            base.OnCreate();

#if !DEBUG
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
#endif

        }

        protected override void Dispose(bool disposing)
        {
#if !DEBUG
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
#endif
            base.Dispose(disposing);
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            UnhandledExceptionHandler(e.Exception, e);
        }

        private void UnhandledExceptionHandler(Exception ex, RaiseThrowableEventArgs e)
        {
            SaveCrashLog(ex.ToString());
            e.Handled = true;
        }

        public void SaveCrashLog(string errorlog)
        {
            string logFilePath = Path.Combine(BaseContext.GetExternalFilesDir(Android.OS.Environment.DataDirectory.ToString()).ToString(), "error.log");
            using (StreamWriter sw = new StreamWriter(logFilePath, true))
            {
                sw.WriteLine("An DateTime Of Exception Occurs:");
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine("Device Infomation:");
                sw.WriteLine(Android.OS.Build.Model + "             " + Android.OS.Build.Manufacturer + "             " + Android.OS.Build.VERSION.Release);
                sw.WriteLine("Exception Detail:");
                sw.WriteLine(errorlog);
                sw.WriteLine("--------------------------------------------------------------------------------------------");
                sw.WriteLine("");
            }
        }
    }
}
