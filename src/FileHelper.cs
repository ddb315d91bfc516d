/*
 * Reads and writes the app's files in one external files directory: the saved site list and a
 * Windows authentication record as XML, plain text files, and downloaded icons. Each instance is
 * bound to one file name, and every read, write or existence check first rewrites _filename as
 * that name joined to the directory. The joined path is absolute, and Path.Combine returns an
 * absolute second argument unchanged. Repeated calls on the same instance therefore keep pointing
 * at the same file. The site list goes through XmlSerializer on List<DomainListModel>, so the
 * model's public properties define the file format.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TelbeLia
{
    public class FileHelper
    {
        /// <summary>The site list file.</summary>
        public const string FILENAME = "domains.xml";

        private Context _context;
        private string _filename;
        /// <summary>
        /// Set once in the constructor, as a folder under the external files directory named from
        /// Environment.DataDirectory.
        /// </summary>
        private string _directory;

        public FileHelper(Context context, string filename)
        {
            _context = context;
            _filename = filename;
            _directory = _context.GetExternalFilesDir(Android.OS.Environment.DataDirectory.ToString()).ToString();
        }
        
        public bool SaveFile(string content)
        {
            StreamWriter stream = null;
            bool retVal = false;

            try
            {
                _filename = System.IO.Path.Combine(_directory, _filename);
                // StreamWriter already creates or truncates the file, so the Exists check that
                // follows normally finds it present.
                stream = new StreamWriter(_filename);
                
                // java file
                Java.IO.File saveFile = new Java.IO.File(_filename);
                if (!saveFile.Exists())
                {
                    saveFile.CreateNewFile();
                }

                stream.Write(content);
                retVal = true;
            }
            catch (Exception ex)
            {
                // Errors propagate to the caller, so this method either returns true or throws. It
                // never returns false.
                throw ex;
            }
            finally
            {
                // The writer is closed even when writing failed, and a failure while closing also
                // propagates.
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return retVal;
        }


        public string ReadFile()
        {
            _filename = System.IO.Path.Combine(_directory, _filename);

            System.IO.FileStream fis = new System.IO.FileStream(_filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BufferedReader br = new BufferedReader(new InputStreamReader(fis));

            string line;
            string textData = "";

            // ReadLine strips line endings and the loop adds none back, so a file holding "a", a
            // newline and "b" comes back as "ab".
            while ((line = br.ReadLine()) != null)
            {
                textData += line;
            }

            fis.Close();
            return textData;
        }

        public bool IsDomainFileExist()
        {
            _filename = System.IO.Path.Combine(_directory, _filename);
            Java.IO.File file = new Java.IO.File(_filename);

            if (file.Exists())
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool SaveDomainsXML(List<DomainListModel> list)
        {
            // The list is serialized fully into memory first, so a serialization failure leaves
            // the existing file untouched.
            using (System.IO.StringWriter textWriter = new System.IO.StringWriter(new StringBuilder()))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(List<DomainListModel>));

                mySerializer.Serialize(textWriter, list);

                _filename = System.IO.Path.Combine(_directory, _filename);
                // FileMode.Create overwrites the file, so a shorter list leaves none of the old
                // file's bytes behind.
                System.IO.FileStream fs = new System.IO.FileStream(_filename, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                sw.Write(textWriter.ToString());
                sw.Close();
                fs.Close();
            }

            return true;
        }

        /// <summary>
        /// Follows the same steps as SaveDomainsXML. It writes to this instance's file name, so the
        /// authentication record needs an instance built with its own name.
        /// </summary>
        public bool SaveWindowsAuthXML(Model.WindowsAuthenticationUserInfo windowsUserInfo)
        {
            using (System.IO.StringWriter textWriter = new System.IO.StringWriter(new StringBuilder()))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(Model.WindowsAuthenticationUserInfo));

                mySerializer.Serialize(textWriter, windowsUserInfo);

                _filename = System.IO.Path.Combine(_directory, _filename);
                System.IO.FileStream fs = new System.IO.FileStream(_filename, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                sw.Write(textWriter.ToString());
                sw.Close();
                fs.Close();
            }

            return true;
        }

        public List<DomainListModel> ReadDomainsXml()
        {
            _filename = System.IO.Path.Combine(_directory, _filename);

            XmlSerializer mySerializer = new XmlSerializer(typeof(List<DomainListModel>));

            List<DomainListModel> retval;

            // Throws when the file is missing; SplashActivity checks IsDomainFileExist before
            // calling this.
            using (StreamReader reader = new StreamReader(_filename))
            {
                retval = mySerializer.Deserialize(reader) as List<DomainListModel>;
                reader.Close();
            }

            return retval;
        }

        public Model.WindowsAuthenticationUserInfo ReadWindowsAuthXml()
        {
            _filename = System.IO.Path.Combine(_directory, _filename);

            XmlSerializer mySerializer = new XmlSerializer(typeof(Model.WindowsAuthenticationUserInfo));

            Model.WindowsAuthenticationUserInfo retval;

            using (StreamReader reader = new StreamReader(_filename))
            {
                retval = mySerializer.Deserialize(reader) as Model.WindowsAuthenticationUserInfo;
                reader.Close();
            }

            return retval;
        }

        public string GetRemoteFavIcoSaveAsLocal(string url)
        {
            // A random GUID name keeps the icons of different sites from overwriting each other.
            string filename = Guid.NewGuid().ToString() + ".png";
            string rFilename = System.IO.Path.Combine(_directory, filename);

            try
            {
                System.Net.WebClient webClient = new System.Net.WebClient();
                // Sends the current user's default credentials. The headers ask for PNG, and the
                // file is named .png whatever the server returns.
                webClient.UseDefaultCredentials = true;
                webClient.Headers.Add("Accept", "image/png");
                webClient.Headers.Add("Content-Type", "image/png");
                webClient.DownloadFile(url, rFilename);
                // Returns only the file name, not the full path; the site list adapter joins it
                // with the same directory.
                return filename;
            }
            catch {
                // Any failure, such as a bad URL or a network error, returns an empty string,
                // which the site list shows as a letter placeholder.
                return "";
            }
        }
    }
}
