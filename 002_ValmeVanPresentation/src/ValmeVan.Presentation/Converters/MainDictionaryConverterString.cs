/*
 * Maps a short dictionary description to its full form. It looks up the first non-archived
 * mgo_slov entry whose rdesc equals the bound value's text. When nothing matches, the text is
 * returned as given.
 */
using ValmeVan.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    public class MainDictionaryConverterString : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var toReturn = "";
            try
            {
                if (values != null && values.Length >= 2)
                {
                    var first = values[0];
                    if (first != null)
                    {
                        // The value's ToString is the fallback result, so an unmatched code still
                        // shows as typed.
                        var val = first.ToString();
                        toReturn = val;
                        var dic = values[1] as List<mgo_slov>;
                        if (dic != null)
                        {
                            // Entries with arc set to true are skipped, while null counts as not
                            // archived; rdesc must match exactly, including case.
                            var itemDecr = dic.FirstOrDefault(r => r.arc != true && r.rdesc == val);
                            if (itemDecr != null)
                            {
                                toReturn = itemDecr.rdescf;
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

        /// <summary>
        /// Display only; writing back from the target throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
