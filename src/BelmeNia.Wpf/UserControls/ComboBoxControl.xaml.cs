/*
 * Wraps a ComboBox named ComboBox and mirrors its selection into two properties. User choices
 * arrive through SelectionChanged, which copies the value and then the index and re-raises the
 * event as ChangedEvent. Values set from code go the other way through NotifyPropertyChanged,
 * which pushes them onto the inner ComboBox before raising PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// ComboBoxControl.xaml 的互動邏輯
    /// </summary>
    public partial class ComboBoxControl : UserControl
    {
        public List<string> Items { get; set; } = new List<string>();
        private int _SelectedIndex = 0;
        private string _SelectedValue = string.Empty;

        public ComboBoxControl()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get => _SelectedIndex;
            set
            {
                _SelectedIndex = value;
                NotifyPropertyChanged("SelectedIndex");
            }
        }

        public string SelectedValue
        {
            get => _SelectedValue;
            set
            {
                _SelectedValue = value;
                NotifyPropertyChanged("SelectedValue");
            }

        }

        public event System.EventHandler<SelectionChangedEventArgs> ChangedEvent;

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The value is copied before the index, so the push-backs in NotifyPropertyChanged run
            // in that order. A null ComboBox.SelectedValue becomes an empty string, which the
            // push-back then skips.
            SelectedValue = ComboBox.SelectedValue?.ToString() ?? string.Empty;
            SelectedIndex = ComboBox.SelectedIndex;
            ChangedEvent?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {

            // Only non-empty values and indexes of 0 or more are pushed to the ComboBox. An empty
            // value, or an index of -1 (no selection), only raises PropertyChanged and leaves the
            // ComboBox as it is.
            if (propertyName == "SelectedValue" && !string.IsNullOrEmpty(SelectedValue))
            {
                ComboBox.SelectedValue = SelectedValue;
            }
            else if (propertyName == "SelectedIndex" && SelectedIndex > -1)
            {
                ComboBox.SelectedIndex = SelectedIndex;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
