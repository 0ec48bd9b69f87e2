-- Stand-in for the distribution platform's table: each module's file and MD5 by software.
CREATE DATABASE IF NOT EXISTS bellalin;
CREATE TABLE IF NOT EXISTS bellalin.software_versao_arquivo (
  cod_software VARCHAR(20) NOT NULL,
  modulo VARCHAR(30) NOT NULL,
  arquivo VARCHAR(255) NOT NULL,
  arquivo_md5 VARCHAR(32) NOT NULL,
  database_versao VARCHAR(20) NOT NULL DEFAULT '',
  versao VARCHAR(20) NOT NULL DEFAULT '',
  build VARCHAR(20) NOT NULL DEFAULT '',
  PRIMARY KEY (cod_software, modulo)
);
