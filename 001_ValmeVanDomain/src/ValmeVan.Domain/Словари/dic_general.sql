-- Общие словари: категории организаций (mgo_tiporg), типы объектов охраны (mgo_tip_oh), сроки документов (mgo_docsrok), тарифы (mgo_set_tarif)
DELETE FROM `mgo_tiporg`;
INSERT INTO `mgo_tiporg` (`tiporg`, `kodkategorii`) VALUES
(107, 51),
(107, 52),
(107, 53),
(108, 51),
(115, 51),
(115, 52),
(115, 53),
(2, 51);

DELETE FROM `mgo_tip_oh`;
INSERT INTO `mgo_tip_oh` (`icode`, `icode_pre`, `namekrat`, `namefull`) VALUES
('01', NULL, 'Офис', 'Офисное помещение'),
('02', NULL, 'Склад', 'Складское помещение'),
('03', NULL, 'Магазин', 'Объект торговли');

DELETE FROM `mgo_docsrok`;
INSERT INTO `mgo_docsrok` (`tipdoc`, `pr_task`, `ryear`, `rmonth`, `rday`) VALUES
(8, 1, 5, 0, 0),
(8, 2, 5, 0, 0),
(15, 1, 5, 0, 0),
(15, 2, 5, 0, 0),
(10, 1, 5, 0, 0),
(11, 1, 1, 0, 0),
(217, 1, 1, 0, 0);

DELETE FROM `mgo_set_tarif`;
INSERT INTO `mgo_set_tarif` (`tipdoc`, `dt1`, `dt2`, `pr_task`, `doc_status`, `r_sum`, `reason`) VALUES
(16, '2020-01-01', NULL, 2, 1, 2000, 0),
(18, '2020-01-01', NULL, 2, 1, 2000, 0),
(19, '2020-01-01', NULL, 2, 1, 2000, 0),
(117, '2020-01-01', NULL, 2, 1, 2000, 0);
