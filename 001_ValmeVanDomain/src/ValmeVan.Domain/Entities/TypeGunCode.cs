namespace ValmeVan.Domain.Entities
{
    /// <summary>
    /// Типы оружия (type_gun_code, словарь 7029)
    /// </summary>
    public enum TypeGunCode
    {
        /// <summary>
        /// Газовое
        /// </summary>
        GazoShockGun = 1,
        /// <summary>
        /// Огнестрельное
        /// </summary>
        Obstrel = 2,
        /// <summary>
        /// Пневматический пистолет
        /// </summary>
        PneumoPistolPnevmooruzhe = 3,
        /// <summary>
        /// Нарезное
        /// </summary>
        RifleGun = 4,
        /// <summary>
        /// Травматическое
        /// </summary>
        ShockHandGun = 5,
        /// <summary>
        /// Травматическое (патроны)
        /// </summary>
        ShockHandGunMissile = 6,
        /// <summary>
        /// Пневматическая винтовка
        /// </summary>
        PneumoRifleGunPnevmooruzhe = 7,
        /// <summary>
        /// Опытные образцы
        /// </summary>
        ShockGunSampleExperienced = 8
    }
}
