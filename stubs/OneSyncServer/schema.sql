-- Stand-in for the head office "One" sync server (stubs/OneSyncServer): the schema of its own
-- SQLite database. OneSyncServer runs it on a new database file, then seed.sql.
--
-- 1. The sync system tables of the publisher: SysSyncData (the change log that the publication's
--    selects read), SysSyncSub and SysSyncSubState (the devices subscribed and the last change each
--    one received), SysSyncConflict (rows refused while taking an upload), SyncQueue (what came from
--    the devices, stamped when committed), FineTurno (the work shifts the devices closed).
-- 2. The tables that 009's publication publishes, with the columns their SqlSchema and
--    GetPublishedColumns give; FilesTes also holds Path, the folder of the article files, which only
--    the publisher reads (FilesUnitsCommand). A new row gets a Guid of its own.
-- 3. Change tracking: for each published table an insert, update and delete trigger writing
--    SysSyncData. The update and delete rows carry in Data the values the row had before, one
--    element per filter column of the table's select, in invariant format (<row><VisMob>1</VisMob></row>),
--    so that the publisher can tell a row entering or leaving a device's partition. An update
--    raises VerRec by one unless the statement raised it already (a device's change does).

CREATE TABLE [SysSyncData](
	[Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	[PubId] smallint NOT NULL,
	[Tabella] varchar(50) NOT NULL COLLATE NOCASE,
	[GuidRec] uniqueidentifier NOT NULL COLLATE NOCASE,
	[VerRec] bigint NULL,
	[PrecVerRec] bigint NULL,
	[DataIns] datetime NOT NULL,
	[Oper] tinyint NOT NULL,
	[Transact] bigint NULL,
	[Data] text NULL
);
CREATE INDEX [IX_SysSyncData_Tabella] ON [SysSyncData] ([PubId], [Tabella], [Id]);

CREATE TABLE [SysSyncSub](
	[PartId] varchar(32) NOT NULL PRIMARY KEY COLLATE NOCASE,
	[Guid] uniqueidentifier NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[PubId] smallint NULL,
	[DataScad] datetime NULL,
	[UserAgent] varchar(255) NULL COLLATE NOCASE,
	[DataPartId] varchar(20) NULL COLLATE NOCASE
);

CREATE TABLE [SysSyncSubState](
	[PartId] varchar(32) NOT NULL COLLATE NOCASE,
	[Tabella] varchar(50) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[UltSyncDataId] bigint NULL,
	[UltDataSync] datetime NULL,
CONSTRAINT PK_SysSyncSubState PRIMARY KEY(
		[PartId],
		[Tabella]
)
);

CREATE TABLE [SysSyncConflict](
	[Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	[SessionId] varchar(50) NOT NULL COLLATE NOCASE,
	[SyncDataId] bigint NOT NULL,
	[PartId] varchar(32) NULL COLLATE NOCASE,
	[Tabella] varchar(50) NULL COLLATE NOCASE,
	[DataIns] datetime NULL,
	[ErrCod] int NULL,
	[ErrMes] varchar(255) NULL COLLATE NOCASE,
	[Dati] text NULL
);

CREATE TABLE [SyncQueue](
	[Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	[DbUidIns] varchar(50) NOT NULL COLLATE NOCASE,
	[Tabella] varchar(50) NOT NULL COLLATE NOCASE,
	[GuidRec] uniqueidentifier NOT NULL COLLATE NOCASE,
	[Oper] tinyint NOT NULL,
	[DataIns] datetime NOT NULL,
	[Transact] datetime NULL
);

CREATE TABLE [FineTurno](
	[Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	[Az] smallint NOT NULL,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[PartId] varchar(32) NULL COLLATE NOCASE,
	[OraPalmare] datetime NULL,
	[DataIns] datetime NOT NULL,
	[Printer] varchar(100) NULL COLLATE NOCASE,
	[ReportParameters] text NULL
);

CREATE TABLE [Opzioni](
	[Id] bigint NOT NULL PRIMARY KEY,
	[Guid] uniqueidentifier NOT NULL DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Fam] varchar(3) NULL COLLATE NOCASE,
	[Nome] varchar(200) NULL COLLATE NOCASE,
	[Area] varchar(20) NULL COLLATE NOCASE,
	[Azienda] smallint NULL,
	[Dispositivo] varchar(50) NULL COLLATE NOCASE,
	[Username] varchar(20) NULL COLLATE NOCASE,
	[Ambito] varchar(200) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Val] varchar(4000) NULL COLLATE NOCASE
);

CREATE TABLE [EventLog](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[NrEvento] bigint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DataOra] datetime NULL,
	[Prov] varchar(3) NULL COLLATE NOCASE,
	[Classe] varchar(10) NULL COLLATE NOCASE,
	[Categoria] varchar(20) NULL COLLATE NOCASE,
	[Vers] tinyint NULL,
	[Messaggio] varchar(50) NULL COLLATE NOCASE,
	[Dettaglio] text NULL COLLATE NOCASE,
	[Dati] text NULL COLLATE NOCASE,
	[PartId] varchar(32) NULL COLLATE NOCASE,
	[SyncDis] bit NULL,
CONSTRAINT PK_EventLog PRIMARY KEY(
		[Az],
		[Cod],
		[NrEvento]
)
);

CREATE TABLE [MobRep](
	[Az] smallint NOT NULL,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Layout] text NULL COLLATE NOCASE,
CONSTRAINT PK_MobRep PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [Azioni](
	[Az] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[Prio] tinyint NULL,
	[Com] varchar(10) NULL COLLATE NOCASE,
	[Param] text NULL COLLATE NOCASE,
CONSTRAINT PK_Azioni PRIMARY KEY(
		[Az],
		[Guid]
)
);

CREATE TABLE [TbAgenti](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[UserName] varchar(50) NULL COLLATE NOCASE,
	[Password] varchar(100) NULL COLLATE NOCASE,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[PropCodCatal] varchar(5) NULL COLLATE NOCASE,
	[PrivPag] tinyint NULL,
	[PrivPorto] tinyint NULL,
	[PrivVett] tinyint NULL,
	[PrivDest] tinyint NULL,
	[PrivAge] tinyint NULL,
	[PrivList] tinyint NULL,
	[PrivSped] tinyint NULL,
	[PrivCauTra] tinyint NULL,
	[PrivPrz] tinyint NULL,
	[PrivSco] tinyint NULL,
	[PrivIva] tinyint NULL,
	[PrivCauMag] tinyint NULL,
	[PrivMag] tinyint NULL,
	[PrivOmag] tinyint NULL,
	[PrivGeAnagra] tinyint NULL,
	[PrivGeArticoli] tinyint NULL,
	[PrivGeSca] tinyint NULL,
	[PrivDoc] tinyint NULL,
	[CodMag] int NULL,
	[GiorniDoc] smallint NULL,
	[CodClsArt] varchar(100) NULL COLLATE NOCASE,
	[CodClsDocPro] varchar(100) NULL COLLATE NOCASE,
	[PrivTipiDoc] varchar(100) NULL COLLATE NOCASE,
CONSTRAINT PK_TbAgenti PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbAgentiRel](
	[Az] smallint NOT NULL,
	[CodPadre] varchar(5) NOT NULL COLLATE NOCASE,
	[CodFiglio] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_TbAgentiRel PRIMARY KEY(
		[Az],
		[CodPadre],
		[CodFiglio]
)
);

CREATE TABLE [TbAziende](
	[Cod] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[PercMar] decimal(8, 4) NULL,
CONSTRAINT PK_TbAziende PRIMARY KEY(
		[Cod]
)
);

CREATE TABLE [TbCauMag](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DesSint] varchar(15) NULL COLLATE NOCASE,
	[Esis] varchar(1) NULL COLLATE NOCASE,
	[EsisIni] bit NULL,
	[Inv] bit NULL,
	[VisMob] bit NULL,
	[CodCauContr] varchar(5) NULL COLLATE NOCASE,
	[CodMagContr] int NULL,
	[ValResoCli] varchar(1) NULL COLLATE NOCASE,
CONSTRAINT PK_TbCauMag PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbCauTra](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[VisMob] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_TbCauTra PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbDocPro](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodMagContr] int NULL,
	[CodExt] varchar(5) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[CodClsDocPro] varchar(5) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[StamPrz] bit NULL,
	[StamTot] bit NULL,
	[StamSitCF] bit NULL,
CONSTRAINT PK_TbDocPro PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbDocTipo](
	[Az] smallint NOT NULL,
	[Cod] varchar(4) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DesSint] varchar(15) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[CodNume] varchar(3) NULL COLLATE NOCASE,
	[IdIcona] tinyint NULL,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodMagContr] int NULL,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[FlgInvio] tinyint NULL,
	[InvEmAge] bit NULL,
	[NrCopie] tinyint NULL,
	[CodDocPro] varchar(5) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
