/*
 * Stand-in for the phone's System.Windows.MessageBox, for the build that runs off the phone:
 * Show writes the message to the console instead of showing a box.
 */
using System;

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }
    }
}
