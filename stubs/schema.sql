-- Stand-in schema of the analytics database, for PostgreSQL: the tables and columns that the
-- library's scripts use, SQL Server's uniqueidentifier type, Oracle's one-row table dual, and the
-- little of SQL Server's catalogue (sys.*) that the visit language issue reads to find its index.
CREATE DOMAIN uniqueidentifier AS uuid;

CREATE TABLE Visitors (
  VisitorId uniqueidentifier NOT NULL PRIMARY KEY,
  VisitCount int
);

CREATE TABLE Visits (
  VisitId uniqueidentifier NOT NULL PRIMARY KEY,
  VisitorId uniqueidentifier,
  VisitIndex int,
  PageCount int,
  StartDateTime timestamp,
  Language varchar(50)
);

CREATE TABLE Pages (
  PageId uniqueidentifier NOT NULL PRIMARY KEY,
  VisitId uniqueidentifier,
  VisitorId uniqueidentifier,
  ItemId uniqueidentifier,
  Language varchar(50),
  Url varchar(1000),
  PageIndex int,
  DateTime timestamp,
  Duration int
);

CREATE TABLE PageEvents (
  PageEventId uniqueidentifier NOT NULL PRIMARY KEY,
  PageId uniqueidentifier,
  VisitId uniqueidentifier,
  VisitorId uniqueidentifier,
  DateTime timestamp
);

CREATE TABLE Items (
  ItemId uniqueidentifier NOT NULL PRIMARY KEY,
  Url varchar(1000)
);

CREATE INDEX IDX_Language ON Visits (Language);

CREATE VIEW dual AS SELECT 'X' AS dummy;

CREATE SCHEMA sys;

CREATE VIEW sys.tables AS
  SELECT c.oid AS object_id, c.relname AS name
  FROM pg_class c
  WHERE c.relkind = 'r' AND c.relnamespace = 'public'::regnamespace;

CREATE VIEW sys.columns AS
  SELECT a.attrelid AS object_id, a.attnum AS column_id, a.attname AS name
  FROM pg_attribute a
  WHERE a.attnum > 0 AND NOT a.attisdropped;

CREATE VIEW sys.indexes AS
  SELECT i.indrelid AS object_id, i.indexrelid AS index_id, c.relname AS name
  FROM pg_index i JOIN pg_class c ON c.oid = i.indexrelid;

CREATE VIEW sys.index_columns AS
  SELECT i.indrelid AS object_id, i.indexrelid AS index_id, k.column_id, k.key_ordinal
  FROM pg_index i
  CROSS JOIN LATERAL unnest(i.indkey::int2[]) WITH ORDINALITY AS k (column_id, key_ordinal);
