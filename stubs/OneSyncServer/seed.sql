-- Stand-in for the head office "One" sync server (stubs/OneSyncServer): the small seed that
-- OneSyncServer loads into a new database after schema.sql, so that a device can initialise.
-- Company 1 with two agents, A1 and A2, each with a van (warehouse 11 and 12) besides the head
-- office warehouse 1; every agent is its own child in TbAgentiRel, as the publication's selects
-- expect. Customers with destinations, articles with units, prices, discounts, stock and costs,
-- payment terms, document types with their numbering (XEC and XES are the van load and unload documents
-- that create-xedocument makes), a few open due items with the customers' progressives, A1's visits,
-- frequent articles, catalogue and last year's invoices, and the options the device reads.
-- The change-tracking triggers log every row into SysSyncData.

INSERT INTO TbAziende (Cod, StaRec, VerRec, DataIns, UidIns, Des, PercMar) VALUES
	(1, 0, 1, datetime('now', 'localtime'), 'seed', 'Distribuzione Alimentare Srl', 0);

INSERT INTO TbIva (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, Aliq) VALUES
	(1, '22', 0, 1, datetime('now', 'localtime'), 'seed', 'Iva 22%', 22),
	(1, '10', 0, 1, datetime('now', 'localtime'), 'seed', 'Iva 10%', 10),
	(1, '04', 0, 1, datetime('now', 'localtime'), 'seed', 'Iva 4%', 4);

INSERT INTO TbPaga (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, Tipo, Sco, VisMob) VALUES
	(1, 'RD', 0, 1, datetime('now', 'localtime'), 'seed', 'Rimessa diretta', 0, 0, 1),
	(1, 'B30', 0, 1, datetime('now', 'localtime'), 'seed', 'Bonifico 30 gg d.f.', 1, 0, 1),
	(1, 'RB60', 0, 1, datetime('now', 'localtime'), 'seed', 'Ri.Ba. 60 gg (solo sede)', 2, 0, 0);

INSERT INTO TbMag (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, Targa, PropSerie, Tipo, CicloXE, Disp, VisMob) VALUES
	(1, 1, 0, 1, datetime('now', 'localtime'), 'seed', 'Magazzino sede', NULL, NULL, 0, 0, 1, 1),
	(1, 11, 0, 1, datetime('now', 'localtime'), 'seed', 'Furgone Rossi', 'AB123CD', 'A', 1, 0, 1, 1),
	(1, 12, 0, 1, datetime('now', 'localtime'), 'seed', 'Furgone Bianchi', 'EF456GH', 'B', 1, 0, 1, 1);

-- A1 works as an agent in the field: he may change payment terms, destinations, price lists, prices,
-- discounts and gifts on a document, create customers and collect payments (PrivGeSca).
INSERT INTO TbAgenti (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, UserName, PropSerie, PropCodCatal, PrivPag, PrivDest, PrivList, PrivPrz, PrivSco, PrivOmag, PrivGeAnagra, PrivGeSca, PrivDoc, CodMag, GiorniDoc, CodClsArt, CodClsDocPro) VALUES
	(1, 'A1', 0, 1, datetime('now', 'localtime'), 'seed', 'Mario Rossi', 'rossi', 'A', 'CAT1', 1, 1, 1, 1, 1, 1, 1, 1, 1, 11, 30, '', ''),
	(1, 'A2', 0, 1, datetime('now', 'localtime'), 'seed', 'Luca Bianchi', 'bianchi', 'B', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 12, 30, '', '');

INSERT INTO TbAgentiRel (Az, CodPadre, CodFiglio, StaRec, VerRec, DataIns, UidIns) VALUES
	(1, 'A1', 'A1', 0, 1, datetime('now', 'localtime'), 'seed'),
	(1, 'A2', 'A2', 0, 1, datetime('now', 'localtime'), 'seed');

INSERT INTO TbCauMag (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, DesSint, Esis, EsisIni, Inv, VisMob, CodCauContr, CodMagContr) VALUES
	(1, 'VEN', 0, 1, datetime('now', 'localtime'), 'seed', 'Vendita', 'Vendita', '-', 0, 0, 1, NULL, NULL),
	(1, 'RES', 0, 1, datetime('now', 'localtime'), 'seed', 'Reso da cliente', 'Reso', '+', 0, 0, 1, NULL, NULL),
	(1, 'CXE', 0, 1, datetime('now', 'localtime'), 'seed', 'Carico automezzo', 'Carico XE', '+', 0, 0, 0, 'SXE', 1),
	(1, 'SXE', 0, 1, datetime('now', 'localtime'), 'seed', 'Scarico automezzo', 'Scarico XE', '-', 0, 0, 0, 'CXE', 1);

