/*
 * One row of a department list: either a person or a subdepartment, with its display name and icon
 * path. Each property setter raises PropertyChanged with that property's name so that bound views
 * refresh.
 */
using System.ComponentModel;

namespace ContacterBook.Model
{
    public class ListItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A plain field, so changes to it raise no notification.
        /// </summary>
        public Data.TDepartment Parent;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private Data.TDepartment depart;
        public Data.TDepartment Depart
        {
            get { return depart; }
            set
            {
                depart = value;
                OnPropertyChanged("Depart");
            }
        }
        private Data.TPerson person;
        public Data.TPerson Person
        {
            get { return person; }
            set
            {
                person = value;
                OnPropertyChanged("Person");
            }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private string departOrPersonSource;
        public string DepartOrPersonSource
        {
            set
            {
                departOrPersonSource = value;
                OnPropertyChanged("DepartOrPersonSource");
            }
            get { return departOrPersonSource; }
        }

        private string arrowSource;

        public string ArrowSource
        {
            set
            {
                arrowSource = value;
                OnPropertyChanged("ArrowSource");
            }
            get { return arrowSource; }
        }
    }
}
