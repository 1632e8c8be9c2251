/*
 * Shows a file picker limited to .VDR files and reports the choice. On confirmation it also stores
 * the path in the app-wide "proxy" resource, which MainPage reads when it is built.
 */
using System.Windows;
using Microsoft.Win32;
using BelmeNia.Wpf.Model;

namespace BelmeNia.Wpf.Helper
{
    internal class CommonHelper
    {
        public OpenFileModel OpenFile()
        {
            // 建立新視窗
            var dialog = new OpenFileDialog();

            // 設置 對話方塊屬性
            dialog.FileName = "Document"; // Default file name
            dialog.DefaultExt = ".VDR"; // Default file extension
            dialog.Filter = "(.VDR)|*.VDR"; // Filter files by extension

            // 顯示資料夾對話方塊
            var result = dialog.ShowDialog();

            // ShowDialog returns bool?; only an explicit true counts, so cancelling leaves the
            // shared path unchanged.
            if (result == true)
                ((MyProxy)Application.Current.Resources["proxy"]).FilePath = dialog.FileName;

            return new OpenFileModel()
            {
                Selected = result ?? false,
                FilePath = dialog.FileName
            };
        }

        /// <summary>
        /// FilePath is filled even when Selected is false: after a cancel it holds the default name
        /// "Document", so check Selected first.
        /// </summary>
        public class OpenFileModel
        {
            public bool Selected;
            public string FilePath = string.Empty;
        }
    }
}
