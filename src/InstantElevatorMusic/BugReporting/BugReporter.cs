/*
 * Posts a bug report as form fields and tells the user by message box whether it arrived.
 * ReportBug adds the running assembly's version and the OS version to the title and description
 * the caller gives, sends everything with an HTTP POST, and turns a WebException into a warning
 * instead of letting it escape.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace InstantElevatorMusic.BugReporting
{
    /// <summary>
    /// Sends a bug report to the same host that Updater reads its update file from.
    /// </summary>
    public class BugReporter
    {
        private const string REPORTURL = "http://updates.example/bugreport";

        public void ReportBug(string description, string title)
        {
            NameValueCollection report = new NameValueCollection();
            report.Add("title", title);
            report.Add("description", description);
            report.Add("version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            report.Add("os", Environment.OSVersion.ToString());
            // Only WebException is caught. The thanks box shows only after UploadValues has
            // returned.
            try
            {
                WebClient client = new WebClient();
                client.UploadValues(REPORTURL, "POST", report);
                MessageBox.Show("Thank you. Your bug report has been sent.", "Instant Elevator Music",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (WebException exc)
            {
                MessageBox.Show("Your bug report could not be sent. " + exc.Message, "Instant Elevator Music",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
