/*
 * Code-behind for a user control that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using BelmeNia.Wpf.Model;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// TableTech.xaml 的互動邏輯
    /// </summary>
    public partial class TableTech : UserControl
    {
        public TableTech()
        {
            InitializeComponent();
        }
    }
}
