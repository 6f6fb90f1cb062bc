/*
 * A one-way converter that picks between two values by whether the bound string is blank. The
 * converter parameter names where they come from: either application resources looked up by key,
 * or public properties of a type looked up by name through reflection. Blank means null, empty or
 * whitespace only, and a value that is not a string counts as blank.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalteNia.Converters
{
    internal class StringNullOrEmptyTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = value as string;
            // The parameter must be a string of at least three comma-separated parts: source, key
            // for non-blank text, key for blank text. For example "StaticResource,ColorA,ColorB"
            // with "" returns Resources["ColorB"].
            string[] strParams = (parameter as string).Split(',');
            string resType = strParams[0];
            string falseKey = strParams[1];
            string trueKey = strParams[2];

            if(resType == "StaticResource")
            {
                if (string.IsNullOrWhiteSpace(strValue))
                    return Application.Current.Resources[trueKey];
                else
                    return Application.Current.Resources[falseKey];
            }
            else
            {
                // Any other first part is taken as a type name and must resolve through
                // Type.GetType, or the following GetProperties call fails.
                Type type = Type.GetType(resType);
                var properties = type.GetProperties();
                string retString = "";

                if (string.IsNullOrWhiteSpace(strValue))
                {
                    foreach (var property in properties)
                    {
                        if (property.Name == trueKey)
                        {
                            // The Type object is passed as the instance; for a static property
                            // GetValue ignores it. The value must be a string because of the cast.
                            retString = (string)property.GetValue(type);
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var property in properties)
                    {
                        if (property.Name == falseKey)
                        {
                            retString = (string)property.GetValue(type);
                            break;
                        }
                    }
                }

                // Stays "" when no public property has the requested name.
                return retString;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; writing a value back through this converter throws.
            throw new NotImplementedException();
        }
    }
}
