/*
 * Settings repository that reads and writes a string value keyed by setting type.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{    
    public interface ISettingsRepository : ICrudRepository<mgo_settings>
    {
        string GetSettingBySettingType(string st);
        void SaveSetting(string settingType, string val);
    }
}
