/*
 * Runs at application start: logs in for a token, asks with that token whether a new version is
 * needed, shows the download window modally if so, then logs out with the same token.
 */
using BelmeNia.Wpf.Helper;
using System.Net.Http;
using System.Windows;

namespace BelmeNia.Wpf
{
    public partial class App : Application
    {
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            APIHelper apiHelper = new APIHelper();
            string token = await apiHelper.LoginAndGetTokenAsync();

            // A null token means login failed, so the version check and the logout are both
            // skipped.
            if (token == null)
            {
                MessageBox.Show("網路異常無法判斷更新");
                return;
            }

            bool isNeedVersion = await apiHelper.QueryVersionAsync(token, false);
            if (isNeedVersion)
            {
                DownloadSetUpWindow myWindow = new DownloadSetUpWindow();
                myWindow.ShowDialog();
            }
            apiHelper.LogOut(token);
        }
    }
}
