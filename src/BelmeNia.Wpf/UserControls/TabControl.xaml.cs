/*
 * Decodes the chosen file into a Main model and binds its parts to the tab's grids and tech table.
 * A decoding failure shows a message with the exception text and returns early, and so does a null
 * result, so the controls keep whatever they showed before. Only a successful decode replaces the
 * bindings.
 */
using System.Windows;
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.Model;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// TabControl.xaml 的互動邏輯
    /// </summary>
    public partial class TabControl : System.Windows.Controls.UserControl
    {
        public TabControl()
        {
            InitializeComponent();
        }

        public void LoadFileContent(object? sender, string filePath)
        {
            Main? main;
            try
            {
                main = DecodeHelper.DecodeByte(filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("檔案無法解析，請確認檔案是否正確。\n(" + ex.Message + ")");
                return;
            }
            if (main == null) return;

            lblDownloadTime.Text = $"下載時間：{main.DownloadTime:yyyy/MM/dd HH:mm:ss}";
            gridEventError.ItemsSource = main.EventError.EventErrorList;
            gridSpeed.ItemsSource = main.Speed.SpeedList;
            tableTech.DataContext = main.Tech;
            gridActivity.ItemsSource = main.Activity.ActivityList;
            gridPosition.ItemsSource = main.Position.PositionList;
            gridMile.ItemsSource = main.Mile.MileList;
            // Control events and driver logs both come from the system event block.
            gridControl.ItemsSource = main.System.Control.List;
            gridActivityLog.ItemsSource = main.System.ActivityLog;
        }
    }
}
