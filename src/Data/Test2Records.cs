/*
 * The records that TestPage's test2 reads from test2.xml with LINQ to XML: departments, users
 * and their telephone items.
 */
using System.Collections.Generic;

namespace ContacterBook.Data
{
    public class dept
    {
        public int id;
        public int pid;
        public int seq;
        public int state;
        public string name;
    }

    public class user
    {
        public int id;
        public int did;
        public int seq;
        public int state;
        public string name;
        public string address;
        public List<TelItem> telItems;
    }

    public class TelItem
    {
        public string type;
        public string value;
    }
}
