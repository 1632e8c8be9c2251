/*
 * Code-behind for an informational window whose only own action is closing itself.
 */
using System.Windows;

namespace BelmeNia.Wpf
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
