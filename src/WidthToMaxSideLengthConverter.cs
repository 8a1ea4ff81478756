/*
 * One-way converter that enforces a minimum of 20 on a double value. For example, 12.5 becomes
 * 20.0 and 35 stays 35. Non-double input yields null, and converting back throws.
 */
using System.Windows.Data;

namespace digiMIX18
{
    class WidthToMaxSideLengthConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double val = (double)value;
                return val <= 20 ? 20 : val;
            }
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