CONSTRAINT PK_TbDocTipo PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbGCons](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_TbGCons PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbGMerc](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
CONSTRAINT PK_TbGMerc PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbIva](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Aliq] decimal(8, 4) NULL,
CONSTRAINT PK_TbIva PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbListini](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] varchar(1) NULL COLLATE NOCASE,
	[Ivato] bit NULL,
	[Def] bit NULL,
	[VisMob] bit NULL,
CONSTRAINT PK_TbListini PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbMag](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Targa] varchar(10) NULL COLLATE NOCASE,
	[TVUltChius] datetime NULL,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[CicloXE] int NULL,
	[Disp] bit NULL,
	[VisMob] bit NULL,
CONSTRAINT PK_TbMag PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbNote](
	[Az] smallint NOT NULL,
	[Tipo] tinyint NOT NULL,
	[Cod] int NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nota] text NULL COLLATE NOCASE,
	[CodTipoDoc] varchar(2) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
CONSTRAINT PK_TbNote PRIMARY KEY(
		[Az],
		[Tipo],
		[Cod],
		[CodAge]
)
);

CREATE TABLE [TbNum](
	[Az] smallint NOT NULL,
	[Tipo] varchar(2) NOT NULL COLLATE NOCASE,
	[Cod1] varchar(20) NOT NULL COLLATE NOCASE,
	[Cod2] varchar(2) NOT NULL COLLATE NOCASE,
	[Cod3] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nr] int NULL,
	[Data] datetime NULL,
CONSTRAINT PK_TbNumMisc PRIMARY KEY(
		[Az],
		[Tipo],
		[Cod1],
		[Cod2],
		[Cod3]
)
);

CREATE TABLE [TbNume](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nr] int NULL,
	[Data] datetime NULL,
CONSTRAINT PK_TbNume PRIMARY KEY(
		[Az],
		[Cod],
		[Anno],
		[Serie]
)
);

CREATE TABLE [TbPaga](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Sco] decimal(8, 4) NULL,
	[VisMob] bit NULL,
CONSTRAINT PK_TbPaga PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbPorto](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_TbPorto PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbRaggr](
	[Az] smallint NOT NULL,
	[Tipo] tinyint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
	[CodCol] varchar(5) NULL COLLATE NOCASE,
	[Ord] int NULL,
CONSTRAINT PK_TbRaggr PRIMARY KEY(
		[Az],
		[Tipo],
		[Cod]
)
);

CREATE TABLE [TbSGMerc](
	[Az] smallint NOT NULL,
	[CodGru] varchar(5) NOT NULL COLLATE NOCASE,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
CONSTRAINT PK_TbSGMerc PRIMARY KEY(
		[Az],
		[CodGru],
		[Cod]
)
);

CREATE TABLE [TbStrBar](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Sep] varchar(1) NULL COLLATE NOCASE,
	[Defin] varchar(50) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodDocTipo] varchar(4) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
CONSTRAINT PK_TbStrBar PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbVett](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
CONSTRAINT PK_TbVett PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [TbClsAna](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_TbClsAna PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [Budget](
	[Az] smallint NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DaData] datetime NULL,
	[AData] datetime NULL,
	[Budget] decimal(18, 2) NULL,
	[Residuo] decimal(18, 2) NULL,
CONSTRAINT PK_Budget PRIMARY KEY(
	[Az],
	[CodAge],
	[Cod]
)
);

CREATE TABLE [Anag](
	[Az] smallint NOT NULL,
	[Tipo] varchar(1) NOT NULL COLLATE NOCASE,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Ind] varchar(100) NULL COLLATE NOCASE,
	[Cap] varchar(10) NULL COLLATE NOCASE,
	[Citta] varchar(50) NULL COLLATE NOCASE,
	[Prov] varchar(2) NULL COLLATE NOCASE,
	[SiglaRic] varchar(50) NULL COLLATE NOCASE,
	[CodFis] varchar(20) NULL COLLATE NOCASE,
	[ParIva] varchar(20) NULL COLLATE NOCASE,
	[Abi] int NULL,
	[Cab] int NULL,
	[MobAbiDes] varchar(50) NULL COLLATE NOCASE,
	[MobCabDes] varchar(50) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[CodPorto] varchar(5) NULL COLLATE NOCASE,
	[CodVett] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[CodSped] tinyint NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodClsSco] varchar(5) NULL COLLATE NOCASE,
	[CodClsAna] varchar(5) NULL COLLATE NOCASE,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[Tel] varchar(30) NULL COLLATE NOCASE,
	[Fax] varchar(30) NULL COLLATE NOCASE,
	[Cel] varchar(30) NULL COLLATE NOCASE,
	[Contatto] varchar(50) NULL COLLATE NOCASE,
	[Email] varchar(100) NULL COLLATE NOCASE,
	[AnaCodGrp] int NULL,
	[AnaCodCes] int NULL,
	[AnaTipoFat] varchar(1) NULL COLLATE NOCASE,
	[AnaCodFat] int NULL,
	[Rifat] bit NULL,
	[Ces] bit NULL,
	[GiornoCons] tinyint NULL,
	[StaRap] varchar(1) NULL COLLATE NOCASE,
	[TipoBlocco] varchar(1) NULL COLLATE NOCASE,
	[CodDocTipo] varchar(4) NULL COLLATE NOCASE,
	[CodDocPro] varchar(5) NULL COLLATE NOCASE,
	[PercValReso] decimal(8, 4) NULL,
	[TipoUm] tinyint NULL,
	[Note] text NULL COLLATE NOCASE,
CONSTRAINT PK_Anag PRIMARY KEY(
		[Az],
		[Tipo],
		[Cod]
)
);

CREATE TABLE [AnagAbb](
	[Az] smallint NOT NULL,
	[AnaCod1] int NOT NULL,
	[AnaCod2] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,  
	[CodExtTras] varchar(10) NULL COLLATE NOCASE,
	[TipoVend1] tinyint NULL,
	[TipoVend2] tinyint NULL,
	[CodList] varchar(3) NULL COLLATE NOCASE,
CONSTRAINT PK_AnagAbb PRIMARY KEY(
		[Az],
		[AnaCod1],
		[AnaCod2]
)
);

CREATE TABLE [AnagDest](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Ind] varchar(100) NULL COLLATE NOCASE,
	[Cap] varchar(10) NULL COLLATE NOCASE,
	[Citta] varchar(50) NULL COLLATE NOCASE,
	[Prov] varchar(2) NULL COLLATE NOCASE,
	[SiglaRic] varchar(50) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[AnaTipoCol] varchar(1) NULL COLLATE NOCASE,
	[AnaCodCol] int NULL,
	[PercValReso] decimal(8, 4) NULL,
