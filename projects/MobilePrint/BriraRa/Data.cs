namespace BriraRa
{
	using System;
	using System.Data;
	using System.Data.Common;
	using LorleTec.Core;
  using System.Windows.Forms;

	/// <summary>
	/// Vi sono le funzioni per l'accesso al db dell'applicazione MobilePrint.
	/// </summary>
	public class Data 
	{
		/// <summary>
		/// One adapter and one command serve every query. Each method overwrites CommandText before
		/// filling, so calls on the same instance must not overlap.
		/// </summary>
		private DbDataAdapter adp;
		private DbCommand cmd;
		private DbConnection cn;
		private short az;
		private string azString;

    /// <summary>
    /// The text is a format string with {0} company, {1} subject type and {2} subject code. Any
    /// literal brace added to the SQL would break string.Format.
    /// </summary>
    private string SqlAnag
    {
      get
      {
        string sql = " SELECT Anag.RagSoc";
        sql += " ,Anag.Ind";
        sql += " ,Anag.Cap";
        sql += " ,Anag.Citta";
        sql += " ,Anag.Prov";
        sql += " ,Anag.CodFis";
        sql += " ,Anag.ParIva";
        sql += " ,Anag.Tel";
        sql += " ,Anag.Fax";
        sql += " ,Anag.Cel";
        sql += " ,Anag.Contatto";
        sql += " ,Anag.Email";
        sql += " ,Anag.Rifat";
        sql += " ,Anag.TipoUM";
        sql += " ,Anag.AnaTipofat";
        sql += " ,Anag.AnaCodFat";
        sql += " ,AnagAbb.CodExtTras";
        // The left join keeps the subject even when no AnagAbb row links it to its invoicing
        // subject. CodExtTras is then null.
        sql += " FROM Anag LEFT JOIN AnagAbb ON Anag.Az = AnagAbb.Az AND Anag.Cod = AnagAbb.AnaCod1 AND Anag.AnaCodFat = AnagAbb.AnaCod2";
        sql += " WHERE Anag.Az = {0} AND Anag.Tipo = {1} AND Anag.Cod = {2}";

        return sql;
      }
    }

		/// <summary>
		/// Crea e inizializza i campi della classe Data.
		/// </summary>
		/// <param name="connection">Un DbConnection creato per il database dell'applicazione MobilePrint.</param>
		/// <param name="az">L'identificativo dell'azienda a partire dalla quale si vogliono estrarre i dati.</param>
		public Data(DbConnection connection, short az)
		{
			// L'oggetto con cui è settata la connessione+
			this.cn = connection;
			// L'azienda a partire dalla quale si vogliono estrarre i dati
			this.az = az;
			// The company code is converted to text once and concatenated into every query as a
			// number.
			this.azString = az.ToString();
			// La connessione al database 
			this.cmd = Shared.DataProvider.CreateCommand(this.cn);
			this.adp = Shared.DataProvider.CreateDataAdapter(this.cmd);
		}

		/// <summary>
		/// Racchiude un testo tra apici raddoppiando gli apici interni.
		/// </summary>
		/// <param name="value">Testo da inserire nella query.</param>
		/// <returns></returns>
		private static string Quote(string value)
		{
			// Doubling inner quotes keeps the text a single SQL literal. For example, O'Neil
			// becomes 'O''Neil', and null becomes ''.
			return "'" + (value ?? "").Replace("'", "''") + "'";
		}

		/// <summary>
		/// Estrae i dati dei pagamenti
		/// </summary>
		/// <param name="anno">Anno del documento di cui si vogliono estrarre le scadenze dei pagamenti</param>
		/// <param name="nr">numero del pagamento</param>
		/// <returns></returns>
		public DataTable GetPagamenti(short anno, string codAge, int nr)
		{
			DataTable table = new DataTable("Pagamenti");
            
			string where = "";
			where = where + "(ScadenPag.Az = " + this.azString + ") AND ";
			where = where + "(ScadenPag.Anno = " + Conversions.ToSql(anno) + ") AND ";
			where = where + "(ScadenPag.CodAge = " + Conversions.ToSql(codAge) + ") AND "; 
			where = where + "(ScadenPag.Nr = " + Conversions.ToSql(nr) + ")";

			// Every join is a left join, so a collection row is returned even when its agent,
			// subject, destination or instalment is missing. Those columns are then null.
			string sql = @"
                SELECT 
                    ScadenPag.Az, ScadenPag.AnaCod, ScadenPag.AnaTipo, 
                    ScadenPag.Nr, ScadenPag.Riga, ScadenPag.Anno, 
                    ScadenPag.ImpPag, ScadenPag.DataPag, ScadenPag.CodDest, ScadenPag.CodAge,
                    Scaden.Anno AS AnnoScaden, Scaden.Serie, Scaden.Num, Scaden.Rata, Scaden.DataFat, 
                    Scaden.DataScad, Scaden.Imp, Scaden.Ins, <RataTotPag>,
                    TbAgenti.Des, 
                    Anag.RagSoc, Anag.Ind, Anag.Citta, Anag.Prov, Anag.Cap, Anag.CodFis, Anag.ParIva, 
                    AnagDest.Ind AS IndAnagDest, AnagDest.RagSoc AS RagSocAnagDest, AnagDest.Cap AS CapAnagDest, 
                    AnagDest.Citta AS CittaAnagDest, AnagDest.Prov AS ProvAnagDest
                FROM ScadenPag
                    LEFT OUTER JOIN TbAgenti ON
                        ScadenPag.Az = TbAgenti.Az AND ScadenPag.CodAge = TbAgenti.Cod
                    LEFT OUTER JOIN Anag ON 
                        ScadenPag.Az = Anag.Az AND ScadenPag.AnaCod = Anag.Cod  AND ScadenPag.AnaTipo = Anag.Tipo
                    LEFT OUTER JOIN AnagDest ON 
                        ScadenPag.AnaCod = AnagDest.AnaCod 
                        AND ScadenPag.AnaTipo = AnagDest.AnaTipo 
                        AND ScadenPag.Az = AnagDest.Az
                        AND ScadenPag.CodDest = AnagDest.Cod                             
                    LEFT OUTER JOIN Scaden ON 
                        ScadenPag.Az = Scaden.Az 
                        AND ScadenPag.ScaAnno = Scaden.Anno 
                        AND ScadenPag.ScaSerie = Scaden.Serie
                        AND ScadenPag.ScaNum = Scaden.Num 
                        AND ScadenPag.ScaRata = Scaden.Rata
                        AND ScadenPag.AnaTipo = Scaden.AnaTipo 
                        AND ScadenPag.AnaCod = Scaden.AnaCod 
                WHERE " + where + " ORDER BY Scaden.Num, Scaden.Ins, Scaden.Rata";

      // The placeholder puts a numeric RataTotPag column of value 0 into the filled table, so the
      // loop below can assign decimals to it. SQL CE needs an explicit money type; SQLite gets
      // 0 through round.
      if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
      {
        sql = sql.Replace("<RataTotPag>", "convert(money,0) as RataTotPag");
      }
      else
      {
        sql = sql.Replace("<RataTotPag>", "round(0, 0) as RataTotPag");
      }

			this.cmd.CommandText = sql;
			// The table is filled before the loop because the loop needs each row's instalment
			// keys to compute RataTotPag.
			this.adp.Fill(table);

			DataTable innerTable = new DataTable("TotFattPag");

			short rata;
			foreach (DataRow pagRow in table.Rows)
			{
				rata = Conversions.ToShort(pagRow, "Rata");

				// Rows whose Rata converts to 0 keep the placeholder 0 and trigger no extra query.
				if (rata != 0)
				{
					// Ricalcolo il totale pagato sulla fattura			
					innerTable.Clear();
					// COALESCE returns 0 when no other payment matches, so the query always yields
					// one row.
					sql = "SELECT COALESCE(SUM(ImpPag), 0) AS TotPag FROM ScadenPag ";
					sql += " WHERE ";
					sql = sql + " ScadenPag.Az = " + this.azString;
					sql = sql + " AND ScadenPag.ScaSerie = " + Conversions.ToSql(Conversions.ToString(pagRow, "Serie"));
					sql = sql + " AND ScadenPag.ScaAnno = " + Conversions.ToSql(Conversions.ToShort(pagRow, "AnnoScaden"));
					sql = sql + " AND ScadenPag.ScaNum = " + Conversions.ToSql(Conversions.ToInt(pagRow, "Num"));
					sql = sql + " AND ScadenPag.ScaRata = " + Conversions.ToSql(rata);
					sql = sql + " AND ScadenPag.AnaTipo = " + Conversions.ToSql(Conversions.ToString(pagRow, "AnaTipo"));
					sql = sql + " AND ScadenPag.AnaCod = " + Conversions.ToSql(Conversions.ToInt(pagRow, "AnaCod"));
					// Excluding the current collection's own rows (same where) means RataTotPag
					// holds only what other collections have paid on the same instalment. For
					// example, instalment 500, other collections 200, and this collection 100
					// gives RataTotPag 200.
					sql = sql + " AND NOT (" + where + ")";

					this.cmd.CommandText = sql;
					this.adp.Fill(innerTable);
					if (innerTable.Rows.Count > 0)
					{
						pagRow.BeginEdit();
						pagRow["RataTotPag"] = Conversions.ToDecimal(innerTable.Rows[0], "TotPag");
						pagRow.EndEdit();
					}
				}
			}

			return table;
		}

		/// <summary>
		/// Estrae il totale già pagato di una fattura.
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto che ha emesso la fattura.</param>
		/// <param name="anaCod">Codice del soggetto che ha emesso la fattura.</param>
		/// <returns></returns>
		public DataTable GetTotFatPag(string anaTipo, int anaCod)
		{
			DataTable table = new DataTable("TotFattPag");
			// Only payments whose instalment still exists in Scaden and passes the filters below
			// are summed. COALESCE gives 0 when nothing matches.
			string sql = "SELECT COALESCE(SUM(ImpPag), 0) AS TotPag FROM ScadenPag ";
			sql += " INNER JOIN Scaden ON ";
			sql += " Scaden.Az = ScadenPag.Az AND ";
			sql += " Scaden.Anno = ScadenPag.ScaAnno AND ";
			sql += " Scaden.Rata = ScadenPag.ScaRata AND ";
			sql += " Scaden.Num = ScadenPag.ScaNum AND ";
			sql += " Scaden.Serie = ScadenPag.ScaSerie AND ";
			sql += " Scaden.AnaCod = ScadenPag.AnaCod AND ";
			sql += " Scaden.AnaTipo = ScadenPag.AnaTipo ";
			sql += " WHERE ";
			sql = sql + "ScadenPag.Az = " + this.azString + " AND ";
			sql = sql + "ScadenPag.AnaTipo = " + Conversions.ToSql(anaTipo) + " AND ";
			sql = sql + "ScadenPag.AnaCod = " + Conversions.ToSql(anaCod) + " AND ";
			// Instalments marked as settled ('S') are excluded. A null Saldo counts as not
			// settled.
			sql += "Coalesce(Scaden.Saldo, '') <> 'S' AND  ";
			// Ins 0 selects ordinary instalments. GetTotIns and GetTotPagIns use Ins 1 for unpaid
			// ones, and a null counts as 0.
			sql += "Coalesce(Scaden.Ins,0) = 0";
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae il totale in fattura di un soggetto.
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto che ha emesso la fattura.</param>
		/// <param name="anaCod">Codice del soggetto che ha emesso la fattura.</param>
		/// <returns></returns>
		public DataTable GetTotFat(string anaTipo, int anaCod)
		{
			DataTable table = new DataTable("TotFatturati");
			string sql = "SELECT COALESCE(SUM(Imp), 0) AS Res FROM Scaden ";
			sql += " WHERE ";
			sql = sql + "Scaden.Az = " + this.azString + " AND ";
			sql = sql + "Scaden.AnaTipo = " + Conversions.ToSql(anaTipo) + " AND ";
			sql = sql + "Scaden.AnaCod = " + Conversions.ToSql(anaCod) + " AND ";
			sql += "CoalEsce(Scaden.Saldo, '') <> 'S' AND  ";
			sql += "Coalesce(Scaden.Ins,0) = 0";
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae il totale in inscluti di un soggetto.
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto che ha emesso la fattura.</param>
		/// <param name="anaCod">Codice del soggetto che ha emesso la fattura.</param>
		/// <returns></returns>
		public DataTable GetTotIns(string anaTipo, int anaCod)
		{
			DataTable table = new DataTable("TotInsoluti");
			string sql = "SELECT COALESCE(SUM(Imp), 0) AS Res FROM Scaden WHERE ";
			sql = sql + "Scaden.Az = " + this.azString + " AND ";
			sql = sql + "Scaden.AnaTipo = " + Conversions.ToSql(anaTipo) + " AND ";
			sql = sql + "Scaden.AnaCod = " + Conversions.ToSql(anaCod) + " AND ";
			sql += "CoalEsce(Scaden.Saldo, '') <> 'S' AND  ";
			sql += "Coalesce(Scaden.Ins,0) = 1";
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae il totale pagato degli insoluti di un soggetto.
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto che ha emesso la fattura.</param>
		/// <param name="anaCod">Codice del soggetto che ha emesso la fattura.</param>
		/// <returns></returns>
		public DataTable GetTotPagIns(string anaTipo, int anaCod)
		{
			DataTable table = new DataTable("TotInsPag");
			string sql = "SELECT COALESCE(SUM(ImpPag), 0) AS TotPag FROM ScadenPag ";
			sql += " INNER JOIN Scaden ON ";
			sql += " Scaden.Az = ScadenPag.Az AND ";
			sql += " Scaden.Anno = ScadenPag.ScaAnno AND ";
			sql += " Scaden.Rata = ScadenPag.ScaRata AND ";
			sql += " Scaden.Num = ScadenPag.ScaNum AND ";
			sql += " Scaden.Serie = ScadenPag.ScaSerie AND ";
			sql += " Scaden.AnaCod = ScadenPag.AnaCod AND ";
			sql += " Scaden.AnaTipo = ScadenPag.AnaTipo ";
			sql += " WHERE ";
			sql = sql + "ScadenPag.Az = " + this.azString + " AND ";
			sql = sql + "ScadenPag.AnaTipo = " + Conversions.ToSql(anaTipo) + " AND ";
			sql = sql + "ScadenPag.AnaCod = " + Conversions.ToSql(anaCod) + " AND ";
			sql += "Coalesce(Scaden.Saldo, '') <> 'S' AND  ";
			sql += "Coalesce(Scaden.Ins,0) = 1";
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae il totale dei ddt che devono essere fatturati di un soggetto.
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto che ha emesso la fattura.</param>
		/// <param name="anaCod">Codice del soggetto che ha emesso la fattura.</param>
		/// <param name="codDest">Codice della destinazione in anagrafica.</param>
		/// <returns></returns>
		public DataTable GetTotDdt(string anaTipo, int anaCod, string codDest)
		{
			// Totale ddt non fatturati.
			DataTable table = new DataTable("TotDdt");
			string sql = "SELECT ";
			// The difference is rounded to cents. For example, to invoice 150.456 and already paid
			// 50 gives 100.46. Nulls count as 0.
			sql += "round(COALESCE(ProgrAnag.TotBVDaFat, 0) - COALESCE(ProgrAnag.TotBVImpPag, 0), 2) as Res ";
			sql += "FROM ProgrAnag ";
			sql = sql + "WHERE ProgrAnag.Az = " + this.azString + " AND ";
			sql = sql + "ProgrAnag.AnaTipo = " + Conversions.ToSql(anaTipo) + " AND ";
			sql = sql + "ProgrAnag.AnaCod = " + Conversions.ToSql(anaCod) + " AND ";
			sql = sql + "ProgrAnag.CodDest = " + Conversions.ToSql(codDest);
			this.cmd.CommandText = sql;
			this.adp.Fill(table);

			// Totale movimenti non fatturati
			DataTable tableTmp = new DataTable("TotDdtTmp");
			// Every occurrence of the text ProgrAnag is replaced, column prefixes included. The
			// same query therefore runs on ProgrAnagTmp, provided that table has the same columns.
			sql = sql.Replace("ProgrAnag", "ProgrAnagTmp");
			this.cmd.CommandText = sql;
			this.adp.Fill(tableTmp);

			// Somma del totale
			decimal res = 0;
			decimal resTmp = 0;
			if (tableTmp.Rows.Count > 0)
			{
				resTmp = Conversions.ToDecimal(tableTmp.Rows[0], "Res");
			}
			if (table.Rows.Count > 0)
			{
				res = Conversions.ToDecimal(table.Rows[0], "Res");
        table.Rows[0].BeginEdit();
				// The total is the sum of the ProgrAnag and ProgrAnagTmp results. A missing row on
				// either side counts as 0.
				table.Rows[0]["Res"] = res + resTmp;
        table.Rows[0].EndEdit();
			}
			else
			{
				// When ProgrAnag has no row for this destination, the table still returns one row
				// holding only the temporary total.
				table.Rows.Add(resTmp);
			}
			return table;
		}

		/// <summary>
		/// Estrae la testata di un documento.
		/// </summary>
		/// <param name="tipo">Tip del documento</param>
		/// <param name="anno">Anno del documento.</param>
		/// <param name="serie">Serie del documento.</param>
		/// <param name="nr">Numero del documento.</param>
		/// <returns></returns>
		public DataTable GetDocTes(string tipo, short anno, string serie, int nr)
		{
			DataTable table = new DataTable("DocTes");
			string sql = "select ";
			sql += " DocTes.Az";
			sql += " ,DocTes.Tipo";
			sql += " ,DocTes.Anno";
			sql += " ,DocTes.Serie";
			sql += " ,DocTes.Nr";
			sql += " ,DocTes.AnaTipo";
			sql += " ,DocTes.AnaCod";
			sql += " ,DocTes.Data";
			sql += " ,DocTes.Sco1";
			sql += " ,DocTes.Sco2";
			sql += " ,DocTes.ScoComm";
			sql += " ,DocTes.CodBudget";
			sql += " ,DocTes.ImpPag";
			sql += " ,DocTes.DataPag";
			sql += " ,DocTes.ImpOmag";
			sql += " ,DocTes.TotOmag";
			sql += " ,DocTes.TotImp";
			sql += " ,DocTes.TotIva";
			sql += " ,DocTes.Totale";
			sql += " ,DocTes.TotColli";
			sql += " ,DocTes.Abi";
			sql += " ,DocTes.Cab";
			sql += " ,DocTes.AbiDes";
			sql += " ,DocTes.CabDes";
			sql += " ,DocTes.CodPag";
			sql += " ,TbPaga.Des as DesPag";
			sql += " ,DocTes.CodPorto";
			sql += " ,DocTes.CodVett";
			sql += " ,DocTes.CodDest";
			sql += " ,DocTes.CodAge";
			sql += " ,DocTes.CodList";
			sql += " ,DocTes.CodSped";
			sql += " ,DocTes.CodCauTra";
      sql += " ,DocTes.DataCons";
			sql += " ,DocTes.Targa";
			sql += " ,DocTes.Note";
			sql += " ,DocTes.FlgInvio";
			sql += " ,DocTes.InvEmAge";
			sql += " ,DocTes.NoFat";
			sql += " ,DocTes.Evas";
			sql += " ,DocTes.Stadoc";
			sql += " ,DocTes.Starec";
			sql += " ,DocTes.CodDocPro";
			sql += " ,TbDocPro.StamPrz as StamPrz";
			sql += " ,TbDocPro.StamTot as StamTot";
			sql += " ,TbDocPro.StamSitCF as StamSitCF";
			sql += " FROM DocTes ";
			sql += " LEFT JOIN TbPaga ON DocTes.Az = TbPaga.Az and DocTes.CodPag = TbPaga.Cod";
			sql += " LEFT JOIN TbDocPro ON DocTes.Az = TbDocPro.Az and DocTes.CodDocPro = TbDocPro.Cod";
			sql += " where DocTes.az = " + this.azString + " and";
			sql += " DocTes.tipo = " + Quote(tipo) + " and";
			sql += " DocTes.anno = " + anno + " and";
			sql += " DocTes.serie = " + Quote(serie) + " and";
			sql += " DocTes.nr = " + nr.ToString();
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae il totale di un documento.
		/// </summary>
		/// <param name="tipo">Tip del documento</param>
		/// <param name="anno">Anno del documento.</param>
		/// <param name="serie">Serie del documento.</param>
		/// <param name="nr">Numero del documento.</param>
		/// <returns></returns>
		public DataTable GetTotali(string tipo, short anno, string serie, int nr)
		{
			DataTable table = new DataTable("Totali");
			string sql = "SELECT";
			sql += " TotInLinea.AlIva1 as Aliquota1";
			sql += " ,TotInLinea.Impon1 as Imponibile1";
			sql += " ,TotInLinea.Impos1 as Imposta1";
			sql += " ,(TotInLinea.Impon1 + TotInLinea.Impos1) AS TotAliq1";
			sql += " ,TotInLinea.AlIva2 as Aliquota2";
			sql += " ,TotInLinea.Impon2 as Imponibile2";
			sql += " ,TotInLinea.Impos2 as Imposta2";
			sql += " ,(TotInLinea.Impon2 + TotInLinea.Impos2) AS TotAliq2";
			sql += " ,TotInLinea.AlIva3 as Aliquota3";
			sql += " ,TotInLinea.Impon3 as Imponibile3";
			sql += " ,TotInLinea.Impos3 as Imposta3";
			sql += " ,(TotInLinea.Impon3 + TotInLinea.Impos3) AS TotAliq3";
			sql += " ,TotInLinea.AlIva4 as Aliquota4";
			sql += " ,TotInLinea.Impon4 as Imponibile4";
			sql += " ,TotInLinea.Impos4 as Imposta4";
			sql += " ,(TotInLinea.Impon4 + TotInLinea.Impos4) AS TotAliq4";
			sql += " ,TotInLinea.AlIva5 as Aliquota5";
			sql += " ,TotInLinea.Impon5 as Imponibile5";
			sql += " ,TotInLinea.Impos5 as Imposta5";
			sql += " ,(TotInLinea.Impon5 + TotInLinea.Impos5) AS TotAliq5";
			sql += " ,TotFatSosp, TotDocDaPag, TotInsSosp, TotPagFat, TotPagIns, TotDdtSosp";
			sql += " FROM TotInLinea ";
			sql += " where TotInLinea.az = " + this.azString + " and";
			sql += " TotInLinea.tipo = " + Quote(tipo) + " and";
			sql += " TotInLinea.anno = " + anno + " and";
			sql += " TotInLinea.serie = " + Quote(serie) + " and";
			sql += " TotInLinea.nr = " + nr.ToString();
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae le righe di un documento.
		/// </summary>
		/// <param name="tipo">Tip del documento</param>
		/// <param name="anno">Anno del documento.</param>
		/// <param name="serie">Serie del documento.</param>
		/// <param name="nr">Numero del documento.</param>
		/// <param name="anaTipo">Tipo del destinatario del documento.</param>
		/// <param name="anaCod">Codice del destinatario del documento.</param>
		/// <param name="lottiEsplosi">Vera se i lotti devono essere esplosi</param>
		/// <returns></returns>
		public DataTable GetDocRig(string tipo, short anno, string serie, int nr, string anaTipo, int anaCod, string anaTipoFat, int anaCodFat, bool lottiEsplosi)
		{
			DataTable table = new DataTable("DocRig");
			string sql = "SELECT";
			sql += " DocRig.Az";
			sql += " ,DocRig.Tipo";
			sql += " ,DocRig.Anno";
			sql += " ,DocRig.Serie";
			sql += " ,DocRig.Nr";
			sql += " ,DocRig.Riga";
			if (lottiEsplosi)
			{
				// SubRiga is coalesced to 0 so that lines without detail rows still get a sortable
				// value and match across both halves of the union.
				sql += " ,coalesce(DocRigDet.SubRiga, 0) as DocRigDet_SubRiga";
			}
			sql += " ,DocRig.CodArt";
			sql += " ,DocRig.DesArt";
			sql += " ,DocRig.DesAna";
			sql += " ,DocRig.CodUm";
			sql += " ,DocRig.Qta";
			sql += " ,DocRig.CodUmMag";
			sql += " ,DocRig.QtaMag";
			sql += " ,DocRig.CodUmAnag";
			sql += " ,DocRig.QtaAnag";
			sql += " ,DocRig.QtaEvas";
			sql += " ,DocRig.Evas";
			sql += " ,DocRig.QtaPren";
			sql += " ,DocRig.TipoOmag";
			sql += " ,DocRig.Prz";
			sql += " ,DocRig.Sco1";
			sql += " ,DocRig.Sco2";
			sql += " ,DocRig.Sco3";
			sql += " ,DocRig.Sco4";
			sql += " ,DocRig.Sco5";
			sql += " ,DocRig.Sco6";
			sql += " ,DocRig.PrzNetto";
			sql += " ,DocRig.Imp";
			sql += " ,DocRig.CodIva";
			sql += " ,DocRig.DataCons";
			sql += " ,DocRig.CodCau";
			sql += " ,DocRig.CodMag";
			if (!lottiEsplosi)
			{
				// Note is selected only when lots are not exploded, so consumers of the exploded
				// table must not expect that column.
				sql += " ,DocRig.Note";
			}
			sql += " ,DocRig.Starec";
			sql += " ,DocRig.AnaCodCes";
			sql += " ,articoliclifor.codartcf AS ArtCliFor_CodArtCF";
			// The invoicing-customer article code column exists only when anaCodFat is not 0.
			// Readers of the table must check that the column is present before using it.
			if (anaCodFat != 0)
			{
				sql += " ,articolicliforFat.codartcf AS ArtCliFor_CodArtCFFat";
			}
			sql += " ,tbCauMag.ValResoCli AS tbCauMag_ValResoCli";
			sql += " ,tbCauMag.DesSint AS tbCauMag_DesSint";
			sql += " ,tbIva.Aliq AS tbIva_Aliq";
			sql += " ,AnagCes.RagSoc as AnagCes_RagSoc";
			sql += " ,AnagCes.Ind as AnagCes_Ind";
			sql += " ,AnagCes.Cap as AnagCes_Cap";
			sql += " ,AnagCes.Citta as AnagCes_Citta";
			sql += " ,AnagCes.Prov as AnagCes_Prov";
			sql += " ,AnagCes.ParIva as AnagCes_ParIva";
			sql += " ,Articoli.DesEcr as Articoli_DesEcr";
			sql += " ,Articoli.QtaConf as Articoli_QtaConf";
			sql += " ,Articoli.CodRagr1 as Articoli_CodRagr1";
			sql += " ,Articoli.CodGMerc as Articoli_CodGMerc";
			sql += " ,Articoli.CodSGMerc as Articoli_CodSGMerc";
			if (lottiEsplosi)
			{
				sql += " ,DocRigDet.CodLotto as DocRigDet_CodLotto";
				sql += " ,DocRigDet.CodUm as DocRigDet_CodUm";
				sql += " ,DocRigDet.Qta as DocRigDet_Qta";
				sql += " ,DocRigDet.CodUmMag as DocRigDet_CodUmMag";
				sql += " ,DocRigDet.QtaMag as DocRigDet_QtaMag";
				sql += " ,DocRigDet.CodUmAnag as DocRigDet_CodUmAnag";
				sql += " ,DocRigDet.QtaAnag as DocRigDet_QtaAnag";
				sql += " ,ArticoliLotti.CodAlt as ArticoliLotti_CodAlt";
			}
			sql += " FROM DocRig ";
			sql += " LEFT JOIN Articoli ON";
			sql += " Articoli.Az = DocRig.Az AND";
			sql += " Articoli.Cod = DocRig.CodArt";
			sql += " LEFT JOIN tbIva ON";
			sql += " tbIva.Az = DocRig.Az AND";
			sql += " tbIva.Cod = DocRig.CodIva ";
			sql += " LEFT JOIN Anag AnagCes ON";
			sql += " DocRig.Az = AnagCes.Az";
			sql += " AND DocRig.AnaCodCes = AnagCes.Cod";
			// Only customers (type 'C') are joined as the transferee, whatever the document's own
			// AnaTipo is.
			sql += " AND 'C' = AnagCes.Tipo";
			sql += " LEFT JOIN tbCauMag ON";
			sql += " tbCauMag.Az = DocRig.Az AND";
			sql += " tbCauMag.Cod = DocRig.CodCau";
			sql += " LEFT JOIN articoliclifor ON";
			sql += " DocRig.az = articoliclifor.az and";
			sql += " " + Conversions.ToSql(anaTipo) + " = articoliclifor.anatipo and";
			sql += " " + Conversions.ToSql(anaCod) + " = articoliclifor.anacod and";
			sql += " DocRig.codart = articoliclifor.codart";
			// This join must stay under the same condition as the matching select column above.
			// Otherwise the query references an alias that was never joined.
			if (anaCodFat != 0)
			{
				sql += " LEFT JOIN articoliclifor articolicliforFat on";
				sql += " DocRig.az = articolicliforFat.az and";
				sql += " " + Conversions.ToSql(anaTipoFat) + " = articolicliforFat.anatipo and";
				sql += " " + Conversions.ToSql(anaCodFat) + "  = articolicliforFat.anacod and";
				sql += " DocRig.codart = articolicliforFat.codart";
			}

			string sqlFinale = "";

			if (lottiEsplosi)
			{
				sql += " LEFT JOIN DocRigDet ON ";
				sql += " DocRig.Az = DocRigDet.Az";
				sql += " AND DocRig.Tipo = DocRigDet.Tipo";
				sql += " AND DocRig.Anno = DocRigDet.Anno";
				sql += " AND DocRig.Serie = DocRigDet.Serie";
				sql += " AND DocRig.Nr = DocRigDet.Nr";
				sql += " AND DocRig.Riga = DocRigDet.Riga";
				// This condition is the exact text the union removes for its second branch.
				// Changing its spelling or spacing here breaks the Replace below, and both
				// branches would become identical.
				sql += " AND DocRigDet.SubRiga = -1";
				sql += " LEFT JOIN ArticoliLotti ON ";
				sql += " DocRigDet.Az = ArticoliLotti.Az";
				sql += " AND DocRig.CodArt = ArticoliLotti.CodArt";
				sql += " AND DocRigDet.CodLotto = ArticoliLotti.Cod";
				sql += " WHERE DocRig.az = " + this.azString + " and";
				sql += " DocRig.tipo = " + Quote(tipo) + " and";
				sql += " DocRig.anno = " + anno + " and";
				sql += " DocRig.serie = " + Quote(serie) + " and";
				sql += " DocRig.nr = " + nr.ToString();

				// The first branch joins only the detail row with SubRiga -1, and the second joins
				// every detail row. UNION drops identical rows, so a line with no detail rows
				// appears once, with SubRiga 0 from the coalesce, instead of twice. A line with
				// lots gives one row per detail row.
				sqlFinale = "SELECT * FROM (" + sql + " UNION " + sql.Replace(" AND DocRigDet.SubRiga = -1", "") + ") DocRig";
			}
			else
			{
				sqlFinale = sql;
				sqlFinale = sqlFinale + " WHERE DocRig.az = " + this.azString + " and";
				sqlFinale = sqlFinale + " DocRig.tipo = " + Quote(tipo) + " and";
				sqlFinale = sqlFinale + " DocRig.anno = " + anno + " and";
				sqlFinale = sqlFinale + " DocRig.serie = " + Quote(serie) + " and";
				sqlFinale = sqlFinale + " DocRig.nr = " + nr.ToString();
			}

			if (lottiEsplosi)
			{
				// The union is wrapped as a subquery named DocRig, so the sort must use the outer
				// alias and the DocRigDet_SubRiga column alias, not the inner table names. Lot
				// rows then follow their parent line in SubRiga order.
				sqlFinale += " ORDER BY DocRig.riga, DocRig.DocRigDet_SubRiga";
			}

			this.cmd.CommandText = sqlFinale;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae le righe di un documento.
		/// </summary>
		/// <param name="tipo">Tip del documento</param>
		/// <param name="anno">Anno del documento.</param>
		/// <param name="serie">Serie del documento.</param>
		/// <param name="nr">Numero del documento.</param>
		/// <returns></returns>
		public DataTable GetDocRigDet(string tipo, short anno, string serie, int nr)
		{
			DataTable table = new DataTable("DocRigDet");
			string sql = @"SELECT DocRigDet.Az
                       ,DocRigDet.Tipo
                       ,DocRigDet.Anno
                       ,DocRigDet.Serie
                       ,DocRigDet.Nr
                       ,DocRigDet.Riga
                       ,DocRigDet.CodLotto
                       ,DocRigDet.CodUm
                       ,DocRigDet.Qta
                       ,DocRigDet.CodUmMag
                       ,DocRigDet.QtaMag
                       ,DocRigDet.CodUmAnag
                       ,DocRigDet.QtaAnag
                       ,DocRig.CodArt
                       ,ArticoliLotti.CodAlt";
			sql += " FROM DocRigDet INNER JOIN DocRig ON ";
			sql += " DocRigDet.Az = DocRig.Az";
			sql += " AND DocRigDet.Tipo = DocRig.Tipo";
			sql += " AND DocRigDet.Anno = DocRig.Anno";
			sql += " AND DocRigDet.Serie = DocRig.Serie";
			sql += " AND DocRigDet.Nr = DocRig.Nr";
			sql += " AND DocRigDet.Riga = DocRig.Riga";
			sql += " LEFT JOIN ArticoliLotti ON ";
			sql += " DocRigDet.Az = ArticoliLotti.Az";
			sql += " AND DocRig.CodArt = ArticoliLotti.CodArt";
			sql += " AND DocRigDet.CodLotto = ArticoliLotti.Cod";
			sql += " WHERE DocRigDet.az = " + this.azString + " and";
			sql += " DocRigDet.tipo = " + Quote(tipo) + " and";
			sql += " DocRigDet.anno = " + anno + " and";
			sql += " DocRigDet.serie = " + Quote(serie) + " and";
			sql += " DocRigDet.nr = " + nr.ToString();
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae la scheda anagrafica di un soggetto richiesto
		/// </summary>
		/// <param name="anaTipo">Tipo del soggetto richiesto.</param>
		/// <param name="anaCod">Codice del soggetto richiesto.</param>
		/// <returns></returns>
		public DataTable GetAnag(string anaTipo, int anaCod)
		{
			DataTable table = new DataTable("Anag");
			this.cmd.CommandText = string.Format(this.SqlAnag, this.azString, Conversions.ToSql(anaTipo), Conversions.ToSql(anaCod));
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae la rifatturazione di un documento.
		/// </summary>
		/// <param name="anag">Dati atnagrafici di partenza del documento.</param>
		/// <returns></returns>
		public DataTable GetAnagRifat(DataTable anag)
		{
			DataTable tableRifat = new DataTable("AnagRifat");
			// An empty AnagRifat table is returned when the source has no rows or AnaCodFat is 0.
			// No query runs in those cases.
			if (anag.Rows.Count > 0)
			{
				int anaCodFat = Conversions.ToInt(anag.Rows[0], "AnaCodFat");
				if (anaCodFat != 0)
				{
					// The invoicing subject is read with the same query as the main subject, so
					// both tables have identical columns.
					this.cmd.CommandText = string.Format(this.SqlAnag, this.azString, Conversions.ToSql(Conversions.ToString(anag.Rows[0], "AnaTipoFat")), Conversions.ToSql(anaCodFat));
					this.adp.Fill(tableRifat);
				}
			}
			return tableRifat;
		}

		/// <summary>
		/// Estrae la destinazione anagrafica.
		/// </summary>
		/// <param name="anaTipo">Tipo del cliente.</param>
		/// <param name="anaCod">Codice del cliente.</param>
		/// <param name="codDest">Codice della destinazione.</param>
		/// <returns></returns>
		public DataTable GetAnagDest(string anaTipo, int anaCod, string codDest)
		{
			DataTable table = new DataTable("AnagDest");
			string sql = "SELECT AnagDest.RagSoc";
			sql += " ,AnagDest.Ind";
			sql += " ,AnagDest.Cap";
			sql += " ,AnagDest.Citta";
			sql += " ,AnagDest.Prov";
			sql = sql + " FROM AnagDest WHERE Az = " + this.azString;
			sql = sql + " AND AnaTipo = " + Conversions.ToSql(anaTipo);
			sql = sql + " AND AnaCod = " + Conversions.ToSql(anaCod);
			sql = sql + " AND Cod = " + Conversions.ToSql(codDest);
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae i dati di un agente.
		/// </summary>
		/// <param name="codAge">Codice dell'agente.</param>
		/// <returns></returns>
		public DataTable GetTbAgenti(string codAge)
		{
			DataTable table = new DataTable("tbAgenti");
			// Des appears twice in the select (agent and warehouse), so the filled table gets an
			// automatically renamed second column.
			string sql = "SELECT tbAgenti.Des, tbMag.Cod, tbMag.Des FROM tbAgenti ";
			sql += " left join tbmag on";
			sql += " tbagenti.az = tbmag.az AND ";
			sql += " tbagenti.codmag = tbmag.cod";
			sql = sql + " WHERE tbAgenti.Az = " + this.azString;
			sql = sql + " AND tbAgenti.Cod = " + Conversions.ToSql(codAge);
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae i dati pagamento.
		/// </summary>
		/// <param name="cod">Codice del pagamento.</param>
		/// <returns></returns>
		public DataTable GetTbPaga(string cod)
		{
			return this.GetTable("tbPaga", cod);
		}
		
		/// <summary>
		/// Estrae i dati del porto.
		/// </summary>
		/// <param name="cod">Codice del porto.</param>
		/// <returns></returns>
		public DataTable GetTbPorto(string cod)
		{
			return this.GetTable("tbPorto", cod);
		}

		/// <summary>
		/// Estrae i dati del vettore.
		/// </summary>
		/// <param name="cod">Codice del vettore.</param>
		/// <returns></returns>
		public DataTable GetTbVett(string cod)
		{
			return this.GetTable("tbVett", cod);
		}

		/// <summary>
		/// Estrae i dati della causale trasporto.
		/// </summary>
		/// <param name="cod">Codice della causale trasporto.</param>
		/// <returns></returns>
		public DataTable GetTbCauTra(string cod)
		{
			return this.GetTable("tbCauTra", cod);
		}

		/// <summary>
		/// Estrae i dati del tipo documento.
		/// </summary>
		/// <param name="cod">Codice del tipo documento.</param>
		/// <returns></returns>
		public DataTable GetTbDocTipo(string cod)
		{
			DataTable table = new DataTable("tbDocTipo");
			string sql = "SELECT tbDocTipo.Des, tbDocTipo.DesSint, tbDocTipo.DocTipo FROM tbDocTipo WHERE Az = " + this.azString;
			sql = sql + " AND Cod = " + Conversions.ToSql(cod);
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}

		/// <summary>
		/// Estrae i dati del listino.
		/// </summary>
		/// <param name="cod">Codice del listino.</param>
		/// <returns></returns>
		public DataTable GetTbListini(string cod)
		{
			return this.GetTable("tbListini", cod);
		}

		/// <summary>
		/// Estrae da una tabella i dati di una riga dato un codice.
		/// </summary>
		/// <param name="tableName">Nome della tabella da interrogare.</param>
		/// <param name="cod">Codice dell'elemento.</param>
		/// <returns></returns>
		private DataTable GetTable(string tableName, string cod)
		{
			DataTable table = new DataTable(tableName);
			// The table name is inserted as text. Only tables with Az, Cod and Des columns can be
			// used.
			string sql = "SELECT Des FROM " + tableName + " WHERE Az = " + this.azString;
			sql = sql + " AND Cod = " + Conversions.ToSql(cod);
			this.cmd.CommandText = sql;
			this.adp.Fill(table);
			return table;
		}
	}
}
