/*
 * Lets the user pick a serial port and a date range, then opens DownloadDueWindow as a modal
 * child. The port list is filled on open and refilled whenever SerialPortHelper reports a device
 * inserted or removed. The USB watcher started in the constructor is stopped when the window
 * closes. The chosen settings go into the application-wide "proxy" resource before the dialog
 * opens, and nothing is passed to DownloadDueWindow itself.
 */
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.Model;
using BelmeNia.Wpf.Pages;
using System.Windows;

namespace BelmeNia.Wpf
{
    /// <summary>
    /// DownloadWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DownloadWindow : Window
    {
        private readonly SerialPortHelper serialPortHelper = new SerialPortHelper();

        public DownloadWindow()
        {
            InitializeComponent();

            // LoadPorts touches controls, so the watcher's events run it through
            // DispatcherHelper.Execute instead of calling it directly.
            serialPortHelper.InsertEvent += (sender, e) => DispatcherHelper.Execute(LoadPorts);
            serialPortHelper.RemoveEvent += (sender, e) => DispatcherHelper.Execute(LoadPorts);
            serialPortHelper.CreateUSBWatcher();
            Closed += (sender, e) => serialPortHelper.StopUSBWatcher();
            LoadPorts();
        }

        private void LoadPorts()
        {
            PortCombo.Items = serialPortHelper.GetAllPortNo();
            PortCombo.ComboBox.ItemsSource = PortCombo.Items;
            // With no ports found, the selection is left as it was.
            if (PortCombo.Items.Count > 0)
            {
                PortCombo.SelectedIndex = 0;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(PortCombo.SelectedValue) || StartDate.Value == null || EndDate.Value == null)
            {
                MessageBox.Show("請選擇連接埠及下載日期");
                return;
            }

            MyProxy proxy = (MyProxy)Application.Current.Resources["proxy"];
            proxy.DownloadPort = PortCombo.SelectedValue;
            proxy.DownloadStart = StartDate.Value.Value.Date;
            // End becomes the last second of the chosen day, so the range covers the whole end
            // day: 2026/03/05 gives 2026/03/05 23:59:59.
            proxy.DownloadEnd = EndDate.Value.Value.Date.AddDays(1).AddSeconds(-1);

            DownloadDueWindow window = new DownloadDueWindow()
            {
                Owner = this
            };
            window.ShowDialog();
        }
    }
}
