/*
 * Page animations. TitleFlyIn slides an element in from the right when its page loads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ContacterBook.Utils
{
    public class ItemFlyInAndOutAnimations
    {
        public static void TitleFlyIn(FrameworkElement element)
        {
            // The element's RenderTransform becomes a TranslateTransform whose X runs from 480 to 0
            // in 0.3 s; the storyboard's default fill keeps it at 0 afterwards.
            element.RenderTransform = new TranslateTransform();
            DoubleAnimation flyInAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.3)),
                From = 480,
                To = 0
            };

            Storyboard.SetTarget(flyInAnimation, element);
            Storyboard.SetTargetProperty(flyInAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(flyInAnimation);
            storyboard.Begin();
        }
    }
}
