using System;

namespace BriraRa.controls
{
    /// <summary>
    /// Supplies the text for boolean cells when it is set as a column's FormatInfo.
    /// </summary>
    class BooleanFormatter : IFormatProvider, ICustomFormatter
    {
        #region IFormatProvider Members

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        #endregion

        #region ICustomFormatter Members

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Any argument that is not a bool throws, null included.
            if (!(arg is bool))
                throw new ArgumentException("Must be a boolean type", "arg");

            bool value = (bool)arg;

            // If there is no format supplied, just use the ON/OFF output.
            if (string.IsNullOrEmpty(format))
            {
                return value ? "ON" : "OFF";
            }

            format = format.Trim();
            // "yn" is matched after trimming and ignoring case, and gives Si/No.
            if (string.Equals(format, "yn", StringComparison.OrdinalIgnoreCase))
            {
                return value ? "Si" : "No";
            }

            // If there is a format, it must be two sections separated by a pipe.
            string[] pieces = format.Split('|');
            // Any other format must be "trueText|falseText", for example "Yes|No" turns false into
            // "No". A format of only spaces trims to empty and falls through to "True"/"False".
            if (pieces.Length == 1 && !string.IsNullOrEmpty(format) || pieces.Length > 2)
                throw new FormatException("Format string is invalid");

            if (pieces.Length == 2)
            {
                return value ? pieces[0] : pieces[1];
            }
            else
            {
                // Otherwise we have a blank format, so do just the default .ToString formatter
                return arg.ToString();
            }
        }

        #endregion
    }
}
