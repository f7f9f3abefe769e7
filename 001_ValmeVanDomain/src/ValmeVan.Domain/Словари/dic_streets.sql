-- Словарь улиц (mgo_streets); nom_ozom связывает улицу с отделом полиции (mgo_slstrmom)
DELETE FROM `mgo_streets`;
INSERT INTO `mgo_streets` (`rname`, `nom_ozom`) VALUES
('Тверская ул.', 1),
('Арбат ул.', 2),
('Невский пр.', 3);