CONSTRAINT PK_AnagDest PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[Cod]
)
);

CREATE TABLE [AnagGCons](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[Cod1] tinyint NOT NULL,
	[Cod2] tinyint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodGCons] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_AnagGCons PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[CodDest],
		[Cod1],
		[Cod2]
)
);

CREATE TABLE [Calend](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RecurLun] datetime NULL,
	[RecurMar] datetime NULL,
	[RecurMer] datetime NULL,
	[RecurGio] datetime NULL,
	[RecurVen] datetime NULL,
	[RecurSab] datetime NULL,
	[RecurDom] datetime NULL,
	[RecurOraInizio] datetime NULL,
	[RecurOraFine] datetime NULL,
CONSTRAINT PK_Calend PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[CodDest],
		[CodAge]
)
);

CREATE TABLE [Scaden](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Num] int NOT NULL,
	[Rata] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[DataFat] datetime NULL,
	[TotFat] decimal(18, 2) NULL,
	[DataScad] datetime NULL,
	[Imp] decimal(18, 2) NULL,
	[Saldo] varchar(1) NULL COLLATE NOCASE,
	[Ins] bit NULL,
	[Aut] bit NULL,
	[SyncDis] bit NULL,
CONSTRAINT PK_Scaden PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[Anno],
		[Serie],
		[Num],
		[Rata]
)
);

CREATE TABLE [ScadenAge](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Num] int NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RigaExt] int NULL,
CONSTRAINT PK_ScadenAge PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[Anno],
		[Serie],
		[Num],
		[CodAge]
)
);

CREATE TABLE [ScadenPag](
	[Az] smallint NOT NULL,
	[Anno] smallint NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodDest] varchar(10) NULL COLLATE NOCASE,
	[Segno] varchar(1) NULL COLLATE NOCASE,
	[DataPag] datetime NULL,
	[ImpPag] decimal(18, 2) NULL,
	[ImpAbb] decimal(18, 2) NULL,
	[Saldo] varchar(1) NULL COLLATE NOCASE,
	[PagDaCont] varchar(1) NULL COLLATE NOCASE,
	[ScaAnno] smallint NULL,
	[ScaSerie] varchar(2) NULL COLLATE NOCASE,
	[ScaNum] int NULL,
	[ScaRata] smallint NULL,
	[SyncDis] bit NULL,
CONSTRAINT PK_ScadenPag PRIMARY KEY(
		[Az],
		[Anno],
		[CodAge],
		[Nr],
		[Riga]
)
);

CREATE TABLE [Articoli](
	[Az] smallint NOT NULL,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DesAna] varchar(150) NULL COLLATE NOCASE,
	[DesEcr] varchar(15) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[CodUmVen] varchar(3) NULL COLLATE NOCASE,
	[CodUmAcq] varchar(3) NULL COLLATE NOCASE,
	[CodUmPrzVen] varchar(3) NULL COLLATE NOCASE,
	[CodUmPrzAcq] varchar(3) NULL COLLATE NOCASE,
	[QtaConf] decimal(18, 6) NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodGMerc] varchar(5) NULL COLLATE NOCASE,
	[CodSGMerc] varchar(5) NULL COLLATE NOCASE,
	[CodRagr1] varchar(5) NULL COLLATE NOCASE,
	[CodRagr2] varchar(5) NULL COLLATE NOCASE,
	[CodRagr3] varchar(5) NULL COLLATE NOCASE,
	[CodRagr4] varchar(5) NULL COLLATE NOCASE,
	[CodRagr5] varchar(5) NULL COLLATE NOCASE,
	[CodClsSco] varchar(5) NULL COLLATE NOCASE,
	[CodClsProv] varchar(5) NULL COLLATE NOCASE,
	[CodClsRic] varchar(5) NULL COLLATE NOCASE,
	[Ubic1] varchar(20) NULL COLLATE NOCASE,
	[Ubic2] varchar(5) NULL COLLATE NOCASE,
	[Ubic3] varchar(5) NULL COLLATE NOCASE,
	[Esaur] bit NULL,
	[GesLotti] bit NULL,
	[GesKit] tinyint NULL,
	[GesMatr] tinyint NULL,
	[QtaScoMin] decimal(18, 6) NULL,
	[CodAlt] varchar(50) NULL COLLATE NOCASE,
	[CodCls] varchar(5) NULL COLLATE NOCASE,
	[QtaMinOrd] decimal(18, 6) NULL,
	[DepAli] varchar(1) NULL COLLATE NOCASE,
	[VisMob] bit NULL,
CONSTRAINT PK_Articoli PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [ArticoliCliFor](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArtCF] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_ArticoliCliFor PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[CodArt]
)
);

CREATE TABLE [ArticoliFreq](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
CONSTRAINT PK_ArticoliFreq PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[CodDest],
		[CodArt]
)
);

CREATE TABLE [ArticoliKit](
	[Az] smallint NOT NULL,
	[CodPadre] varchar(20) NOT NULL COLLATE NOCASE,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodFiglio] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodExt] varchar(10) NULL COLLATE NOCASE,
CONSTRAINT PK_ArticoliKit PRIMARY KEY(
		[Az],
		[CodPadre],
		[Riga]
)
);

CREATE TABLE [ArticoliLotti](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DataPrep] datetime NULL,
	[DataScad] datetime NULL,
	[CodAlt] varchar(20) NULL COLLATE NOCASE,
	[SyncDis] bit NULL,
CONSTRAINT PK_ArticoliLotti PRIMARY KEY(
		[Az],
		[CodArt],
		[Cod]
)
);

CREATE TABLE [ArticoliRiass](
	[Az] smallint NOT NULL,
	[AnaCodGrp] int NOT NULL,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[CodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[CodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[AnaCodCes] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Escl] bit NULL,
CONSTRAINT PK_ArticoliRiass PRIMARY KEY(
		[Az],
		[AnaCodGrp],
		[AnaCod],
		[CodDest],
		[CodArt],
		[CodGMerc],
		[CodSGMerc],
		[AnaCodCes]
)
);

CREATE TABLE [ArticoliUm](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[CodUm] varchar(3) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Conv] varchar(80) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Ven] bit NULL,
CONSTRAINT PK_ArticoliUm PRIMARY KEY(
		[Az],
		[CodArt],
		[CodUm]
)
);

CREATE TABLE [Matricole](
	[Az] smallint NOT NULL,
	[CodMatr] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[UltAnaTipo] varchar(1) NULL COLLATE NOCASE,
	[UltAnaCod] int NULL,
	[RifDocTipo] varchar(4) NULL COLLATE NOCASE,
	[RifDocAnno] smallint NULL,
	[RifDocSerie] varchar(2) NULL COLLATE NOCASE,
	[RifDocNum] int NULL,
	[RifDocRiga] int NULL,
	[RifDocData] datetime NULL,
CONSTRAINT PK_Matricole PRIMARY KEY(
		[Az],
		[CodMatr]
)
);

CREATE TABLE [CatalTes](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DaData] datetime NULL,
	[AData] datetime NULL,
CONSTRAINT PK_CatalTes PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [CatalRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Pag] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
CONSTRAINT PK_CatalRig PRIMARY KEY(
		[Az],
		[Cod],
		[Pag],
		[CodArt]
)
);

CREATE TABLE [Barcode](
	[Az] smallint NOT NULL,
	[Code] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_Barcode PRIMARY KEY(
		[Az],
		[Code]
)
);

CREATE TABLE [Listini](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[CodUm] varchar(3) NOT NULL COLLATE NOCASE,
	[CodClsAna] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsArt] varchar(5) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Prz] decimal(18, 6) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
	[Netto] bit NULL,
