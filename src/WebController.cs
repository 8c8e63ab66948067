/*
 * Fetches launcher data from an update server and decides which local files must be downloaded.
 * gethtmldocument stores the news page in static fields. getInformationFiles or
 * getInformationSystem fills theInformationFiles, and getMenu fills getOptions.
 * checkCacheInformation compares a stored cache value with optionsCache[3] to set updateType, so
 * optionsCache must be filled first. checkingFiles then parses theInformationFiles into
 * FileInformation entries in filesDownload and sums their sizes in totalDownload. The static
 * fields are shared by every instance and thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Collections;
using System.Management;

namespace Launcher_Update_L2
{
    class WebController
    {
        /// <summary>
        /// Request HTML DOCUMENT
        /// </summary>
        public static string htmldocument;
        /// <summary>
        /// Read once from LAUNCHER_NEWS_URL; the built-in address is used only when that variable
        /// is unset.
        /// </summary>
        static string link_htmldocument = Environment.GetEnvironmentVariable("LAUNCHER_NEWS_URL") ?? "https://www.gameportal.example/launcher/showNews";
        /// <summary>
        /// Becomes true only after a download succeeds, so readers can tell that news never
        /// arrived.
        /// </summary>
        public static bool htmldocument_set = false;
        public void gethtmldocument()
        {
            try
            {
                using (var client = new WebClient())
                {
                    htmldocument = client.DownloadString(link_htmldocument);
                    htmldocument_set = true;
                }
            }
            catch (WebException e)
            {
                // Only WebException is caught here; the flag stays false and htmldocument keeps
                // its previous value.
                Console.WriteLine("excpetion webclient page news");
            }
            
        }



        //Informações do Cache
        //VERSION PROTOCOL
        public static int VERSION_UPD = 2;
        /// <summary>
        /// Sent as cache= through bool.ToString, so the query carries "True" or "False".
        /// </summary>
        public bool cacheObject = true;
        /// <summary>
        /// checkCacheInformation reads index 3 as an integer, so this array needs at least four
        /// entries by then.
        /// </summary>
        public static string[] optionsCache;
        public static string getOptions = null;
        public static string theInformationFiles = null;
        public static bool informationChecked = false;
        /// <summary>
        /// Starts as "none"; checkCacheInformation replaces it with "none" or "system".
        /// </summary>
        public static string updateType = "none";
        /// <summary>
        /// Stores the type first and raises the flag second; both are static and seen by all
        /// instances.
        /// </summary>
        public static void informationCheckedUpdate(string type)
        {
            updateType = type;
            informationChecked = true;
        }
        public static string linkUpdate = Environment.GetEnvironmentVariable("LAUNCHER_UPDATE_URL") ?? "http://launcher.gameportal.example/";

        /// <summary>
        /// Holds FileInformation objects; totalDownload adds up the server-reported size of each
        /// one.
        /// </summary>
        public ArrayList filesDownload = new ArrayList();
        public long totalDownload = 0;
        /// <summary>
        /// Set only as the last step of checkingFiles; an exception partway through leaves it
        /// false.
        /// </summary>
        public bool checkingFinish = false;

        //DATE FUNCTION
        public static DateTime ConvertToDate(double timestamp)
        {
            // Unix epoch with unspecified Kind; ConvertToDate(86400) gives midnight on 2 January
            // 1970.
            DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return sTime.AddSeconds(timestamp);
        }
        public static double ConvertToUnix(DateTime date)
        {
            DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Floors fractional seconds: 1.7 s after the epoch gives 1, and 0.5 s before it gives
            // -1.
            return Math.Floor((date - sTime).TotalSeconds);
        }

        private string getUrl(string url)
        {
            HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(new Uri(url));

            // Six-second limit for the request; a timeout falls into the catch below.
            WebReq.Timeout = 6000;
            WebReq.UserAgent = "Launcher L2 Raldazo/1.0";

            try
            {
                using (HttpWebResponse WebResp = (HttpWebResponse)WebReq.GetResponse())
                using (Stream Answer = WebResp.GetResponseStream())
                using (StreamReader AnswerReader = new StreamReader(Answer))
                {
                    return AnswerReader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message + " - " + url);

                // Callers get the four-character text "null" rather than a null reference.
                return "null";
            }
        }

        public void getInformationFiles()
        {
            // Full check query, which the server answers with the file list that checkingFiles
            // parses.
            theInformationFiles = getUrl(linkUpdate + "index.php?read=fullcheck&cache=" + cacheObject.ToString() + "&v=" + VERSION_UPD);
        }

        public void getInformationSystem()
        {
            // Writes the same field as getInformationFiles, so whichever call finishes last
            // decides what checkingFiles reads.
            theInformationFiles = getUrl(linkUpdate + "index.php?read=fastupdate&cache=" + cacheObject.ToString() + "&v=" + VERSION_UPD);
        }

        public void getMenu()
        {
           // The MAC parameter carries the hash from getHWID, not the result of GetMacAddress.
           getOptions = getUrl(linkUpdate + "index.php?read=initialOptions&MAC=" + getHWID() + "&v=" + VERSION_UPD);
        }

        /// <summary>
        /// Builds an identifier from the processor ID, the volume serial of drive C: and the
        /// baseboard serial. Each loop keeps only the last row returned.
        /// </summary>
        private string getHWID()
        {
            ManagementObjectCollection mbsList = null;
            ManagementObjectSearcher mbs = new ManagementObjectSearcher("Select * From Win32_processor");
            mbsList = mbs.Get();
            string id = "";
            foreach (ManagementObject mo in mbsList)
            {
                id = mo["ProcessorID"].ToString();
            }
            ManagementObject dsk = new ManagementObject(@"win32_logicaldisk.deviceid=""c:""");
            dsk.Get();
            string volumeSerial = dsk["VolumeSerialNumber"].ToString();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            ManagementObjectCollection information = searcher.Get();
            string serialNumber = "";
            foreach (ManagementObject obj in information)
            {
                // A null SerialNumber passes through the cast and counts as empty in the
                // concatenation below.
                serialNumber = (string)obj["SerialNumber"];
            }
            // The order of the three parts is fixed; changing it changes every machine's
            // identifier.
            return GetMD5Hash(id + volumeSerial + serialNumber);
        }
        private string GetMD5Hash(string input)
        {
            MD5 md5Hash = MD5.Create();
            // Encoding.Default depends on the system code page, so identical text can hash
            // differently across machines. The output is 32 lowercase hex characters, two per
            // byte.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
        /// <summary>
        /// Picks the interface with the highest Speed whose address text has at least 12
        /// characters. Ties keep the first, and "" is returned when none qualifies.
        /// </summary>
        private string GetMacAddress()
        {
            string returnMac = "";
            long maxSpeed = -1;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                string tempMac = nic.GetPhysicalAddress().ToString();
                if (nic.Speed > maxSpeed &&
                    !string.IsNullOrEmpty(tempMac) &&
                    tempMac.Length >= 12)
                {
                    maxSpeed = nic.Speed;
                    returnMac = tempMac;
                }
            }
            return returnMac;
        }


        /// <summary>
        /// Resolves name against the current directory and accepts it only if it stays inside.
        /// Paths such as "../x" or absolute paths elsewhere are rejected. The trailing separator
        /// stops "C:\game" from matching "C:\gamefiles".
        /// </summary>
        private static bool isInsideBaseFolder(string name)
        {
            try
            {
                string baseDir = Path.GetFullPath(Environment.CurrentDirectory);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseDir += Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Invalid path characters or similar failures make the entry count as outside, so
                // checkingFiles skips it.
                return false;
            }
        }

        public void checkCacheInformation()
        {
            // The text "null" for updateCache means no stored value, which always forces a
            // "system" update.
            if (ConfigInformer.updateCache != "null")
            {
                // Equal numbers mean the cache is current; non-numeric text here throws
                // FormatException.
                if (Convert.ToInt64(ConfigInformer.updateCache) == Convert.ToInt64(optionsCache[3]))
                {
                    informationCheckedUpdate("none");
                }
                else
                {
                    informationCheckedUpdate("system");
                }
            }
            else
            {
                informationCheckedUpdate("system");
            }
        }

        public void checkingFiles()
        {
            // Records are split on "{==}" and fields on "{=}" as path, size and Unix time:
            // "a.txt{=}10{=}5{==}" yields the single record "a.txt{=}10{=}5".
            string[] documents = theInformationFiles.Split(new string[] {"{==}"}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string doc in documents)
            {
                string[] args = doc.Split(new string[] { "{=}" }, StringSplitOptions.None);

                // Entries that would resolve outside the working folder are ignored.
                if (!isInsideBaseFolder(args[0]))
                {
                    continue;
                }

                // A file missing locally is always queued, with no size or time comparison.
                if (File.Exists(args[0]))
                {
                    if (args[0].Contains("/"))
                    {
                        string[] extractData = args[0].Split(new char[] { '/' });
                        // Only paths whose first segment is "system" also compare timestamps.
                        if (extractData[0] == "system")
                        {
                            bool force_update = true;
                            // These three files exist by now, so once launcher.cache/system.db
                            // exists they are left untouched and never compared.
                            if ((args[0] == "system/Option.ini") || (args[0] == "system/Running.ini") || (args[0] == "system/systemmsg-e.bak"))
                                {
                                 if (args[0] == ("system/Option.ini"))
                                { 
                                    if (File.Exists("launcher.cache/system.db") && File.Exists(args[0])) 
                                        force_update = false; 
                                    else 
                                        force_update = true;
                                }
                                else if (args[0] == ("system/Running.ini"))
                                { 
                                    if (File.Exists("launcher.cache/system.db") && File.Exists(args[0])) 
                                        force_update = false; 
                                    else 
                                        force_update = true; 
                                }
                                else if (args[0] == ("system/systemmsg-e.bak"))
                                { 
                                    if (File.Exists("launcher.cache/system.db") && File.Exists(args[0]))
                                        force_update = false; 
                                    else 
                                        force_update = true; 
                                }
                            }
                            
                            //Informações de Compativilidade com a pasta SYSTEM
                            //Algumas configurações não passarão pelo launcher novamente.
                            if(force_update)
                            {
                                //Verifica se o arquivo está atualizado
                                DateTime fileDateTime = File.GetCreationTimeUtc(args[0]);
                                long fileTamanho = new FileInfo(args[0]).Length;
                                // A size or creation-time mismatch queues the file: size 1024
                                // matching but creation 1000 against a server value of 1005 still
                                // queues it.
                                if ((Convert.ToInt64(args[1]) != fileTamanho) || (Convert.ToInt64(args[2]) != ConvertToUnix(fileDateTime)))
                                {
                                        FileInformation fileInformation = new FileInformation();
                                        fileInformation.name = args[0];
                                        fileInformation.tamanho = Convert.ToInt64(args[1]);
                                        fileInformation.dateWrite = Convert.ToInt64(args[2]);
                                        filesDownload.Add(fileInformation);
                                        // Adds the full server size, not the difference from the
                                        // local file.
                                        totalDownload += Convert.ToInt64(args[1]);
                                }
                            }
                        
                        }
                        else
                        {
                            //Verifica se o arquivo está atualizado
                            long fileTamanho = new FileInfo(args[0]).Length;
                            // Outside the system folder only the size is compared; the timestamp
                            // is stored but not checked.
                            if (Convert.ToInt64(args[1]) != fileTamanho)
                            {
                                FileInformation fileInformation = new FileInformation();
                                fileInformation.name = args[0];
                                fileInformation.tamanho = Convert.ToInt64(args[1]);
                                fileInformation.dateWrite = Convert.ToInt64(args[2]);
                                filesDownload.Add(fileInformation);
                                totalDownload += Convert.ToInt64(args[1]);
                            }
                        }
                    }
                    else
                    {
                        //Verifica se o arquivo está atualizado
                        long fileTamanho = new FileInfo(args[0]).Length;
                        if (Convert.ToInt64(args[1]) != fileTamanho)
                        {
                            FileInformation fileInformation = new FileInformation();
                            fileInformation.name = args[0];
                            fileInformation.tamanho = Convert.ToInt64(args[1]);
                            fileInformation.dateWrite = Convert.ToInt64(args[2]);
                            filesDownload.Add(fileInformation);
                            totalDownload += Convert.ToInt64(args[1]);
                        }
                    }
                }
                else
                {
                    FileInformation fileInformation = new FileInformation();
                    fileInformation.name = args[0];
                    fileInformation.tamanho = Convert.ToInt64(args[1]);
                    fileInformation.dateWrite = Convert.ToInt64(args[2]);
                    filesDownload.Add(fileInformation);
                    totalDownload += Convert.ToInt64(args[1]);
                }
            }
            checkingFinish = true;
        }
    }
}
