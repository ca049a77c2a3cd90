/*
 * Picks the row icon for a ContacterBook.Model.ListItem. It returns a department image when Depart
 * is set, otherwise a person image when Person is set, and null when neither is, so no icon is
 * shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using ContacterBook.Model;

namespace ContacterBook.Utils
{
    public class DepartOrPersonIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            ContacterBook.Model.ListItem item = value as ContacterBook.Model.ListItem;

            Uri uri = null;

            // Depart is tested first, so an item with both set gets the department icon. Each call
            // reads the packaged image stream and builds a new BitmapImage.
            if (item.Depart != null)
            {
                uri = new Uri("Images/department.png", UriKind.RelativeOrAbsolute);
                var stream = System.Windows.Application.GetResourceStream(uri);

                BitmapImage bitmapImage = new BitmapImage();
                using (stream.Stream)
                {
                    bitmapImage.SetSource(stream.Stream);
                }

                return bitmapImage;
            }
            else if (item.Person != null)
            {
                uri = new Uri("Images/person.png", UriKind.RelativeOrAbsolute);
                var stream = System.Windows.Application.GetResourceStream(uri);

                BitmapImage bitmapImage = new BitmapImage();
                using (stream.Stream)
                {
                    bitmapImage.SetSource(stream.Stream);
                }

                return bitmapImage;
            }
            else
            {
                return null;
            }


        }

        /// <summary>
        /// Icons are one-way, so converting back is refused.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
