using System;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using Microsoft.Win32;

/**
 * VersionChecker checks a specific XML file located on the update server 
 * for your product name and retrieves the information on current version and update information.
 * 
 * This allows the application to request the version information from the server.
 * 
 * The XML file is of the following type:
 * <root>
 *  <application product="Your" version="2.3.14" url="(product page)">
 *      <notes>
 *          This version may or may not be stable ...
 *      </notes>
 *  </application>
 * </root>
 * 
 * There are only two changeable elements in this file, product (set by the publisher) and the version number
 * between 99.99.99.99 and 0.0.0.0, the notes you can change but please keep them short.
 * 
 */

namespace Solrenex.Utilities {
    /** Contains the information pertaining to a new version of a program */
    public class VersionInformation {
        protected Version latestVersion;
        protected String latestProductLocation;
        protected String latestDescription;
        protected internal VersionInformation() {
            // Version 0.0 marks "no information"; IsEmpty and saveVersionToRegistry both test
            // Major and Minor for zero.
            latestVersion = new Version(0,0);
            latestProductLocation = "";
            latestDescription = "";
        }
        public bool IsEmpty {
            get {
                if (latestVersion.Major == 0 && latestVersion.Minor == 0)
                    return true;
                return false;
            }
        }
        protected internal VersionInformation(Version lV, String loc, String desc) {
            latestVersion = lV;
            latestProductLocation = loc;
            latestDescription = desc;
        }

        public Version CurrentVersion {
            get { return latestVersion; }
        }
        public String LocationURL {
            get { return latestProductLocation; }
        }
        public String Notes {
            get { return latestDescription;  }
        }
    };


    /** Handles the checking for a version ID */
    public class VersionChecker {

        #region Interval Enum 
        public enum CheckInterval {
            Daily = 1,
            Weekly = 7,
            Monthly = 30
        }

        public CheckInterval Interval {
            get { return checkFrequency; }
            set { checkFrequency = value;  saveSettingsToRegistry(); } 
        }
        
        public bool CheckForUpdates {
            get { return checkForUpdates; }
            set { checkForUpdates = value;  saveSettingsToRegistry();  }
        }

        public DateTime LastChecked {
            get { return lastChecked; }
        }

        public VersionInformation LatestVersion {
            get { return latestInfo; }
        } 
        #endregion
        #region Constructor
        public VersionChecker(String prodName, String appRegRootKey, Version appVersion) {
            productName = prodName;
            // Settings go under HKEY_LOCAL_MACHINE\<appRegRootKey>\UpdateCheck. Writing there
            // usually needs administrator rights; otherwise saves fail into the debug log only.
            updateRegKey = appRegRootKey + "\\UpdateCheck";
            applicationVersion = appVersion;
            xmlURL = checkUrl + "/" + productName + ".xml";
            checkForUpdates = true;
            checkFrequency = CheckInterval.Weekly;
            latestInfo = new VersionInformation();

            // Registry values override the defaults set above when the key exists.
            loadFromRegistry();
        }
        #endregion
        #region Public methods
        public bool IsNewVersionAvailable() {
            /* Only perform check with an http request if they have forgot to disable it */
            if (!CheckForUpdates)
                return false;

            /* Only perform check if required or the result cache says yes */
            if (IsNetworkCheckRequired())
                performNetVersionCheck();

            /* Check if the version is higher than the current application */
            if (latestInfo.CurrentVersion > applicationVersion)
                return true;
            return false;
        }
        #endregion

        #region Private methods
        /** Checks the cache information directly for the timeout information */
        private bool IsNetworkCheckRequired() {
            /* Do you need to check the first time or the interval is over */
            if (lastChecked == DateTime.MinValue)
                return true;

            // Example: last checked on the 1st with Weekly (7) means the next check is due on the
            // 8th at the same time or later.
            DateTime checkTime = lastChecked.AddDays((int)checkFrequency);
            if (checkTime <= DateTime.Now)
                return true;

            return false;
        }
        /** Performs the net check for version information */
        private void performNetVersionCheck() {
            /* URL to check for version */
            HttpWebRequest checkRq = (HttpWebRequest)WebRequest.Create(xmlURL);
            checkRq.UserAgent = "SolreNex VersionChecker 1.0";
            checkRq.Timeout = 5000; // Timeout after 5 seconds

            String result = "";
            // The time is stamped before the request, so a failed or timed-out check still waits a
            // full interval before retrying.
            lastChecked = DateTime.Now;
            try {
                HttpWebResponse checkResponse = (HttpWebResponse)checkRq.GetResponse();
                /* Get External version xml information */
                Stream s = checkResponse.GetResponseStream();
                result = readStreamToString(s);

                /* Close off resources */
                s.Close();
                checkResponse.Close();

                /* Extract the version data from the xml stream */
                if (extractVersionData(result))
                    saveVersionToRegistry();


            }
            catch (Exception checkError) {
                System.Diagnostics.Debug.WriteLine("NetCheckError: " + checkError.ToString());
            }
            /* Save off the updated lastChecked Time */
            saveSettingsToRegistry();
        }

        private String readStreamToString(Stream s) {
            try {
                StreamReader reader = new StreamReader(s);
                StringBuilder sb = new StringBuilder();
                char[] buff = new char[1024];
                int readBytes;
                while ((readBytes = reader.Read(buff, 0, buff.Length)) > 0) {
                    sb.Append(buff, 0, readBytes);
                }
                return sb.ToString();
            } catch (Exception sIOe) {
                System.Diagnostics.Debug.WriteLine("StreamError: " + sIOe.ToString());
                return "";
            }
        }

