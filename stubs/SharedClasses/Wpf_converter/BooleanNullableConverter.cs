// Stand-in for the vendor's shared WPF converter between bool and bool? (e.g. CheckBox.IsChecked).
using System;
using System.Globalization;
using System.Windows.Data;

namespace microsensys_SharedClasses.Wpf_converter
{
    public class BooleanNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as bool?;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as bool?) ?? false;
        }
    }
}
