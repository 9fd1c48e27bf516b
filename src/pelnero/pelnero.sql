-- MariaDB schema of the pelnero database, as the [Column] attributes of src/pelnero/user.cs, you_figure_info.cs and you_things.cs say.
CREATE DATABASE IF NOT EXISTS pelnero;

CREATE TABLE IF NOT EXISTS pelnero.user (
  id int(11) NOT NULL AUTO_INCREMENT,
  figureId int(11) NOT NULL,
  PRIMARY KEY (id)
);

CREATE TABLE IF NOT EXISTS pelnero.you_figure_info (
  id int(11) NOT NULL AUTO_INCREMENT,
  userId int(11) NOT NULL,
  facInfo varchar(255) NOT NULL,
  things varchar(255) NOT NULL,
  ex1 varchar(255),
  ex2 varchar(255),
  isDel tinyint(4) NOT NULL,
  PRIMARY KEY (id)
);

CREATE TABLE IF NOT EXISTS pelnero.you_things (
  id int(11) NOT NULL AUTO_INCREMENT,
  thingsType varchar(255) NOT NULL,
  thingsName varchar(255) NOT NULL,
  thingsPreview varchar(255) NOT NULL,
  againstThingsInfo varchar(255),
  againstBodyInfo varchar(255),
  thingsSex int(11) NOT NULL,
  thingsVersion int(11) NOT NULL,
  thingsTitle varchar(255),
  ex2 varchar(255),
  thingsCount int(11) NOT NULL,
  isDel tinyint(4) NOT NULL,
  PRIMARY KEY (id)
);