CONSTRAINT PK_Listini PRIMARY KEY(
		[Az],
		[CodArt],
		[AnaTipo],
		[AnaCod],
		[Cod],
		[CodUm],
		[CodClsAna],
		[CodClsArt],
		[DaData],
		[AData],
		[AQta]
)
);

CREATE TABLE [ListiniGrp](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[DaCodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[DaCodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Prz] decimal(18, 6) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_ListiniGrp PRIMARY KEY(
		[Az],
		[Cod],
		[DaData],
		[AData],
		[AQta],
		[DaCodGMerc],
		[ACodGMerc],
		[DaCodSGMerc],
		[ACodSGMerc]
)
);

CREATE TABLE [Sconti](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[CodPromo] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsAna] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsArt] varchar(5) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
CONSTRAINT PK_Sconti PRIMARY KEY(
		[Az],
		[CodArt],
		[AnaTipo],
		[AnaCod],
		[Cod],
		[CodPromo],
		[CodClsAna],
		[CodClsArt],
		[DaData],
		[AData],
		[AQta]
)
);

CREATE TABLE [ScontiGrp](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[DaCodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[DaCodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_ScontiGrp PRIMARY KEY(
		[Az],
		[Cod],
		[DaData],
		[AData],
		[AQta],
		[DaCodGMerc],
		[ACodGMerc],
		[DaCodSGMerc],
		[ACodSGMerc]
)
);

CREATE TABLE [Provv](
	[Az] smallint NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodClsAna] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsArt] varchar(5) NOT NULL COLLATE NOCASE,
	[CodPromo] varchar(5) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Perc] decimal(8, 4) NULL,
	[Valore] decimal(18, 6) NULL,
CONSTRAINT PK_Provv PRIMARY KEY(
		[Az],
		[CodAge],
		[CodArt],
		[AnaTipo],
		[AnaCod],
		[CodClsAna],
		[CodClsArt],
		[CodPromo],
		[DaData],
		[AData]
)
);

CREATE TABLE [PromoTes](
	[Az] smallint NOT NULL,
	[Cod] varchar(50) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(150) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[DaData] datetime NULL,
	[AData] datetime NULL,
	[VisMob] bit NULL,
	[Note] text NULL COLLATE NOCASE,
CONSTRAINT PK_PromoTes PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [PromoRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(50) NOT NULL COLLATE NOCASE,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(50) NOT NULL COLLATE NOCASE,
	[QtaMag] decimal(18, 6) NULL,
	[Prz] decimal(18, 6) NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[TipoOmag] tinyint NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[DaData] datetime NULL,
	[AData] datetime NULL,
	[Ord] int NULL,
CONSTRAINT PK_PromoRig PRIMARY KEY(
		[Az],
		[Cod],
		[Riga]
)
);

CREATE TABLE [DocTes](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[Data] datetime NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[ScoComm] decimal(8, 4) NULL,
	[ScoPag] decimal(8, 4) NULL,
	[CodBudget] varchar(20) NULL COLLATE NOCASE,
	[ImpPag] decimal(18, 6) NULL,
	[DataPag] datetime NULL,
	[ImpOmag] decimal(18, 6) NULL,
	[TotOmag] decimal(18, 6) NULL,
	[TotImp] decimal(18, 6) NULL,
	[TotIva] decimal(18, 6) NULL,
	[Totale] decimal(18, 6) NULL,
	[TotMarOp] decimal(18, 6) NULL,
	[Abi] int NULL,
	[Cab] int NULL,
	[AbiDes] varchar(50) NULL COLLATE NOCASE,
	[CabDes] varchar(50) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[CodPorto] varchar(5) NULL COLLATE NOCASE,
	[CodVett] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[CodSped] tinyint NULL,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[Targa] varchar(10) NULL COLLATE NOCASE,
	[DataCons] datetime NULL,
	[Note] text NULL COLLATE NOCASE,
	[FlgInvio] tinyint NULL,
	[InvEmAge] bit NULL,
	[NoFat] bit NULL,
	[Evas] bit NULL,
	[ReplUid] varchar(20) NULL COLLATE NOCASE,
	[SyncUid] varchar(20) NULL COLLATE NOCASE,
	[SyncSta] tinyint NULL,
	[TotReso] decimal(18, 6) NULL,
	[TotColli] decimal(18, 6) NULL,
	[CodDocPro] varchar(5) NULL COLLATE NOCASE,
	[StaDoc] tinyint NULL,
CONSTRAINT PK_DocTes PRIMARY KEY(
		[Az],
		[Tipo],
		[Anno],
		[Serie],
		[Nr]
)
);

CREATE TABLE [DocRig](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[DesArt] varchar(150) NULL COLLATE NOCASE,
	[DesAna] varchar(150) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodUmMag] varchar(3) NULL COLLATE NOCASE,
	[QtaMag] decimal(18, 6) NULL,
	[TipoOmag] tinyint NULL,
	[CodUmAnag] varchar(3) NULL COLLATE NOCASE,
	[QtaAnag] decimal(18, 6) NULL,
	[Prz] decimal(18, 6) NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[PrzNetto] decimal(18, 6) NULL,
	[PrzList] decimal(18, 6) NULL,
	[Imp] decimal(18, 6) NULL,
	[ImpAcq] decimal(18, 6) NULL,
	[Prov1] decimal(8, 4) NULL,
	[ProvVal1] decimal(18, 6) NULL,
	[TotProv1] decimal(18, 6) NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodGCons] varchar(5) NULL COLLATE NOCASE,
	[DataCons] datetime NULL,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodCauContr] varchar(5) NULL COLLATE NOCASE,
	[CodMagContr] int NULL,
	[Note] text NULL COLLATE NOCASE,
	[SyncUid] varchar(20) NULL COLLATE NOCASE,
	[AnaCodGrp] int NULL,
	[AnaCodCes] int NULL,
	[TipoVend] tinyint NULL,
	[GesMatr] tinyint NULL,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[PrzNettoStd] decimal(18, 6) NULL,
	[DepAli] varchar(1) NULL COLLATE NOCASE,
	[QtaOmag] decimal(18, 6) NULL,
	[PercQtaOmag] decimal(8, 4) NULL,
	[QtaEvas] decimal(18, 6) NULL,
	[Evas] bit NULL,
	[QtaPren] decimal(18, 6) NULL,
CONSTRAINT PK_DocRig PRIMARY KEY(
		[Az],
		[Tipo],
		[Anno],
		[Serie],
		[Nr],
		[Riga]
)
);

CREATE TABLE [DocRigDet](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] int NOT NULL,
	[SubRiga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodLotto] varchar(20) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodUmMag] varchar(3) NULL COLLATE NOCASE,
	[QtaMag] decimal(18, 6) NULL,
	[CodUmAnag] varchar(3) NULL COLLATE NOCASE,
	[QtaAnag] decimal(18, 6) NULL,
	[CodAlt] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_DocRigDet PRIMARY KEY(
		[Az],
		[Tipo],
		[Anno],
		[Serie],
		[Nr],
		[Riga],
		[SubRiga]
)
);

CREATE TABLE [ProgrSta](
	[Az] smallint NOT NULL,
	[CodMag] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Esis] decimal(18, 6) NULL,
	[TotOrdVen] decimal(18, 6) NULL,
	[TotOrdAcq] decimal(18, 6) NULL,
	[ArtEsisDisp] decimal(18, 6) NULL,
CONSTRAINT PK_ProgrSta PRIMARY KEY(
		[Az],
		[CodMag],
		[CodArt]
)
);

CREATE TABLE [ProgrLotti](
	[Az] smallint NOT NULL,
	[CodMag] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[CodLotto] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Esis] decimal(18, 6) NULL,
