using AutoMapper;
using Bellator.Api.Models.DTO;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.FileExchangeServices
{
    /// <summary>
    /// Сопоставления AutoMapper между записями базы (mgo_*) и частями файла обмена ЛРР - ЧОП (dto_*).
    /// Настраивается один раз при запуске программы (Mapper.Map статический)
    /// </summary>
    public static class ExchangeMappingConfig
    {
        private static readonly object Sync = new object();

        private static bool _configured;

        public static void Configure()
        {
            lock (Sync)
            {
                if (_configured)
                    return;

                Mapper.Initialize(cfg =>
                {
                    cfg.CreateMap<mgo_ul, dto_ul>().ReverseMap();
                    cfg.CreateMap<mgo_uvd, dto_uvd>().ReverseMap();
                    cfg.CreateMap<mgo_workers, dto_workers>().ReverseMap();
                    cfg.CreateMap<mgo_docset, dto_docset>().ReverseMap();

                    cfg.CreateMap<mgo_address, dto_address_ul>().ReverseMap();
                    cfg.CreateMap<mgo_address, dto_address_uvd>().ReverseMap();
                    cfg.CreateMap<mgo_address, dto_address_kli>().ReverseMap();
                    cfg.CreateMap<mgo_address, dto_address_ohrobj>().ReverseMap();
                    cfg.CreateMap<mgo_address, dto_address_uch>().ReverseMap();
                    cfg.CreateMap<mgo_address, dto_address_kxo>().ReverseMap();

                    cfg.CreateMap<mgo_doc, dto_doc_ul>().ReverseMap();
                    cfg.CreateMap<mgo_doc, dto_doc_kli>().ReverseMap();
                    cfg.CreateMap<mgo_doc, dto_doc_ohrobj>().ReverseMap();
                    cfg.CreateMap<mgo_doc, dto_doc_kxo>().ReverseMap();

                    cfg.CreateMap<mgo_dd, dto_dd_ul>().ReverseMap();
                    cfg.CreateMap<mgo_dg, dto_dg_ul>().ReverseMap();
                    cfg.CreateMap<mgo_dg, dto_dg_kli>().ReverseMap();
                    cfg.CreateMap<mgo_dh, dto_dh_ul>().ReverseMap();
                    cfg.CreateMap<mgo_dk, dto_dk_ul>().ReverseMap();
                    cfg.CreateMap<mgo_dk, dto_dk_ohrobj>().ReverseMap();
                    cfg.CreateMap<mgo_dk, dto_dk_kxo>().ReverseMap();
                    cfg.CreateMap<mgo_docrekv, dto_docrekv_ul>().ReverseMap();
                    cfg.CreateMap<mgo_docrekv, dto_docrekv_kli>().ReverseMap();
                    cfg.CreateMap<mgo_po, dto_po_ul>().ReverseMap();
                    cfg.CreateMap<mgo_plata_doc, dto_plata_doc_ul>().ReverseMap();
                    cfg.CreateMap<mgo_plata_doc, dto_plata_doc_kli>().ReverseMap();
                    cfg.CreateMap<mgo_plata_doc, dto_plata_doc_kxo>().ReverseMap();
                    cfg.CreateMap<mgo_lic_or, dto_lic_or_ul>().ReverseMap();
                    cfg.CreateMap<mgo_lic_or, dto_lic_or_kxo>().ReverseMap();

                    cfg.CreateMap<mgo_kli, dto_kli>().ReverseMap();
                    cfg.CreateMap<mgo_ohrobj, dto_ohrobj>().ReverseMap();
                    cfg.CreateMap<mgo_ohrobj_or, dto_ohrobj_or>().ReverseMap();
                    cfg.CreateMap<mgo_uch, dto_uch>().ReverseMap();
                    cfg.CreateMap<mgo_kxo, dto_kxo>().ReverseMap();
                    cfg.CreateMap<mgo_kxo_or, dto_kxo_or>().ReverseMap();

                    cfg.CreateMap<mgo_add_history, dto_add_history>().ReverseMap();
                    cfg.CreateMap<mgo_update_history, dto_update_history>().ReverseMap();
                });
                _configured = true;
            }
        }
    }
}
