/*
 * Defines a download-result enum and the byte-backed ProgramTypes enum. Both declare alias members
 * that reuse the values of earlier members.
 */
namespace ValmeVan.Domain.Models
{
    public enum DownloadResult
    {
        Donwloaded,
        Error,
        CancelledByUser,
        /// <summary>
        /// Success and Canceled are aliases: Success equals Donwloaded (0) and Canceled equals
        /// CancelledByUser (2). Comparisons and switches therefore treat each pair as one value,
        /// and ToString may print either name.
        /// </summary>
        Success = Donwloaded,
        Canceled = CancelledByUser
    }
}

namespace ValmeVan.Domain.Models.Enums
{
    /// <summary>
    /// Only the four distinct values 0 to 3 exist here, and every later member reuses one of them.
    /// </summary>
    public enum ProgramTypes : byte
    {
        Bellator = 0,
        Chop = 1,
        /// <summary>
        /// при обновлении приложения "Лицензии" запускаем это
        /// </summary>
        Licenses = 2,
        /// <summary>
        /// при обновлении приложения "Управление-Участковый" запускаем это
        /// </summary>
        PoliceDepartment = 3,

        // имена, под которыми клиент проверяет те же типы программ
        AppChop2 = Chop,
        /// <summary>
        /// These names are aliases, so a value cast or parsed as Inspector cannot be told apart
        /// from Chop. For example, (ProgramTypes)1 == ProgramTypes.Fss is true.
        /// </summary>
        Inspector = Chop,
        RedBook = Chop,
        Registers = Chop,
        Fss = Chop,
        Aldaza = Chop,
        Export = Chop,
        AppEuvd = Bellator,
        Fl = Bellator,
        Bars = Bellator,
        BellatorProgram = Bellator,
        MvdProgram = Bellator,
        /// <summary>
        /// Undefined and Unknown both equal Bellator (0), so default(ProgramTypes) reads as
        /// Bellator rather than as a missing value.
        /// </summary>
        Undefined = Bellator,
        Chod = Bellator,
        DPP = Bellator,
        Unknown = Bellator,
        Server = Bellator,
        CallCenter = Bellator,
        Lic = Licenses,
        License = Licenses,
        Fasad = Licenses,
        Arm = Licenses,
        ReferantClient = Licenses,
        Import = Licenses,
        Uvd = PoliceDepartment,
        OrganizationOfInternalAffairs = PoliceDepartment,
        Other = PoliceDepartment
    }
}
