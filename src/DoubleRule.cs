/*
 * A validation rule that accepts text only if it parses as a double within Min and Max inclusive.
 * The bounds default to the whole double range, so unless they are set, only empty or unparsable
 * text fails.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace WpfDock
{
    public class DoubleRule : ValidationRule
    {
        private double min = double.MinValue;
        private double max = double.MaxValue;

        public double Min
        {
            get { return this.min; }
            set { this.min = value; }
        }
        public double Max
        {
            get { return this.max; }
            set { this.max = value; }
        }

        public override ValidationResult Validate(object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            double number = 0;
            if (((string)value).Length == 0)
                return new ValidationResult(false, "Empty field.");
            try
            {
                if (((string)value).Length > 0)
                    number = Double.Parse((string)value, NumberStyles.Any);
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Illegal characters.");
            }
            // Both bounds are inclusive; with Min 0 and Max 100, "100" passes and "100.5" fails.
            if ((number < Min) || (number > Max))
            {
                return new ValidationResult(false,
                    "Not in the range " + Min + " to " + Max + ".");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
