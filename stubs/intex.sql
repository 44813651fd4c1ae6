-- Stand-in for the ERP's Oracle database (schema INTEX) that the report web service reads: only
-- the tables and columns that the document's SQL reads. Keys are zero-padded text, quantities are
-- numeric in the ERP's hundredths, text holds GB2312 bytes read as Latin-1 characters.
-- Load it as the role the report service's stand-in connects with.
DROP SCHEMA IF EXISTS intex CASCADE;
CREATE SCHEMA intex;
ALTER ROLE CURRENT_USER SET search_path = intex, public;
SET search_path = intex, public;

-- Oracle's TO_NUMBER(text), as the queries use it on zero-padded keys: '000042' gives 42.
CREATE FUNCTION intex.to_number(text) RETURNS numeric AS 'SELECT $1::numeric' LANGUAGE sql IMMUTABLE;

CREATE TABLE abpos (          -- order positions: weaving orders and warp orders
  abpmandant varchar(2) NOT NULL DEFAULT '00',
  abpaufkrs varchar(2) NOT NULL, abpauflfd varchar(6) NOT NULL, abpaufpos varchar(3) NOT NULL,
  abpaufart varchar(2) NOT NULL DEFAULT '',
  abpart varchar(20) NOT NULL DEFAULT '', abpvar varchar(3) NOT NULL DEFAULT '',
  abpfarbe varchar(10) NOT NULL DEFAULT '',
  abpsollmenge1 numeric NOT NULL DEFAULT 0,
  abpstartdat varchar(8) NOT NULL DEFAULT '', abpenddat varchar(8) NOT NULL DEFAULT '',
  abperlkz varchar(1) NOT NULL DEFAULT ''
);

CREATE TABLE abaufm (         -- warp orders (ABAAUF*) of a weaving order (ABAVKAUF*)
  abamandant varchar(2) NOT NULL DEFAULT '00',
  abaaufkrs varchar(2) NOT NULL, abaauflfd varchar(6) NOT NULL, abaaufpos varchar(3) NOT NULL,
  abaapos varchar(4) NOT NULL DEFAULT '',
  abavkaufkrs varchar(2) NOT NULL, abavkauflfd varchar(6) NOT NULL, abavkaufpos varchar(3) NOT NULL,
  abasanzstk numeric NOT NULL DEFAULT 0, abasstklg numeric NOT NULL DEFAULT 0
);

CREATE TABLE wastke (         -- fabric articles
  wakmandant varchar(2) NOT NULL DEFAULT '00',
  wakart varchar(20) NOT NULL, wakvar varchar(3) NOT NULL DEFAULT '', wakwcol varchar(10) NOT NULL DEFAULT '',
  wakeafaktr numeric NOT NULL
);

CREATE TABLE abfolge (        -- an order's production steps and their supplier
  abfmandant varchar(2) NOT NULL DEFAULT '00',
  abfaufkrs varchar(2) NOT NULL, abfauflfd varchar(6) NOT NULL, abfaufpos varchar(3) NOT NULL,
  abfliefnr varchar(8) NOT NULL, abfmanuelkz varchar(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE liefdat (        -- suppliers
  lsmandant varchar(2) NOT NULL DEFAULT '00',
  lsliefnr varchar(8) NOT NULL, lsname1 varchar(40) NOT NULL DEFAULT ''
);

CREATE TABLE gaauf (          -- yarn requirements of an order
  gamandant varchar(2) NOT NULL DEFAULT '00',
  gaaufkrs varchar(2) NOT NULL, gaauflfd varchar(6) NOT NULL, gaaufpos varchar(3) NOT NULL,
  gaart varchar(20) NOT NULL, gavar varchar(3) NOT NULL DEFAULT '', gafarbe varchar(10) NOT NULL DEFAULT '',
  gasa varchar(3) NOT NULL DEFAULT '', gadispokz varchar(1) NOT NULL DEFAULT '',
  gakg1 numeric NOT NULL DEFAULT 0, gakg3 numeric NOT NULL DEFAULT 0,
  gakg5 numeric NOT NULL DEFAULT 0, gakg6 numeric NOT NULL DEFAULT 0
);

CREATE TABLE gsdat (          -- yarn articles
  gsmandant varchar(2) NOT NULL DEFAULT '00',
  gsart varchar(20) NOT NULL, gsvar varchar(3) NOT NULL DEFAULT '',
  gsagarnnr varchar(20) NOT NULL DEFAULT '', gsgarnbez varchar(40) NOT NULL DEFAULT '',
  gshandlnr varchar(20) NOT NULL DEFAULT ''
);

CREATE TABLE gscolor (        -- yarn colours
  gscmandant varchar(2) NOT NULL DEFAULT '00',
  gscart varchar(20) NOT NULL, gscvar varchar(3) NOT NULL DEFAULT '', gscfarbe varchar(10) NOT NULL DEFAULT '',
  gscbez varchar(40) NOT NULL DEFAULT ''
);

CREATE TABLE zutei (          -- spare parts of an order's yarn
  zuaufkrs varchar(2) NOT NULL, zuauflfd varchar(6) NOT NULL, zuaufpos varchar(3) NOT NULL,
  zuart varchar(20) NOT NULL, zuvar varchar(3) NOT NULL DEFAULT '', zufarbe varchar(10) NOT NULL DEFAULT '',
  zusppart varchar(20) NOT NULL
);

CREATE TABLE txtind (         -- text lines: TXTIPIND the kind ('ABP' for an order position), TXTISIND its key
  txtipind varchar(3) NOT NULL, txtisind varchar(30) NOT NULL,
  txtipos numeric NOT NULL, txtitxt varchar(60) NOT NULL DEFAULT ''
);
