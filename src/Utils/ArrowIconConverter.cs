/*
 * Picks the arrow bitmap for a list row: a department row gets one image and a person row another,
 * both loaded from app resources. Depart is tested first, so a row with both set shows the
 * department arrow. A row with neither yields null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using ContacterBook.Model;
using ContacterBook.Data;

namespace ContacterBook.Utils
{
    public class ArrowIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            ListItem listValue = value as ListItem;            

            if (listValue.Depart != null)
            {                
                Uri uri = new Uri("Images/test_arrow_dept.png", UriKind.RelativeOrAbsolute);
                StreamResourceInfo info = Application.GetResourceStream(uri);
                BitmapImage bitmap = new BitmapImage();
                // The resource stream is disposed once the bitmap has taken it as its source.
                using (info.Stream)
                {
                    bitmap.SetSource(info.Stream);
                }
                return bitmap;
            }
            else {
                if (listValue.Person != null)
                {                    
                    Uri uri = new Uri("Images/test_arrow_user.png", UriKind.RelativeOrAbsolute);
                    StreamResourceInfo info = Application.GetResourceStream(uri);
                    BitmapImage bitmap = new BitmapImage();
                    using (info.Stream)
                    {
                        bitmap.SetSource(info.Stream);
                    }
                    return bitmap;
                }
            }

            return null;
        }

        /// <summary>
        /// One-way only; converting back throws NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
