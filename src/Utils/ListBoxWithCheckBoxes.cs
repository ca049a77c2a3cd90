/*
 * The sub-list of GroupSendPage: a plain ListBox whose item template, set by the page, gives each
 * row a check box. Its own type lets Grid_MouseLeftButtonDown find the sub-list under a group.
 */
using System.Windows.Controls;

namespace ContacterBook.Utils
{
    public class ListBoxWithCheckBoxes : ListBox
    {
    }
}
