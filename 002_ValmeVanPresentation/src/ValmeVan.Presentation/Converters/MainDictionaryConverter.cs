/*
 * Turns a numeric dictionary code into its description from a list of mgo_slov entries. An
 * optional third bound DateTime is appended as a formatted suffix. If no entry matches, the code
 * itself is shown; if the code is missing or not numeric, only the suffix, or an empty string,
 * remains. Exceptions are written to the trace and the text built so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// Converts values from MGO_SLOV storage
    /// </summary>
    public class MainDictionaryConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert values from MGO_SLOV storage
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var toReturn = "";
            try
            {
                // Needs at least the code and the dictionary list; otherwise the result is "".
                if (values != null && values.Length >= 2)
                {
                    //0 - id справочника для конвертации value
                    var first = values[0];
                    if (first != null)
                    {
                        int val;
                        // The code is parsed from its string form, so an int, a short or a numeric
                        // string all work, and a non-numeric code is skipped.
                        if (int.TryParse(first.ToString(), out val))
                        {
                            // The invariant-culture number is the fallback, e.g. code 7 with no
                            // entry shows "7".
                            toReturn = val.ToString(CultureInfo.InvariantCulture);
                            //1 - Список MGO_SLOV
                            var dic = values[1] as List<mgo_slov>;
                            if (dic != null)
                            {
                                // The first entry whose valsl equals the code wins.
                                var item = dic.FirstOrDefault(r => r.valsl == val);
                                if (item != null)
                                {
                                    toReturn = item.rdesc;
                                }
                            }
                        }
                    }
                    //2 - Необязательное поле для Datetime
                    if (values.Length >= 3)
                    {
                        if (values[2] is DateTime)
                        {
                            var dt = (DateTime)values[2];
                            // Any date in 1899 adds no suffix. This covers the 30.12.1899
                            // placeholder used elsewhere for empty dates.
                            if (dt.Year != 1899)
                            {
                                // Code 7 with description "Active" and a date at 14:05 gives
                                // "Active (dd.MM.yyyy 14:05)" with the day filled in. An unparsed
                                // code gives just the " (…)" part.
                                var formatted = dt.ToString("dd.MM.yyyy HH:mm");
                                toReturn = toReturn + " (" + formatted + ")";
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return toReturn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
