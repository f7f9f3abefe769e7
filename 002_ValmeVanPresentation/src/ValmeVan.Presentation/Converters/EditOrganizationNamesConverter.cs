/*
 * Picks which organization name to show and writes the choice back into the bound mgo_ul entity
 * during conversion. The short name is used for a new organization and the full name for an
 * existing one.
 */
using System;
using System.Windows.Data;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Presentation.Converters
{
    public class EditOrganizationNamesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var toReturn = "";
            try
            {
                // values[0] is the full name, values[1] the short name and values[2] the
                // organization; a null becomes "".
                if (values != null && values.Length >= 3)
                {
                    var nameFull = values[0] != null ? values[0].ToString() : "";
                    var nameShort = values[1] != null ? values[1].ToString() : "";
                    var org = values[2] as mgo_ul;
                    // An organization counts as new when it is null or its UidUl is Guid.Empty.
                    if (org == null || org.UidUl == Guid.Empty)
                    {//Работаем с новой организацией
                        toReturn = nameShort;
                    }
                    else
                    {//Работаем с существующей организацией
                        toReturn = nameFull;
                    }
                    //Обновляем данные организации:
                    if (org.namefull != toReturn)
                    {
                        // Assigned only when it differs, so the entity is not rewritten with an
                        // equal value.
                        org.namefull = toReturn;
                    }
                }
            }
            catch (Exception exc)
            {
                exc.ToString();
            }
            return toReturn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The edited text is returned as a single-element array.
            return new [] {value};
        }
    }
}