        private bool extractVersionData(String xmlString) {
            if (xmlString.Length == 0)
                return false;

            try {
                /* Load up XML Document */
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the server response are not
                // fetched.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(xmlString);
                /* Find our Application element */
                XmlNode appElement = xdoc["application"];
                if (appElement == null && xdoc.DocumentElement != null)
                    appElement = xdoc.DocumentElement["application"];
                if (appElement == null)
                    return false;

                /* Retrieve version, location and notes elements */
                /* Find the necessary elements inside our application element */
                Version lV;
                String desc = "";
                String loc = "";

                /* Checks for null before assigning to ensure nothing is nulled */
                XmlAttribute verAtt = appElement.Attributes["version"];
                if (verAtt != null)
                    lV = new Version(verAtt.Value);
                else
                    lV = new Version(0, 0);

                XmlAttribute locAtt = appElement.Attributes["url"];
                if (locAtt != null)
                    loc = locAtt.Value;

                XmlNode notesElement = appElement["notes"];
                // Notes are taken only when they are a single plain text node; CDATA or mixed
                // content leaves them empty.
                if (notesElement != null &&
                    notesElement.ChildNodes.Count == 1 &&
                    notesElement.FirstChild.NodeType == XmlNodeType.Text)
                    desc = notesElement.FirstChild.Value;

                latestInfo = new VersionInformation(lV, loc, desc);
            } catch (Exception XmlEx) {
                System.Diagnostics.Debug.WriteLine("Xml Error: " + XmlEx.ToString());
                return false;
            }

            return true;
            
        }

        private void loadFromRegistry() {
            RegistryKey pathKey = Registry.LocalMachine.OpenSubKey(updateRegKey, false);
            if (pathKey == null) {
                /* Not set yet use defaults */
                return;
            }
            /* Fetch timeout period */
            String tDateStr;
            try {
                // The date is written with the current culture's ToString and parsed back with the
                // same culture; a culture change can make the parse fail, which resets to MinValue
                // and forces a check.
                tDateStr = pathKey.GetValue("Check", "").ToString();

                if (tDateStr == null || tDateStr.Length == 0)
                    lastChecked = DateTime.MinValue;
                else
                    lastChecked = DateTime.Parse(tDateStr);
            } catch (Exception) {
                lastChecked = DateTime.MinValue;
            }

            /* Get version type */
            Version lV;
            try {
                String verStr = pathKey.GetValue("Version", "0.0").ToString();
                lV = new Version(verStr);
            } catch (Exception) {
                lV = new Version(0,0);
            }
            String loc = pathKey.GetValue("Location", "").ToString();
            String desc = pathKey.GetValue("Desc", "").ToString();
            latestInfo = new VersionInformation(lV, loc,desc);


            /* Load up interval */
            int checkInterval = (int)pathKey.GetValue("Freq", (int)CheckInterval.Weekly);

            // Any stored number is snapped down to the nearest interval, for example 10 becomes
            // Weekly and 0 becomes Daily.
            if (checkInterval >= (int)CheckInterval.Monthly)
                checkFrequency = CheckInterval.Monthly;
            else if (checkInterval >= (int)CheckInterval.Weekly)
                checkFrequency = CheckInterval.Weekly;
            else
                checkFrequency = CheckInterval.Daily;

            /* Load up active value */
            int activeVal = (int)pathKey.GetValue("Active", 1);
            checkForUpdates = (activeVal > 0 ? true : false);
            pathKey.Close();
        }

        private void saveSettingsToRegistry() {
            try {
                RegistryKey pathKey = Registry.LocalMachine.OpenSubKey(updateRegKey, true);
                if (pathKey == null) {
                    pathKey = Registry.LocalMachine.CreateSubKey(updateRegKey);
                }

                // MinValue means never checked, so no Check value is written and the next load
                // still forces a check.
                if (lastChecked > DateTime.MinValue)
                    pathKey.SetValue("Check", lastChecked.ToString());
                pathKey.SetValue("Freq", (int)checkFrequency);
                pathKey.SetValue("Active", (checkForUpdates ? 1 : 0));

                pathKey.Close();
            } catch (Exception saveEx) {
                System.Diagnostics.Debug.WriteLine("SaveSRegError: " + saveEx.ToString());
            }
        }

        private void saveVersionToRegistry() {
            try {
                RegistryKey pathKey = Registry.LocalMachine.OpenSubKey(updateRegKey, true);
                if (pathKey == null) {
                    pathKey = Registry.LocalMachine.CreateSubKey(updateRegKey);
                }

                // Empty fields are not written, so a response missing url or notes keeps the
                // earlier stored values alongside the new version.
                if (latestInfo.CurrentVersion.Major > 0 ||
                    latestInfo.CurrentVersion.Minor > 0)
                    pathKey.SetValue("Version", latestInfo.CurrentVersion.ToString());
                if (latestInfo.LocationURL.Length > 0)
                    pathKey.SetValue("Location", latestInfo.LocationURL);
                if (latestInfo.Notes.Length > 0)
                    pathKey.SetValue("Desc", latestInfo.Notes);
                pathKey.Close();
            } catch (Exception saveEx) {
                System.Diagnostics.Debug.WriteLine("SaveVRegError: " + saveEx.ToString());
            }
        }
        #endregion

        #region Protected data members
        const String checkUrl = "http://www.solrenex.example/versioncheck";
        protected CheckInterval checkFrequency;
        protected bool checkForUpdates;
        protected DateTime lastChecked;
        protected VersionInformation latestInfo;

        /* Default and user set product information */
        protected Version applicationVersion;
        protected String productName;

        protected String updateRegKey;
        protected String xmlURL;
        #endregion
    }
};
