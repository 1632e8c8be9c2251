/*
 * Once the window has loaded, downloads the installer named by MyProxy.DownloadSetupPath into the
 * configured download folder, starts it through the shell and shuts the application down. If any
 * step fails, the error is shown and only this window closes, so the application keeps running.
 */
using BelmeNia.Wpf.Model;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BelmeNia.Wpf
{
    /// <summary>
    /// DownloadSetUpWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DownloadSetUpWindow : Window
    {
        public DownloadSetUpWindow()
        {
            InitializeComponent();

            successBtn.Visibility = Visibility.Collapsed;
            Loaded += DownloadSetUp;
        }

        // 下載安裝檔，完成後執行安裝檔並關閉程式
        private async void DownloadSetUp(object sender, RoutedEventArgs e)
        {
            MyProxy proxy = (MyProxy)Application.Current.Resources["proxy"];
            try
            {
                // The file name comes from the URI path without its query, and DownloadPath is
                // joined by plain concatenation, so it has to end with a separator.
                string setupFile = proxy.DownloadPath + Path.GetFileName(new Uri(MyProxy.DownloadSetupPath).LocalPath);
                downloadText.Text = "下載中…";
                Directory.CreateDirectory(proxy.DownloadPath);
                using (var client = new HttpClient())
                {
                    // The whole installer is held in memory before it is written.
                    await File.WriteAllBytesAsync(setupFile, await client.GetByteArrayAsync(MyProxy.DownloadSetupPath));
                }
                downloadText.Text = "下載完成";
                successBtn.Visibility = Visibility.Visible;

                // UseShellExecute lets the OS open the file with its associated handler.
                Process.Start(new ProcessStartInfo(setupFile) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("軟體更新下載失敗，請稍後再試。\n(" + ex.Message + ")");
                Close();
                return;
            }
            // Reached only on success, because the catch returns after closing.
            Application.Current.Shutdown();
        }
    }
}
