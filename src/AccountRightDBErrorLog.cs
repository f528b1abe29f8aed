/*
 * Appends timestamped error lines to one text log under the machine-wide application data folder,
 * and gives the user dialogs to open or delete that log. Every method gets the path from
 * GetLogFileName, so all of them act on the same file. LogError opens, writes and closes the file
 * on each call, so no writer stays open between calls. The two-argument overload writes the line
 * first and only then shows a message box.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace EvnoTia.ARScan.Data.AccountRightDBLib
{
    internal class AccountRightDBErrorLog
    {
        /// <summary>
        /// The path is rebuilt on every call rather than cached, and it is joined with a literal
        /// backslash.
        /// </summary>
        private static string GetLogFileName()
        {
            string WorkingFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            return WorkingFolder + "\\EvnoTia\\ARScan\\ARScanLog.txt";
        }

        private static string GetDateTimeStr(DateTime ThisDateTime)
        {
            // The format string at the return is explicit, so the short patterns set below do not
            // shape the output. In a custom format, "/" and ":" are replaced by the culture's
            // separators, which is why these are pinned. The result is two-digit day, month and
            // year, then 24-hour time with seconds.
            System.Globalization.CultureInfo DateTimeCulture = new System.Globalization.CultureInfo("en-AU");

            DateTimeCulture.DateTimeFormat.ShortDatePattern = "dd/MM/yy";
            DateTimeCulture.DateTimeFormat.DateSeparator = "/";

            DateTimeCulture.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
            DateTimeCulture.DateTimeFormat.TimeSeparator = ":";

            return ThisDateTime.ToString("dd/MM/yy HH:mm:ss", DateTimeCulture);
        }

        public static void LogError(string message)
        {
            // AppendText creates the file if missing but not its folders, so they are made first.
            Directory.CreateDirectory(Path.GetDirectoryName(GetLogFileName()));
            // If AppendText throws, nothing was opened and the exception goes to the caller
            // unlogged.
            StreamWriter sw = File.AppendText(GetLogFileName());

            // The finally block closes the file even when formatting or writing fails, so a later
            // call can append again.
            try
            {
                string logLine = string.Format("{0}: {1}", GetDateTimeStr(DateTime.Now), message);
                sw.WriteLine(logLine);
            }
            finally
            {
                sw.Close();
            }
        }

        public static void LogError(string message, bool showMessageBox)
        {
            LogError(message);

            if (showMessageBox)
            {
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
            }
        }

        public static void ShowErrorLog()
        {
            if (!(File.Exists(GetLogFileName())))
            {
                MessageBox.Show("The log file does not exist: " + GetLogFileName(), "Information",
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                return;
            }

            // The path is handed to the shell, which opens it with whatever program is associated
            // with .txt files.
            Process.Start(GetLogFileName());
        }

        public static void DeleteErrorLog()
        {
            if (!(File.Exists(GetLogFileName())))
            {
                MessageBox.Show("The log file does not exist: " + GetLogFileName(), "Information",
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                return;
            }

            //delete the log file
            // Button2 makes No the default, so pressing Enter keeps the log.
            DialogResult MyResult = MessageBox.Show("Are you sure you want to delete the error log?", "Question",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            // YesNo can only return Yes or No, so any answer but No goes on to the delete.
            if (MyResult == DialogResult.No)
                return;

            try
            {
                File.Delete(GetLogFileName());
            }
            catch (Exception ex)
            {
                // A failed delete, such as a locked file, is reported in a dialog rather than
                // rethrown.
                MessageBox.Show("Failed to Delete Log File: " + GetLogFileName() + "  " + ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
        }
    }
}
