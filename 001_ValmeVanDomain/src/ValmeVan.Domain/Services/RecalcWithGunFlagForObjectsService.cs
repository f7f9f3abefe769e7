/*
 * Recomputes region, police department code and UVD for each given secured object from its active
 * address, then saves each object without history. Regions and UVDs are loaded into memory once
 * per call, while the address is still queried for every object.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.HistoryServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services
{
    public class RecalcWithGunFlagForObjectsService : IRecalcWithGunFlagForObjectsService
    {
        private readonly IUnitOfWork _unitOfWork;

        public RecalcWithGunFlagForObjectsService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public void RecalcWithGunFlagForObjects(List<mgo_ohrobj> objects)
        {
            const string MoscowRegionCode = "77";
            var regions = _unitOfWork.RegionRepos.Entities.ToList();
            var uvds = _unitOfWork.UvdRepos.Entities.ToList();

            foreach (var obj in objects)
            {
                // The first active address is taken with no ordering; a missing address or a blank
                // addr_full clears the region, the UVD and the department code.
                var adres = _unitOfWork.AddrRepos.Entities.FirstOrDefault(w => w.ParentUid == obj.UidOhrobj && w.pr_status == 1);
                if (adres != null && !string.IsNullOrWhiteSpace(adres.addr_full))
                {
                    obj.KodRegion = adres.KodRegion;
                    obj.PoliceDepCode = adres.om;
                    if (!string.IsNullOrWhiteSpace(adres.KodRegion) && adres.KodRegion != "00" &&
                        adres.KodRegion != MoscowRegionCode)
                    {
                        // As for KXO, 47 maps to 78 and the code becomes the region plus 01; blank
                        // and 00 codes leave the UVD unchanged.
                        string kodregion = (adres.KodRegion == "47") ? "78" : adres.KodRegion;
                        string olrrCode = kodregion + "01";

                        var uvd = uvds.FirstOrDefault(w => w.region == kodregion && w.OlrrCode == olrrCode);
                        if (uvd != null && obj.UidUvd != uvd.UidUvd)
                            obj.UidUvd = uvd.UidUvd;
                    }
                    else if (adres.KodRegion == MoscowRegionCode)
                    {
                        // получаем код УВД через справочник регионов (na_cd=код региона)
                        string olrrCode = "";
                        // For MoscowRegionCode the UVD is always overwritten. The first 14
                        // characters of na_cd_reg pick a region whose rcenter becomes the code;
                        // only when na_cd_reg is shorter is om used, as its first two characters
                        // plus 00, so om 4512 gives 4500.
                        if (!string.IsNullOrWhiteSpace(adres.na_cd_reg) && adres.na_cd_reg.Length >= 14)
                        {
                            var reg = regions.FirstOrDefault(w => w.na_cd == adres.na_cd_reg.Substring(0, 14));
                            olrrCode = reg?.rcenter;
                        }
                        else if (!string.IsNullOrWhiteSpace(adres.om) && adres.om.Length >= 2)
                        {
                            olrrCode = adres.om.Substring(0, 2) + "00";
                        }
                        // A blank code, a region with no match or a null rcenter, or no UVD with
                        // that OlrrCode leaves UidUvd null.
                        obj.UidUvd = string.IsNullOrWhiteSpace(olrrCode) ? (Guid?)null : uvds.FirstOrDefault(w => w.OlrrCode == olrrCode)?.UidUvd;
                    }
                }
                else
                {
                    obj.KodRegion = null;
                    obj.UidUvd = null;
                    obj.PoliceDepCode = null;
                }

                _unitOfWork.SecuredObjectsRepos.AddOrUpdateEntityNoHistory(obj);
            }
        }
    }
}
