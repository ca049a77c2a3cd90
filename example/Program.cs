/*
 * The start off the phone: does the phone's part and no more. It loads the address book, signs in
 * the user whose phone number is the first argument (if any), prints the current user and the
 * main view's three lists, and with a server address as the second argument prints the address of
 * the user's data file on that server.
 */
using System;
using System.Collections.ObjectModel;
using ContacterBook.Data;
using ContacterBook.Model;
using ContacterBook.ViewModels;

namespace ContacterBook.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            TApplication.initialize();
            if (args.Length > 0 && args[0] != "")
            {
                TApplication.ApplicationSettings["UserName"] = args[0];
                TApplication.setOnesLocation(args[0]);
            }
            MainViewModel viewModel = new MainViewModel();
            TPerson user = TApplication.getCurrentUser();
            Console.WriteLine("User: " + (user == null ? "(none)" : user.name) + " at " + TApplication.ApplicationSettings["UserLocation"]);
            print("Own department", viewModel.OwnDepartCollection);
            print("Parent department", viewModel.OtherDepartCollection);
            print("All", viewModel.AllDepartCollection);
            if (args.Length > 1)
            {
                TApplication.ApplicationSettings["ProtocolAndHostName"] = args[1];
                Console.WriteLine("Data file: " + TApplication.getDataFileURL());
            }
        }

        private static void print(string title, ObservableCollection<ListItem> items)
        {
            Console.WriteLine(title + ":");
            if (items == null) return;
            foreach (ListItem item in items)
            {
                Console.WriteLine("  " + (item.Depart != null ? "[department] " : "[person] ") + item.Name);
            }
        }
    }
}
