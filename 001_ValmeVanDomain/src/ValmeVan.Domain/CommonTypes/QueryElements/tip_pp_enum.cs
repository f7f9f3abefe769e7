namespace ValmeVan.Domain.CommonTypes.QueryElements
{
    /// <summary>
    /// Вид периодической проверки (vidpp)
    /// </summary>
    public enum tip_pp_enum
    {
        /// <summary>
        /// Пользование оружием
        /// </summary>
        Пользование = 22
    }
}
