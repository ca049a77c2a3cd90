/*
 * Builds three item collections for the main view after TApplication.initialize: the current
 * user's department, that department's parent, and the top department covering the whole tree.
 */
using System.Collections.ObjectModel;
using ContacterBook.Model;
using ContacterBook.Data;

namespace ContacterBook.ViewModels
{
    public class MainViewModel
    {
        public ObservableCollection<ListItem> OwnDepartCollection;
        public ObservableCollection<ListItem> OtherDepartCollection;
        public ObservableCollection<ListItem> AllDepartCollection; 

        public MainViewModel()
        {
            TApplication.initialize();
            OwnDepartCollection = TApplication.GetItemList(TApplication.getCurrentUserDepart());
            OtherDepartCollection = TApplication.GetItemList(TApplication.getCurrentUserDepart().parent);
            AllDepartCollection = TApplication.GetItemList(TApplication.topDepart);
        }

    }
}
