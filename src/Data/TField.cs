/*
 * Holds one named field of a department or person (name, value and attribute) and raises
 * PropertyChanged when set through its properties. Writing the public fields directly changes the
 * data without any notification.
 */
using System;
using System.ComponentModel;

namespace ContacterBook.Data
{
    public class TField : INotifyPropertyChanged
    {
        public string name;
        public string value;
        public string attribute;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name
        {
            get { return name;}
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Value
        {
            get { return value; }
            set
            {
                // this.value is needed because the setter's value parameter hides the field of the
                // same name.
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public string Attribute
        {
            get { return attribute; }
            set
            {
                attribute = value;
                OnPropertyChanged("Attribute");
            }
        }


    }
}
