/*
 * Code-behind for the page that shows file contents: it connects the menu's file-change event to
 * the tab control and loads the path already stored in the shared "proxy" resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.Model;
using BelmeNia.Wpf.UserControls;

namespace BelmeNia.Wpf.Pages
{
    /// <summary>
    /// MainPage.xaml 的互動邏輯
    /// </summary>
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();

            // Subscribing first means any later file change from the menu reloads the tab as well.
            Menu.ChangeFileEvent += Tab.LoadFileContent;
            Tab.LoadFileContent(this, ((MyProxy)Application.Current.Resources["proxy"]).FilePath);
        }
    }
}
