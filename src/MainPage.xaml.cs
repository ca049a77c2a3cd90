/*
 * The main view: the user's department, its parent and the top department from MainViewModel,
 * one list each. Tapping a department opens GroupSendPage on it; the menu opens TestPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using ContacterBook.Model;
using ContacterBook.ViewModels;

namespace ContacterBook
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            // The view model's collections are fields, which bindings can't reach.
            MainViewModel viewModel = new MainViewModel();
            OwnDepartList.ItemsSource = viewModel.OwnDepartCollection;
            OtherDepartList.ItemsSource = viewModel.OtherDepartCollection;
            AllDepartList.ItemsSource = viewModel.AllDepartCollection;
        }

        private void DepartList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;
            ListItem item = list.SelectedItem as ListItem;
            if (item == null) return;
            // Cleared, so that tapping the same row again selects it anew.
            list.SelectedIndex = -1;
            if (item.Depart != null)
            {
                App.CurrentSelectedTDepartment = item.Depart;
                NavigationService.Navigate(new Uri("/GroupSendPage.xaml", UriKind.Relative));
            }
        }

        private void TestMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/TestPage.xaml", UriKind.Relative));
        }
    }
}
