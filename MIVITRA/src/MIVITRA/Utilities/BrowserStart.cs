/*
 * Opens a URL with whatever the shell associates with it, and builds artist search URLs from a
 * fixed template. SearchArtist UTF-8 URL-encodes the artist, picks a site code by the enum's
 * integer value, and passes the URL to OpenUrl, which reports failure by returning false.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Web;

namespace MIVITRA.Utilities
{
    public class BrowserStart
    {
        public enum SearchCountry
        {
            UK = 0,
            US,
            CA,
        };

        /// <summary>
        /// Indexed by SearchCountry's integer value, so its order must match the enum: UK (0) gives
        /// "uk" and CA (2) gives "ca".
        /// </summary>
        protected static string[] sites = new string[] { "uk", "us", "ca" };

        protected static string searchUrl = 
                "http://www.solrenex.example/notifytunes/searchv2/amzsearchredirect.php?search={0}&site={1}";
        
        protected BrowserStart()
        { }

        public static bool OpenUrl(string url)
        {
            bool worked = false;
            try
            {

                System.Diagnostics.Process.Start(url);
                worked = true;

            }
            catch (System.ComponentModel.Win32Exception ce)
            {
                // Win32 failures with any other error code return false without a message.
                if (ce.ErrorCode == -2147467259)
                    MessageBox.Show(ce.Message);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return worked;
        }

        public static bool SearchArtist(string artist, SearchCountry siteId)
        {
            if (artist == null || artist.Length == 0)
                return false;

            string url = string.Format(searchUrl, HttpUtility.UrlEncode(artist, Encoding.UTF8),
                    sites[(int)siteId]);
            return OpenUrl(url);
        }
    }
}
