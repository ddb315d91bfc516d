/*
 * Loads the app language once from the config.json asset into a static Config that other screens
 * read. Config stays null until InitConfig runs, so that call has to come first.
 */
using Android.Content;
using Org.Json;
using System.IO;

namespace TelbeLia
{
    public class ConfigHelper
    {
        public static Config Config
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the value "cn" selects Language.CN. Any other value, a missing asset, invalid JSON
        /// or a missing "language" key falls back to Language.Other, because every exception is
        /// caught.
        /// </summary>
        public static void InitConfig(Context context)
        {
            TelbeLia.Language language;
            try
            {
                string jsonString;
                using (StreamReader reader = new StreamReader(context.Assets.Open("config.json")))
                {
                    jsonString = reader.ReadToEnd();
                }

                JSONObject json = new JSONObject(jsonString);
                var languageString = json.GetString("language");
                switch (languageString)
                {
                    case "cn":
                        language = TelbeLia.Language.CN;
                        break;
                    default:
                        language = TelbeLia.Language.Other;
                        break;
                }
            }
            catch
            {
                language = TelbeLia.Language.Other;
            }

            // Each call replaces any earlier Config with a new instance.
            Config = new Config()
            {
                Language = language
            };
        }
    }

    public class Config
    {
        public Language Language { get; set; }
    }
}
