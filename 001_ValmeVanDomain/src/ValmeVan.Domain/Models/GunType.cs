namespace ValmeVan.Domain.Models
{
    /// <summary>
    /// Вид КХО (mgo_kxo.pr_kxo: 1 - оружие и патроны, 2 - спецсредства) и коды оружия (mgo_kxo_or.code_gun),
    /// как их проверяют WeaponsViewModel и WindowsManager (иное оружие 2, спецсредства 3..6)
    /// </summary>
    public enum GunType : short
    {
        GunAmmos = 1,
        SpecialTech = 2,
        OtherWeapon = 2,
        VSK = 3,
        Muscle = 4,
        Gas = 5,
        Taser = 6
    }
}
