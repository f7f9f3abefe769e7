/*
 * Creates the mgo_ohrobj_other table in the schema named by database when information_schema shows
 * no columns for it. The handler is notified only when the table is missing, and then a single
 * CREATE TABLE runs on the supplied connection and transaction. Errors, including a missing
 * mgo_uvd table, come back as text appended to errors.
 */
using System;
using System.Reflection;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services.DbUpdates;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// Таблица для объекта "Иное" (СИЗ)
    /// </summary>
    public class CreateTbOhrobjOther : IDbUpdate
    {
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // A count of zero columns is taken to mean the table is absent; a second call
                // after a successful creation finds the columns and does nothing.
                var command = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_ohrobj_other'", cn, tranz);
                command.Parameters.AddWithValue("@database", database);
                if (int.Parse(command.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // UidOhrobj and UidUvd are NOT NULL with an empty-string default, so an insert
                    // that omits UidOhrobj stores '' and a second such insert breaks the primary
                    // key. The foreign key names mgo_uvd in the same schema through the database
                    // value joined into the text. So mgo_uvd, with its UidUvd column, must already
                    // exist, and every UidUvd written here must match a row there, including the
                    // default ''. MySQL sets the tm column on insert and on each update.
                    new MySqlCommand(
                        @"CREATE  TABLE `mgo_ohrobj_other` (
	`UidOhrobj` CHAR(36) NOT NULL DEFAULT '',
	`UidUvd` CHAR(36) NOT NULL DEFAULT '',
	`nameobj` VARCHAR(255) NULL,
	`rejim` CHAR(200) NULL,
	`pr_status` SMALLINT(6) NULL,
	`pr_finans` CHAR(1) NULL,
	`pr_move_or` CHAR(1) NULL,
	`pr_knopka` BIT(1) NULL DEFAULT b'0',
	`dateot` DATE NULL,
	`datedo` DATE NULL,
	`stop_cd` CHAR(200) NULL,
	`kolpost24` INT(11) NOT NULL DEFAULT '0',
	`kolpostd` INT(11) NOT NULL DEFAULT '0',
	`kolpostn` INT(11) NOT NULL DEFAULT '0',
	`guard_day` INT(11) NOT NULL DEFAULT '0',
	`guard_night` INT(11) NOT NULL DEFAULT '0',
	`guard_sunday` INT(11) NOT NULL DEFAULT '0',
	`oruzh` CHAR(1) NULL,
	`proruzh` BIT(1) NULL,
	`na_cd_tip_oh` CHAR(40) NULL,
	`pr_size` SMALLINT(6) NULL,
	`pr_use` SMALLINT(6) NULL,
	`pr_vajnoct` SMALLINT(6) NULL,
	`pr_opasn` SMALLINT(6) NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`pr_pultohr` BIT(1) NULL DEFAULT b'0',
	`pr_video` BIT(1) NULL DEFAULT b'0',
	`downloaded` BIT(1) NOT NULL DEFAULT b'0',
	`ObjNumber` INT(10) UNSIGNED NULL,
	`JobInstruction` BIT(1) NOT NULL DEFAULT b'0',
	`UidKli` CHAR(36) NULL,
	`DateStatus` DATETIME NULL,
	`NumZay` CHAR(10) NULL,
	`NumVhod` CHAR(20) NULL,
	`PrShlem` BIT(1) NOT NULL DEFAULT b'0',
	`PrJilet` BIT(1) NOT NULL DEFAULT b'0',
	`PrNaruch` BIT(1) NOT NULL DEFAULT b'0',
	`PrPalka` BIT(1) NOT NULL DEFAULT b'0',
	`prim` VARCHAR(200) NULL,
	`inspector` CHAR(20) NULL,
	`LoginStatus` CHAR(20) NULL,
	`DateAdd` DATETIME NULL,
	`DateEdit` DATETIME NULL,
	`ProgType` SMALLINT(6) NULL,
	`AdresObj` VARCHAR(255) NULL,
	`Dogovor` VARCHAR(100) NULL,
	`Customer` VARCHAR(255) NULL,
	`Starshiy` VARCHAR(100) NULL,
	`UlName` VARCHAR(255) NULL,
	`UlLic` VARCHAR(255) NULL,
	`UlOlrr` VARCHAR(255) NULL,
	`UlAdresUr` VARCHAR(255) NULL,
	`UlAdresFakt` VARCHAR(255) NULL,
	`UlContactInfo` VARCHAR(100) NULL,
	`UlRuk` VARCHAR(100) NULL,
	`UlRxi` VARCHAR(255) NULL,
	PRIMARY KEY (`UidOhrobj`) USING BTREE,
	INDEX `Index_3` (`pr_status`) USING BTREE,
	INDEX `fk_ohrobj_uvd` (`UidUvd`) USING BTREE,
	INDEX `Index_dateot` (`dateot`) USING BTREE,
	INDEX `Index_datedo` (`datedo`) USING BTREE,
	CONSTRAINT `fk_ohrobj_uvd` FOREIGN KEY (`UidUvd`) REFERENCES `" + database + @"`.`mgo_uvd` (`UidUvd`) ON UPDATE NO ACTION ON DELETE NO ACTION
) ENGINE=InnoDB;", cn, tranz).ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc + Environment.NewLine;
            }
        }
    }
}
