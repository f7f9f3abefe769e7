-- Словари оружия: коды оружия, модели, калибры
DELETE FROM `mgo_gun_code`;
INSERT INTO `mgo_gun_code` (`code_gun`, `model_gun_code`, `model_title`, `parent`, `kindgun_code`) VALUES
(1, 'ИЖ-71', 'Пистолет служебный ИЖ-71', NULL, 1),
(2, 'МР-471', 'Револьвер служебный МР-471', NULL, 2),
(3, 'Сайга-410К', 'Карабин гладкоствольный Сайга-410К', NULL, 3),
(4, 'ИЖ-27', 'Ружье гладкоствольное ИЖ-27', NULL, 4);

DELETE FROM `mgo_gun_model`;
INSERT INTO `mgo_gun_model` (`code`) VALUES
('ИЖ-71'),
('МР-471'),
('Сайга-410К'),
('ИЖ-27');

DELETE FROM `mgo_gun_calibr`;
INSERT INTO `mgo_gun_calibr` (`rnumber`, `code`, `sinonim`, `rtype`) VALUES
(1, '9 мм', '9x17', 'П'),
(2, '9,3 мм', '9,3x17', 'П'),
(3, '410', '410x76', 'Г'),
(4, '12', '12x70', 'Г');
