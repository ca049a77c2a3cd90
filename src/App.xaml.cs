/*
 * The app's start: a PhoneApplicationFrame as root visual, which opens MainPage (the default task of
 * WMAppManifest.xml), and the department that the main page hands to GroupSendPage.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using ContacterBook.Data;

namespace ContacterBook
{
    public partial class App : Application
    {
        /// <summary>
        /// The department tapped on the main page; GroupSendPage lists its departments.
        /// </summary>
        public static TDepartment CurrentSelectedTDepartment;

        public App()
        {
            InitializeComponent();
            PhoneApplicationFrame rootFrame = new PhoneApplicationFrame();
            // The frame is shown once it has navigated to the first page.
            rootFrame.Navigated += (s, e) =>
            {
                if (RootVisual != rootFrame)
                {
                    RootVisual = rootFrame;
                }
            };
        }
    }
}
