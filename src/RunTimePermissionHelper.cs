/*
 * Handles the runtime camera permission, and launches the camera app to save a photo into a file
 * shared through a FileProvider. StartChecker asks only for the permission still missing and tells
 * the caller whether to wait for the answer. TakeAPicture sends the photo's content URI to the
 * camera app.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using TelbeLia.Model;
using System;
using System.Collections.Generic;

namespace TelbeLia
{
    public class RunTimePermissionHelper
    {
        public const int CameraAndExternalStoragePermissionRequestCode = 1;
        public const int CallPhoneRequestCode = 2;

        /// <summary>
        /// Returns true when a request was sent; the answer then arrives in the activity's
        /// OnRequestPermissionsResult with CameraAndExternalStoragePermissionRequestCode. Returns
        /// false when the camera is already granted and nothing was asked. Only the camera
        /// permission is checked.
        /// </summary>
        public static bool StartChecker(Context context, Activity activity)
        {
            var cameraPermissionStatus = ContextCompat.CheckSelfPermission(context, Manifest.Permission.Camera) == Permission.Granted;

            var missPermissionList = new List<string>();

            if (!cameraPermissionStatus)
            {
                missPermissionList.Add(Manifest.Permission.Camera);
            }

            if (missPermissionList.Count == 0)
            {
                return false;
            }

            ActivityCompat.RequestPermissions(activity, missPermissionList.ToArray(), CameraAndExternalStoragePermissionRequestCode);
            return true;
        }

        public static void TakeAPicture(Activity activity, RequestOperationType requestOperationType)
        {
            var intent = new Intent(MediaStore.ActionImageCapture);
            var photoFile = new PhotoHelper(activity.BaseContext).GetNewPhotoFile();

            // The authority is provider_string plus ".fileprovider". It has to match the
            // FileProvider authority declared for the app, or GetUriForFile throws.
            var providerString = activity.Resources.GetString(Resource.String.provider_string) + ".fileprovider";

            // A content URI lets the camera app write into the app's file without receiving its
            // file path.
            var photoURI = FileProvider.GetUriForFile(activity.BaseContext, providerString, photoFile);
            intent.PutExtra(MediaStore.ExtraOutput, photoURI);
            // The operation type doubles as the request code, so the activity's result handler can
            // tell which operation the photo belongs to. The full image lands in photoFile.
            activity.StartActivityForResult(intent, Convert.ToInt32(requestOperationType));
        }
    }
}
