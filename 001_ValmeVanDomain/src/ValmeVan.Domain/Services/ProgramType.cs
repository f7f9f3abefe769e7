namespace ValmeVan.Domain.Services
{
    using ValmeVan.Domain.Models.Enums;

    /// <summary>
    /// Типы программ под именами, с которыми их сравнивает выбор шаблонов печати (признаки pr_bellator, pr_chop, pr_license, pr_PoliceDepartment)
    /// </summary>
    public static class ProgramType
    {
        public const ProgramTypes Ldo = ProgramTypes.Bellator;
        public const ProgramTypes Hunting = ProgramTypes.Chop;
        public const ProgramTypes Recipe = ProgramTypes.Licenses;
        public const ProgramTypes PoliceDepartment = ProgramTypes.PoliceDepartment;
    }
}
