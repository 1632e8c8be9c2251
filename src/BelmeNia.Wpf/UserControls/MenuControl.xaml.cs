/*
 * Menu actions for the main window: closing, opening the modal About, Download and setup-download
 * windows, picking a file, and checking for updates. File opening goes to OnOpenFileEvent when it
 * has a subscriber. Otherwise a file dialog runs and its chosen path is reported through
 * ChangeFileEvent.
 */
using BelmeNia.Wpf.Helper;
using System.Windows;
using System.Windows.Controls;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// MenuControl.xaml 的互動邏輯
    /// </summary>
    public partial class MenuControl : System.Windows.Controls.UserControl
    {
        public MenuControl()
        {
            InitializeComponent();
        }

        public event System.EventHandler<string> ChangeFileEvent;
        public event System.EventHandler<System.EventArgs> OnOpenFileEvent;

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Close is passed to OnClose on a newly created LayoutWindow rather than to an
            // existing window.
            LayoutWindow window = new LayoutWindow();
            window.OnClose(sender, e);
        }

        private void Open_About(object sender, RoutedEventArgs e)
        {
            AboutWindow window = new AboutWindow()
            {
                Owner = Application.Current.MainWindow
            };
            window.ShowDialog();
        }

        private void OnOpenFile(object sender, System.EventArgs e)
        {
            // A subscriber to OnOpenFileEvent takes over entirely; the built-in dialog runs only
            // when nobody has subscribed.
            if (OnOpenFileEvent != null)
            {
                OnOpenFileEvent?.Invoke(this, e);
                return;
            }
            CommonHelper com = new CommonHelper();
            var result = com.OpenFile();
            // If the dialog is cancelled (Selected is false), no event is raised.
            if (result.Selected && ChangeFileEvent != null)
            {
                ChangeFileEvent?.Invoke(this, result.FilePath);
            }
        }

        private void OnOpenDownload(object sender, System.EventArgs e)
        {
            DownloadWindow window = new DownloadWindow()
            {
                Owner = Application.Current.MainWindow
            };
            window.ShowDialog();
        }
        private async void CheckSetup(object sender, RoutedEventArgs e)
        {
            APIHelper helper = new APIHelper();
            string token = await helper.LoginAndGetTokenAsync();
            // A null token ends the check with a message before any version query. LogOut
            // therefore runs only after a successful login, and only after the setup window, if
            // shown, has closed.
            if (token == null)
            {
                MessageBox.Show("網路異常無法判斷更新");
                return;
            }
            bool download = await helper.QueryVersionAsync(token, true);
            if (download)
            {
                DownloadSetUpWindow window = new DownloadSetUpWindow();
                window.ShowDialog();
            }
            helper.LogOut(token);

        }
    }
}
