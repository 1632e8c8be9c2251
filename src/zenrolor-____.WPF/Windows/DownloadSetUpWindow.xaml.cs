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
        }
    }
}
