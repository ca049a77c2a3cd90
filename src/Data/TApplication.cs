/*
 * Holds the app's shared static state: storage paths, settings persisted in
 * IsolatedStorageSettings, the parsed address book tree and its header map. initialize must run
 * first. It sets the paths, resets files and settings when the stored marker differs, seeds
 * address.xml and parses it into topDepart and headers. The other methods read that tree and the
 * settings to find the current user's department, build server URLs and turn a department into
 * list rows. reload and restoreInitDataAndSetting drop stored files and parse again, and
 * getTopDepart parses on demand when no parse has run yet.
 */
using System;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Windows;
using System.Net;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework;
using ContacterBook.Model;
using System.Text;

namespace ContacterBook.Data
{
    public class TApplication
    {
        /// <summary>
        /// Parser from the last load; while it is null, getTopDepart treats the book as not yet
        /// loaded.
        /// </summary>
        private static TAddBookParser addBookParser;

        /// <summary>
        /// Root of the parsed department tree; replaced only when a parse succeeds.
        /// </summary>
        public static TDepartment topDepart;
        /// <summary>
        /// The paths set by initialize are relative to isolated storage and stay null until it
        /// runs.
        /// </summary>
        public static string documentsPath;
        public static string addressXmlPath;
        public static string fastDataPath;
        public static string addressZipPath;
        public static string settingsPlistPath;

        /// <summary>
        /// Every setting read below gets a value from setDefaultSettings, except the data marker,
        /// which initialize writes.
        /// </summary>
        public static IsolatedStorageSettings ApplicationSettings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Must run before the other members, because it sets the paths they use.
        /// </summary>
        public static void initialize()
        {
            documentsPath = "TestData";
            addressXmlPath = documentsPath + "/address.xml";
            addressZipPath = documentsPath + "/address.zip";
            fastDataPath = documentsPath + "/fast.data";
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoFile.DirectoryExists(documentsPath))
                {
                    isoFile.CreateDirectory(documentsPath);
                }
            }

