/*
 * Maps bound text to the clear button's visibility, showing the button only when the text has at
 * least one non-whitespace character.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace ContacterBook.Utils
{
    /// <summary>
    /// 当文本框中的文本不为空时，显示关闭按钮，否则不显示
    /// </summary>
    public class CloseVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            String text = value as String;
            // A null or non-string value falls through to Collapsed. Text of "  " also gives
            // Collapsed, while "a" gives Visible.
            if (text != null)
            {
                if (String.IsNullOrWhiteSpace(text))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Visibility cannot be turned back into text, so only one-way binding is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
