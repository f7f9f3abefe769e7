-- Словарь регионов (mgo_region)
DELETE FROM `mgo_region`;
INSERT INTO `mgo_region` (`na_cd`, `na_cd_pre`, `rprefix`, `rdesc`, `rcenter`, `rcode`, `rzone`, `rnote`, `p_tip`) VALUES
('643', '', NULL, 'Российская Федерация', 'Москва', '643', NULL, NULL, 1),
('77.000.000', '643', 'г.', 'Москва', 'Москва', '77', NULL, NULL, 2),
('78.000.000', '643', 'г.', 'Санкт-Петербург', 'Санкт-Петербург', '78', NULL, NULL, 2),
('50.000.000', '643', 'обл.', 'Московская', 'Красногорск', '50', NULL, NULL, 3);
