/*
 * Start page: the open button and the menu run the same handler, which shows the VDR file picker
 * and, after a confirmed choice, navigates the window's "layoutFrame" frame to MainPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.UserControls;

namespace BelmeNia.Wpf.Pages
{
    /// <summary>
    /// OpenFilePage.xaml 的互動邏輯
    /// </summary>
    public partial class OpenFilePage : Page
    {
        public OpenFilePage()
        {
            InitializeComponent();

            OpenBtn.ClickedEvent += OnOpenFile;
            Menu.OnOpenFileEvent += OnOpenFile;
        }

        private void OnOpenFile(object? sender, EventArgs e)
        {
            CommonHelper helper = new();
            var result = helper.OpenFile();
            // OpenFile has already stored the path in the shared resource, and MainPage reads it
            // there when it is created.
            if (result.Selected)
            {
                ((Frame)Window.GetWindow(this).FindName("layoutFrame")).Navigate(new Uri("/Pages/MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Creates a new LayoutWindow and calls its OnClose with this click's sender and arguments.
        /// </summary>
        private void OnClose(object sender, RoutedEventArgs e)
        {
            var window = new LayoutWindow();
            window.OnClose(sender, e);
        }
    }
}