INSERT INTO TbDocTipo (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, DesSint, DocTipo, CodNume, IdIcona, PropSerie, CodCau, CodMag, CodMagContr, FlgInvio, InvEmAge, NrCopie, VisMob) VALUES
	(1, 'OV', 0, 1, datetime('now', 'localtime'), 'seed', 'Ordine cliente', 'Ordine', 'OV', 'OV', 1, NULL, 'VEN', NULL, NULL, 0, 0, 1, 1),
	(1, 'BV', 0, 1, datetime('now', 'localtime'), 'seed', 'Documento di trasporto', 'DDT', 'BV', 'BV', 2, NULL, 'VEN', NULL, NULL, 0, 0, 2, 1),
	(1, 'FV', 0, 1, datetime('now', 'localtime'), 'seed', 'Fattura accompagnatoria', 'Fattura', 'FV', 'FV', 3, NULL, 'VEN', NULL, NULL, 0, 0, 2, 1),
	(1, 'XEC', 0, 1, datetime('now', 'localtime'), 'seed', 'Carico automezzo', 'Carico XE', 'MM', 'XE', 0, NULL, 'CXE', 1, NULL, 0, 0, 1, 0),
	(1, 'XES', 0, 1, datetime('now', 'localtime'), 'seed', 'Scarico automezzo', 'Scarico XE', 'MM', 'XE', 0, NULL, 'SXE', 1, NULL, 0, 0, 1, 0);

INSERT INTO TbNume (Az, Cod, Anno, Serie, StaRec, VerRec, DataIns, UidIns, Nr, Data)
	SELECT 1, n.Cod, CAST(strftime('%Y', 'now', 'localtime') AS integer), s.Serie, 0, 1, datetime('now', 'localtime'), 'seed', 0, NULL
	FROM (SELECT 'OV' AS Cod UNION ALL SELECT 'BV' UNION ALL SELECT 'FV' UNION ALL SELECT 'XE') n,
		(SELECT 'A' AS Serie UNION ALL SELECT 'B') s;

INSERT INTO TbListini (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, Tipo, Ivato, Def, VisMob) VALUES
	(1, '1', 0, 1, datetime('now', 'localtime'), 'seed', 'Listino base', 'V', 0, 1, 1),
	(1, '2', 0, 1, datetime('now', 'localtime'), 'seed', 'Listino ingrosso', 'V', 0, 0, 1);

INSERT INTO Anag (Az, Tipo, Cod, StaRec, VerRec, DataIns, UidIns, RagSoc, Ind, Cap, Citta, Prov, SiglaRic, ParIva, CodPag, Sco1, Sco2, CodIva, CodList, CodAge, Tel, Email, StaRap, TipoBlocco, TipoUm) VALUES
	(1, 'C', 1, 0, 1, datetime('now', 'localtime'), 'seed', 'Bar Centrale snc', 'Piazza Garibaldi 1', '20121', 'Milano', 'MI', 'BARCENTRALE', '01234560151', 'RD', 0, 0, NULL, '1', 'A1', '02 1234567', 'info@barcentrale.it', 'A', '', 0),
	(1, 'C', 2, 0, 1, datetime('now', 'localtime'), 'seed', 'Ristorante Da Gino', 'Via Roma 25', '20052', 'Monza', 'MB', 'DAGINO', '02345670961', 'B30', 5, 0, NULL, '2', 'A1', '039 765432', NULL, 'A', '', 0),
	(1, 'C', 3, 0, 1, datetime('now', 'localtime'), 'seed', 'Alimentari Verdi', 'Corso Italia 8', '24121', 'Bergamo', 'BG', 'VERDI', '03456780162', 'RD', 0, 0, NULL, '1', 'A2', '035 222333', NULL, 'A', '', 0),
	(1, 'C', 4, 0, 1, datetime('now', 'localtime'), 'seed', 'Supermercato Sole', 'Via dei Mille 40', '25121', 'Brescia', 'BS', 'SOLE', '04567890173', 'B30', 2, 0, NULL, '2', NULL, '030 445566', 'ordini@supersole.it', 'A', '', 0);

