/*
 * Converts between Visibility and bool for WPF bindings; Inverted picks the direction and Not
 * flips the sense.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AtolPlugin.App.UI.Converters
{
    public class VisToBoolConverter : IValueConverter
    {
        public bool Inverted { get; set; }
        public bool Not { get; set; }

        private object VisibilityToBool(object value)
        {
            // Input of the wrong type gives UnsetValue, telling the binding that no value was
            // produced.
            if (!(value is Visibility))
                return DependencyProperty.UnsetValue;

            var v = (Visibility) value;
            // Visible maps to true, Hidden and Collapsed to false; Not flips it, so Collapsed with
            // Not set gives true.
            return (v == Visibility.Visible) ^ Not;
        }

        private object BoolToVisibility(object value)
        {
            if (!(value is bool))
                return DependencyProperty.UnsetValue;

            var v = (bool) value;
            // False becomes Collapsed, never Hidden, so a Hidden value sent through both
            // directions comes back as Collapsed.
            return v ^ Not ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// With Inverted false, Convert goes from Visibility to bool; with it true, from bool to
        /// Visibility; ConvertBack does the reverse.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Inverted ? BoolToVisibility(value) : VisibilityToBool(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Inverted ? VisibilityToBool(value) : BoolToVisibility(value);
        }
    }
}