            //check if need clean files
            string initDataFileSymbol = "AnyString254"; //CHANGE THIS STRING ON EVERY PUBLISH TIME
            // A missing marker reads as empty, which never equals the build marker, so a first run
            // also takes the reset branch.
            string initStr = "";
            if (ApplicationSettings.Contains("initDataFileSymbol"))
            {
                initStr = ApplicationSettings["initDataFileSymbol"] as string;
            }
            if (!initStr.Equals(initDataFileSymbol))
            {
                // On a marker change, both the XML and its binary cache are dropped so that data
                // written under another marker is not read.
                TFileOperate.delFile(addressXmlPath);
                TFileOperate.delFile(fastDataPath);
                // The marker is only set in memory here; the Save at the end of setDefaultSettings
                // persists it together with the defaults.
                ApplicationSettings["initDataFileSymbol"] = initDataFileSymbol;
                //default settings
                setDefaultSettings();
            }
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // copyFile copies only when the source exists in isolated storage; otherwise
                // address.xml stays absent and loadAddBookFromFile reads the same path from the
                // app package instead.
                if (!isoFile.FileExists(addressXmlPath))
                {
                    TFileOperate.copyFile("TestData/sango.xml", addressXmlPath);
                }
            }
            loadAddBookFromFile();            
        }
        /// <summary>
        /// write the default settings
        /// </summary>
        private static void setDefaultSettings()
        {
            // Each key is overwritten when present and added when absent, so calling this again
            // resets every listed setting.
            if (ApplicationSettings.Contains("CheckLastVersionPathAndParams"))
            {
                ApplicationSettings["CheckLastVersionPathAndParams"] = "/gets.tcf?action=getversion&phone={0}&pass={1}";
            }
            else
            {
                ApplicationSettings.Add("CheckLastVersionPathAndParams", "/gets.tcf?action=getversion&phone={0}&pass={1}");
            }

            if (ApplicationSettings.Contains("CheckUpdateInterval"))
            {
                ApplicationSettings["CheckUpdateInterval"] = 0;
            }
            else
            {
                ApplicationSettings.Add("CheckUpdateInterval", 0);
            }

            if (ApplicationSettings.Contains("DefaultSendNumbers"))
            {
                ApplicationSettings["DefaultSendNumbers"] = "";
            }
            else
            {
                ApplicationSettings.Add("DefaultSendNumbers", "");
            }

            if (ApplicationSettings.Contains("GetAddressBookPathAndParams"))
            {
                ApplicationSettings["GetAddressBookPathAndParams"] = "/gets.tcf?action=addressbooks&phone={0}&pass={1}";
            }
            else
            {
                ApplicationSettings.Add("GetAddressBookPathAndParams", "/gets.tcf?action=addressbooks&phone={0}&pass={1}");
            }

            if (ApplicationSettings.Contains("LastCheckUpdateDate"))
            {
                ApplicationSettings["LastCheckUpdateDate"] = "20110404121212";
            }
            else
            {
                ApplicationSettings.Add("LastCheckUpdateDate", "20110404121212");//something older than now
            }

            if (ApplicationSettings.Contains("UserName"))
            {
                ApplicationSettings["UserName"] = "";
            }
            else
            {
                ApplicationSettings.Add("UserName", "");
            }

            if (ApplicationSettings.Contains("Password"))
            {
                ApplicationSettings["Password"] = "";
            }
            else
            {
                ApplicationSettings.Add("Password", "");
            }

            if (ApplicationSettings.Contains("UserLocation"))
            {
                ApplicationSettings["UserLocation"] = "/三国诸侯/刘备部/作战部";
            }
            else
            {
                ApplicationSettings.Add("UserLocation", "/三国诸侯/刘备部/作战部");
            }

            if (ApplicationSettings.Contains("ProtocolAndHostName"))
            {
                ApplicationSettings["ProtocolAndHostName"] = "http://addressbook.example";
            }
            else
            {
                ApplicationSettings.Add("ProtocolAndHostName", "http://addressbook.example");
            }

            if (ApplicationSettings.Contains("SaveVerificationInfo"))
            {
                ApplicationSettings["SaveVerificationInfo"] = true;
            }
            else
            {
                ApplicationSettings.Add("SaveVerificationInfo", true);
            }

            // Nothing is persisted until this Save; callers that change a setting afterwards must
            // save again, as restoreInitDataAndSetting does.
            ApplicationSettings.Save();
        }
        /// <summary>
        /// Header pairs from the last successful parse; empty until one succeeds.
        /// </summary>
        public static Dictionary<string, string> headers = new Dictionary<string, string>();
        /// <summary>
        /// Throws KeyNotFoundException when the key is absent, as the Dictionary indexer does.
        /// </summary>
        public static string getHeaderForKey(string key)
        {
            return headers[key];
        }

        public static TDepartment getTopDepart()
        {           
            // Loads on first use only; after a failed parse addBookParser is still set, so no
            // retry happens here and topDepart keeps its previous value, which is null before any
            // success.
            if (addBookParser == null)
            {
                loadAddBookFromFile();
            }
            return topDepart;
        }

        /// <summary>
        /// Parses address.xml from isolated storage when present, otherwise the file at the same
        /// relative path from the app package via TitleContainer. On success it replaces topDepart
        /// and headers. On failure it deletes the storage copy and calls itself once more, so the
        /// second pass reads the packaged file. The recursion ends because, with the file gone, a
        /// further failure skips the delete branch.
        /// </summary>
        private static void loadAddBookFromFile()
        {
            // A fresh parser on each call, so success and results reflect only this parse.
            addBookParser = new TAddBookParser();
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {

                if (isoFile.FileExists(addressXmlPath))
                {
                    
                    using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(addressXmlPath, FileMode.Open, isoFile))
                    {
                        addBookParser.Parse(isoStream);
                    }
                }
                else
                {
                    using (Stream inStream = TitleContainer.OpenStream(addressXmlPath))
                    {
                        addBookParser.Parse(inStream);
                    }
                }

            }
            if (addBookParser.success)
            {
                topDepart = addBookParser.topDepartment;
                headers = addBookParser.headers;
            }
            else
            {
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {

                    if (isoFile.FileExists(addressXmlPath))
                    {
                        isoFile.DeleteFile(addressXmlPath);
                        loadAddBookFromFile();
                    }
                }
            }
        }

        public static void reload()
        {
            // Drops the binary cache before parsing again, so no cached copy of the old tree is
            // left behind.
            TFileOperate.delFile(fastDataPath);
            loadAddBookFromFile();
        }

        /// <summary>
        /// Joins the host setting with the version path, whose {0} and {1} receive the URL-encoded
        /// user name and password; for example, a user name "a&amp;b" becomes "a%26b" and cannot
        /// split the query.
        /// </summary>
        public static string getCheckVersionURL(string username, string password)
        {            
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(ApplicationSettings["ProtocolAndHostName"] as string);
            string checkPath = ApplicationSettings["CheckLastVersionPathAndParams"] as string;
            strBuilder.Append(String.Format(checkPath, HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password)));
            return strBuilder.ToString();
        }

        /// <summary>
        /// Built the same way as getCheckVersionURL but with the address-book path; Append(object)
        /// gives the same text because the host setting is stored as a string.
        /// </summary>
        public static string getGetAddressBookURL(string username, string password)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(ApplicationSettings["ProtocolAndHostName"]);
            string getAddressBookPath = ApplicationSettings["GetAddressBookPathAndParams"] as string;
            strBuilder.Append(String.Format(getAddressBookPath, HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password)));
            return strBuilder.ToString();
        }

        /// <summary>
        /// Resets every setting, then overrides the user name and location with fixed values and
        /// saves. Deleting address.xml before reload makes the next parse read the packaged file.
        /// </summary>
        public static void restoreInitDataAndSetting()
        {
            setDefaultSettings();
            ApplicationSettings["UserName"] = "8900016";
            ApplicationSettings["UserLocation"] = "/三国诸侯/刘备部/作战部";
            ApplicationSettings.Save();
            TFileOperate.delFile(addressXmlPath);
            reload();
        }

        /// <summary>
        /// Stores the department path of the person that getPersonWhere on the top department
        /// returns for the 电话 field and username. When there is no match, it returns null and
        /// leaves UserLocation unchanged.
        /// </summary>
        public static TPerson setOnesLocation(string username)
        {
                //search in top depart
                TDepartment topd = getTopDepart();//May have to load data
                TPerson findUser = topd.getPersonWhere("电话", username);
                if (findUser != null)
                {
                    ApplicationSettings["UserLocation"] = findUser.parent.getLocationString();
                    ApplicationSettings.Save();
                }
                return findUser;
        }

        /// <summary>
        /// Walks UserLocation down from the top department. Splitting "/A/B/C" gives "", "A", "B",
        /// "C": index 0 is the empty lead and index 1 names the top department itself, so the walk
        /// starts at 2, looking up B under the top and then C under B. At the first name with no
        /// match the walk stops and returns the deepest department found, which is the top
        /// department when nothing matches.
        /// </summary>
        public static TDepartment getCurrentUserDepart()
        {
            TDepartment startDepart = getTopDepart();
            string userLocation = ApplicationSettings["UserLocation"] as string;
            string[] names = userLocation.Split('/');
            int i, len = names.Length;
            for (i = 2; i < len; ++i)
            {
                string name = names[i];
                TDepartment nd = startDepart.getDepartmentByName(name);
                if (nd == null) break;
                startDepart = nd;
            }
            return startDepart;
        }

        /// <summary>
        /// Returns the parent of the user's department, or the top department when that department
        /// has no parent.
        /// </summary>
        public static TDepartment getCurrentUserDepartParent()
        {
            TDepartment currentUserDepartment = getCurrentUserDepart();
            if (currentUserDepartment != null)
            {
                currentUserDepartment = currentUserDepartment.parent;
                if (currentUserDepartment == null)
                {
                    currentUserDepartment = getTopDepart();
                }
            }
            return currentUserDepartment;
        }

        /// <summary>
        /// Asks the resolved department, not the top one, for the person whose 电话 field equals the
        /// UserName setting; returns null when nobody matches.
        /// </summary>
        public static TPerson getCurrentUser()
        {
            TDepartment userDepart = getCurrentUserDepart();
            if (userDepart != null)
            {
                string username = ApplicationSettings["UserName"] as string;
                TPerson user = userDepart.getPersonWhere("电话", username);
                return user;
            }
            return null;
        }

        /// <summary>
        /// Splits DefaultSendNumbers on ';' and drops empty parts: "1;;2;" gives ["1","2"], and the
        /// default empty setting gives an empty list.
        /// </summary>
        public static List<String> defaultBatchSendNumbers()
        {
            string numbers = ApplicationSettings["DefaultSendNumbers"] as string;
            return new List<String>(numbers.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Get Server Data File URL
        /// </summary>
        public static string getDataFileURL()
        {
            // Stays null unless the response parses and carries both the gets and 文件 headers.
            string fileUrl = null;
            string username = ApplicationSettings["UserName"] as string;
            string password = ApplicationSettings["Password"] as string;

            // Builds the address-book URL from the stored credentials and appends the encoded
            // device info as parameter p.
            string interfaceURL = getGetAddressBookURL(username, password);
            string myInfo = "（手机信息）*（另一个手机信息）";
            interfaceURL = interfaceURL + "&p=" + HttpUtility.UrlEncode(myInfo);
            TAddBookParser parser = new TAddBookParser();
            WebClient client = new WebClient();
            // The event lets this method block until the callback has run, turning the
            // asynchronous download into a synchronous call.
            System.Threading.ManualResetEvent completed = new System.Threading.ManualResetEvent(false);
            client.OpenReadCompleted += (s, e) =>
            {
                if (e.Error == null)
                {
                    parser.Parse(e.Result);
                }
                string from = parser.headers.ContainsKey("gets") ? parser.headers["gets"] : null;
                fileUrl = parser.headers.ContainsKey("文件") ? parser.headers["文件"] : null;
                if (!parser.success || from == null || fileUrl == null)
                {
                    MessageBox.Show("网络故障解析服务器数据失败，请重试！");
                    fileUrl = null;
                }
                // Set at the end of the callback on both success and failure, so the WaitOne below
                // returns once the callback finishes.
                completed.Set();
            };
            client.OpenReadAsync(new Uri(interfaceURL));
            completed.WaitOne();
            if (fileUrl == null) return null;
            // The server's file value is a path, joined to the host with a slash.
            string dataURL = (ApplicationSettings["ProtocolAndHostName"] as string) + "/" + fileUrl;
            return dataURL;
        }

        // Load data for list.
        public static ObservableCollection<ListItem> GetItemList(TDepartment depart)
        {
            // A null department yields null, not an empty list.
            if (depart == null) return null;
            ObservableCollection<ListItem> itemList = new ObservableCollection<ListItem>();
            // Persons come first, then subdepartments; each row carries either Person or Depart,
            // which the arrow converter uses to tell them apart.
            foreach (TPerson person in depart.persons)
            {
                ListItem item = new ListItem()
                {
                    Person = person,
                    Name = person.name,
                    DepartOrPersonSource = "/Images/person.png",
                    Parent = person.parent
                };
                itemList.Add(item);
            }
            foreach (TDepartment subDepart in depart.subDeparts)
            {
                ListItem item = new ListItem()
                {
                    Depart = subDepart,
                    Name = subDepart.name,
                    DepartOrPersonSource = "/Images/department.png",
                    Parent = subDepart.parent
                };
                itemList.Add(item);
            }
            return itemList;
        }
    }

    public static class Extension {
		/// <summary>
		/// Appends each element of list2 to list in order; duplicates are kept.
		/// </summary>
		public static void addAll<T>(this List<T> list, List<T> list2) {
			foreach (T item in list2) {
				list.Add(item);
			}
		}
	}
}
