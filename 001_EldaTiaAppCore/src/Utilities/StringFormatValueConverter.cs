/*
 * Formats a bound value using the binding parameter as a format string in the current culture,
 * e.g. "N2" turns 3.14159 into 3.14. A null value gives null, and a null parameter returns the
 * value unchanged.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace EldaTia.App.Core.Utilities
{
	/*Converter for setting label speficied digit behind comma*/
	public class StringFormatValueConverter : MvxValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter,CultureInfo culture)
		{
			if (value == null)
				return null;

			if (parameter == null)
				return value;

			return string.Format("{0:" + parameter.ToString() + "}", value);		
		}
	}
}