INSERT INTO AnagDest (Az, AnaTipo, AnaCod, Cod, StaRec, VerRec, DataIns, UidIns, RagSoc, Ind, Cap, Citta, Prov, SiglaRic, CodAge) VALUES
	(1, 'C', 1, '1', 0, 1, datetime('now', 'localtime'), 'seed', 'Bar Centrale - dehor', 'Via Dante 3', '20121', 'Milano', 'MI', 'DEHOR', 'A1'),
	(1, 'C', 2, '1', 0, 1, datetime('now', 'localtime'), 'seed', 'Da Gino - magazzino', 'Via Borgazzi 110', '20052', 'Monza', 'MB', 'MAGAZZINO', 'A1'),
	(1, 'C', 4, '1', 0, 1, datetime('now', 'localtime'), 'seed', 'Supermercato Sole - punto vendita 2', 'Via Milano 12', '25126', 'Brescia', 'BS', 'SOLE2', NULL);

INSERT INTO Articoli (Az, Cod, StaRec, VerRec, DataIns, UidIns, Tipo, Des, DesAna, CodUm, CodUmVen, CodUmAcq, CodUmPrzVen, CodUmPrzAcq, QtaConf, CodIva, Esaur, GesLotti, GesKit, GesMatr, CodCls, VisMob) VALUES
	(1, 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 0, 'Acqua minerale naturale 1,5 l', NULL, 'PZ', 'PZ', 'CF', 'PZ', 'PZ', 6, '22', 0, 0, 0, 0, '', 1),
	(1, 'ART002', 0, 1, datetime('now', 'localtime'), 'seed', 0, 'Pasta di semola 500 g', NULL, 'PZ', 'PZ', 'CF', 'PZ', 'PZ', 24, '04', 0, 0, 0, 0, '', 1),
	(1, 'ART003', 0, 1, datetime('now', 'localtime'), 'seed', 0, 'Olio extravergine di oliva 1 l', NULL, 'PZ', 'PZ', 'CF', 'PZ', 'PZ', 12, '04', 0, 0, 0, 0, '', 1),
	(1, 'ART004', 0, 1, datetime('now', 'localtime'), 'seed', 0, 'Caffè in grani 1 kg', NULL, 'KG', 'KG', 'KG', 'KG', 'KG', 1, '22', 0, 0, 0, 0, '', 1);

