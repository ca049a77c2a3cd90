/*
 * A value converter whose Convert and ConvertBack both throw NotImplementedException, so any
 * binding that invokes it throws.
 */
using System;
using System.Windows.Data;

namespace ContacterBook.Utils
{
    public class TFieldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
