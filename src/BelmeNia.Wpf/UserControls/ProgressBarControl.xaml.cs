/*
 * Exposes an integer Value, starting at 50, for the XAML to bind to. The control is its own
 * DataContext and raises PropertyChanged on every set, even when the number does not change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// ProgressBarControl.xaml 的互動邏輯
    /// </summary>
    public partial class ProgressBarControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public ProgressBarControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public int Value
        {
            get => _Value;
            set
            {
                // There is no range check: any integer assigned is stored and announced as it is.
                _Value = value;
                NotifyPropertyChanged("Value");
            }
        }

        private int _Value { get; set; } = 50;
    }




}