-- Conv is the formula that gives the base unit's quantity from QTA, the quantity in this unit.
INSERT INTO ArticoliUm (Az, CodArt, CodUm, StaRec, VerRec, DataIns, UidIns, Conv, Tipo, Ven) VALUES
	(1, 'ART001', 'PZ', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA', 0, 1),
	(1, 'ART001', 'CF', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA*6', 1, 1),
	(1, 'ART002', 'PZ', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA', 0, 1),
	(1, 'ART002', 'CF', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA*24', 1, 1),
	(1, 'ART003', 'PZ', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA', 0, 1),
	(1, 'ART003', 'CF', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA*12', 1, 1),
	(1, 'ART004', 'KG', 0, 1, datetime('now', 'localtime'), 'seed', 'QTA', 0, 1);

INSERT INTO Barcode (Az, Code, StaRec, VerRec, DataIns, UidIns, CodArt) VALUES
	(1, '8001234567890', 0, 1, datetime('now', 'localtime'), 'seed', 'ART001'),
	(1, '8002345678901', 0, 1, datetime('now', 'localtime'), 'seed', 'ART002');

-- AQta is the quantity up to which a price or discount holds.
INSERT INTO Listini (Az, CodArt, AnaTipo, AnaCod, Cod, CodUm, CodClsAna, CodClsArt, DaData, AData, AQta, StaRec, VerRec, DataIns, UidIns, Prz, CodPromo, Netto) VALUES
	(1, 'ART001', '', 0, '1', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 0.45, '', 0),
	(1, 'ART002', '', 0, '1', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 0.89, '', 0),
	(1, 'ART003', '', 0, '1', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 8.5, '', 0),
	(1, 'ART004', '', 0, '1', 'KG', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 14.9, '', 0),
	(1, 'ART001', '', 0, '2', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 0.38, '', 0),
	(1, 'ART002', '', 0, '2', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 0.79, '', 0),
	(1, 'ART003', 'C', 1, '', 'PZ', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 7.9, '', 1);

INSERT INTO Sconti (Az, CodArt, AnaTipo, AnaCod, Cod, CodPromo, CodClsAna, CodClsArt, DaData, AData, AQta, StaRec, VerRec, DataIns, UidIns, Sco1, Sco2, Sco3, Sco4, Sco5, Sco6) VALUES
	(1, 'ART002', 'C', 2, '', '', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 999999, 0, 1, datetime('now', 'localtime'), 'seed', 10, 0, 0, 0, 0, 0),
	(1, 'ART004', '', 0, '', '', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 10, 0, 1, datetime('now', 'localtime'), 'seed', 5, 0, 0, 0, 0, 0);

INSERT INTO ProgrSta (Az, CodMag, CodArt, StaRec, VerRec, DataIns, UidIns, Esis, TotOrdVen, TotOrdAcq, ArtEsisDisp) VALUES
	(1, 1, 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 600, 0, 0, 600),
	(1, 1, 'ART002', 0, 1, datetime('now', 'localtime'), 'seed', 480, 0, 0, 480),
	(1, 1, 'ART003', 0, 1, datetime('now', 'localtime'), 'seed', 120, 0, 0, 120),
	(1, 1, 'ART004', 0, 1, datetime('now', 'localtime'), 'seed', 50, 0, 0, 50),
	(1, 11, 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 36, 0, 0, 36),
	(1, 11, 'ART002', 0, 1, datetime('now', 'localtime'), 'seed', 48, 0, 0, 48),
	(1, 12, 'ART003', 0, 1, datetime('now', 'localtime'), 'seed', 24, 0, 0, 24),
	(1, 12, 'ART004', 0, 1, datetime('now', 'localtime'), 'seed', 5, 0, 0, 5);

-- The articles' progressives: last and average purchase cost, no purchase order pending.
INSERT INTO ProgrArt (Az, CodArt, StaRec, VerRec, DataIns, UidIns, CostUlt, CostMed, OAPDataCons) VALUES
	(1, 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 0.26, 0.25, NULL),
	(1, 'ART002', 0, 1, datetime('now', 'localtime'), 'seed', 0.56, 0.55, NULL),
	(1, 'ART003', 0, 1, datetime('now', 'localtime'), 'seed', 5.9, 5.8, NULL),
	(1, 'ART004', 0, 1, datetime('now', 'localtime'), 'seed', 10.8, 10.5, NULL);

INSERT INTO Scaden (Az, AnaTipo, AnaCod, Anno, Serie, Num, Rata, StaRec, VerRec, DataIns, UidIns, Tipo, DataFat, TotFat, DataScad, Imp, Saldo, Ins, Aut, SyncDis) VALUES
	(1, 'C', 1, CAST(strftime('%Y', 'now', 'localtime') AS integer), 'A', 12, 1, 0, 1, datetime('now', 'localtime'), 'seed', 1, date('now', 'localtime', '-40 days') || ' 00:00:00', 366.00, date('now', 'localtime', '-10 days') || ' 00:00:00', 366.00, 'N', 0, 0, 0),
	(1, 'C', 2, CAST(strftime('%Y', 'now', 'localtime') AS integer), 'A', 15, 1, 0, 1, datetime('now', 'localtime'), 'seed', 1, date('now', 'localtime', '-20 days') || ' 00:00:00', 1220.00, date('now', 'localtime', '+10 days') || ' 00:00:00', 610.00, 'N', 0, 0, 0),
	(1, 'C', 2, CAST(strftime('%Y', 'now', 'localtime') AS integer), 'A', 15, 2, 0, 1, datetime('now', 'localtime'), 'seed', 1, date('now', 'localtime', '-20 days') || ' 00:00:00', 1220.00, date('now', 'localtime', '+40 days') || ' 00:00:00', 610.00, 'N', 0, 0, 0),
	(1, 'C', 3, CAST(strftime('%Y', 'now', 'localtime') AS integer), 'B', 7, 1, 0, 1, datetime('now', 'localtime'), 'seed', 1, date('now', 'localtime', '-30 days') || ' 00:00:00', 254.50, date('now', 'localtime') || ' 00:00:00', 254.50, 'N', 0, 0, 0);

-- A1's visits (Giro visite): customers 1 and 2 every day of the week, customer 4 on Wednesdays;
-- only the time of day counts.
INSERT INTO Calend (Az, AnaTipo, AnaCod, CodDest, CodAge, StaRec, VerRec, DataIns, UidIns, RecurLun, RecurMar, RecurMer, RecurGio, RecurVen, RecurSab, RecurDom) VALUES
	(1, 'C', 1, '', 'A1', 0, 1, datetime('now', 'localtime'), 'seed', '1900-01-01 09:00:00', '1900-01-01 09:00:00', '1900-01-01 09:00:00', '1900-01-01 09:00:00', '1900-01-01 09:00:00', '1900-01-01 09:00:00', '1900-01-01 09:00:00'),
	(1, 'C', 2, '', 'A1', 0, 1, datetime('now', 'localtime'), 'seed', '1900-01-01 11:30:00', '1900-01-01 11:30:00', '1900-01-01 11:30:00', '1900-01-01 11:30:00', '1900-01-01 11:30:00', '1900-01-01 11:30:00', '1900-01-01 11:30:00'),
	(1, 'C', 4, '', 'A1', 0, 1, datetime('now', 'localtime'), 'seed', NULL, NULL, '1900-01-01 15:00:00', NULL, NULL, NULL, NULL);

-- The customers' frequent articles (Frequenti) with their usual quantity.
INSERT INTO ArticoliFreq (Az, AnaTipo, AnaCod, CodDest, CodArt, StaRec, VerRec, DataIns, UidIns, Qta) VALUES
	(1, 'C', 1, '', 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 12),
	(1, 'C', 1, '', 'ART003', 0, 1, datetime('now', 'localtime'), 'seed', 6),
	(1, 'C', 2, '', 'ART002', 0, 1, datetime('now', 'localtime'), 'seed', 24);

-- The catalogue that A1 proposes (TbAgenti.PropCodCatal), an article on each of its two pages.
INSERT INTO CatalTes (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, DaData, AData) VALUES
	(1, 'CAT1', 0, 1, datetime('now', 'localtime'), 'seed', 'Catalogo dell''anno', date('now', 'localtime', 'start of year') || ' 00:00:00', date('now', 'localtime', 'start of year', '+1 year', '-1 day') || ' 00:00:00');

INSERT INTO CatalRig (Az, Cod, Pag, CodArt, StaRec, VerRec, DataIns, UidIns, Qta) VALUES
	(1, 'CAT1', 1, 'ART001', 0, 1, datetime('now', 'localtime'), 'seed', 6),
	(1, 'CAT1', 2, 'ART004', 0, 1, datetime('now', 'localtime'), 'seed', 1);

-- The customers' history (Storico): last year's invoices, two rows for customer 1 and one for customer 2.
INSERT INTO DocStor (Az, Tipo, Anno, Serie, Nr, Riga, StaRec, VerRec, DataIns, UidIns, AnaTipo, AnaCod, RagSoc, Data, CodAge, CodDest, TesSco1, TesSco2, TesScoC, TotImp, TotIva, Totale, CodArt, DesArt, CodUm, Qta, TipoOmag, Prz, Sco1, Sco2, Sco3, Sco4, Sco5, Sco6, PrzNetto, Imp) VALUES
	(1, 'FV', CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1, 'A', 45, 1, 0, 1, datetime('now', 'localtime'), 'seed', 'C', 1, 'Bar Centrale snc', (CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1) || '-03-15 00:00:00', 'A1', '', 0, 0, 0, 58.20, 4.27, 62.47, 'ART001', 'Acqua minerale naturale 1,5 l', 'PZ', 24, 0, 0.45, 0, 0, 0, 0, 0, 0, 0.45, 10.80),
	(1, 'FV', CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1, 'A', 45, 2, 0, 1, datetime('now', 'localtime'), 'seed', 'C', 1, 'Bar Centrale snc', (CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1) || '-03-15 00:00:00', 'A1', '', 0, 0, 0, 58.20, 4.27, 62.47, 'ART003', 'Olio extravergine di oliva 1 l', 'PZ', 6, 0, 7.90, 0, 0, 0, 0, 0, 0, 7.90, 47.40),
	(1, 'FV', CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1, 'A', 52, 1, 0, 1, datetime('now', 'localtime'), 'seed', 'C', 2, 'Ristorante Da Gino', (CAST(strftime('%Y', 'now', 'localtime') AS integer) - 1) || '-04-20 00:00:00', 'A1', '', 0, 0, 0, 34.13, 1.37, 35.50, 'ART002', 'Pasta di semola 500 g', 'PZ', 48, 0, 0.79, 10, 0, 0, 0, 0, 0, 0.711, 34.13);

-- The customers' progressives kept by the head office: exposure (TotEsp) is the open due items above,
-- the residual credit (FidoRes) the credit granted (FidoCon) less the exposure; the invoices are the
-- figures of the reference month (ResMeseRif) for the returns. No DDT waits to be invoiced.
INSERT INTO ProgrAnag (Az, AnaTipo, AnaCod, CodDest, StaRec, VerRec, DataIns, UidIns, TotBVDaFat, TotBVImpPag, TotEsp, TotFatImpPag, TotRDScadImpPag, TotInsImpPag, ResMeseRif, ResTotFatPrec, ResTotBVDaFatPrec, ResTotFat, ResTotBVDaFat, ResUti, FidoCon, FidoRes) VALUES
	(1, 'C', 1, '', 0, 1, datetime('now', 'localtime'), 'seed', 0, 0, 366.00, 0, 0, 0, CAST(strftime('%m', 'now', 'localtime') AS integer), 366.00, 0, 0, 0, 0, 2000.00, 1634.00),
	(1, 'C', 2, '', 0, 1, datetime('now', 'localtime'), 'seed', 0, 0, 1220.00, 0, 0, 0, CAST(strftime('%m', 'now', 'localtime') AS integer), 1220.00, 0, 0, 0, 0, 5000.00, 3780.00),
	(1, 'C', 3, '', 0, 1, datetime('now', 'localtime'), 'seed', 0, 0, 254.50, 0, 0, 0, CAST(strftime('%m', 'now', 'localtime') AS integer), 254.50, 0, 0, 0, 0, 1000.00, 745.50);

-- The device reads the options of its agent's scope (Ambito) only; Tipo is the kind of value
-- (LorleTec.Core.Config.ValueTypes: 1 text, 2 number, 5 yes/no).
INSERT INTO Opzioni (Id, StaRec, VerRec, DataIns, UidIns, Fam, Nome, Area, Azienda, Dispositivo, Username, Ambito, Tipo, Val) VALUES
	(1001, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.Gestione Listini', NULL, 1, NULL, NULL, '<tbagenti.cod>A1</tbagenti.cod>', 1, '1,2'),
	(1002, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.Gestione Sconti', NULL, 1, NULL, NULL, '<tbagenti.cod>A1</tbagenti.cod>', 1, '1,2,3'),
	(1003, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.Gestione Lotti', NULL, 1, NULL, NULL, '<tbagenti.cod>A1</tbagenti.cod>', 2, '0'),
	(1004, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.CR salva riga', NULL, 1, NULL, NULL, '<tbagenti.cod>A1</tbagenti.cod>', 5, '1'),
	(1005, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.Prop. tot. colli', NULL, 1, NULL, NULL, '<tbagenti.cod>A1</tbagenti.cod>', 5, '1'),
	(1006, 0, 1, datetime('now', 'localtime'), 'seed', 'One', 'BriraRa.Globali.GG espos entro', NULL, 1, NULL, NULL, '<tbagenti.cod>A2</tbagenti.cod>', 2, '30');

-- The article files: FilesTes '' holds in Path the folder the files are read from, which
-- OneSyncServer sets to its --files folder (articoli/) when it starts.
INSERT INTO FilesTes (Az, Cod, StaRec, VerRec, DataIns, UidIns, Des, Path) VALUES
	(1, '', 0, 1, datetime('now', 'localtime'), 'seed', 'Immagini articoli', NULL);

INSERT INTO FilesRig (Az, Cod, Id, StaRec, VerRec, DataIns, UidIns, Des, Tipo, Url, CodArt) VALUES
	(1, '', 1, 0, 1, datetime('now', 'localtime'), 'seed', 'Acqua minerale', 0, 'art001.jpg', 'ART001'),
	(1, '', 2, 0, 1, datetime('now', 'localtime'), 'seed', 'Pasta di semola', 0, 'art002.jpg', 'ART002');
