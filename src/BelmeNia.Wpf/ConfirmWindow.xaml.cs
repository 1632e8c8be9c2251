/*
 * Code-behind for a yes/no dialog: Yes raises ClickedEvent for the owner to handle and leaves the
 * window open, while No and Close only close it and raise nothing.
 */
using System;
using System.Windows;

namespace BelmeNia.Wpf
{
    public partial class ConfirmWindow : Window
    {
        public string WinTitle { get; set; } = "123";
        public ConfirmWindow()
        {
            InitializeComponent();
        }

        public event EventHandler<EventArgs> ClickedEvent;
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Yes_Click(object sender, EventArgs e)
        {
            this.ClickedEvent?.Invoke(this, e);
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
