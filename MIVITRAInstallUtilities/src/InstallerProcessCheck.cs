/*
 * Keeps setup from going on while processes named NotifyTunes or iTunes are running: once the base
 * install step ends, it asks the user to close them and retry, ignore them, or abort.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;

namespace MIVITRA.InstallUtilities
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class as part of setup.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallerProcessCheck : Installer
    {
        public InstallerProcessCheck() : base()
        {

        }

        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
            // The check runs only after base.Install has finished.
            checkForProcessAndWait();
        }

        private void checkForProcessAndWait()
        {

            Process[] ntProcesses = Process.GetProcessesByName("NotifyTunes");
            Process[] itProcesses = Process.GetProcessesByName("iTunes");

            // The loop goes on while either name matches any process. Ignore leaves it, and Retry
            // falls through to check again.
            while (ntProcesses.Length > 0 || itProcesses.Length > 0)
            {

                string message = "Setup has detected that NotifyTunes or iTunes are currently running.\r\nPlease close these applications and click Retry to continue.\r\nClick Ignore to continue with the installation anyway.\r\nClick Abort to cancel the setup operation.";

                DialogResult userResp = MessageBox.Show(message, "NotifyTunes Setup", MessageBoxButtons.AbortRetryIgnore);

                if (userResp == DialogResult.Abort)
                {
                    // Throwing from Install makes the install fail.
                    throw new InstallException("NotifyTunes setup aborted.");
                }
                else if (userResp == DialogResult.Ignore)
                {
                    break;
                }

                // A fresh lookup after Retry lets the loop end once both applications are closed.
                ntProcesses = Process.GetProcessesByName("NotifyTunes");
                itProcesses = Process.GetProcessesByName("iTunes");

            }
        }
    }
}
