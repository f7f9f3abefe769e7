/*
 * Key-value settings store keyed by PropertyName. Reads return the matching row's PropertyValue or
 * an empty string, and writes update the first matching row or create one, then save it through
 * the no-history path.
 */
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class SettingsRepository : CrudRepository<mgo_settings>, ISettingsRepository
    {
        public string GetSettingBySettingType(string propName)
        {
            var setting = Entities.FirstOrDefault(s => s.PropertyName == propName);
            // A missing setting and a setting stored with an empty value both come back as an
            // empty string.
            return setting != null ? setting.PropertyValue : "";
        }

        public void SaveSetting(string propName, string val)
        {
            var setting = Entities.FirstOrDefault(s => s.PropertyName == propName);
            if (setting == null)
            {
                // An unknown name creates a new row, so SaveSetting works as an insert-or-update.
                setting = new mgo_settings { PropertyName = propName };
            }
            setting.PropertyValue = val;
            AddOrUpdateEntityNoHistory(setting);
        }
    }
}
