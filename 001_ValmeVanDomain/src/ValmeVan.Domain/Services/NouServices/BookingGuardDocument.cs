using System;

namespace ValmeVan.Domain.Services.NouServices
{
    /// <summary>
    /// Скан документа охранника для брони (тип - BookingDocEnum)
    /// </summary>
    public class BookingGuardDocument
    {
        public Guid? ChopGuardId { get; set; }

        public int DocumentTypeId { get; set; }

        public string FileName { get; set; }

        public byte[] Source { get; set; }
    }
}
