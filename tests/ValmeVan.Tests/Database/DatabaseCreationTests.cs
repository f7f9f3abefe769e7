using System;
using System.Linq;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.DbUpdates;
using ValmeVan.Domain.Services.NouServices;
using Xunit;

namespace ValmeVan.Tests.Database
{
    public class DatabaseCreationTests
    {
        [Fact]
        public void EmptyDatabaseIsCreatedUpdatedAndGetsItsDictionaries()
        {
            TestDatabase.Recreate();

            Assert.Equal(221, DbUpdatesService.GetUpdatesCount());
            Assert.Equal(221L, Convert.ToInt64(TestDatabase.Scalar("select count(distinct UpdateName) from MigrationsInfo")));
            Assert.True(Convert.ToInt64(TestDatabase.Scalar("select count(*) from mgo_slov")) > 0);
            Assert.True(Convert.ToInt64(TestDatabase.Scalar("select count(*) from mgo_shablons")) > 0);
            Assert.True(Convert.ToInt64(TestDatabase.Scalar("select count(*) from mgo_gun_code")) > 0);
        }

        [Fact]
        public void DictionariesNameTheDocumentAndBookingStatusesTheCodeSets()
        {
            TestDatabase.EnsureCreated();
            var slov = InjectionKernelHelper.Get<IMainDictionary>().Entities.Where(r => r.arc == false).ToList();
            Func<int, int, string> name = (nomsl, valsl) => slov.SingleOrDefault(r => r.nomsl == nomsl && r.valsl == valsl)?.rdesc;

            // 7008 (статус документа): заявления 48 и 70 создаются неотправленными, 12 и 28 - отправленными, как и 70 после отправки в НОУ
            Assert.Equal("Не отправлено", name(7008, DocumentsFacade.GetDocumentKindByType(48).DocStatusIni));
            Assert.Equal("Не отправлено", name(7008, DocumentsFacade.GetDocumentKindByType(70).DocStatusIni));
            Assert.Equal("Отправлено", name(7008, (short)DogovorStatus.SendNou));
            Assert.Equal("Отправлено", name(7008, DocumentsFacade.GetDocumentKindByType(12).DocStatusIni));
            Assert.Equal("Отправлено", name(7008, DocumentsFacade.GetDocumentKindByType(28).DocStatusIni));
            // проект удостоверения, который читает пересчёт признаков охранников
            Assert.Equal("Проект", name(7008, ValmeVan.Domain.Models.Static.StatusDoc.Проект));
            // 7055 (статус записи ЧОП в НОУ) - значения BookingStatusEnum
            Assert.Equal(new[] { "Забронирован", "Подтвержден", "Закончен", "Отменен охранником", "Отменен загружающей организацией" },
                new[] { BookingStatusEnum.BookedStatus, BookingStatusEnum.ConfirmedStatus, BookingStatusEnum.FinishStatus,
                    BookingStatusEnum.CancelledByGuardStatus, BookingStatusEnum.CancelledByNouStatus }.Select(s => name(7055, (int)s)));
        }

        [Fact]
        public void SecondRunFindsNothingToApply()
        {
            TestDatabase.EnsureCreated();
            TestDatabase.Execute("INSERT INTO mgo_settings (PropertyName, PropertyValue) VALUES ('Test', 'kept')");

            Assert.True(new ValmeVan.Domain.Services.WindowsService.UpdatesExecutor().CheckDbAndExecuteupdate());

            Assert.Equal(221L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from MigrationsInfo")));
            Assert.Equal("kept", TestDatabase.Scalar("select PropertyValue from mgo_settings where PropertyName='Test'"));
        }
    }
}
