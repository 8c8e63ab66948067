/*
 * Manages a cache file whose text is two parts joined by "{====}". The first part comes from
 * WebController.optionsCache[3]. The second is either WebController.theInformationFiles or the
 * second part kept from the previous file. updateCache and systemCache read the first and second
 * parts, and cacheCreate clears the cache folder and then rewrites the file.
 */
using System;
using System.IO;

namespace Launcher_Update_L2
{
    class ConfigInformer
    {
        public static string folderCache = "launcher.cache";
        public static string cacheData = "raldazo_cache.db";

        public string site = null;
        public string forum = null;
        public string folder_download = null;
        public bool configured = false;

        public static string updateCache
        {
            get
            {
                if (File.Exists(cacheData) == true)
                {
                    StreamReader cacheReader = new StreamReader(cacheData);

                    string dataOptions = cacheReader.ReadToEnd();
                    string[] dataOptionsSplit = dataOptions.Split(new string[] { "{====}" }, StringSplitOptions.None);
                    cacheReader.Close();

                    return dataOptionsSplit[0];
                }

                // Returns the literal text "null", not a null reference, when the cache file does
                // not exist.
                return "null";
            }
        }

        public static string systemCache
        {
            get
            {
                StreamReader cacheReader = new StreamReader(cacheData);

                string dataOptions = cacheReader.ReadToEnd();
                string[] dataOptionsSplit = dataOptions.Split(new string[] {"{====}"}, StringSplitOptions.None);
                cacheReader.Close();

                // Unlike updateCache, this has no existence check, so the cache file must exist
                // before it is read.
                return dataOptionsSplit[1];
            }
        }

        public void cacheCreate()
        {
            if (Directory.Exists(folderCache) == true)
                Directory.Delete(folderCache, true);
            
            // These defaults keep a single space as the second part when no earlier cache file
            // exists.
            string[] dataOptions = { " ", " " };
            
            if (File.Exists(cacheData) == true)
            {
                StreamReader cacheReader = new StreamReader(cacheData);

                string dataOptionsRead = cacheReader.ReadToEnd();
                cacheReader.Close();

                dataOptions = dataOptionsRead.Split(new string[] { "{====}" }, StringSplitOptions.None);

                File.Delete(cacheData);
            }
            
            StreamWriter cacheWriter = File.CreateText(cacheData);

            string dataString = "";

            // Only a "system" update replaces the second part; any other update type carries the
            // previous second part forward.
            if (WebController.updateType == "system")
            {
                dataString = WebController.optionsCache[3] + "{====}" + WebController.theInformationFiles;
            }
            else
                dataString = WebController.optionsCache[3] + "{====}" + dataOptions[1];

            cacheWriter.Write(dataString);
            cacheWriter.Close();
        }
    }
}
