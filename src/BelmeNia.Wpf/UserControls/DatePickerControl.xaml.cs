/*
 * Hosts a DatePicker and keeps its chosen date as text in SelectedValue. The control is its own
 * DataContext for the XAML bindings. A mouse handler inside the calendar template sets today's
 * date and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// DatePickerControl.xaml 的互動邏輯
    /// </summary>
    public partial class DatePickerControl : UserControl
    {
        public DateTime? Value { get; set; }

        public string SelectedValue { get; set; } = string.Empty;

        public DatePickerControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No date gives an empty string; otherwise the text comes from DateTime.ToString under
            // the current culture.
            SelectedValue = DatePicker1.SelectedDate?.ToString() ?? string.Empty;
        }

        public void TodayBtncommand(object sender, MouseButtonEventArgs e)
        {
            // Walks up five Parent links and then two TemplatedParent links to reach the Calendar.
            // The casts throw if the template nests the sender in any other way.
            FrameworkElement element = (FrameworkElement)sender;
            FrameworkElement element1 = (FrameworkElement)element.Parent;
            FrameworkElement element2 = (FrameworkElement)element1.Parent;
            FrameworkElement element3 = (FrameworkElement)element2.Parent;
            FrameworkElement element4 = (FrameworkElement)element3.Parent;
            FrameworkElement element5 = (FrameworkElement)element4.Parent;
            FrameworkElement element6 = (FrameworkElement)element5.TemplatedParent;
            Calendar calendar = (Calendar)element6.TemplatedParent;


            calendar.SelectedDate = DateTime.Now;
            ((Popup)calendar.Parent).IsOpen = false;
        }
    }
}
