using System;
using ValmeVan.Domain.Services.DbUpdates;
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
