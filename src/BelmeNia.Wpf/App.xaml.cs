using BelmeNia.Wpf.Helper;
using System.Net.Http;
using System.Windows;

namespace BelmeNia.Wpf
{
    public partial class App : Application
    {
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            APIHelper aPIHelper = new APIHelper();
            string token = await aPIHelper.LoginAndGetTokenAsync();

            if (token == null)
            {
                MessageBox.Show("網路異常無法判斷更新");
                return;
            }

            bool isNeedVersion = await aPIHelper.QueryVersionAsync(token, false);
            if (isNeedVersion)
            {
                Wpf.DownloadSetUpWindow myWindow = new Wpf.DownloadSetUpWindow();
                myWindow.ShowDialog();
            }
            aPIHelper.LogOut(token);
        }
    }
}
