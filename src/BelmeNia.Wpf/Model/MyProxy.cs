/*
 * Shared application state kept in the "proxy" application resource: the title text, the selected
 * file path, the dialog text that ConfirmWindow shows, and download settings.
 */
using System;

namespace BelmeNia.Wpf.Model
{
    public class MyProxy
    {
        public static string Version { get; set; } = "1.01";
        public static string ProjectName { get; set; } = "數位式行車記錄器－檢讀軟體";

        /// <summary>
        /// Built once per instance from the static values when the object is created, so later
        /// changes to Version or ProjectName do not update it.
        /// </summary>
        public string ProjectFullName { get; set; } = ProjectName + " v" + Version;
        public string FilePath { get; set; } = string.Empty;

        public ConfirmModal ConfirmModal { get; set; } = new ConfirmModal();

        // 軟體下載
        public DateTime? DownloadStart { get; set; }
        public DateTime? DownloadEnd { get; set; }

        public string DownloadPort { get; set; } = string.Empty;
        /// <summary>
        /// Points to an Asset\Download folder under the application's base directory and ends in a
        /// backslash, so a file name can be appended directly.
        /// </summary>
        public string DownloadPath = AppDomain.CurrentDomain.BaseDirectory + @"Asset\Download\";
        public static string DownloadSetupPath = Properties.Settings.Default.DownloadSetupUrl;

    }

    public class ConfirmModal
    {
        public string Title { get; set; } = "";
        public string Content { get; set; } = "";
    }
}
