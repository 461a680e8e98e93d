/*
 * Value converter that shows an element when the bound bool is false and collapses it when true or
 * null. A non-bool value makes the cast throw, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Data;
using System.Globalization;


namespace Elmevik.Automation.Test.Tool
{
public class OppositeBoolToVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		Visibility visibility = Visibility.Collapsed;
		if (value != null)
		{ 
			bool isVisible = (bool)value;
			if (!isVisible)
			{
				visibility = Visibility.Visible;
			}
		}
		return visibility;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new System.NotSupportedException();
	}
}
}
