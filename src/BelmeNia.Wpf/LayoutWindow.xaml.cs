/*
 * A window whose OnClose handler ends the whole application rather than just closing itself.
 */
using System.Windows;

namespace BelmeNia.Wpf
{
    public partial class LayoutWindow : Window
    {
        public LayoutWindow()
        {
            InitializeComponent();
        }

        public void OnClose(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
