/*
 * Code-behind for a user control that is its own DataContext, so its XAML binds directly to Title
 * and MaxLength. These properties raise no change notification, so values set after loading do not
 * refresh the bindings.
 */
using System.Windows.Controls;

namespace BelmeNia.Wpf.UserControls
{
    /// <summary>
    /// Test.xaml 的互動邏輯
    /// </summary>
    public partial class Test : UserControl
    {
        public Test()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public string Title { get; set; } = string.Empty;
        public int MaxLength { get; set; }
    }
}
