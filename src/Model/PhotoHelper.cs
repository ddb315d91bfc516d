/*
 * Manages a photo folder under the app's external Pictures directory and creates uniquely named
 * JPEG files in it, remembering the last one created. Both paths are static, so every instance
 * shares them and the most recent constructor call decides the folder. EnsurePictureDirectory
 * either creates the folder or deletes the files already in it. GetNewPhotoFile then sets the path
 * that CurrentPhotoFile turns back into a File, which stays null until the first call.
 */
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Java.IO;
using Java.Lang;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Log = Android.Util.Log;

namespace TelbeLia.Model
{
	public class PhotoHelper
	{
		private static readonly string CameraDir = "FenlelinCamera";

		private static string _directoryPath;
		private static string _photoPath;

		public PhotoHelper(Context context)
		{
			_directoryPath = Path.Combine(context.GetExternalFilesDir(Environment.DirectoryPictures).ToString(), CameraDir);
		}

		public File CurrentPhotoFile
		{
			get
			{
				if (!string.IsNullOrEmpty(_photoPath))
				{
					return new File(_photoPath);
				}
				return null;
			}
		}

		public void EnsurePictureDirectory()
		{
			var file = new File(_directoryPath);

			//There ain't no "isDirectoryCreated" method so we check to see if there's a folder there
			if (!file.Exists())
			{
				//if this directory is not created, make it
				var result = file.Mkdirs();
				Log.Debug("FoguncyDebug", result ? "CreateDirectoryForPictures success" : "CreateDirectoryForPictures failed");
			}
			else
			{
				// Any exception while listing or deleting is caught and ignored, so the folder may
				// keep some files.
				try
				{
					var files = file.ListFiles();
					foreach (var v in files)
					{
						v.Delete();
					}
				}
				catch
				{

				}
			}
		}

		public File GetNewPhotoFile()
		{
			// A new GUID per call keeps names distinct, for example Photo_<guid>.jpg.
			var file = new File(_directoryPath, string.Format("Photo_{0}.jpg", System.Guid.NewGuid()));
			_photoPath = file.ToString();
			return file;
		}
	}
}