CONSTRAINT PK_ProgrLotti PRIMARY KEY(
	[Az],
	[CodMag],
	[CodArt],
	[CodLotto]
)
);

CREATE TABLE [ProgrAnag](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[TotBVDaFat] decimal(18, 2) NULL,
	[TotBVImpPag] decimal(18, 2) NULL,
	[TotEsp] decimal(18, 2) NULL,
	[TotFatImpPag] decimal(18, 2) NULL,
	[TotRDScadImpPag] decimal(18, 2) NULL,
	[TotInsImpPag] decimal(18, 2) NULL,
	[ResMeseRif] int NULL,
	[ResTotFatPrec] decimal(18, 2) NULL,
	[ResTotBVDaFatPrec] decimal(18, 2) NULL,
	[ResTotFat] decimal(18, 2) NULL,
	[ResTotBVDaFat] decimal(18, 2) NULL,
	[ResUti] decimal(18, 2) NULL,
	[FidoCon] decimal(18, 2) NULL,
	[FidoRes] decimal(18, 2) NULL,
CONSTRAINT PK_ProgrAnag PRIMARY KEY(
		[Az],
		[AnaTipo],
		[AnaCod],
		[CodDest]
)
);

CREATE TABLE [ProgrArt](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CostUlt] decimal(18, 6) NULL,
	[CostMed] decimal(18, 6) NULL,
	[OAPDataCons] datetime NULL,
CONSTRAINT PK_ProgrArt PRIMARY KEY(
		[Az],
		[CodArt]
)
);

CREATE TABLE [Stat](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Note] varchar(200) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[DataAgg] datetime NULL,
CONSTRAINT PK_Stat PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [StatViste](
	[Az] smallint NOT NULL,
	[CodStat] int NOT NULL,
	[Cod] tinyint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[Gruppo] varchar(50) NULL COLLATE NOCASE,
	[DefVal1] varchar(255) NULL COLLATE NOCASE,
	[DefVal2] varchar(255) NULL COLLATE NOCASE,
	[DefVal3] varchar(255) NULL COLLATE NOCASE,
	[DefVal4] varchar(255) NULL COLLATE NOCASE,
	[DefVal5] varchar(255) NULL COLLATE NOCASE,
	[DefVal6] varchar(255) NULL COLLATE NOCASE,
	[DefVal7] varchar(255) NULL COLLATE NOCASE,
	[DefVal8] varchar(255) NULL COLLATE NOCASE,
	[DefDim1] varchar(255) NULL COLLATE NOCASE,
	[DefDim2] varchar(255) NULL COLLATE NOCASE,
	[DefDim3] varchar(255) NULL COLLATE NOCASE,
	[DefDim4] varchar(255) NULL COLLATE NOCASE,
	[DefDim5] varchar(255) NULL COLLATE NOCASE,
	[DefDim6] varchar(255) NULL COLLATE NOCASE,
	[DefDim7] varchar(255) NULL COLLATE NOCASE,
	[DefDim8] varchar(255) NULL COLLATE NOCASE,
	[DefDim9] varchar(255) NULL COLLATE NOCASE,
	[DefDim10] varchar(255) NULL COLLATE NOCASE,
CONSTRAINT PK_StatViste PRIMARY KEY(
		[Az],
		[CodStat],
		[Cod]
)
);

CREATE TABLE [StatVal](
	[Az] smallint NOT NULL,
	[CodStat] int NOT NULL,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodStatVista] tinyint NULL,
	[Val1] decimal(18, 6) NULL,
	[Val2] decimal(18, 6) NULL,
	[Val3] decimal(18, 6) NULL,
	[Val4] decimal(18, 6) NULL,
	[Val5] decimal(18, 6) NULL,
	[Val6] decimal(18, 6) NULL,
	[Val7] decimal(18, 6) NULL,
	[Val8] decimal(18, 6) NULL,
	[ValDim1] varchar(50) NULL COLLATE NOCASE,
	[DesDim1] varchar(150) NULL COLLATE NOCASE,
	[ValDim2] varchar(50) NULL COLLATE NOCASE,
	[DesDim2] varchar(150) NULL COLLATE NOCASE,
	[ValDim3] varchar(50) NULL COLLATE NOCASE,
	[DesDim3] varchar(150) NULL COLLATE NOCASE,
	[ValDim4] varchar(50) NULL COLLATE NOCASE,
	[DesDim4] varchar(150) NULL COLLATE NOCASE,
	[ValDim5] varchar(50) NULL COLLATE NOCASE,
	[DesDim5] varchar(150) NULL COLLATE NOCASE,
	[ValDim6] varchar(50) NULL COLLATE NOCASE,
	[DesDim6] varchar(150) NULL COLLATE NOCASE,
	[ValDim7] varchar(50) NULL COLLATE NOCASE,
	[DesDim7] varchar(150) NULL COLLATE NOCASE,
	[ValDim8] varchar(50) NULL COLLATE NOCASE,
	[DesDim8] varchar(150) NULL COLLATE NOCASE,
	[ValDim9] varchar(50) NULL COLLATE NOCASE,
	[DesDim9] varchar(150) NULL COLLATE NOCASE,
	[ValDim10] varchar(50) NULL COLLATE NOCASE,
	[DesDim10] varchar(150) NULL COLLATE NOCASE,
CONSTRAINT PK_StatVal PRIMARY KEY(
		[Az],
		[CodStat],
		[Riga]
)
);

CREATE TABLE [FilesTes](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Path] varchar(255) NULL COLLATE NOCASE,
CONSTRAINT PK_FilesTes PRIMARY KEY(
		[Az],
		[Cod]
)
);

CREATE TABLE [FilesRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Id] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Url] varchar(500) NULL COLLATE NOCASE,
	[DocTipo] varchar(4) NULL COLLATE NOCASE,
	[DocAnno] smallint NULL,
	[DocSerie] varchar(2) NULL COLLATE NOCASE,
	[DocNr] int NULL,
	[DocRiga] int NULL,
	[DocVer] int NULL,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_FilesRig PRIMARY KEY(
		[Az],
		[Cod],
		[Id]
)
);

CREATE TABLE [DocStor](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE DEFAULT (lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))),
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Data] datetime NULL,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[TesSco1] decimal(8, 4) NULL,
	[TesSco2] decimal(8, 4) NULL,
	[TesScoC] decimal(8, 4) NULL,
	[TotImp] decimal(18, 6) NULL,
	[TotIva] decimal(18, 6) NULL,
	[Totale] decimal(18, 6) NULL,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[DesArt] varchar(150) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[TipoOmag] tinyint NULL,
	[Prz] decimal(18, 6) NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[PrzNetto] decimal(18, 6) NULL,
	[Imp] decimal(18, 6) NULL,
CONSTRAINT PK_DocStor PRIMARY KEY(
		[Az],
		[Tipo],
		[Anno],
		[Serie],
		[Nr],
		[Riga]
)
);

