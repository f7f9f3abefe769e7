/*
 * Fills the UVD table from the territory-region table and produces the XML licence text for one
 * UVD. AddToUvdFromUvdRegions works through the shared BellatorContext. GetUvdLicenseFileText
 * combines fields of the given uvd record with its first matching address from the address
 * repository and serializes the result, so neither method depends on the other having run.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade
{
    public class UvdFacade
    {
        private BellatorContext _context;
        private IAddressesRepository _addrRepos;
        private IDocumentsRepository _docRepos;

        public UvdFacade(BellatorContext context, IAddressesRepository addrRepos, IDocumentsRepository docRepos)
        {
            _context = context;
            _addrRepos = addrRepos;
            _docRepos = docRepos;
        }

        /// <summary>
        /// Из области территорий в УВД
        /// </summary>
        public int AddToUvdFromUvdRegions()
        {
            int count = 0;
            foreach (var uvdreg in _context.mgo_uvd_regions.ToList())
            {
                // A region whose UidUvd already exists in mgo_uvd is skipped, so repeated runs add
                // only new UVDs and the count reflects just the inserts; with no regions, or all
                // already present, the result is 0.
                var find_uvd = _context.mgo_uvd.FirstOrDefault(w => w.UidUvd == uvdreg.UidUvd);
                if (find_uvd != null) continue;

                mgo_uvd u = new mgo_uvd()
                {
                    UidUvd = uvdreg.UidUvd,
                    region = uvdreg.region,
                    na_cd_reg = uvdreg.na_cd_reg,
                    name_ao = uvdreg.name_ao,
                    name_uvd = uvdreg.name_uvd,
                    name_bellator = uvdreg.name_bellator,
                    OlrrCode = uvdreg.OlrrCode,
                    ComissionCode = uvdreg.ComissionCode
                };
                _context.mgo_uvd.Add(u);
                // Saving inside the loop puts each new row in the store before the next lookup, so
                // a UidUvd listed twice in the regions is inserted once.
                _context.SaveChanges();
                count++;
            }

            return count;
        }

        public string GetUvdLicenseFileText(mgo_uvd uvd, string encodedFingerprint, Guid clientGuid)
        {
            var orgLicenseData = new OrgLicenseData();
            orgLicenseData.ProtocolVersion = "3";
            orgLicenseData.IsChop = false;
            orgLicenseData.KeyOrg = uvd.UidUvd.ToString();
            orgLicenseData.NameFull = uvd.name_bellator;
            // The client Guid is appended as text straight after the fingerprint with no
            // separator, so both values end up in one field.
            orgLicenseData.EncodedFingerPrint = encodedFingerprint + clientGuid;
            orgLicenseData.NameShort = uvd.name_uvd;
            orgLicenseData.OlrrCode = uvd.OlrrCode;
            orgLicenseData.OlrrRegion = uvd.region;

            // Only addresses of this UVD with pr_status 1 are considered; when there are none, the
            // address and phone fields stay unset in the output.
            var licaddresses = _addrRepos.Entities.Where(a => a.ParentUid == uvd.UidUvd && a.pr_status == 1).ToList();

            if (licaddresses.Count > 0)
            {
                var mainaddr = licaddresses.FirstOrDefault();
                if (mainaddr != null)
                {
                    orgLicenseData.ActualAddr = mainaddr.addr_full;
                    // The legal address and phone are copied from the actual ones, so the first
                    // matching address supplies both pairs.
                    orgLicenseData.LegalAddr = orgLicenseData.ActualAddr;
                    orgLicenseData.ActualPhone = mainaddr.telefon;
                    orgLicenseData.LegalPhone = orgLicenseData.ActualPhone;
                }
            }

            orgLicenseData.SoftwareVersion = AssemblyHelper.GetProgramVersion();

            return CoreT.TXmlUtility.Obj2XmlStr(orgLicenseData);
        }
    }
}
