-- Словари отделов полиции: наименования (mgo_slvnmo) и закрепление улиц (mgo_slstrmom)
DELETE FROM `mgo_slvnmo`;
INSERT INTO `mgo_slvnmo` (`kodnmo`, `rname`, `name2`, `na_cd_reg`, `nach`, `keyovd`) VALUES
('001', 'ОМВД по району Тверской', 'ОМВД России по району Тверской г. Москвы', '77.000.000', NULL, NULL),
('002', 'ОМВД по району Арбат', 'ОМВД России по району Арбат г. Москвы', '77.000.000', NULL, NULL),
('003', 'УМВД по Центральному району', 'УМВД России по Центральному району г. Санкт-Петербурга', '78.000.000', NULL, NULL);

DELETE FROM `mgo_slstrmom`;
INSERT INTO `mgo_slstrmom` (`mo_kod`, `chet`, `nechet`, `nom_ozom`) VALUES
('001', 'все', 'все', 1),
('002', 'все', 'все', 2),
('003', 'все', 'все', 3);
