-- Базовая схема БД valmevan: таблицы в том виде, который ожидают обновления DbUpdatesService.GetDbUpdates()

-- checked: Update_mgo_uid_1..4 and Update_Remove_Key (skipped), remove_empty_tm_20150122 (needs tm), normalize_ohrobjs_20150126, AddDateStatus (adds DateStatus here only when mgo_ul lacks it), Update_Mkrn_in_mgo_address, ChangeAddressDateot (unchecked: needs tip and dateot), AddRegionKodOpToAddress, AddIndexStatusToAddress, AddIndexProgTypeToAddress, UpdateAdresKodRegion, UpdateAdresKodRegionFromSlov, AddFioLoginToAdres, UpdateUvdUlAdres; not in tree: AddLoginStatusToAddress, AddDateAddAndEditToAddress, AddProgramTypeToAddress (must check existence)
CREATE TABLE IF NOT EXISTS `mgo_address` (
	`UidAddr` CHAR(36) NOT NULL DEFAULT '',
	`ParentUid` CHAR(36) NOT NULL DEFAULT '',
	`ParentType` TINYINT NOT NULL DEFAULT '0',
	`tip` SMALLINT NOT NULL DEFAULT '0',
	`dateot` DATE NOT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`pr_status` SMALLINT NULL DEFAULT NULL,
	`om` VARCHAR(255) NULL DEFAULT NULL,
	`addr_full` VARCHAR(1000) NULL DEFAULT NULL,
	`post_index` VARCHAR(10) NULL DEFAULT NULL,
	`obl` VARCHAR(255) NULL DEFAULT NULL,
	`ron` VARCHAR(255) NULL DEFAULT NULL,
	`gor` VARCHAR(255) NULL DEFAULT NULL,
	`street` VARCHAR(255) NULL DEFAULT NULL,
	`bld` VARCHAR(20) NULL DEFAULT NULL,
	`korp` VARCHAR(20) NULL DEFAULT NULL,
	`stroen` VARCHAR(20) NULL DEFAULT NULL,
	`vlad` VARCHAR(20) NULL DEFAULT NULL,
	`mkrn` CHAR(50) NULL DEFAULT NULL,
	`flat` VARCHAR(20) NULL DEFAULT NULL,
	`telefon` VARCHAR(255) NULL DEFAULT NULL,
	`prim` VARCHAR(1000) NULL DEFAULT NULL,
	`na_cd_reg` VARCHAR(40) NULL DEFAULT NULL,
	`e_mail` VARCHAR(255) NULL DEFAULT NULL,
	`e_site` VARCHAR(255) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT NULL DEFAULT NULL,
	`KodRegion` CHAR(5) NULL DEFAULT NULL,
	`KodPoliceDep` VARCHAR(10) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`UidAddr`),
	INDEX `u_keyaddr` (`ParentUid`, `tip`, `dateot`),
	INDEX `Index_pr_status` (`pr_status`, `DateStatus`),
	INDEX `Index_ProgType` (`ProgType`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_mgo_uid_1..6 (all skipped when mgo_clients.UidClient exists); DatabaseHelper.ChangeLetter (f,i,o,fk,ik,ok)
CREATE TABLE IF NOT EXISTS `mgo_clients` (
	`UidClient` CHAR(36) NOT NULL DEFAULT '',
	`f` VARCHAR(50) NULL DEFAULT NULL,
	`i` VARCHAR(50) NULL DEFAULT NULL,
	`o` VARCHAR(50) NULL DEFAULT NULL,
	`birthday` DATE NULL DEFAULT NULL,
	`pr_pol` VARCHAR(10) NULL DEFAULT NULL,
	`pasp_ser` VARCHAR(20) NULL DEFAULT NULL,
	`pasp_num` VARCHAR(20) NULL DEFAULT NULL,
	`pasp_vidan` VARCHAR(255) NULL DEFAULT NULL,
	`street` VARCHAR(255) NULL DEFAULT NULL,
	`bld` VARCHAR(20) NULL DEFAULT NULL,
	`korp` VARCHAR(20) NULL DEFAULT NULL,
	`stroen` VARCHAR(20) NULL DEFAULT NULL,
	`flat` VARCHAR(20) NULL DEFAULT NULL,
	`prim` VARCHAR(255) NULL DEFAULT NULL,
	`rank` VARCHAR(20) NULL DEFAULT NULL,
	`pasp_grajd` VARCHAR(100) NULL DEFAULT NULL,
	`pasp_subekt` VARCHAR(255) NULL DEFAULT NULL,
	`pasp_municip` VARCHAR(255) NULL DEFAULT NULL,
	`pasp_naspunkt` VARCHAR(255) NULL DEFAULT NULL,
	`med_ser` VARCHAR(20) NULL DEFAULT NULL,
	`med_nomer` VARCHAR(20) NULL DEFAULT NULL,
	`med_vidan` VARCHAR(255) NULL DEFAULT NULL,
	`med_protivopokaz` VARCHAR(255) NULL DEFAULT NULL,
	`podg_uchZaved` VARCHAR(255) NULL DEFAULT NULL,
	`podg_mesto` VARCHAR(255) NULL DEFAULT NULL,
	`podg_vidan` VARCHAR(255) NULL DEFAULT NULL,
	`podg_mestoVidachi` VARCHAR(255) NULL DEFAULT NULL,
	`podg_nomerZachetki` VARCHAR(50) NULL DEFAULT NULL,
	`rabota_org` VARCHAR(255) NULL DEFAULT NULL,
	`rabota_inn` VARCHAR(20) NULL DEFAULT NULL,
	`rojd_subekt` VARCHAR(255) NULL DEFAULT NULL,
	`rojd_municip` VARCHAR(255) NULL DEFAULT NULL,
	`rojd_nasPunkt` VARCHAR(255) NULL DEFAULT NULL,
	`rabota_licNumber` VARCHAR(50) NULL DEFAULT NULL,
	`podg_docName` VARCHAR(255) NULL DEFAULT NULL,
	`podg_docSer` VARCHAR(20) NULL DEFAULT NULL,
	`podg_docNom` VARCHAR(50) NULL DEFAULT NULL,
	`protNumber` VARCHAR(50) NULL DEFAULT NULL,
	`keyovd` VARCHAR(20) NULL DEFAULT NULL,
	`fk` VARCHAR(50) NULL DEFAULT NULL,
	`ik` VARCHAR(50) NULL DEFAULT NULL,
	`ok` VARCHAR(50) NULL DEFAULT NULL,
	`place_id` VARCHAR(50) NULL DEFAULT NULL,
	`upload_to` VARCHAR(50) NULL DEFAULT NULL,
	`place_id_history` VARCHAR(255) NULL DEFAULT NULL,
	`unique_id` VARCHAR(50) NULL DEFAULT NULL,
	`nou_code` VARCHAR(30) NULL DEFAULT NULL,
	`region_code` VARCHAR(30) NULL DEFAULT NULL,
	`svid_serial` VARCHAR(30) NULL DEFAULT NULL,
	`totalResult` BIT(1) NULL DEFAULT NULL,
	PRIMARY KEY (`UidClient`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_mgo_datagrid_column_data (creates only if missing)
CREATE TABLE IF NOT EXISTS `mgo_datagrid_column_data` (
	`Id` INT NOT NULL AUTO_INCREMENT,
	`UserUid` CHAR(36) NOT NULL,
	`TableName` VARCHAR(345) NOT NULL,
	`SelectorName` VARCHAR(145) NOT NULL,
	`Header` VARCHAR(145) NULL,
	`IsEnabled` BIT(1) NOT NULL,
	`Order` INT NULL,
	PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: AddPrAndDateStatus, AddDateStatusDd, AddPrStatusDd, remove_empty_tm_20150122, ChangeDdDgDhIndex (drops mgo_dd_key unchecked)
CREATE TABLE IF NOT EXISTS `mgo_dd` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`list_uidoc` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrStatus` SMALLINT NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uid`),
	INDEX `mgo_dd_key` (`uidoc`, `list_uidoc`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_mgo_delete_history (creates only if missing), Update_mgo_delete_history2 (KeyOrg absent: skipped), Update_EntityKey_to_mgo_delete_history (EntityKey present: skipped), Update_index_mgo_delete_history (Index_date present: skipped), Update_Remove_Key (skipped; UidUvd given here), mgo_delete_history_20141204 (unchecked CHANGE DeleteData ... AFTER EntityType), mgo_delete_history_20150115 (unchecked: renames EntityType to EntityTypeName, adds EntityUid), mgo_all_history_20150121 (unchecked: EntityUid -> EntityKeys, adds EntityKeyColumns), mgo_all_history_20150129 (unchecked: adds UidUl). So this is the form before those four: EntityType, no EntityTypeName/EntityUid/EntityKeys/EntityKeyColumns/UidUl.
CREATE TABLE IF NOT EXISTS `mgo_delete_history` (
	`UId` CHAR(36) NOT NULL,
	`Login` VARCHAR(145) NULL DEFAULT NULL,
	`Fio` VARCHAR(145) NULL DEFAULT NULL,
	`Date` DATETIME NOT NULL,
	`EntityType` VARCHAR(45) NULL DEFAULT NULL,
	`DeleteData` VARCHAR(1000) NULL DEFAULT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`EntityKey` VARCHAR(3000) NULL DEFAULT NULL,
	PRIMARY KEY (`UId`),
	INDEX `Index_date` (`Date`),
	INDEX `Index_UidUvd` (`UidUvd`),
	INDEX `Index_login` (`Login`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: AddDateStatusDg, AddPrStatusDg, Update_Remove_Key, remove_empty_tm_20150122, ChangeDdDgDhIndex (drops mgo_dg_key unchecked)
CREATE TABLE IF NOT EXISTS `mgo_dg` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`UidKxoor` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrStatus` SMALLINT NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uid`),
	INDEX `mgo_dg_key` (`uidoc`, `UidKxoor`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: AddDateStatusDh, AddPrStatusDh, Update_Remove_Key, remove_empty_tm_20150122, ChangeDdDgDhIndex (drops mgo_dh_key unchecked)
CREATE TABLE IF NOT EXISTS `mgo_dh` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`UidOhrobj` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrStatus` SMALLINT NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uid`),
	INDEX `mgo_dh_key` (`uidoc`, `UidOhrobj`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: AddDateStatusDk, AddPrStatusDk, Update_Remove_Key, remove_empty_tm_20150122, ChangeDkIndex (drops mgo_dk_key unchecked)
CREATE TABLE IF NOT EXISTS `mgo_dk` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`UidKli` CHAR(36) NULL DEFAULT NULL,
	`kodkat` SMALLINT NULL DEFAULT NULL,
	`vidpp` SMALLINT NULL DEFAULT NULL,
	`datepp` DATE NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrStatus` SMALLINT NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uid`),
	INDEX `mgo_dk_key` (`uidoc`, `UidKli`),
	INDEX `mgo_dk_2key` (`UidKli`, `datepp`, `kodkat`, `vidpp`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_index_nomdocstr (adds Index_4 on nomdocstr, so no other nomdocstr index here), Update_Results_Protocols, Update_TypeOfService_to_mgo_doc, Update_mgo_doc_blanknumber, Update_mgo_doc_reason, Update_index_mgo_doc_datedoc/datedo/dt_status, Update_Remove_Key, remove_empty_tm_20150122, normalize_ohrobjs_20150126, AddToDocCity, AddToDocBookingStatus, AddPrimToDoc, AddDateAddAndEditToDoc, ChangeDocDtStatusToDateTime, AddNomErulToDoc, ChangeNomdocstrInDoc, AddIndexStatusToDoc, AddIndexProgTypeToDoc, UpdateDocKodRegion, UpdateParentTypeForTipDoc302, UpdateDocStatus0, AddFioLoginToDoc; not in tree: AddToDocStatusPp, AddLoginStatusToDoc, AddProgramTypeToDoc, AddToDocUidNou, AddToDocMedForma, AddToDocUvedomPp
CREATE TABLE IF NOT EXISTS `mgo_doc` (
	`uidoc` CHAR(36) NOT NULL DEFAULT '',
	`tipdoc` SMALLINT NULL DEFAULT NULL,
	`datedoc` DATE NULL DEFAULT NULL,
	`nomdocstr` CHAR(50) NULL DEFAULT NULL,
	`seria` CHAR(20) NULL DEFAULT NULL,
	`vidana` VARCHAR(255) NULL DEFAULT NULL,
	`vidana_code` CHAR(10) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`pr_hand` CHAR(1) NULL DEFAULT NULL,
	`pr_inout` CHAR(1) NULL DEFAULT NULL,
	`pr_task` SMALLINT NULL DEFAULT NULL,
	`doc_status` SMALLINT NULL DEFAULT NULL,
	`dt_status` DATETIME NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`osn_keydoc` CHAR(20) NULL DEFAULT NULL,
	`osn_tipdoc` SMALLINT NULL DEFAULT NULL,
	`osn_datedoc` DATE NULL DEFAULT NULL,
	`osn_seria` CHAR(20) NULL DEFAULT NULL,
	`osn_nomdocstr` CHAR(50) NULL DEFAULT NULL,
	`osn_vidana` VARCHAR(255) NULL DEFAULT NULL,
	`anul_keydoc` CHAR(20) NULL DEFAULT NULL,
	`anul_tipdoc` SMALLINT NULL DEFAULT NULL,
	`anul_datedoc` DATE NULL DEFAULT NULL,
	`anul_seria` CHAR(20) NULL DEFAULT NULL,
	`anul_nomdocstr` CHAR(50) NULL DEFAULT NULL,
	`anul_vidana` VARCHAR(255) NULL DEFAULT NULL,
	`keyso` CHAR(10) NULL DEFAULT NULL,
	`kodkat` SMALLINT NULL DEFAULT NULL,
	`vidpp` SMALLINT NULL DEFAULT NULL,
	`result` SMALLINT NULL DEFAULT NULL,
	`osn_uidoc` CHAR(36) NULL DEFAULT NULL,
	`chodservice1` BIT(1) NULL DEFAULT b'0',
	`chodservice2` BIT(1) NULL DEFAULT b'0',
	`chodservice3` BIT(1) NULL DEFAULT b'0',
	`chodservice4` BIT(1) NULL DEFAULT b'0',
	`chodservice5` BIT(1) NULL DEFAULT b'0',
	`chodservice6` BIT(1) NULL DEFAULT b'0',
	`chodservice7` BIT(1) NULL DEFAULT b'0',
	`chodservice8` BIT(1) NULL DEFAULT b'0',
	`chddservice1` BIT(1) NULL DEFAULT b'0',
	`chddservice2` BIT(1) NULL DEFAULT b'0',
	`chddservice3` BIT(1) NULL DEFAULT b'0',
	`chddservice4` BIT(1) NULL DEFAULT b'0',
	`chddservice5` BIT(1) NULL DEFAULT b'0',
	`chddservice6` BIT(1) NULL DEFAULT b'0',
	`chddservice7` BIT(1) NULL DEFAULT b'0',
	`chddservice8` BIT(1) NULL DEFAULT b'0',
	`blanknumber` CHAR(20) NULL DEFAULT NULL,
	`reason` SMALLINT NULL DEFAULT NULL,
	`ParentUid` CHAR(36) NOT NULL DEFAULT '',
	`ParentType` TINYINT NOT NULL DEFAULT '0',
	`City` VARCHAR(50) NULL DEFAULT NULL,
	`BookingStatus` SMALLINT NULL DEFAULT NULL,
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`StatusPp` CHAR(1) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT NULL DEFAULT NULL,
	`UidNou` CHAR(36) NULL DEFAULT NULL,
	`MedForma` SMALLINT NULL DEFAULT NULL,
	`IsUvedomPp` BIT(1) NOT NULL DEFAULT b'0',
	`LicNumErul` VARCHAR(50) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uidoc`),
	INDEX `Index_ParentUid` (`ParentUid`),
	INDEX `Index_tipdoc_doc_status` (`ParentUid`, `tipdoc`, `doc_status`),
	INDEX `Index_datedoc` (`datedoc`),
	INDEX `Index_datedo` (`datedo`),
	INDEX `Index_dt_status` (`dt_status`),
	INDEX `Index_doc_status` (`doc_status`, `dt_status`),
	INDEX `Index_ProgType` (`ProgType`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: remove_empty_tm_20150122 (needs tm)
CREATE TABLE IF NOT EXISTS `mgo_docrekv` (
	`uidoc` CHAR(36) NOT NULL DEFAULT '',
	`param` SMALLINT NOT NULL DEFAULT '0',
	`vl` VARCHAR(255) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uidoc`, `param`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: CreateMgoScans (creates only if the table is missing), AddFioLoginToDocScans (skipped when FioAddEdit exists; would drop LoginAdd, so LoginAdd is left out)
CREATE TABLE IF NOT EXISTS `mgo_docscans` (
	`UidScan` CHAR(36) NOT NULL,
	`ParentUid` CHAR(36) NOT NULL,
	`ParentType` TINYINT(4) NOT NULL DEFAULT '0',
	`ProgType` SMALLINT(6) NOT NULL,
	`DateAdd` DATETIME NOT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`LoginEdit` CHAR(20) NULL DEFAULT NULL,
	`PrStatus` SMALLINT(6) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DocType` INT(11) NOT NULL DEFAULT '0',
	`FileName` VARCHAR(256) NULL DEFAULT NULL,
	`FileExtension` VARCHAR(6) NULL DEFAULT NULL,
	`Content` LONGBLOB NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`UidScan`),
	UNIQUE INDEX `Index_ParentUid` (`ParentUid`, `DocType`, `FileName`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_mgo_uid_1..5, Update_Remove_Key (all skipped when UidDocset/keyovd state is final)
CREATE TABLE IF NOT EXISTS `mgo_docset` (
	`tip` SMALLINT NOT NULL DEFAULT '0',
	`UidDocset` CHAR(36) NOT NULL DEFAULT '',
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`vl` VARCHAR(255) NULL DEFAULT NULL,
	PRIMARY KEY (`UidDocset`),
	UNIQUE INDEX `u_keydocset` (`tip`, `UidUvd`),
	INDEX `fk_docset_uvd` (`UidUvd`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- no update touches this table
CREATE TABLE IF NOT EXISTS `mgo_docsrok` (
	`tipdoc` SMALLINT NOT NULL DEFAULT '0',
	`pr_task` SMALLINT NOT NULL DEFAULT '0',
	`ryear` SMALLINT NULL DEFAULT NULL,
	`rmonth` SMALLINT NULL DEFAULT NULL,
	`rday` SMALLINT NULL DEFAULT NULL,
	PRIMARY KEY (`tipdoc`, `pr_task`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_dump (creates only if missing)
CREATE TABLE IF NOT EXISTS `mgo_dumps` (
	`id` INT NOT NULL AUTO_INCREMENT,
	`file_path` VARCHAR(245) NOT NULL,
	`data` LONGBLOB NOT NULL,
	PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_gun_calibr
CREATE TABLE IF NOT EXISTS `mgo_gun_calibr` (
	`rnumber` INT(11) NOT NULL,
	`code` CHAR(20) NULL DEFAULT NULL,
	`sinonim` CHAR(20) NULL DEFAULT NULL,
	`rtype` CHAR(1) NULL DEFAULT NULL,
	PRIMARY KEY (`rnumber`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_gun_code (filled by dic_gun in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_gun_code` (
	`code_gun` INT NOT NULL,
	`kindgun_code` INT NOT NULL DEFAULT '0',
	`type_gun_code` INT NOT NULL DEFAULT '0',
	`model_gun_code` VARCHAR(30) NULL DEFAULT NULL,
	`model_title` VARCHAR(255) NULL DEFAULT NULL,
	`parent` VARCHAR(30) NULL DEFAULT NULL,
	`calibr_code1` INT NULL DEFAULT NULL,
	PRIMARY KEY (`code_gun`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_gun_model
CREATE TABLE IF NOT EXISTS `mgo_gun_model` (
	`code` CHAR(30) NOT NULL,
	PRIMARY KEY (`code`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_mgo_kli_vidpp_prot, Update_Priznak_to_mgo_kli, Update_mgo_kli_StopCd, Update_mgo_kli_komissname, Update_Kli_Downloaded, Update_Kli_Priznak_Prigl, Update_Kli_Priznak_Predpisanie, Update_mgo_uid_1..6, Update_index_mgo_kli_dateot, UpdateKliPrUdloTask, Update_Remove_Key, remove_empty_tm_20150122, AddDateStatus, UpdateKliTipDocPp, AddToKliNouKeyDateStatus, AddToKliSerialNumber (SerialNumber left out on purpose: that update adds it and drops NouKey/NouDateExam/NouStatus added by AddToKliNouKeyDateStatus), AddToKliPrMed, AddToKliPrPersonalData, KliPrPersonalDataSetTrue, AddPrimToKli, ChangeKliFieldCkUlName, AddNomAktPpToKli, AddSnilsToKli, AddPassportToKli, ChangePrikazNumInKli, AddIndexProgTypeToKli, UpdateKliDolg, AddToKliKodRegionPp, AddMedDateToKli, AddFioLoginToKli; not in tree: AddProtCkToKli, AddLoginStatusToKli, AddDateAddAndEditToKli, AddToKliUdloDateSrok, AddProgramTypeToKli, AddToKliMedDateSrok, AddToKliKodkatPp, AddToKliMedDateSrok3, AddToKliTelefonEmailUvedomPp, AddToKliMedDateSrok2Chou
CREATE TABLE IF NOT EXISTS `mgo_kli` (
	`UidKli` CHAR(36) NOT NULL DEFAULT '',
	`UidUl` CHAR(36) NOT NULL DEFAULT '',
	`f` VARCHAR(50) NULL DEFAULT NULL,
	`i` VARCHAR(50) NULL DEFAULT NULL,
	`o` VARCHAR(50) NULL DEFAULT NULL,
	`birthday` DATE NULL DEFAULT NULL,
	`nation` SMALLINT NULL DEFAULT NULL,
	`inn` VARCHAR(20) NULL DEFAULT NULL,
	`dateot_doc` CHAR(30) NULL DEFAULT NULL,
	`datedo_doc` CHAR(30) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`stop_cd` CHAR(200) NULL DEFAULT NULL,
	`pr_oruzh` BIT(1) NULL DEFAULT b'0',
	`pr_tipwork` CHAR(1) NULL DEFAULT NULL,
	`pr_pol` CHAR(1) NULL DEFAULT NULL,
	`pr_status` SMALLINT NULL DEFAULT NULL,
	`pr_sp` SMALLINT NULL DEFAULT NULL,
	`dolg` SMALLINT NULL DEFAULT NULL,
	`date_rsla` DATE NULL DEFAULT NULL,
	`kodkat` SMALLINT NULL DEFAULT NULL,
	`vidpp` SMALLINT NULL DEFAULT NULL,
	`datepp` DATE NULL DEFAULT NULL,
	`vidpp_prot` SMALLINT NOT NULL DEFAULT '0',
	`pr_areg` BIT(1) NULL DEFAULT b'0',
	`pr_arojd` BIT(1) NULL DEFAULT b'0',
	`pr_pasp` BIT(1) NULL DEFAULT b'0',
	`pr_diplom` BIT(1) NULL DEFAULT b'0',
	`pr_svid` BIT(1) NULL DEFAULT b'0',
	`pr_udlo` BIT(1) NULL DEFAULT b'0',
	`pr_lko` BIT(1) NULL DEFAULT b'0',
	`pr_med` BIT(1) NULL DEFAULT b'0',
	`komissname` CHAR(150) NULL DEFAULT NULL,
	`downloaded` BIT(1) NULL DEFAULT b'0',
	`pr_prigl` BIT(1) NULL DEFAULT b'0',
	`pr_predpisanie` BIT(1) NULL DEFAULT b'0',
	`pr_udlo_task` SMALLINT NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`TipDocPp` SMALLINT NOT NULL DEFAULT '0',
	`PrPersonalData` BIT(1) NOT NULL DEFAULT b'0',
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`ProtCkNum` VARCHAR(50) NULL DEFAULT NULL,
	`ProtCkDate` DATETIME NULL DEFAULT NULL,
	`ProtCkUlName` VARCHAR(150) NULL DEFAULT NULL,
	`PpUlNameSovm` VARCHAR(150) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`UdloDateSrok` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT NULL DEFAULT NULL,
	`NomdocPp` CHAR(30) NULL DEFAULT NULL,
	`PrhandPp` CHAR(1) NULL DEFAULT NULL,
	`KeySo` CHAR(10) NULL DEFAULT NULL,
	`KodkatPp` SMALLINT NULL DEFAULT NULL,
	`KodRegionPp` VARCHAR(10) NULL DEFAULT NULL,
	`snils` VARCHAR(20) NULL DEFAULT NULL,
	`PaspSeria` VARCHAR(15) NULL DEFAULT NULL,
	`PaspNumber` VARCHAR(30) NULL DEFAULT NULL,
	`PaspDate` DATE NULL DEFAULT NULL,
	`PaspCode` VARCHAR(10) NULL DEFAULT NULL,
	`UdloSeria` VARCHAR(20) NULL DEFAULT NULL,
	`UdloNumber` VARCHAR(30) NULL DEFAULT NULL,
	`UdloDate` DATE NULL DEFAULT NULL,
	`UdloDateFirst` DATE NULL DEFAULT NULL,
	`MedDateSrok` DATETIME NULL DEFAULT NULL,
	`pr_med3` BIT(1) NULL DEFAULT b'0',
	`MedDateSrok3` DATETIME NULL DEFAULT NULL,
	`pr_med2_chou` BIT(1) NULL DEFAULT b'0',
	`MedDateSrok2Chou` DATETIME NULL DEFAULT NULL,
	`MedDate2` DATETIME NULL DEFAULT NULL,
	`MedDate3` DATETIME NULL DEFAULT NULL,
	`MedDate2Chou` DATETIME NULL DEFAULT NULL,
	`Telefon` VARCHAR(100) NULL DEFAULT NULL,
	`Email` VARCHAR(100) NULL DEFAULT NULL,
	`IsUvedomPp` BIT(1) NOT NULL DEFAULT b'0',
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`UidKli`),
	INDEX `fk_kli_ul` (`UidUl`),
	INDEX `Index_dateot` (`dateot`),
	INDEX `Index_datedo` (`datedo`),
	INDEX `Index_ProgType` (`ProgType`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5, Update_Remove_Key, remove_empty_tm_20150122, AddDateStatus, AddToKxoPrNoBase, AddPrimToKxo, AlterKxoName255, AddToKxoKodRegion, AddToKxoUidUvd, AddOrCountActToKxo (adds inspectorKxo/OrCountAct/OrCountArc/PatronCountAct/PatronCountArc without a check), AddFioLoginToKxoOr; not in tree: AddLoginStatusToKxo, AddDateAddAndEditToKxo, AddProgramTypeToKxo (their columns are here, they must check before adding)
CREATE TABLE IF NOT EXISTS `mgo_kxo` (
	`UidKxo` CHAR(36) NOT NULL,
	`UidUl` CHAR(36) NOT NULL DEFAULT '',
	`kxo_name` VARCHAR(255) NULL DEFAULT NULL,
	`pr_status` SMALLINT(6) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`pr_kxo` SMALLINT(6) NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`UidKli` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrNoBase` BIT(1) NOT NULL DEFAULT b'0',
	`PrSafety` BIT(1) NOT NULL DEFAULT b'0',
	`PrSafetyDate` DATE NULL DEFAULT NULL,
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT(6) NULL DEFAULT NULL,
	`KodRegion` CHAR(5) NULL DEFAULT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`FioInspectorKxo` VARCHAR(50) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`UidKxo`),
	INDEX `fk_kxo_ul` (`UidUl`),
	INDEX `Index_KodRegion` (`KodRegion`),
	INDEX `Index_UidUvd` (`UidUvd`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5, Update_index_mgo_kxo_or_dateot, Update_mgo_kxo_or_uidoc, Update_Remove_Key, remove_empty_tm_20150122, AddDateStatus, AddPrimToKxoOr, AddIndexUidocToKxoOr, CreateMgoLicOr (reads UidKxoor, uidoc, code_gun, orname, kolp), AddFioLoginToKxoOr; not in tree: AddLoginStatusToKxoOr, AddDateAddAndEditToKxoOr, AddProgramTypeToKxoOr (their columns are here, they must check before adding)
CREATE TABLE IF NOT EXISTS `mgo_kxo_or` (
	`UidKxoor` CHAR(36) NOT NULL,
	`UidKxo` CHAR(36) NOT NULL DEFAULT '',
	`code_gun` INT(11) NULL DEFAULT NULL,
	`orname` VARCHAR(255) NULL DEFAULT NULL,
	`p_use` VARCHAR(100) NULL DEFAULT NULL,
	`p_maker` VARCHAR(100) NULL DEFAULT NULL,
	`p_uchet` VARCHAR(100) NULL DEFAULT NULL,
	`orseria` VARCHAR(50) NULL DEFAULT NULL,
	`ornomer` VARCHAR(50) NULL DEFAULT NULL,
	`gw_orug` VARCHAR(100) NULL DEFAULT NULL,
	`licdate` DATE NULL DEFAULT NULL,
	`licnom` VARCHAR(50) NULL DEFAULT NULL,
	`osn_tipdoc` SMALLINT(6) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`sostor` SMALLINT(6) NULL DEFAULT NULL,
	`kolp` INT(11) NULL DEFAULT NULL,
	`datekontr` DATE NULL DEFAULT NULL,
	`aktkontr` VARCHAR(100) NULL DEFAULT NULL,
	`pr_arenda` BIT(1) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT(6) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`UidKxoor`),
	INDEX `fk_kxo_or_kxo` (`UidKxo`),
	INDEX `Index_dateot` (`dateot`),
	INDEX `Index_datedo` (`datedo`),
	INDEX `Index_uidoc` (`uidoc`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: CreateMgoLicOr (creates, and copies from mgo_kxo_or, only if the table is missing)
CREATE TABLE IF NOT EXISTS `mgo_lic_or` (
	`Uid` CHAR(36) NOT NULL,
	`UidDoc` CHAR(36) NOT NULL,
	`CodeGun` INT(11) NOT NULL,
	`OrName` VARCHAR(255) NOT NULL,
	`OrCount` INT(11) NOT NULL,
	`IsDeleted` BIT(1) NOT NULL DEFAULT b'0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`Uid`),
	INDEX `Index_UidDoc` (`UidDoc`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: CreateMgoNotifications (creates only if missing), ChangeNotificationTypeField (unchecked CHANGE of NotificationTypeName/NotificationText), AlterNotificationsNotificationText (unchecked: NotificationText -> LONGTEXT NOT NULL after NotificationTypeName)
CREATE TABLE IF NOT EXISTS `mgo_notifications` (
	`Uid` CHAR(36) NOT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`UidUl` CHAR(36) NULL DEFAULT NULL,
	`Date` DATETIME NOT NULL,
	`Login` CHAR(20) NULL DEFAULT NULL,
	`NotificationTypeName` VARCHAR(350) NOT NULL,
	`NotificationText` LONGTEXT NOT NULL,
	PRIMARY KEY (`Uid`),
	INDEX `Index_UidUvd` (`UidUvd`),
	INDEX `Index_UidUl` (`UidUl`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5 and Update_Remove_Key (skipped: no old int keys), remove_empty_tm_20150122 (alters tm)
CREATE TABLE IF NOT EXISTS `mgo_np` (
	`kindgun_code` INT(11) NOT NULL,
	`UidNp` CHAR(36) NOT NULL,
	`UidUl` CHAR(36) NULL DEFAULT NULL,
	`cnt_gun` INT(11) NULL DEFAULT NULL,
	`cnt_humanr` INT(11) NULL DEFAULT NULL,
	`r_norma` DECIMAL(18,2) NULL DEFAULT NULL,
	`pr_norma` CHAR(1) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`UidNp`),
	UNIQUE INDEX `u_keynp` (`UidUl`, `kindgun_code`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_SecObj_StopCd, Update_OhrObj_Downloaded, update_mgo_uid_1..5, Update_index_OhrObj_dateot, Update_OhrObjNumber, Update_OhrObj_JobInstruction, Update_Remove_Key, remove_empty_tm_20150122, normalize_ohrobjs_20150126, AddDateStatus, AddToObjNumZayNumVhod, AddToOhrObjPrSpecSr, ChangeOhrObjTypeField, AddPrimToOhrObj, AddIndexProgTypeToOhrObj, AddToObjKodRegionUidUvd, AddFioLoginToOhrObj; FioAddEdit/FioStatus left out on purpose: AddFioLoginToOhrObj checks only mgo_ohrobj and must run, as it also adds them to mgo_ohrobj_other; not in tree: AddLoginStatusToOhrObj, AddDateAddAndEditToOhrObj, AddProgramTypeToOhrObj (their columns are here, they must check before adding)
CREATE TABLE IF NOT EXISTS `mgo_ohrobj` (
	`UidOhrobj` CHAR(36) NOT NULL,
	`UidUl` CHAR(36) NOT NULL DEFAULT '',
	`nameobj` VARCHAR(255) NULL DEFAULT NULL,
	`rejim` CHAR(200) NULL DEFAULT NULL,
	`pr_status` SMALLINT(6) NULL DEFAULT NULL,
	`pr_finans` CHAR(1) NULL DEFAULT NULL,
	`pr_move_or` CHAR(1) NULL DEFAULT NULL,
	`pr_knopka` BIT(1) NULL DEFAULT b'0',
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`stop_cd` CHAR(200) NULL DEFAULT NULL,
	`kolpost24` INT(11) NOT NULL DEFAULT '0',
	`kolpostd` INT(11) NOT NULL DEFAULT '0',
	`kolpostn` INT(11) NOT NULL DEFAULT '0',
	`guard_day` INT(11) NOT NULL DEFAULT '0',
	`guard_night` INT(11) NOT NULL DEFAULT '0',
	`guard_sunday` INT(11) NOT NULL DEFAULT '0',
	`oruzh` CHAR(1) NULL DEFAULT NULL,
	`proruzh` BIT(1) NULL DEFAULT NULL,
	`na_cd_tip_oh` CHAR(40) NULL DEFAULT NULL,
	`pr_size` SMALLINT(6) NULL DEFAULT NULL,
	`pr_use` SMALLINT(6) NULL DEFAULT NULL,
	`pr_vajnoct` SMALLINT(6) NULL DEFAULT NULL,
	`pr_opasn` SMALLINT(6) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`pr_pultohr` BIT(1) NULL DEFAULT b'0',
	`pr_video` BIT(1) NULL DEFAULT b'0',
	`downloaded` BIT(1) NOT NULL DEFAULT b'0',
	`ObjNumber` INT(10) UNSIGNED NULL DEFAULT NULL,
	`JobInstruction` BIT(1) NOT NULL DEFAULT b'0',
	`UidKli` CHAR(36) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`NumZay` CHAR(10) NULL DEFAULT NULL,
	`NumVhod` CHAR(20) NULL DEFAULT NULL,
	`PrShlem` BIT(1) NOT NULL DEFAULT b'0',
	`PrJilet` BIT(1) NOT NULL DEFAULT b'0',
	`PrNaruch` BIT(1) NOT NULL DEFAULT b'0',
	`PrPalka` BIT(1) NOT NULL DEFAULT b'0',
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT(6) NULL DEFAULT NULL,
	`IsOruzh` BIT(1) NULL DEFAULT b'0',
	`IsSpec` BIT(1) NULL DEFAULT b'0',
	`KodRegion` CHAR(5) NULL DEFAULT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`PoliceDepCode` CHAR(10) NULL DEFAULT NULL,
	PRIMARY KEY (`UidOhrobj`),
	INDEX `fk_ohrobj_ul` (`UidUl`),
	INDEX `Index_3` (`pr_status`),
	INDEX `Index_dateot` (`dateot`),
	INDEX `Index_datedo` (`datedo`),
	INDEX `Index_ProgType` (`ProgType`),
	INDEX `Index_KodRegion` (`KodRegion`),
	INDEX `Index_UidUvd` (`UidUvd`),
	INDEX `Index_PoliceDepCode` (`PoliceDepCode`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5, Update_Remove_Key, remove_empty_tm_20150122, normalize_ohrobjs_20150126 (inserts code_gun, UidOhror, UidOhrobj, cnt, kolp, tm), AddToOhrObjOrStatus
CREATE TABLE IF NOT EXISTS `mgo_ohrobj_or` (
	`code_gun` INT(11) NOT NULL,
	`UidOhror` CHAR(36) NOT NULL,
	`UidOhrobj` CHAR(36) NOT NULL,
	`cnt` INT(11) NULL DEFAULT NULL,
	`kolp` INT(11) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`PrStatus` SMALLINT(6) NOT NULL DEFAULT '0',
	`DateStatus` DATETIME NULL DEFAULT NULL,
	PRIMARY KEY (`UidOhror`),
	UNIQUE INDEX `u_ohrobj_or` (`UidOhrobj`, `code_gun`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: CreateTbOhrobjOther (creates the table after checking information_schema that it is absent), AddFioLoginToOhrObj (adds FioAddEdit/FioStatus to it without a check, together with mgo_ohrobj)
-- Not in the base schema: the update CreateTbOhrobjOther creates mgo_ohrobj_other; if the base held it, AddFioLoginToOhrObj would fail on the duplicate FioAddEdit column.

-- checked: remove_empty_tm_20150122 (needs tm), AddDateStatusPlataDoc, AddPrStatusPlataDoc, AddFioLoginToPlataDoc (all check existence)
CREATE TABLE IF NOT EXISTS `mgo_plata_doc` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`uidoc` CHAR(36) NULL DEFAULT NULL,
	`tipdoc` SMALLINT NOT NULL DEFAULT '0',
	`pr_task` SMALLINT NULL DEFAULT NULL,
	`date_pay` DATE NULL DEFAULT NULL,
	`bank` VARCHAR(255) NULL DEFAULT NULL,
	`kvit_num` VARCHAR(50) NULL DEFAULT NULL,
	`pr_hand` CHAR(1) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrStatus` SMALLINT NOT NULL DEFAULT '0',
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`uid`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: remove_empty_tm_20150122 (needs tm)
CREATE TABLE IF NOT EXISTS `mgo_po` (
	`uidoc` CHAR(36) NOT NULL DEFAULT '',
	`tip` SMALLINT NULL DEFAULT NULL,
	`textprov` VARCHAR(1000) NULL DEFAULT NULL,
	`kemprov` VARCHAR(255) NULL DEFAULT NULL,
	`rezultat` VARCHAR(1000) NULL DEFAULT NULL,
	`datekontr` DATE NULL DEFAULT NULL,
	`prinmeri` VARCHAR(1000) NULL DEFAULT NULL,
	`rezult_cd` SMALLINT NULL DEFAULT NULL,
	`pr_predupr` CHAR(1) NULL DEFAULT NULL,
	`po_target` SMALLINT NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uidoc`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_prim_in_mgo_prim (only when prim is 255 long), Update_mgo_uid_1..4 and Update_Remove_Key (skipped), remove_empty_tm_20150122 (needs tm), normalize_ohrobjs_20150126 (dateprim, UidPrim, prim, tm, ParentUid, ParentType)
CREATE TABLE IF NOT EXISTS `mgo_prim` (
	`UidPrim` CHAR(36) NOT NULL DEFAULT '',
	`ParentUid` CHAR(36) NOT NULL DEFAULT '',
	`ParentType` TINYINT NOT NULL DEFAULT '0',
	`dateprim` DATE NULL DEFAULT NULL,
	`prim` LONGTEXT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`UidPrim`),
	INDEX `u_keyprim` (`ParentUid`, `dateprim`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_region (filled by dic_region in Update_Dictionaries); also holds na_cd_sort, dt1, dt2, obl_cd that the view mgo_region_v maps
CREATE TABLE IF NOT EXISTS `mgo_region` (
	`na_cd` CHAR(40) NOT NULL DEFAULT '',
	`na_cd_pre` CHAR(40) NULL DEFAULT NULL,
	`na_cd_sort` SMALLINT NULL DEFAULT NULL,
	`dt1` DATE NULL DEFAULT NULL,
	`dt2` DATE NULL DEFAULT NULL,
	`rprefix` CHAR(10) NULL DEFAULT NULL,
	`rdesc` CHAR(100) NULL DEFAULT NULL,
	`rcenter` CHAR(100) NULL DEFAULT NULL,
	`rcode` CHAR(20) NULL DEFAULT NULL,
	`rzone` CHAR(20) NULL DEFAULT NULL,
	`p_tip` SMALLINT NULL DEFAULT NULL,
	`rnote` CHAR(100) NULL DEFAULT NULL,
	`obl_cd` SMALLINT NULL DEFAULT NULL,
	PRIMARY KEY (`na_cd`),
	INDEX `Index_na_cd_pre` (`na_cd_pre`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_IsDocCreated_to_mgo_results, Update_Results_Protocols, Update_mgo_uid_6_clients, AddToResultsUidUvd
CREATE TABLE IF NOT EXISTS `mgo_results` (
	`pk_ResultId` INT NULL DEFAULT NULL,
	`UidResult` CHAR(36) NOT NULL DEFAULT '',
	`UidClient` CHAR(36) NOT NULL DEFAULT '',
	`fk_ClientId` INT NOT NULL DEFAULT '0',
	`TestNumber` INT NOT NULL DEFAULT '0',
	`TestDate` DATE NOT NULL,
	`fk_QuestionId` INT NOT NULL DEFAULT '0',
	`fk_AnswerId` INT NOT NULL DEFAULT '0',
	`IsPracticPassed` BIT(1) NULL DEFAULT b'0',
	`IsRightAnswer` BIT(1) NOT NULL DEFAULT b'0',
	`fk_UserId` INT NOT NULL DEFAULT '0',
	`RankResult` VARCHAR(20) NOT NULL DEFAULT '',
	`IsSpecPracticPassed` BIT(1) NULL DEFAULT b'0',
	`IsTheoryPassed` BIT(1) NOT NULL DEFAULT b'0',
	`IsGrajdPracticPassed` BIT(1) NULL DEFAULT b'0',
	`IsTrainingModeResult` BIT(1) NOT NULL DEFAULT b'0',
	`IsPeriodicCheckResult` BIT(1) NULL DEFAULT b'0',
	`VidPpResult` INT NULL DEFAULT NULL,
	`TicketNumber` INT NULL DEFAULT NULL,
	`ResultType` INT NOT NULL DEFAULT '0',
	`ProtocolSerial` CHAR(30) NOT NULL DEFAULT '',
	`ProtocolNumber` CHAR(30) NOT NULL DEFAULT '',
	`ProtocolDate` DATE NOT NULL,
	`RegionResult` VARCHAR(30) NULL DEFAULT NULL,
	`NouCodeResult` VARCHAR(30) NULL DEFAULT NULL,
	`IsActiveResult` BIT(1) NOT NULL DEFAULT b'0',
	`IsDocCreated` TINYINT(1) NOT NULL DEFAULT '0',
	`protocol_id` CHAR(36) NULL DEFAULT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	PRIMARY KEY (`UidResult`),
	INDEX `mgo_clients_results` (`UidClient`),
	INDEX `doc_results` (`protocol_id`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: UpdateAddSchedule (creates the table after checking information_schema that it is absent; Id CHAR(36), Name VARCHAR(100), Date DATETIME, PRIMARY KEY (Id), cp1251)
-- Not in the base schema: the update UpdateAddSchedule creates mgo_schedule.

-- checked: Update_mgo_uid_1..4 and Update_Remove_Key (skipped), remove_empty_tm_20150122 (needs tm), normalize_ohrobjs_20150126 (tip, UidServ, tm, UidOhrObj)
CREATE TABLE IF NOT EXISTS `mgo_services` (
	`UidServ` CHAR(36) NOT NULL DEFAULT '',
	`UidOhrObj` CHAR(36) NOT NULL DEFAULT '',
	`tip` SMALLINT NOT NULL DEFAULT '0',
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`UidServ`),
	UNIQUE INDEX `u_services` (`UidOhrObj`, `tip`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_set_np
CREATE TABLE IF NOT EXISTS `mgo_set_np` (
	`kindgun_code` INT(11) NOT NULL,
	`r_norma` DECIMAL(18,2) NULL DEFAULT NULL,
	PRIMARY KEY (`kindgun_code`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: UpdateTarifReason (adds reason after checking information_schema; reason is part of the entity key, so it is here)
CREATE TABLE IF NOT EXISTS `mgo_set_tarif` (
	`tipdoc` SMALLINT(6) NOT NULL,
	`dt1` DATE NOT NULL,
	`dt2` DATE NULL DEFAULT NULL,
	`pr_task` SMALLINT(6) NOT NULL,
	`doc_status` SMALLINT(6) NOT NULL,
	`r_sum` DECIMAL(18,2) NULL DEFAULT NULL,
	`reason` SMALLINT(6) NOT NULL DEFAULT '0',
	PRIMARY KEY (`tipdoc`, `dt1`, `pr_task`, `doc_status`, `reason`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: UpdateAddSettings (creates only if missing), UpdateMigrateProgramTypeToSetting and AddBackupSchedulerToSetting (insert rows), Update_Settings_Length (unchecked CHANGE PropertyName VARCHAR(300))
CREATE TABLE IF NOT EXISTS `mgo_settings` (
	`Id` INT(11) NOT NULL AUTO_INCREMENT,
	`PropertyName` VARCHAR(300) NOT NULL,
	`PropertyValue` LONGTEXT NULL,
	`Description` VARCHAR(300) NULL DEFAULT NULL,
	PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_shablons (filled by dic_shablons in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_shablons` (
	`namefile` VARCHAR(100) NOT NULL DEFAULT '',
	`tbname` VARCHAR(50) NULL DEFAULT NULL,
	`namedoc` VARCHAR(255) NULL DEFAULT NULL,
	`tipdoc` SMALLINT NULL DEFAULT NULL,
	`tipshablon` SMALLINT NULL DEFAULT NULL,
	`arc` BIT(1) NULL DEFAULT b'0',
	`pr_chop` BIT(1) NULL DEFAULT NULL,
	`pr_bellator` BIT(1) NULL DEFAULT NULL,
	`pr_license` BIT(1) NULL DEFAULT NULL,
	`pr_PoliceDepartment` BIT(1) NULL DEFAULT NULL,
	INDEX `Index_tbname` (`tbname`, `namefile`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: UpdateSlovPrLicense (adds pr_license only if missing), Update_mgo_kli_StopCd and Update_SecObj_StopCd (read nomsl, valsl, rdesc, arc); filled by dic_slov/dic_general in Update_Dictionaries
CREATE TABLE IF NOT EXISTS `mgo_slov` (
	`nomsl` SMALLINT NOT NULL,
	`valsl` SMALLINT NOT NULL,
	`rdesc` VARCHAR(255) NULL DEFAULT NULL,
	`rdescf` VARCHAR(500) NULL DEFAULT NULL,
	`grup` VARCHAR(50) NULL DEFAULT NULL,
	`rcode` SMALLINT NULL DEFAULT NULL,
	`arc` BIT(1) NULL DEFAULT b'0',
	`pr_chop` BIT(1) NULL DEFAULT NULL,
	`pr_bellator` BIT(1) NULL DEFAULT NULL,
	`pr_license` BIT(1) NULL DEFAULT NULL,
	`pr_PoliceDepartment` BIT(1) NULL DEFAULT NULL,
	`prim` VARCHAR(255) NULL DEFAULT NULL,
	PRIMARY KEY (`nomsl`, `valsl`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: AddToUvdOlrrCode (reads kodolrr, okrug); filled by dic_slovkodolrr in Update_Dictionaries
CREATE TABLE IF NOT EXISTS `mgo_slovkodolrr` (
	`kodolrr` VARCHAR(10) NOT NULL DEFAULT '',
	`kodregion` VARCHAR(5) NULL DEFAULT NULL,
	`namekrat` VARCHAR(255) NULL DEFAULT NULL,
	`namefull` VARCHAR(255) NULL DEFAULT NULL,
	`okrug` VARCHAR(255) NULL DEFAULT NULL,
	`ComissionCode` VARCHAR(10) NULL DEFAULT NULL,
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	INDEX `Index_kodolrr` (`kodolrr`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: UpdateAdresKodRegionFromSlov and UpdateUvdUlAdres (read kodregion, RegionFromAdres); filled by dic_slovkodregion in Update_Dictionaries
CREATE TABLE IF NOT EXISTS `mgo_slovkodregion` (
	`kodregion` VARCHAR(5) NOT NULL DEFAULT '',
	`nameregion` VARCHAR(255) NULL DEFAULT NULL,
	`NameRegionBellator` VARCHAR(255) NULL DEFAULT NULL,
	`RegionFromAdres` VARCHAR(40) NULL DEFAULT NULL,
	`CommissionPp` VARCHAR(255) NULL DEFAULT NULL,
	`kodokato` VARCHAR(20) NULL DEFAULT NULL,
	INDEX `Index_kodregion` (`kodregion`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_slovso (filled by dic_slovso in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_slovso` (
	`keyso` VARCHAR(20) NOT NULL DEFAULT '',
	`namefull` VARCHAR(255) NULL DEFAULT NULL,
	`namekrat` VARCHAR(255) NULL DEFAULT NULL,
	`adres` VARCHAR(255) NULL DEFAULT NULL,
	`telefon` VARCHAR(100) NULL DEFAULT NULL,
	`arc` BIT(1) NULL DEFAULT b'0',
	PRIMARY KEY (`keyso`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_slstrmom (filled by dic_streets in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_slstrmom` (
	`nom_ozom` INT NOT NULL DEFAULT '0',
	`mo_kod` VARCHAR(20) NOT NULL DEFAULT '',
	`chet` VARCHAR(255) NULL DEFAULT NULL,
	`nechet` VARCHAR(255) NULL DEFAULT NULL,
	INDEX `Index_nom_ozom` (`nom_ozom`, `mo_kod`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_slvnmo (filled by dic_slovpolicedep/dic_streets in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_slvnmo` (
	`kodnmo` VARCHAR(20) NOT NULL DEFAULT '',
	`rname` VARCHAR(255) NULL DEFAULT NULL,
	`name2` VARCHAR(255) NULL DEFAULT NULL,
	`na_cd_reg` VARCHAR(40) NULL DEFAULT NULL,
	`nach` VARCHAR(255) NULL DEFAULT NULL,
	`keyovd` VARCHAR(20) NULL DEFAULT NULL,
	INDEX `Index_kodnmo` (`kodnmo`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_streets (filled by dic_streets in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_streets` (
	`rname` VARCHAR(255) NOT NULL DEFAULT '',
	`nom_ozom` INT NULL DEFAULT NULL,
	INDEX `Index_rname` (`rname`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_tip_oh (filled by dic_general in Update_Dictionaries); MgoOhrObj exchange SQL joins na_cd_tip_oh = icode
CREATE TABLE IF NOT EXISTS `mgo_tip_oh` (
	`icode` CHAR(40) NOT NULL DEFAULT '',
	`icode_pre` CHAR(40) NULL DEFAULT NULL,
	`namekrat` VARCHAR(255) NULL DEFAULT NULL,
	`namefull` VARCHAR(500) NULL DEFAULT NULL,
	PRIMARY KEY (`icode`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_tiporg (filled by dic_general in Update_Dictionaries)
CREATE TABLE IF NOT EXISTS `mgo_tiporg` (
	`tiporg` SMALLINT NOT NULL,
	`kodkategorii` SMALLINT NOT NULL,
	PRIMARY KEY (`tiporg`, `kodkategorii`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_traces
CREATE TABLE IF NOT EXISTS `mgo_traces` (
	`TraceId` CHAR(36) NOT NULL,
	`NouNumerator` BIGINT(20) NOT NULL AUTO_INCREMENT,
	`ImportedNouNumerator` BIGINT(20) NULL DEFAULT NULL,
	`NouRegion` VARCHAR(500) NULL DEFAULT NULL,
	`NouCode` VARCHAR(500) NULL DEFAULT NULL,
	`NouPlaceId` VARCHAR(500) NULL DEFAULT NULL,
	`TraceDate` DATETIME NOT NULL,
	`TraceType` INT(11) NOT NULL,
	`Login` VARCHAR(100) NOT NULL,
	`ClientData` VARCHAR(500) NULL DEFAULT NULL,
	`Verified` BIT(1) NOT NULL DEFAULT b'0',
	`TestTime` TIME NULL DEFAULT NULL,
	PRIMARY KEY (`NouNumerator`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5, Update_mgo_uch_birthday, Update_Remove_Key, remove_empty_tm_20150122, AddDateStatus, AddPrimToUch, AddFioLoginToUch; not in tree: AddLoginStatusToUch, AddDateAddAndEditToUch, AddProgramTypeToUch (their columns are here, they must check before adding)
CREATE TABLE IF NOT EXISTS `mgo_uch` (
	`UidUch` CHAR(36) NOT NULL,
	`UidUl` CHAR(36) NOT NULL DEFAULT '',
	`ur_status` CHAR(1) NULL DEFAULT NULL,
	`rname` VARCHAR(255) NULL DEFAULT NULL,
	`inn` CHAR(12) NULL DEFAULT NULL,
	`pr_status` SMALLINT(6) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`stop_cd` SMALLINT(6) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`birthday` DATE NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`prim` VARCHAR(200) NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT(6) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	PRIMARY KEY (`UidUch`),
	INDEX `fk_uch_ul` (`UidUl`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: update_mgo_uid_1..5, Update_Remove_Key (skipped: no old int keys), Update_lickey_in_mgo_ul, Update_Priznak_to_mgo_ul, Update_mgo_ul_ogrn_date, Update_mgo_ul_keyovdlicens/mgo_ul_20150202 (add then drop keyovdlicens), Update_mgo_ul_prim, Update_index_mgo_ul_dateot, UpdateUl_LicDeloInBellator, mgo_ul_20150115 (adds AnotherDbUploadDateTime without a check), remove_empty_tm_20150122, mgo_ul_20150226 (adds IsSynced without a check), AddDateStatus, UpdateUlKpp, AddPrGbrToUl, AddToUlPrSpecSr, AddChopNumToUl (adds ChopNum without a check), SetChopNumInUl, AddToUlPrNoBaseKxo, ChangeDeloNumInUl, AddNomLicToUl, AddNomErulToUl, AddToUlPkrDateSrok, AddIndexProgTypeToUl, AddToUlUidUvdKxo + ChangeUidUvdKxoInUl (renames UidUvdKxo to OkrugRegionKxo without a check) + AddKodRegionToUl, AddFioLoginToUl, UpdateUvdUlAdres; left out on purpose: AnotherDbUploadDateTime, IsSynced, ChopNum, OkrugRegionKxo, KodRegion; not in tree: AddLoginStatusToUl, AddDateAddAndEditToUl, AddProgramTypeToUl, AddToUlLicDateSrok, AddToUlRxiDateSrok, AddToUlUchUrStatus, AddToUlIsRukPk, AddDateAndLoginDownloadToUl (their columns are here, they must check before adding)
CREATE TABLE IF NOT EXISTS `mgo_ul` (
	`UidUl` CHAR(36) NOT NULL,
	`UidUvd` CHAR(36) NOT NULL DEFAULT '',
	`namefull` VARCHAR(500) NULL DEFAULT NULL,
	`namekrat` VARCHAR(255) NULL DEFAULT NULL,
	`namefirm` VARCHAR(255) NULL DEFAULT NULL,
	`tiporg` SMALLINT(6) NULL DEFAULT NULL,
	`regwork` VARCHAR(255) NULL DEFAULT NULL,
	`inn` CHAR(12) NULL DEFAULT NULL,
	`ogrn` CHAR(15) NULL DEFAULT NULL,
	`ogrn_date` DATE NULL DEFAULT NULL,
	`okpo` CHAR(20) NULL DEFAULT NULL,
	`kpp` CHAR(20) NULL DEFAULT NULL,
	`imns` SMALLINT NULL DEFAULT NULL,
	`inspector` CHAR(20) NULL DEFAULT NULL,
	`pr_status` SMALLINT(6) NULL DEFAULT NULL,
	`dateot` DATE NULL DEFAULT NULL,
	`datedo` DATE NULL DEFAULT NULL,
	`delo_num` CHAR(30) NULL DEFAULT NULL,
	`delo_date` DATE NULL DEFAULT NULL,
	`pr_normap` CHAR(1) NULL DEFAULT NULL,
	`proruzh` BIT(1) NULL DEFAULT NULL,
	`pr_pultohr` BIT(1) NULL DEFAULT NULL,
	`pr_oop` BIT(1) NULL DEFAULT NULL,
	`pr_disl` BIT(1) NULL DEFAULT NULL,
	`lickey` LONGTEXT NULL DEFAULT '',
	`prim` CHAR(200) NULL DEFAULT NULL,
	`NachUidKli` CHAR(36) NULL DEFAULT NULL,
	`VoorUidKli` CHAR(36) NULL DEFAULT NULL,
	`UidUvdlicens` CHAR(36) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	`pr_lic` BIT(1) NULL DEFAULT NULL,
	`pr_rxi` BIT(1) NULL DEFAULT NULL,
	`LicDeloInBellator` CHAR(100) NULL DEFAULT NULL,
	`DateStatus` DATETIME NULL DEFAULT NULL,
	`PrGbr` BIT(1) NOT NULL DEFAULT b'0',
	`PrSpecSr` BIT(1) NOT NULL DEFAULT b'0',
	`PrNoBaseKxo` BIT(1) NOT NULL DEFAULT b'0',
	`LoginEdit` CHAR(20) NULL DEFAULT NULL,
	`prov_dt` DATE NULL DEFAULT NULL,
	`PkrDateSrok` DATE NULL DEFAULT NULL,
	`LicNum` CHAR(30) NULL DEFAULT NULL,
	`LicNumErul` VARCHAR(50) NULL DEFAULT NULL,
	`FioInspectorUl` VARCHAR(50) NULL DEFAULT NULL,
	`FioAddEdit` VARCHAR(50) NULL DEFAULT NULL,
	`FioStatus` VARCHAR(50) NULL DEFAULT NULL,
	`FioDownload` VARCHAR(50) NULL DEFAULT NULL,
	`LoginStatus` CHAR(20) NULL DEFAULT NULL,
	`DateAdd` DATETIME NULL DEFAULT NULL,
	`DateEdit` DATETIME NULL DEFAULT NULL,
	`ProgType` SMALLINT(6) NULL DEFAULT NULL,
	`LicDateSrok` DATE NULL DEFAULT NULL,
	`RxiDateSrok` DATE NULL DEFAULT NULL,
	`IsUchFl` BIT(1) NOT NULL DEFAULT b'0',
	`IsUchUl` BIT(1) NOT NULL DEFAULT b'0',
	`IsRukPk` BIT(1) NOT NULL DEFAULT b'0',
	`DateDownload` DATETIME NULL DEFAULT NULL,
	`LoginDownload` CHAR(20) NULL DEFAULT NULL,
	PRIMARY KEY (`UidUl`),
	INDEX `fk_ul_uvd` (`UidUvd`),
	INDEX `Index_dateot` (`dateot`),
	INDEX `Index_datedo` (`datedo`),
	INDEX `Index_ProgType` (`ProgType`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_TOU_to_mgo_uvd, Update_mgo_uvd_unload_ver, Update_mgo_uvd_prog_type, Update_mgo_uvd_prog_type_fix (reads pr_chop), Update_mgo_uid_1..5 and Update_Remove_Key (skipped: UidUvd present, no keyovd), remove_empty_tm_20150122 (needs tm), UpdateMigrateProgramTypeToSetting, AddToUvdComissionCode, AddToUvdOlrrCode, AddSyncDataToBellator (adds AnotherDbUploadDateTime/IsSynced without check after OlrrCode: left out here), ChangeUvdAnotherDbUploadDateTime, AddToResultsUidUvd, UpdateUvdUlAdres; not in tree: AddPrimToUvd (adds prim; must check existence)
CREATE TABLE IF NOT EXISTS `mgo_uvd` (
	`UidUvd` CHAR(36) NOT NULL DEFAULT '',
	`region` VARCHAR(10) NULL DEFAULT NULL,
	`name_ao` VARCHAR(255) NULL DEFAULT NULL,
	`name_uvd` VARCHAR(255) NULL DEFAULT NULL,
	`name_bellator` VARCHAR(255) NULL DEFAULT NULL,
	`dateload` DATE NULL DEFAULT NULL,
	`dateunload` DATE NULL DEFAULT NULL,
	`email_uvd` VARCHAR(100) NULL DEFAULT NULL,
	`email_parent` VARCHAR(100) NULL DEFAULT NULL,
	`prog_ver` VARCHAR(30) NULL DEFAULT NULL,
	`pr_cur` CHAR(1) NULL DEFAULT NULL,
	`na_cd_reg` VARCHAR(40) NULL DEFAULT NULL,
	`pr_chop` BIT(1) NULL DEFAULT b'0',
	`term_of_use` DATE NULL DEFAULT NULL,
	`unload_ver` CHAR(30) NULL DEFAULT NULL,
	`recalc_pp_ver` CHAR(30) NULL DEFAULT NULL,
	`prog_type` TINYINT UNSIGNED NULL DEFAULT NULL,
	`ComissionCode` CHAR(10) NULL DEFAULT NULL,
	`OlrrCode` CHAR(10) NULL DEFAULT NULL,
	`prim` VARCHAR(1000) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`UidUvd`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_uvd_regions (filled by dic_uvd_regions in Update_Dictionaries); columns as mapped by MgoUvdRegions.cs
CREATE TABLE IF NOT EXISTS `mgo_uvd_regions` (
	`UidUvd` CHAR(36) NOT NULL DEFAULT '',
	`region` VARCHAR(10) NULL DEFAULT NULL,
	`name_ao` VARCHAR(255) NULL DEFAULT NULL,
	`name_uvd` VARCHAR(255) NULL DEFAULT NULL,
	`name_bellator` VARCHAR(255) NULL DEFAULT NULL,
	`dateload` DATE NULL DEFAULT NULL,
	`dateunload` DATE NULL DEFAULT NULL,
	`email_uvd` VARCHAR(100) NULL DEFAULT NULL,
	`email_parent` VARCHAR(100) NULL DEFAULT NULL,
	`prog_ver` VARCHAR(30) NULL DEFAULT NULL,
	`pr_cur` CHAR(1) NULL DEFAULT NULL,
	`na_cd_reg` VARCHAR(40) NULL DEFAULT NULL,
	`term_of_use` DATE NULL DEFAULT NULL,
	`unload_ver` CHAR(30) NULL DEFAULT NULL,
	`recalc_pp_ver` CHAR(30) NULL DEFAULT NULL,
	`ComissionCode` CHAR(10) NULL DEFAULT NULL,
	`OlrrCode` CHAR(10) NULL DEFAULT NULL,
	`AnotherDbUploadDateTime` DATETIME NULL DEFAULT NULL,
	`IsSynced` BIT(1) NOT NULL DEFAULT b'0',
	`prim` VARCHAR(1000) NULL DEFAULT NULL,
	`LastRecalcFlagTimer` DATETIME NULL DEFAULT NULL,
	`LastRecalcSrokPpTimer` DATETIME NULL DEFAULT NULL,
	`LastRecalcFlagDate` DATETIME NULL DEFAULT NULL,
	`LastRecalcSrokPpDate` DATETIME NULL DEFAULT NULL,
	`LastRecalcFlagLogin` VARCHAR(20) NULL DEFAULT NULL,
	`LastRecalcSrokPpLogin` VARCHAR(20) NULL DEFAULT NULL,
	`IsRecalcFlag` BIT(1) NOT NULL DEFAULT b'0',
	`IsRecalcPp` BIT(1) NOT NULL DEFAULT b'0',
	`FioLastRecalcFlag` VARCHAR(145) NULL DEFAULT NULL,
	`FioLastRecalcSrokPp` VARCHAR(145) NULL DEFAULT NULL,
	`pr_chop` BIT(1) NULL DEFAULT b'0',
	`prog_type` TINYINT UNSIGNED NULL DEFAULT '0',
	PRIMARY KEY (`UidUvd`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: Update_WorkersWD, Update_admin (inserts uid,tip,login,password,f,i,arc,can_write_delete: other columns nullable or defaulted), Update_mgo_workers_can_read, Update_mgo_uid_1..5 and Update_Remove_Key (skipped), remove_empty_tm_20150122 (needs tm), AddToUvdTimeLastReadingNotice, AddToWorkersCanFull, UpdateWorkersUidUvd, AddFioLoginTo* (read f,i,o,login); not in tree: AddPrimToWorkers, AddToWorkersNoShowNewsVersion (must check existence)
CREATE TABLE IF NOT EXISTS `mgo_workers` (
	`uid` CHAR(36) NOT NULL DEFAULT '',
	`UidUvd` CHAR(36) NULL DEFAULT NULL,
	`tip` SMALLINT NULL DEFAULT NULL,
	`npp` SMALLINT NULL DEFAULT NULL,
	`dolg` VARCHAR(255) NULL DEFAULT NULL,
	`zvan` VARCHAR(100) NULL DEFAULT NULL,
	`f` VARCHAR(50) NULL DEFAULT NULL,
	`i` VARCHAR(50) NULL DEFAULT NULL,
	`o` VARCHAR(50) NULL DEFAULT NULL,
	`dolg_dp` VARCHAR(255) NULL DEFAULT NULL,
	`zvan_dp` VARCHAR(100) NULL DEFAULT NULL,
	`f_dp` VARCHAR(50) NULL DEFAULT NULL,
	`i_dp` VARCHAR(50) NULL DEFAULT NULL,
	`o_dp` VARCHAR(50) NULL DEFAULT NULL,
	`login` CHAR(20) NULL DEFAULT NULL,
	`password` VARCHAR(100) NULL DEFAULT NULL,
	`telefon` VARCHAR(100) NULL DEFAULT NULL,
	`arc` BIT(1) NULL DEFAULT b'0',
	`can_read` BIT(1) NOT NULL DEFAULT b'1',
	`can_write_delete` BIT(1) NOT NULL DEFAULT b'0',
	`can_full` BIT(1) NOT NULL DEFAULT b'0',
	`NoShowNewsVersion` BIT(1) NOT NULL DEFAULT b'0',
	`TimeLastReadingNotice` DATETIME NULL DEFAULT NULL,
	`prim` VARCHAR(1000) NULL DEFAULT NULL,
	`tm` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
	PRIMARY KEY (`uid`),
	UNIQUE INDEX `mgo_workers_key` (`login`, `UidUvd`),
	INDEX `fk_workers_uvd` (`UidUvd`)
) ENGINE=InnoDB DEFAULT CHARSET=cp1251;

-- checked: no DbUpdate names mgo_city_v. View (no CREATE VIEW exists in the tree); nothing tells its filter, so the plainest view: every mgo_region row, cd = rdesc + ' ' + rprefix (VARCHAR(111) = CHAR(100) + 1 + CHAR(10)); must come after mgo_region.sql
CREATE OR REPLACE VIEW `mgo_city_v` AS
	SELECT `na_cd`, CONCAT(TRIM(`rdesc`), ' ', TRIM(`rprefix`)) AS `cd`, `rdesc`
	FROM `mgo_region`;

-- checked: no DbUpdate names mgo_obl_v. View (no CREATE VIEW exists in the tree) over mgo_region: subjects of the federation, p_tip 2..6 as SelectAddressViewModel defines "domains"; must come after mgo_region.sql
CREATE OR REPLACE VIEW `mgo_obl_v` AS
	SELECT `na_cd`, `rdesc`
	FROM `mgo_region`
	WHERE `p_tip` IN (2, 3, 4, 5, 6);

-- checked: no DbUpdate names mgo_region_v. View (no CREATE VIEW exists in the tree): plainest form, all columns of mgo_region; must come after mgo_region.sql
CREATE OR REPLACE VIEW `mgo_region_v` AS
	SELECT `na_cd`, `na_cd_pre`, `na_cd_sort`, `dt1`, `dt2`, `rprefix`, `rdesc`, `rcenter`, `rcode`, `rzone`, `p_tip`, `rnote`, `obl_cd`
	FROM `mgo_region`;

-- checked: no DbUpdate names mgo_ron_v. View (no CREATE VIEW exists in the tree); nothing tells its filter, so the plainest view: every mgo_region row, cd = rdesc + ' ' + rprefix (VARCHAR(111) = CHAR(100) + 1 + CHAR(10)); must come after mgo_region.sql
CREATE OR REPLACE VIEW `mgo_ron_v` AS
	SELECT `na_cd`, CONCAT(TRIM(`rdesc`), ' ', TRIM(`rprefix`)) AS `cd`, `rdesc`
	FROM `mgo_region`;
