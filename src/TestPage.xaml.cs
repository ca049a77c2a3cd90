/*
 * Test page whose two buttons time data loading and show the elapsed milliseconds in a message
 * box. One parses test2.xml directly with LINQ to XML into department and user records, the other
 * times TApplication.initialize.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using ContacterBook.Data;

namespace ContacterBook
{
    public partial class TestPage : PhoneApplicationPage
    {
        // 构造函数
        public TestPage()
        {
            InitializeComponent();
        }

        private void test2Button_Click(object sender, RoutedEventArgs e)
        {
            DateTime begin = DateTime.Now;

            XDocument doc = XDocument.Load("test2.xml");

            // ToList forces the queries to run here, so parsing falls inside the timed span; a
            // missing id, pid, seq or state attribute throws NullReferenceException and a
            // non-numeric one FormatException.
            var deptList = (from query in doc.Descendants("dept")
                           select new dept
                           {
                               id = Convert.ToInt32(query.Attribute("id").Value),
                               pid = Convert.ToInt32(query.Attribute("pid").Value),
                               seq = Convert.ToInt32(query.Attribute("seq").Value),
                               state = Convert.ToInt32(query.Attribute("state").Value),
                               name = query.Value
                           }).ToList();





            // The string casts on name and address yield null when the element is absent, and
            // Descendants finds tel elements at any depth under the user.
            var userList = (from query in doc.Descendants("user")
                           select new user()
                                     {
                                         id = Convert.ToInt32(query.Attribute("id").Value),
                                         did = Convert.ToInt32(query.Attribute("did").Value),
                                         seq = Convert.ToInt32(query.Attribute("seq").Value),
                                         state = Convert.ToInt32(query.Attribute("state").Value),
                                         name = (string)query.Element("name"),
                                         address = (string)query.Element("address"),
                                         telItems = (from sube in query.Descendants("tel")
                                                    select new TelItem()
                                                                {
                                                                    type = sube.Attribute("type").Value,
                                                                    value = sube.Value
                                                                }).ToList()
                                     }).ToList();


            DateTime end = DateTime.Now;
            MessageBox.Show((end - begin).TotalMilliseconds.ToString()); 

        }

        private void addressButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime begin = DateTime.Now;

            // The span covers whatever initialize does, measured the same way as above.
            TApplication.initialize();

            DateTime end = DateTime.Now;
            MessageBox.Show((end - begin).TotalMilliseconds.ToString());

        }
    }
}
