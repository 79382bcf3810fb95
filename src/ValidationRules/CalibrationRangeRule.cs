/*
 * WPF validation rule that accepts an integer string within the inclusive Min to Max range and
 * returns an error result with a message otherwise.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace CertifGalvono.ValidationRules
{
	public class CalibrationRangeRule : ValidationRule
	{
		private int _min;
		private int _max;

		public CalibrationRangeRule()
		{
		}

		public int Min
		{
			get { return _min; }
			set { _min = value; }
		}

		public int Max
		{
			get { return _max; }
			set { _max = value; }
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			int number = 0;

			try
			{
				// An empty string skips parsing and is checked as 0, so it passes only when Min <=
				// 0 <= Max; a null or non-string value throws here and is reported by the catch
				// below.
				if (((string)value).Length > 0)
				{
					number = int.Parse((String)value);
				}
			}
			catch (Exception e)
			{
				return new ValidationResult(false, "Нечисловые символы " + e.Message);
			}

			// Bounds are inclusive: with Min 1 and Max 10, 10 passes and 11 fails.
			if ((number < Min) || (number > Max))
			{
				return new ValidationResult(false,
				  "Введите число в диапозоне: " + Min + " - " + Max + ".");
			}

			return new ValidationResult(true, null);
		}
	}
}