-- Change tracking
CREATE TRIGGER TrSyncOpzioniI AFTER INSERT ON Opzioni BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Azienda, 'Opzioni', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncOpzioniU AFTER UPDATE ON Opzioni BEGIN UPDATE Opzioni SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Azienda, 'Opzioni', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Fam is null then '' else '<Fam>' || replace(replace(replace(old.Fam, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Fam>' end || case when old.Nome is null then '' else '<Nome>' || replace(replace(replace(old.Nome, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Nome>' end || case when old.Ambito is null then '' else '<Ambito>' || replace(replace(replace(old.Ambito, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Ambito>' end || '</row>'); END;
CREATE TRIGGER TrSyncOpzioniD AFTER DELETE ON Opzioni BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Azienda, 'Opzioni', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Fam is null then '' else '<Fam>' || replace(replace(replace(old.Fam, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Fam>' end || case when old.Nome is null then '' else '<Nome>' || replace(replace(replace(old.Nome, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Nome>' end || case when old.Ambito is null then '' else '<Ambito>' || replace(replace(replace(old.Ambito, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Ambito>' end || '</row>'); END;
CREATE TRIGGER TrSyncEventLogI AFTER INSERT ON EventLog BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'EventLog', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncEventLogU AFTER UPDATE ON EventLog BEGIN UPDATE EventLog SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'EventLog', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncEventLogD AFTER DELETE ON EventLog BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'EventLog', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncMobRepI AFTER INSERT ON MobRep BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'MobRep', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncMobRepU AFTER UPDATE ON MobRep BEGIN UPDATE MobRep SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'MobRep', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncMobRepD AFTER DELETE ON MobRep BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'MobRep', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncAzioniI AFTER INSERT ON Azioni BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Azioni', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncAzioniU AFTER UPDATE ON Azioni BEGIN UPDATE Azioni SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Azioni', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncAzioniD AFTER DELETE ON Azioni BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Azioni', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbAgentiI AFTER INSERT ON TbAgenti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbAgenti', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbAgentiU AFTER UPDATE ON TbAgenti BEGIN UPDATE TbAgenti SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbAgenti', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbAgentiD AFTER DELETE ON TbAgenti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbAgenti', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbAgentiRelI AFTER INSERT ON TbAgentiRel BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbAgentiRel', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbAgentiRelU AFTER UPDATE ON TbAgentiRel BEGIN UPDATE TbAgentiRel SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbAgentiRel', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodPadre is null then '' else '<CodPadre>' || replace(replace(replace(old.CodPadre, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodPadre>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbAgentiRelD AFTER DELETE ON TbAgentiRel BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbAgentiRel', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodPadre is null then '' else '<CodPadre>' || replace(replace(replace(old.CodPadre, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodPadre>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbAziendeI AFTER INSERT ON TbAziende BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Cod, 'TbAziende', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbAziendeU AFTER UPDATE ON TbAziende BEGIN UPDATE TbAziende SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Cod, 'TbAziende', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbAziendeD AFTER DELETE ON TbAziende BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Cod, 'TbAziende', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbCauMagI AFTER INSERT ON TbCauMag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbCauMag', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbCauMagU AFTER UPDATE ON TbCauMag BEGIN UPDATE TbCauMag SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbCauMag', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbCauMagD AFTER DELETE ON TbCauMag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbCauMag', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbCauTraI AFTER INSERT ON TbCauTra BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbCauTra', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbCauTraU AFTER UPDATE ON TbCauTra BEGIN UPDATE TbCauTra SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbCauTra', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbCauTraD AFTER DELETE ON TbCauTra BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbCauTra', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbDocProI AFTER INSERT ON TbDocPro BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbDocPro', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbDocProU AFTER UPDATE ON TbDocPro BEGIN UPDATE TbDocPro SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbDocPro', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodClsDocPro is null then '' else '<CodClsDocPro>' || replace(replace(replace(old.CodClsDocPro, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodClsDocPro>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbDocProD AFTER DELETE ON TbDocPro BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbDocPro', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodClsDocPro is null then '' else '<CodClsDocPro>' || replace(replace(replace(old.CodClsDocPro, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodClsDocPro>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbDocTipoI AFTER INSERT ON TbDocTipo BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbDocTipo', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbDocTipoU AFTER UPDATE ON TbDocTipo BEGIN UPDATE TbDocTipo SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbDocTipo', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbDocTipoD AFTER DELETE ON TbDocTipo BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbDocTipo', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbGConsI AFTER INSERT ON TbGCons BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbGCons', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbGConsU AFTER UPDATE ON TbGCons BEGIN UPDATE TbGCons SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbGCons', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbGConsD AFTER DELETE ON TbGCons BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbGCons', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbGMercI AFTER INSERT ON TbGMerc BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbGMerc', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbGMercU AFTER UPDATE ON TbGMerc BEGIN UPDATE TbGMerc SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbGMerc', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbGMercD AFTER DELETE ON TbGMerc BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbGMerc', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbIvaI AFTER INSERT ON TbIva BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbIva', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbIvaU AFTER UPDATE ON TbIva BEGIN UPDATE TbIva SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbIva', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbIvaD AFTER DELETE ON TbIva BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbIva', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbListiniI AFTER INSERT ON TbListini BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbListini', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbListiniU AFTER UPDATE ON TbListini BEGIN UPDATE TbListini SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbListini', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbListiniD AFTER DELETE ON TbListini BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbListini', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbMagI AFTER INSERT ON TbMag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbMag', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbMagU AFTER UPDATE ON TbMag BEGIN UPDATE TbMag SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbMag', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbMagD AFTER DELETE ON TbMag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbMag', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbNoteI AFTER INSERT ON TbNote BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNote', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbNoteU AFTER UPDATE ON TbNote BEGIN UPDATE TbNote SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNote', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbNoteD AFTER DELETE ON TbNote BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbNote', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbNumI AFTER INSERT ON TbNum BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNum', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbNumU AFTER UPDATE ON TbNum BEGIN UPDATE TbNum SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNum', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbNumD AFTER DELETE ON TbNum BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbNum', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbNumeI AFTER INSERT ON TbNume BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNume', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbNumeU AFTER UPDATE ON TbNume BEGIN UPDATE TbNume SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbNume', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Anno is null then '' else '<Anno>' || old.Anno || '</Anno>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbNumeD AFTER DELETE ON TbNume BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbNume', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Anno is null then '' else '<Anno>' || old.Anno || '</Anno>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbPagaI AFTER INSERT ON TbPaga BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbPaga', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbPagaU AFTER UPDATE ON TbPaga BEGIN UPDATE TbPaga SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbPaga', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbPagaD AFTER DELETE ON TbPaga BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbPaga', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbPortoI AFTER INSERT ON TbPorto BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbPorto', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbPortoU AFTER UPDATE ON TbPorto BEGIN UPDATE TbPorto SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbPorto', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbPortoD AFTER DELETE ON TbPorto BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbPorto', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbRaggrI AFTER INSERT ON TbRaggr BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbRaggr', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbRaggrU AFTER UPDATE ON TbRaggr BEGIN UPDATE TbRaggr SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbRaggr', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbRaggrD AFTER DELETE ON TbRaggr BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbRaggr', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbSGMercI AFTER INSERT ON TbSGMerc BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbSGMerc', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbSGMercU AFTER UPDATE ON TbSGMerc BEGIN UPDATE TbSGMerc SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbSGMerc', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbSGMercD AFTER DELETE ON TbSGMerc BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbSGMerc', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbStrBarI AFTER INSERT ON TbStrBar BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbStrBar', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbStrBarU AFTER UPDATE ON TbStrBar BEGIN UPDATE TbStrBar SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbStrBar', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbStrBarD AFTER DELETE ON TbStrBar BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbStrBar', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncTbVettI AFTER INSERT ON TbVett BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbVett', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbVettU AFTER UPDATE ON TbVett BEGIN UPDATE TbVett SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbVett', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbVettD AFTER DELETE ON TbVett BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbVett', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncTbClsAnaI AFTER INSERT ON TbClsAna BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbClsAna', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncTbClsAnaU AFTER UPDATE ON TbClsAna BEGIN UPDATE TbClsAna SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'TbClsAna', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncTbClsAnaD AFTER DELETE ON TbClsAna BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'TbClsAna', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncBudgetI AFTER INSERT ON Budget BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Budget', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncBudgetU AFTER UPDATE ON Budget BEGIN UPDATE Budget SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Budget', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncBudgetD AFTER DELETE ON Budget BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Budget', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncAnagI AFTER INSERT ON Anag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Anag', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncAnagU AFTER UPDATE ON Anag BEGIN UPDATE Anag SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Anag', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncAnagD AFTER DELETE ON Anag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Anag', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncAnagAbbI AFTER INSERT ON AnagAbb BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagAbb', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncAnagAbbU AFTER UPDATE ON AnagAbb BEGIN UPDATE AnagAbb SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagAbb', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncAnagAbbD AFTER DELETE ON AnagAbb BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'AnagAbb', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncAnagDestI AFTER INSERT ON AnagDest BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagDest', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncAnagDestU AFTER UPDATE ON AnagDest BEGIN UPDATE AnagDest SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagDest', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncAnagDestD AFTER DELETE ON AnagDest BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'AnagDest', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncAnagGConsI AFTER INSERT ON AnagGCons BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagGCons', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncAnagGConsU AFTER UPDATE ON AnagGCons BEGIN UPDATE AnagGCons SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'AnagGCons', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || '</row>'); END;
CREATE TRIGGER TrSyncAnagGConsD AFTER DELETE ON AnagGCons BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'AnagGCons', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || '</row>'); END;
CREATE TRIGGER TrSyncCalendI AFTER INSERT ON Calend BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Calend', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncCalendU AFTER UPDATE ON Calend BEGIN UPDATE Calend SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Calend', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncCalendD AFTER DELETE ON Calend BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Calend', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncScadenI AFTER INSERT ON Scaden BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Scaden', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncScadenU AFTER UPDATE ON Scaden BEGIN UPDATE Scaden SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Scaden', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.DataScad is null then '' else '<DataScad>' || old.DataScad || '</DataScad>' end || case when old.Saldo is null then '' else '<Saldo>' || replace(replace(replace(old.Saldo, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Saldo>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncScadenD AFTER DELETE ON Scaden BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Scaden', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.DataScad is null then '' else '<DataScad>' || old.DataScad || '</DataScad>' end || case when old.Saldo is null then '' else '<Saldo>' || replace(replace(replace(old.Saldo, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Saldo>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncScadenAgeI AFTER INSERT ON ScadenAge BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScadenAge', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncScadenAgeU AFTER UPDATE ON ScadenAge BEGIN UPDATE ScadenAge SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScadenAge', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncScadenAgeD AFTER DELETE ON ScadenAge BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ScadenAge', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncScadenPagI AFTER INSERT ON ScadenPag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScadenPag', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncScadenPagU AFTER UPDATE ON ScadenPag BEGIN UPDATE ScadenPag SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScadenPag', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncScadenPagD AFTER DELETE ON ScadenPag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ScadenPag', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncArticoliI AFTER INSERT ON Articoli BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Articoli', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliU AFTER UPDATE ON Articoli BEGIN UPDATE Articoli SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Articoli', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.CodCls is null then '' else '<CodCls>' || replace(replace(replace(old.CodCls, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodCls>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncArticoliD AFTER DELETE ON Articoli BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Articoli', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.CodCls is null then '' else '<CodCls>' || replace(replace(replace(old.CodCls, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodCls>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncArticoliCliForI AFTER INSERT ON ArticoliCliFor BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliCliFor', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliCliForU AFTER UPDATE ON ArticoliCliFor BEGIN UPDATE ArticoliCliFor SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliCliFor', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncArticoliCliForD AFTER DELETE ON ArticoliCliFor BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliCliFor', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncArticoliFreqI AFTER INSERT ON ArticoliFreq BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliFreq', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliFreqU AFTER UPDATE ON ArticoliFreq BEGIN UPDATE ArticoliFreq SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliFreq', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncArticoliFreqD AFTER DELETE ON ArticoliFreq BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliFreq', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncArticoliKitI AFTER INSERT ON ArticoliKit BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliKit', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliKitU AFTER UPDATE ON ArticoliKit BEGIN UPDATE ArticoliKit SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliKit', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncArticoliKitD AFTER DELETE ON ArticoliKit BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliKit', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncArticoliLottiI AFTER INSERT ON ArticoliLotti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliLotti', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliLottiU AFTER UPDATE ON ArticoliLotti BEGIN UPDATE ArticoliLotti SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliLotti', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncArticoliLottiD AFTER DELETE ON ArticoliLotti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliLotti', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.SyncDis is null then '' else '<SyncDis>' || old.SyncDis || '</SyncDis>' end || '</row>'); END;
CREATE TRIGGER TrSyncArticoliRiassI AFTER INSERT ON ArticoliRiass BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliRiass', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliRiassU AFTER UPDATE ON ArticoliRiass BEGIN UPDATE ArticoliRiass SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliRiass', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncArticoliRiassD AFTER DELETE ON ArticoliRiass BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliRiass', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncArticoliUmI AFTER INSERT ON ArticoliUm BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliUm', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncArticoliUmU AFTER UPDATE ON ArticoliUm BEGIN UPDATE ArticoliUm SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ArticoliUm', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncArticoliUmD AFTER DELETE ON ArticoliUm BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ArticoliUm', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncMatricoleI AFTER INSERT ON Matricole BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Matricole', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncMatricoleU AFTER UPDATE ON Matricole BEGIN UPDATE Matricole SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Matricole', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncMatricoleD AFTER DELETE ON Matricole BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Matricole', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncCatalTesI AFTER INSERT ON CatalTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'CatalTes', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncCatalTesU AFTER UPDATE ON CatalTes BEGIN UPDATE CatalTes SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'CatalTes', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncCatalTesD AFTER DELETE ON CatalTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'CatalTes', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncCatalRigI AFTER INSERT ON CatalRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'CatalRig', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncCatalRigU AFTER UPDATE ON CatalRig BEGIN UPDATE CatalRig SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'CatalRig', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncCatalRigD AFTER DELETE ON CatalRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'CatalRig', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncBarcodeI AFTER INSERT ON Barcode BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Barcode', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncBarcodeU AFTER UPDATE ON Barcode BEGIN UPDATE Barcode SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Barcode', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncBarcodeD AFTER DELETE ON Barcode BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Barcode', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncListiniI AFTER INSERT ON Listini BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Listini', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncListiniU AFTER UPDATE ON Listini BEGIN UPDATE Listini SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Listini', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.AnaTipo is null then '' else '<AnaTipo>' || replace(replace(replace(old.AnaTipo, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</AnaTipo>' end || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncListiniD AFTER DELETE ON Listini BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Listini', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.AnaTipo is null then '' else '<AnaTipo>' || replace(replace(replace(old.AnaTipo, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</AnaTipo>' end || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncListiniGrpI AFTER INSERT ON ListiniGrp BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ListiniGrp', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncListiniGrpU AFTER UPDATE ON ListiniGrp BEGIN UPDATE ListiniGrp SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ListiniGrp', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncListiniGrpD AFTER DELETE ON ListiniGrp BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ListiniGrp', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncScontiI AFTER INSERT ON Sconti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Sconti', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncScontiU AFTER UPDATE ON Sconti BEGIN UPDATE Sconti SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Sconti', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncScontiD AFTER DELETE ON Sconti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Sconti', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncScontiGrpI AFTER INSERT ON ScontiGrp BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScontiGrp', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncScontiGrpU AFTER UPDATE ON ScontiGrp BEGIN UPDATE ScontiGrp SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ScontiGrp', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncScontiGrpD AFTER DELETE ON ScontiGrp BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ScontiGrp', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncProvvI AFTER INSERT ON Provv BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Provv', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncProvvU AFTER UPDATE ON Provv BEGIN UPDATE Provv SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Provv', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncProvvD AFTER DELETE ON Provv BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Provv', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || '</row>'); END;
CREATE TRIGGER TrSyncPromoTesI AFTER INSERT ON PromoTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'PromoTes', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncPromoTesU AFTER UPDATE ON PromoTes BEGIN UPDATE PromoTes SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'PromoTes', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncPromoTesD AFTER DELETE ON PromoTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'PromoTes', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.DaData is null then '' else '<DaData>' || old.DaData || '</DaData>' end || case when old.AData is null then '' else '<AData>' || old.AData || '</AData>' end || case when old.VisMob is null then '' else '<VisMob>' || old.VisMob || '</VisMob>' end || '</row>'); END;
CREATE TRIGGER TrSyncPromoRigI AFTER INSERT ON PromoRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'PromoRig', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncPromoRigU AFTER UPDATE ON PromoRig BEGIN UPDATE PromoRig SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'PromoRig', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncPromoRigD AFTER DELETE ON PromoRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'PromoRig', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncDocTesI AFTER INSERT ON DocTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocTes', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncDocTesU AFTER UPDATE ON DocTes BEGIN UPDATE DocTes SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocTes', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.ReplUid is null then '' else '<ReplUid>' || replace(replace(replace(old.ReplUid, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</ReplUid>' end || '</row>'); END;
CREATE TRIGGER TrSyncDocTesD AFTER DELETE ON DocTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'DocTes', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || case when old.ReplUid is null then '' else '<ReplUid>' || replace(replace(replace(old.ReplUid, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</ReplUid>' end || '</row>'); END;
CREATE TRIGGER TrSyncDocRigI AFTER INSERT ON DocRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocRig', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncDocRigU AFTER UPDATE ON DocRig BEGIN UPDATE DocRig SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocRig', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncDocRigD AFTER DELETE ON DocRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'DocRig', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncDocRigDetI AFTER INSERT ON DocRigDet BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocRigDet', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncDocRigDetU AFTER UPDATE ON DocRigDet BEGIN UPDATE DocRigDet SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocRigDet', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncDocRigDetD AFTER DELETE ON DocRigDet BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'DocRigDet', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncProgrStaI AFTER INSERT ON ProgrSta BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrSta', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncProgrStaU AFTER UPDATE ON ProgrSta BEGIN UPDATE ProgrSta SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrSta', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Esis is null then '' else '<Esis>' || old.Esis || '</Esis>' end || case when old.TotOrdVen is null then '' else '<TotOrdVen>' || old.TotOrdVen || '</TotOrdVen>' end || case when old.TotOrdAcq is null then '' else '<TotOrdAcq>' || old.TotOrdAcq || '</TotOrdAcq>' end || case when old.ArtEsisDisp is null then '' else '<ArtEsisDisp>' || old.ArtEsisDisp || '</ArtEsisDisp>' end || '</row>'); END;
CREATE TRIGGER TrSyncProgrStaD AFTER DELETE ON ProgrSta BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ProgrSta', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Esis is null then '' else '<Esis>' || old.Esis || '</Esis>' end || case when old.TotOrdVen is null then '' else '<TotOrdVen>' || old.TotOrdVen || '</TotOrdVen>' end || case when old.TotOrdAcq is null then '' else '<TotOrdAcq>' || old.TotOrdAcq || '</TotOrdAcq>' end || case when old.ArtEsisDisp is null then '' else '<ArtEsisDisp>' || old.ArtEsisDisp || '</ArtEsisDisp>' end || '</row>'); END;
CREATE TRIGGER TrSyncProgrLottiI AFTER INSERT ON ProgrLotti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrLotti', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncProgrLottiU AFTER UPDATE ON ProgrLotti BEGIN UPDATE ProgrLotti SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrLotti', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Esis is null then '' else '<Esis>' || old.Esis || '</Esis>' end || '</row>'); END;
CREATE TRIGGER TrSyncProgrLottiD AFTER DELETE ON ProgrLotti BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ProgrLotti', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Esis is null then '' else '<Esis>' || old.Esis || '</Esis>' end || '</row>'); END;
CREATE TRIGGER TrSyncProgrAnagI AFTER INSERT ON ProgrAnag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrAnag', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncProgrAnagU AFTER UPDATE ON ProgrAnag BEGIN UPDATE ProgrAnag SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrAnag', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncProgrAnagD AFTER DELETE ON ProgrAnag BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ProgrAnag', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncProgrArtI AFTER INSERT ON ProgrArt BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrArt', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncProgrArtU AFTER UPDATE ON ProgrArt BEGIN UPDATE ProgrArt SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'ProgrArt', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncProgrArtD AFTER DELETE ON ProgrArt BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'ProgrArt', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncStatI AFTER INSERT ON Stat BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Stat', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncStatU AFTER UPDATE ON Stat BEGIN UPDATE Stat SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'Stat', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncStatD AFTER DELETE ON Stat BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'Stat', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncStatVisteI AFTER INSERT ON StatViste BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'StatViste', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncStatVisteU AFTER UPDATE ON StatViste BEGIN UPDATE StatViste SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'StatViste', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncStatVisteD AFTER DELETE ON StatViste BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'StatViste', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncStatValI AFTER INSERT ON StatVal BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'StatVal', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncStatValU AFTER UPDATE ON StatVal BEGIN UPDATE StatVal SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'StatVal', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncStatValD AFTER DELETE ON StatVal BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'StatVal', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.StaRec is null then '' else '<StaRec>' || old.StaRec || '</StaRec>' end || case when old.CodAge is null then '' else '<CodAge>' || replace(replace(replace(old.CodAge, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodAge>' end || '</row>'); END;
CREATE TRIGGER TrSyncFilesTesI AFTER INSERT ON FilesTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'FilesTes', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncFilesTesU AFTER UPDATE ON FilesTes BEGIN UPDATE FilesTes SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'FilesTes', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncFilesTesD AFTER DELETE ON FilesTes BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'FilesTes', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
CREATE TRIGGER TrSyncFilesRigI AFTER INSERT ON FilesRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'FilesRig', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncFilesRigU AFTER UPDATE ON FilesRig BEGIN UPDATE FilesRig SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'FilesRig', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.CodArt is null then '' else '<CodArt>' || replace(replace(replace(old.CodArt, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodArt>' end || '</row>'); END;
CREATE TRIGGER TrSyncFilesRigD AFTER DELETE ON FilesRig BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'FilesRig', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, '<row>' || case when old.Cod is null then '' else '<Cod>' || replace(replace(replace(old.Cod, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</Cod>' end || case when old.Tipo is null then '' else '<Tipo>' || old.Tipo || '</Tipo>' end || case when old.CodArt is null then '' else '<CodArt>' || replace(replace(replace(old.CodArt, '&', '&amp;'), '<', '&lt;'), '>', '&gt;') || '</CodArt>' end || '</row>'); END;
CREATE TRIGGER TrSyncDocStorI AFTER INSERT ON DocStor BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocStor', new.Guid, new.VerRec, null, datetime('now', 'localtime'), 1, null, null); END;
CREATE TRIGGER TrSyncDocStorU AFTER UPDATE ON DocStor BEGIN UPDATE DocStor SET VerRec = max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1) WHERE Guid = new.Guid; INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (new.Az, 'DocStor', new.Guid, max(ifnull(new.VerRec, 0), ifnull(old.VerRec, 0) + 1), old.VerRec, datetime('now', 'localtime'), 2, null, null); END;
CREATE TRIGGER TrSyncDocStorD AFTER DELETE ON DocStor BEGIN INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES (old.Az, 'DocStor', old.Guid, null, old.VerRec, datetime('now', 'localtime'), 3, null, null); END;
