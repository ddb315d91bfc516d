/*
 * Points the shared Photo._directory at a FenlelinCamera folder under the public Pictures
 * directory and creates it if missing; Photo's static fields hold that folder and a file path.
 */
using Android.OS;
using Android.Util;
using Java.IO;

namespace TelbeLia.Model
{

    public static class FenlelinConst
    {
        public static readonly string CameraDir = "FenlelinCamera";

        public static void CreateDirectoryForPictures()
        {

            Photo._directory = new File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), CameraDir);
            if (!Photo._directory.Exists())
            {
                // A false result is only logged; _directory stays set anyway.
                bool success = Photo._directory.Mkdirs();
                Log.Debug("FoguncyDebug", !success ? "CreateDirectoryForPictures failed" : "CreateDirectoryForPictures success");
            }
        }
    }

    public static class Photo
    {
        public static File _filepath;
        public static File _directory;
    }
}
