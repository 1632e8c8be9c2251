/*
 * Clickable tile with a title and an image source, bound through its own DataContext. Hovering
 * tints the Ground element and shows a hand cursor, and leaving resets both. A left mouse press on
 * Ground raises ClickedEvent with this control as the sender.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// LargeBtnControl.xaml 的互動邏輯
    /// </summary>
    public partial class LargeBtnControl : System.Windows.Controls.UserControl
    {
        public string Title { get; set; } = string.Empty;

        public string Src { get; set; } = string.Empty;
        public LargeBtnControl()
        {
            InitializeComponent();
            this.DataContext = this;
            Ground.MouseLeftButtonDown += OnClick;
        }

        public event System.EventHandler<RoutedEventArgs> ClickedEvent;

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Color ColorFrom = (Color)ColorConverter.ConvertFromString("#FFF");
            // White at 0.1 opacity gives a faint highlight over whatever lies behind Ground.
            Ground.Background = new SolidColorBrush(ColorFrom) { Opacity = 0.1 };
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Ground.Background = Brushes.Transparent;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            ClickedEvent?.Invoke(this, e);
        }
    }

}
