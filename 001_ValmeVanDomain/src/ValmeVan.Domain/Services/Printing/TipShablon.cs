namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Типы шаблонов актов (tipshablon)
    /// </summary>
    public enum TipShablon
    {
        AktOsmVUvedBELLATOR = 1,
        AktOsmVUvedLRRSOS = 2,
        AktOsmVUvedOU = 3,
        AktOsmVUvedOUSOS = 4,
        AktOsmVUdalOU = 5,
        AktOsmVUdalOUSOS = 6,
        AktVSOUvol = 13,
        AktVSOUvolSOS = 14,
        AktVSOUdal = 15,
        SRAktopr = 16,
        SRAktsPR = 17
    }
}
