/*
 * Builds the group-send screen from the selected department. The constructor turns each department
 * returned for it into a Department, whose ListItem rows are the members whose phone field holds
 * an 11-digit value starting with 1, and binds them to MainList. Ticking a Department passes its
 * check state down to its items through the IsCheck setter, so the send button only has to read
 * item flags. Tapping a group header turns its arrow and fades its sub-list, and the op field
 * tells the fade's completion handler whether to hide or show the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ContacterBook.Data;
using ContacterBook.Utils;
using System.Text;
using Microsoft.Phone.Tasks;
using System.Collections.ObjectModel;

namespace ContacterBook
{
    public partial class GroupSendPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Row model for one member. Every setter raises PropertyChanged, so bound check boxes
        /// update when values are set from code, such as a department-wide tick.
        /// </summary>
        public class ListItem : INotifyPropertyChanged
        {
            private string name;
            public string Name
            {
                set
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
                get
                {
                    return name;
                }
            }

            private string phoneNumber = "13800000000";
            public string PhoneNumber
            {
                set
                {
                    phoneNumber = value;
                    OnPropertyChanged("PhoneNumber");
                }
                get
                {
                    return phoneNumber;
                }
            }

            private bool isCheck = false;

            public bool IsCheck
            {
                get
                {
                    return isCheck;
                }
                set
                {
                    isCheck = value;
                    OnPropertyChanged("IsCheck");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;//实现的接口事件

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Group model with a three-state IsCheck. Items must be assigned before IsCheck is set to
        /// true or false or Count is read, because both go through Items.
        /// </summary>
        public class Department : INotifyPropertyChanged
        {
            private string name;
            private bool? isCheck = false;

            public string Name
            {
                set
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
                get
                {
                    return name;
                }
            }

            public bool? IsCheck
            {
                get
                {
                    return isCheck;
                }
                set
                {
                    isCheck = value;
                    // True or false is pushed down to every item, and each item raises its own
                    // change. Null leaves the items as they are, so a partial state keeps
                    // individual ticks.
                    if(value == true)
                    {
                        foreach (ListItem item in Items)
                        {
                            item.IsCheck = true;
                        }
                    }
                    else if (value == false)
                    {
                        foreach (ListItem item in Items)
                        {
                            item.IsCheck = false;
                        }
                    }
                    OnPropertyChanged("IsCheck");
                }
            }

            private string count = "(0)";

            public string Count
            {
                get
                {
                    // Computed from Items on every read, so a department with three members shows
                    // "(3)".
                    return "(" + Items.Count + ")";
                }
                set
                {
                    count = value;
                    OnPropertyChanged("Count");
                }
            }

            public ObservableCollection<ListItem> Items { set; get; }



            public event PropertyChangedEventHandler PropertyChanged;//实现的接口事件

            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Bound to MainList and also walked by the send button, so it is the one place that
        /// records which members are ticked.
        /// </summary>
        private ObservableCollection<Department> Departments = new ObservableCollection<Department>();

        // Constructor
        public GroupSendPage()
        {
            InitializeComponent();//所有我们用代码创建的控件必须放在InitializeComponet 方法的后面
            if (App.CurrentSelectedTDepartment != null)
            {
                TDepartment tDepart = App.CurrentSelectedTDepartment;
                // Passed in as null, so the call must fill it before the loop below reads it.
                List<TDepartment> tDepartList = null;
                tDepart.getTDepartmentList(ref tDepartList, tDepart);
                foreach (TDepartment departInfo in tDepartList)
                {
                    Department depart = new Department();
                    depart.Name = departInfo.name;
                    depart.Items = new ObservableCollection<ListItem>();
                    // Each qualifying field adds its own row, so a member with two valid numbers
                    // appears twice. A member with none is left out, but the department is still
                    // added.
                    foreach (TPerson person in departInfo.persons)
                    {
                        String phoneNumber = "";
                        for (int i = 0; i < person.fields.Count; i++)
                        {
                            // Accepts only phone-label fields whose value is exactly 11 characters
                            // and begins with "1". A 10-character value, or one starting with "0",
                            // is skipped.
                            if (person.fields[i].name == "电话" && person.fields[i].value.Length == 11 && person.fields[i].value.StartsWith("1"))
                            {
                                phoneNumber = person.fields[i].value;
                                depart.Items.Add(new ListItem { Name = person.name, PhoneNumber = phoneNumber  });
                            }
                        }
                    }
                    Departments.Add(depart);
                }
                MainList.ItemsSource = Departments;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            ItemFlyInAndOutAnimations.TitleFlyIn(HeaderTextBlock);
            ItemFlyInAndOutAnimations.TitleFlyIn(EditSMSButton);
        }

        private void EditSMSButton_Click(object sender, RoutedEventArgs e)
        {
            SmsComposeTask smsComposeTask = new SmsComposeTask();

            StringBuilder stringBuilder = new StringBuilder();

            // Reads only item flags, because a department tick has already been copied onto its
            // items. Two ticked members give "a;b;" with a trailing separator, and none gives an
            // empty recipient list.
            foreach(Department depart in Departments)
            {
                foreach (ListItem item in depart.Items)
                {
                    if (item.IsCheck == true)
                    {
                        stringBuilder.Append(item.PhoneNumber);
                        stringBuilder.Append(";");
                    }
                }
            }

            smsComposeTask.To = stringBuilder.ToString();
            smsComposeTask.Show();
        }

        /// <summary>
        /// Depends on the item template's layout. The header grid's grandparent must be a
        /// StackPanel whose third child is a Border wrapping the sub-list, and the grid's first
        /// child must be the arrow image. If that layout changes, these casts yield null.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            DependencyObject obj = VisualTreeHelper.GetParent(grid);
            StackPanel stack = VisualTreeHelper.GetParent(obj) as StackPanel;
            Border border = stack.Children[2] as Border;
            ListBoxWithCheckBoxes subList = border.Child as ListBoxWithCheckBoxes;
            Image img = grid.Children[0] as Image;
            // A collapsed list means the group is shut, so it opens with a 0 to 90 degree turn and
            // a fade from 0 to 1. Otherwise it closes the reverse way.
            if (subList.Visibility == System.Windows.Visibility.Collapsed)
            {
                op = "expand";
                RotateArrowAnimation(img, 0, 90);
                ShowAnimation(0, 1, subList);
            }
            else
            {
                op = "collapse";
                RotateArrowAnimation(img, 90, 0);
                ShowAnimation(1, 0, subList);
            }
        }

        /// <summary>
        /// Set by the tap; each fade keeps the value it started with for its Completed handler.
        /// </summary>
        private string op = "expand";

        private void ShowAnimation(double from, double to, DependencyObject obj)
        {
            ListBoxWithCheckBoxes sublist = obj as ListBoxWithCheckBoxes;
            if (obj == null) return;

            // FillBehavior.Stop drops the animated opacity when the 0.2 s fade ends, so the
            // lasting result is the Visibility set in the Completed handler.
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.2)),
                From = from,
                To = to,
                FillBehavior = FillBehavior.Stop
            };

            Storyboard.SetTarget(opacityAnimation, obj);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("(UIElement.Opacity)"));

            Storyboard storyboard = new Storyboard();
            string curOp = op;
            storyboard.Completed +=
                delegate
                {
                    if(curOp =="collapse")
                    {
                        sublist.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        sublist.Visibility = System.Windows.Visibility.Visible;
                    }
                };

            storyboard.Children.Add(opacityAnimation);

            storyboard.Begin();
        }


        private void RotateArrowAnimation(Image img, double from, double to)
        {
            Storyboard storyboard = new Storyboard();
            // Two key frames, at 0 and 200 ms, move the rotation from the start angle to the end
            // angle. The storyboard's default fill keeps the end angle afterwards.
            DoubleAnimationUsingKeyFrames ascendAnim = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame fromKeyFrame = new EasingDoubleKeyFrame();
            fromKeyFrame.Value = from;
            fromKeyFrame.KeyTime = TimeSpan.Zero;
            EasingDoubleKeyFrame toKeyFrame = new EasingDoubleKeyFrame();
            toKeyFrame.Value = to;
            toKeyFrame.KeyTime = TimeSpan.FromMilliseconds(200);

            ascendAnim.KeyFrames.Add(fromKeyFrame);
            ascendAnim.KeyFrames.Add(toKeyFrame);
            storyboard.Children.Add(ascendAnim);
            Storyboard.SetTarget(ascendAnim, img);
            // The image's RenderTransform must be a CompositeTransform, or this path cannot reach
            // the rotation.
            Storyboard.SetTargetProperty(ascendAnim, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.Rotation)"));

            storyboard.AutoReverse = false;
            storyboard.Begin();
        }
    }
}
