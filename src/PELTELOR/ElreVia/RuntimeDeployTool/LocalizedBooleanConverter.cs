namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Provides a boolean type converter which is capable of showing current language values (not just false and true).
	/// </summary>
	public class LocalizedBooleanConverter : BooleanConverter
	{
		/// <summary>
		/// Contains boolean value "true" in current language.
		/// </summary>
		private readonly string trueValue;

		/// <summary>
		/// Contains boolean value "false" in current language.
		/// </summary>
		private readonly string falseValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalizedBooleanConverter"/> class.
		/// </summary>
		public LocalizedBooleanConverter()
		{
            // The texts are captured once per instance and kept even if the resource culture
            // changes later.
            trueValue = Resources.Text_Yes;
            falseValue = Resources.Text_No;
        }

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="culture">The current culture. Maintained for compability with inherited members.</param>
		/// <param name="value">An object that provides the value to convert.</param>
		/// <param name="destinationType">The type to convert the value parameter to. Must be string, otherwise base class method will be invoked.</param>
		/// <returns>A converted object, based on either current culture or converted by base class method.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Only bool-to-string is localized. All other conversions are handled by
			// BooleanConverter.
			if (destinationType == typeof(string) && value is bool)
			{
				var boolValue = (bool)value;
				return boolValue ? trueValue : falseValue;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the given object to a Boolean, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An object that provides a format context.</param>
		/// <param name="culture">The current culture. Maintained for compability with inherited members.</param>
		/// <param name="value">An object that provides the stringified boolean value for conversion. Must be string (in current culture), otherwise base class method will be invoked.</param>
		/// <returns>A Boolean object.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var stringValue = value as string;
			if (stringValue != null)
			{
				// The comparison is exact and case-sensitive. Strings that don't match go to the
				// base converter.
				if (stringValue == trueValue)
				{
					return true;
				}

				if (stringValue == falseValue)
				{
					return false;
				}
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Returns a collection of standard values for a particular type.
		/// </summary>
		/// <param name="context">Provides an additional context.</param>
		/// <returns>A collection of standard values for a particular type.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The standard values are real bools. The grid shows them through ConvertTo, so the
			// list displays the localized texts.
			return new TypeConverter.StandardValuesCollection(new ArrayList { true, false });
		}

		/// <summary>
		/// Returns whether the collection of standard values returned from GetStandardValues() is an exclusive list of possible values.
		/// </summary>
		/// <param name="context">Provides an additional context.</param>
		/// <returns>Always returns true.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Only the two listed values can be chosen.
			return true;
		}
	}
}
