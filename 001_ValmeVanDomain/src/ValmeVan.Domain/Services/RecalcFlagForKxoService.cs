/*
 * Recomputes stored fields of each given KXO entity. It copies the name and region from the latest
 * active address, may reassign the UVD from the region code, and clears those fields when no
 * usable address exists. It then tallies weapon and cartridge counts from the KXO's weapons and
 * saves each entity without history.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.HistoryServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services
{
    public class RecalcFlagForKxoService : IRecalcFlagForKxoService
    {
        private readonly IUnitOfWork _unitOfWork;

        public RecalcFlagForKxoService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public void RecalcFlagForKxo(List<mgo_kxo> kxos)
        {
            const string MoscowRegionCode = "77";

            foreach (var kxo in kxos)
            {
                // Addresses are sorted by dateot newest first, so the most recent active row of
                // this KXO is taken; a null or blank addr_full counts as no address.
                var actualAddress = _unitOfWork.AddrRepos.Entities
                    .OrderByDescending(o => o.dateot)
                    .FirstOrDefault(w => w.ParentUid == kxo.UidKxo && w.pr_status == 1);

                if (actualAddress != null && !string.IsNullOrWhiteSpace(actualAddress.addr_full))
                {
                    kxo.kxo_name = actualAddress.addr_full;
                    kxo.KodRegion = actualAddress.KodRegion;
                    if (!string.IsNullOrWhiteSpace(actualAddress.KodRegion) && actualAddress.KodRegion != "00" &&
                        actualAddress.KodRegion != MoscowRegionCode)
                    {
                        // Region 47 is looked up as 78, so 47 gives the code 7801. The UVD changes
                        // only when a match exists, and blank, 00 and MoscowRegionCode codes keep
                        // the current one.
                        string kodregion = (actualAddress.KodRegion == "47") ? "78" : actualAddress.KodRegion;
                        string olrrCode = kodregion + "01";

                        var uvd = _unitOfWork.UvdRepos.Entities.FirstOrDefault(w => w.region == kodregion && w.OlrrCode == olrrCode);
                        if (uvd != null && kxo.UidUvd != uvd.UidUvd)
                            kxo.UidUvd = uvd.UidUvd;
                    }
                }
                else
                {
                    kxo.kxo_name = "Нет Действующего адреса КХО";
                    kxo.KodRegion = null;
                    kxo.UidUvd = null;
                    kxo.inspectorKxo = null;
                }

                //подсчет кол-ва оружия
                var weapons = _unitOfWork.WeaponsRepos.Entities.Where(w => w.UidKxo == kxo.UidKxo).ToList();
                // sostor 0 counts as active, and any value except 0 and 11 counts as archive.
                // code_gun 2 or above 23 counts one per row, code_gun 1 rows add their kolp, and
                // DefaultIfEmpty makes an empty set sum to 0.
                kxo.OrCountAct = weapons.Count(w => w.sostor == 0 && (w.code_gun == 2 || w.code_gun > 23));
                kxo.OrCountArc = weapons.Count(w => w.sostor != 0 && w.sostor != 11 && (w.code_gun == 2 || w.code_gun > 23));
                kxo.PatronCountAct = weapons.Where(w => w.sostor == 0 && w.code_gun == 1).Select(s => s.kolp).DefaultIfEmpty(0).Sum();
                kxo.PatronCountArc = weapons.Where(w => w.sostor != 0 && w.sostor != 11 && w.code_gun == 1).Select(s => s.kolp).DefaultIfEmpty(0).Sum();

                _unitOfWork.WeapRoomsRepos.AddOrUpdateEntityNoHistory(kxo);
            }
        }
    }
}
