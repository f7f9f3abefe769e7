/*
 * Shows a region's full name for a region code. The code is looked up by na_cd in a queryable
 * mgo_region source. If no region matches, the code text itself is shown.
 */
using System;
using System.Linq;
using System.Windows.Data;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Presentation.Converters
{
    public class RegionsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string toReturn = "";
            try
            {
                if (values != null && values.Length >= 2)
                {
                    //Код
                    var val = values[0] != null ? values[0].ToString() : null;
                    // A null code makes both the fallback and the result null, not "".
                    toReturn = val;
                    // The source must implement IQueryable<mgo_region>; any other collection makes
                    // the cast return null and the code is shown as is.
                    var dic = values[1] as IQueryable<mgo_region>;
                    if (dic != null)
                    {
                        // The lookup runs on the queryable, so its provider executes it on every
                        // conversion and the first match wins.
                        var itemReg = dic.FirstOrDefault(r => r.na_cd == val);
                        if (itemReg != null)
                        {
                            toReturn = itemReg.FullName;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignored
            }
            return toReturn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
