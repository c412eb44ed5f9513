/*
 * Prints three kinds of slip on the inherited printer engine: a sales document with its rows, lot
 * lines and totals footer, a list of collected payments with a summary, and a deposit slip. Each
 * of the three Core overrides follows the same order. It picks a printer, either interactively or
 * from a port number, then calls StartDoc. A header helper draws the top and returns the next
 * vertical position, and the body advances that same y. EndDoc runs in an inner finally and
 * ShutDown in an outer one. The detail helpers share the stampaPrezzi flag set by PrintDocCore and
 * the lottiXOffset field set by SubRowDettaglio.
 */
using System;
using System.Data;
using Mobile.Report;
using LorleTec.Core;

namespace BriraRa
{
    /// <summary>
    /// Overrides the three print entry points of PrintTermBase and keeps the drawing helpers
    /// private. All coordinates are in the engine's paper units on a custom portrait page 100 wide,
    /// and every helper takes a y and returns or updates it, so the caller chains them top to
    /// bottom.
    /// </summary>
    class PrintTerm : PrintTermBase 
    {

        /// <summary>
        /// Two-section custom format: the first section covers zero and positive values, the second
        /// negative ones with an explicit minus. It groups thousands and shows at least two and at
        /// most four decimals, so 1234.5 prints as 1,234.50 and 1.23456 as 1.2346, with separators
        /// taken from the current culture.
        /// </summary>
        private static string FORMAT_PREZZO = "###,###,##0.00##;-###,###,##0.00##";
        /// <summary>
        /// Horizontal shift of the lot being drawn, either 0 for the left column or 40 for the
        /// right one. SubRowDettaglio sets it on each call, and it keeps the last value between
        /// rows.
        /// </summary>
        private int lottiXOffset;

        /// <summary>
        /// Prints a sales document. Table rowDatatableName must exist, and subrowDatatableName may
        /// be an empty string when there are no lot lines. The method also reads tbDocTipo, DocTes
        /// and Anag directly, and the header and footer helpers read further master tables. Any
        /// exception is rethrown after the document is ended and the engine shut down.
        /// </summary>
        protected override void PrintDocCore(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort)
        {

            try
            {
                // Selezione della stampante
                if (parametriAz.SelezioneStampante)
                {
                    // With interactive selection the paper size is set before the dialog, so the
                    // chosen printer starts from the same 100 by 500 page used for the fixed
                    // ports.
                    printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                    printerEngine.SelectPrinter(true);
                }
                else
                {
                    // Port 998 keeps the engine's default settings and sets no custom paper. Port
                    // 999 sends the output to the FILE target. Any other number becomes a serial
                    // port at 19200, so 3 gives COM3.
                    switch (PrintPort)
                    {
                        case 998:
                            printerEngine.SetupPrinter("default", "default", "default");
                            break;
                        case 999:
                            printerEngine.SetupPrinter("ZEBRA", "FILE", "19200");
                            printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                            break; 
                        default:
                            printerEngine.SetupPrinter("ZEBRA", "COM" + PrintPort.ToString(), "19200");
                            printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                            break;
                    }
                }
                
                // StartDoc is called outside the inner try, so the EndDoc in its finally only runs
                // once a document has actually been started. A failure during setup is handled by
                // the outer finally alone.
                printerEngine.StartDoc();
                DataTable rows, subRows;        // tabelle delle righe e delle sottorighe
                int y;		// posizione verticale della stampa
                byte clienteTipoUm;

                try
                {
                    rows = ds.Tables[rowDatatableName];

                    // A null subRows turns off all lot handling in the row loop below. Only an
                    // empty name skips the lookup.
                    subRows = null;
                    if (subrowDatatableName != "")
                    {
                        subRows = ds.Tables[subrowDatatableName];
                    }
                    // DataTableCollection returns null for an unknown name, so a missing row table
                    // is reported here as an ArgumentException instead of failing later.
                    if (rows == null)
                    {
                        throw new ArgumentException(string.Format("Tabella righe {0} inesistente nel dataset", rowDatatableName));
                    }

                    // The comparison ignores case. For types BV, OV and MM, price printing follows
                    // the company setting StampaValori, and every other type prints prices.
                    // tbDocTipo needs at least one row with a string DocTipo, or the cast and the
                    // index throw.
                    if (
                        string.Compare((string)ds.Tables["tbDocTipo"].Rows[0]["DocTipo"], "BV", true) == 0 ||
                        string.Compare((string)ds.Tables["tbDocTipo"].Rows[0]["DocTipo"], "OV", true) == 0 ||
                        string.Compare((string)ds.Tables["tbDocTipo"].Rows[0]["DocTipo"], "MM", true) == 0
                    )
                    {
                        stampaPrezzi = parametriAz.StampaValori;
                    }
                    else
                    {
                        stampaPrezzi = true;
                    }

                    // When the header carries a CodDocPro, its own StamPrz flag replaces whatever
                    // the document type decided above.
                    if (Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDocPro") != "")
                    {
                        stampaPrezzi = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamPrz");
                    }

                    printerEngine.FontSize = 10;


                    // Stays 0 when the customer table is empty, and Dettaglio then never prints
                    // the customer unit column.
                    clienteTipoUm = 0;
                    if (ds.Tables["Anag"].Rows.Count > 0)
                    {
                        clienteTipoUm = Conversions.ToByte(ds.Tables["Anag"].Rows[0], "TipoUm");
                    }

                    // The header helper returns the y just below its last line, and the column
                    // titles start 4 units lower.
                    y = Intestazione(ds);

                    y += 4;
                    // These x positions match the ones Dettaglio uses: code at 5, description at
                    // 20, unit at 55, quantity ending at 68, price ending at 80, amount ending at
                    // 93 and VAT rate at 95.
                    printerEngine.DrawText("Art.", 5, y);
                    printerEngine.DrawText("Descrizione", 20, y);
                    printerEngine.DrawText("UM", 55, y);
                    RightAlign(printerEngine, "Q.tà", 68, y);
                    RightAlign(printerEngine, "Prz.", 80, y);
                    RightAlign(printerEngine, "Imp.", 93, y);
                    printerEngine.DrawText("IVA", 95, y);
                    y += 4;
                    printerEngine.DrawLine(5, y, 98, y);
                    y++;

                    // Each data row can produce several printed lines, and y keeps growing across
                    // rows with no page break.
                    for (int rowIdx = 0; rowIdx < rows.Rows.Count; rowIdx++)
                    {
                        System.Data.DataRow row = rows.Rows[rowIdx];
                        DataRow[] subRowsFiltered = null;

                        // Index of the next lot to print for the current row. SubRowDettaglio
                        // returns it already advanced.
                        int subRowIdx = 0;

                        // (ciclo) stampa prima riga, twoLineMode[0], poi codice articolo cliente, twoLineMode[1], poi lotti, twoLineMode[2].
                        for (int twoLineMode = 0; ; )
                        {
                            // A small state machine. State 0 prints the main line, state 1 prints
                            // the customer article code, and state 2 prints one lot per pass. The
                            // checks below the drawing choose the next state or leave the loop.
                            if (twoLineMode == 0)
                            {
                                y = Dettaglio(row, ds, y, clienteTipoUm);
                            }
                            else if (twoLineMode == 1)
                            {
                                y = Dettaglio1(row, ds, y);
                            }
                            else
                            {
                                subRowIdx = SubRowDettaglio(subRowIdx, subRowsFiltered, ds, ref y);
                            }

                            // Lots are filtered only once, right after the main line. The key
                            // columns are cast directly, so Az must be a short, Nr and Riga ints
                            // and Tipo and Serie strings. Matches are sorted by codlotto in
                            // ascending order.
                            if (twoLineMode == 0 && subRows != null)
                            {
                                short az = (short)row["Az"];
                                string tipo = (string)row["Tipo"];
                                short anno = (short)row["Anno"];
                                string serie = (string)row["Serie"];
                                int nr = (int)row["Nr"];
                                int riga = (int)row["Riga"];
                                subRowsFiltered = subRows.Select(
                                    string.Format("Az = {0} AND tipo = '{1}' AND anno = {2} AND serie = '{3}' AND Nr = {4} AND riga = {5}", 
                                        az, tipo, anno, serie, nr, riga
                                    ),
                                    "codlotto ASC"
                                );
                                // The row's lot list starts from its first element.
                                subRowIdx = 0;
                            }

                            // Trace for a row with a customer code and three lots: 0 goes to 1,
                            // then 1 goes to 2, then lots 0, 1 and 2 print. After the third,
                            // subRowIdx is 3, which is greater than 2, so the loop breaks. A row
                            // with no code and no lots breaks right after state 0. A row with lots
                            // but no code jumps from 0 straight to 2.
                            if (twoLineMode == 0 && Conversions.ToString(row, "ArtCliFor_CodArtCF") != string.Empty)
                            {
                                twoLineMode = 1;
                            }
                            else if (twoLineMode < 2 && subRowsFiltered != null && subRowsFiltered.Length > 0)
                            {
                                twoLineMode = 2;
                            }
                            else if (twoLineMode != 2 || (subRowsFiltered != null && subRowIdx > subRowsFiltered.Length - 1))
                            {
                                break;
                            }
                        }

                    }
                    // The font is reset because lot lines switch italic on and off and the footer
                    // expects size 10.
                    printerEngine.FontSize = 10;
                    y += 15;
                    printerEngine.DrawLine(5, y, 98, y);
                    y += 2;

                    // Piede receives the first row. With an empty row table, indexing Rows[0]
                    // throws before the footer prints, and the finally blocks still end the
                    // document.
                    y = Piede(true, rows.Rows[0], ds, y);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Closes the document whether the body succeeded or threw, so the engine is
                    // never left inside an open document.
                    printerEngine.EndDoc();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs after EndDoc, and also when printer setup failed before StartDoc.
                if (printerEngine != null)
                    printerEngine.ShutDown();
            }
                        
        }

        /// <summary>
        /// Prints the list of instalments collected in one payment and a summary by category. The
        /// row table must exist and hold at least one row. The tables TotDdt, TotFatturati,
        /// TotFattPag, TotInsoluti and TotInsPag are read without a null check.
        /// </summary>
        protected override void PrintPagCore(DataSet ds, string rowDatatableName, int PrintPort)
        {

            try
            {
                // Selezione della stampante
                if (parametriAz.SelezioneStampante)
                {
                    printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                    printerEngine.SelectPrinter(true);
                }
                else
                {
                    switch (PrintPort)
                    {
                        case 998:
                            printerEngine.SetupPrinter("default", "default", "default");
                            break;
                        case 999:
                            // This is reached before StartDoc, so only the outer finally runs and
                            // the engine is shut down.
                            throw new NotSupportedException("Stampa su file non supportata");
                        default:
                            printerEngine.SetupPrinter("ZEBRA", "COM" + PrintPort.ToString(), "19200");
                            printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                            break;
                    }
                }

                printerEngine.StartDoc();
                                
                DataTable rows;        // tabella delle righe
                int y;		// posizione verticale della stampa

                try
                {
                    
                    rows = ds.Tables[rowDatatableName];
                    // Unlike PrintDocCore, an empty row table is rejected here too, with the same
                    // message.
                    if (rows == null || rows.Rows.Count == 0)
                    {
                        throw new ArgumentException(string.Format("Tabella righe {0} inesistente nel dataset", rowDatatableName));
                    }
                    
                    printerEngine.FontSize = 10;
                    printerEngine.FontBold = false;

                    y = 0;
                    // The first assignment is overwritten at once. The header helper decides the
                    // starting y.
                    y = this.IntestazionePagamento(ds);


                    // Titolo dell'elenco di stampa
                    int rhei = 4;
                    // Right-aligned values end 2 units before the column edge, so they don't touch
                    // the left-aligned text that starts there.
                    int xoffs = 2;

                    // These flags make each section heading print once, before the first row of
                    // its kind. anticipo starts true, so rows with Num 0 add to the advance total
                    // without a heading of their own.
                    bool anticipo = true;
                    bool fatturati = false;
                    bool insoluti = false;

                    y += rhei;
                    printerEngine.FontSize = 10;

                    printerEngine.DrawText("Elenco Incassi", 5, y);
                    y += rhei;
                    // ***************** //
                    printerEngine.FontSize = 9;

                    // Column edges for the list. The summary below reassigns them for its own
                    // layout.
                    int x0 = 5;
                    int x1 = 20;
                    int x2 = 40;
                    int x3 = 50;
                    int x4 = 60;
                    int x5 = 70;
                    int x6 = 80;

                    printerEngine.FontBold = true;
                    printerEngine.FontSize = 9;

                    // Each numeric title is right-aligned to the same edge as its values. Serie,
                    // Anno and the date are left-aligned at their column start.
                    RightAlign(printerEngine, "Imp Res. Scad.", x1 - xoffs, y);
                    RightAlign(printerEngine, "Imp Pag", x2 - xoffs, y);
                    printerEngine.DrawText("Serie", x2, y);
                    RightAlign(printerEngine, "Num", x4 - xoffs, y);
                    RightAlign(printerEngine, "Rata", x5 - xoffs, y );
                    printerEngine.DrawText("Anno", x5, y );
                    printerEngine.DrawText("Data Fatt", x6, y);

                    printerEngine.FontBold = false;
                    // ***************** // 
                    y += 3;
                    printerEngine.DrawLine(5, y, 98, y);
                    y += 2;             

                    // Running totals per category. Each row adds its ImpPag to exactly one of the
                    // first three.
                    decimal anticipoTot = 0.0M;
                    decimal fatturatoTot = 0.0M;
                    decimal insolutoTot = 0.0M;
                    decimal complessivoTot = 0.0M;

                    
                    for (int rowIdx = 0; rowIdx < rows.Rows.Count; rowIdx++)
                    {
                        System.Data.DataRow r = rows.Rows[rowIdx];

                        string serie = Conversions.ToString(r, "Serie");
                        int numDoc = Conversions.ToInt(r, "Num");
                        short anno = Conversions.ToShort(r, "Anno");
                        short rata = Conversions.ToShort(r, "Rata");
                        DateTime d = Conversions.ToDate(r,"DataFat");
                        decimal impPag = Conversions.ToDecimal(r, "ImpPag");
                        // What was still due on the instalment: the instalment amount minus what
                        // was already paid on it. Imp 100 with RataTotPag 40 gives 60.
                        decimal impRes = Conversions.ToDecimal(r, "Imp") - Conversions.ToDecimal(r, "RataTotPag");
                        bool isIns = Conversions.ToBool(r, "Ins");
                        
                        // A document number of 0 marks an advance. Otherwise the Ins flag
                        // separates unpaid items from invoices. Headings appear where each
                        // category first occurs, so rows arriving out of order are not regrouped.
                        if (numDoc == 0)
                        {
                            if (!anticipo)
                            {
                                printerEngine.FontItalic = true;
                                printerEngine.DrawText("Anticipo: ", 10, y);
                                y += rhei;
                                printerEngine.FontItalic = false;
                                anticipo = true;
                            }
                            anticipoTot += impPag;
                        }
                        else
                        {
                            if (!isIns)
                            {
                                if (!fatturati)
                                {
                                    printerEngine.FontItalic = true;
                                    printerEngine.DrawText("Fatturati: ", 10, y);
                                    y += rhei;
                                    printerEngine.FontItalic = false;
                                    fatturati = true;
                                }
                                fatturatoTot += impPag;
                            }
                            else
                            {
                                if (!insoluti)
                                {
                                    printerEngine.FontItalic = true;
                                    printerEngine.DrawText("Insoluti: ", 10, y);
                                    y += rhei;
                                    printerEngine.FontItalic = false;
                                    insoluti = true;
                                }
                                insolutoTot += impPag;
                            }
                        }


                        // Every row prints the same columns whatever its category. The heading, if
                        // any, was drawn on the line above.
                        RightAlign(printerEngine, impRes, x1 - xoffs, y);
                        RightAlign(printerEngine, impPag, x2 - xoffs, y);
                        
                        printerEngine.DrawText(serie, x2, y);

                        RightAlign(printerEngine, numDoc, x4 - xoffs, y);
                        RightAlign(printerEngine, rata, x5 - xoffs, y);
                        // The "###0" format prints the year with no thousands separator.
                        printerEngine.DrawText(anno.ToString("###0"), x5, y);
                        printerEngine.DrawText(d.ToString("dd/MM/yyyy"), x6, y);
                        y += rhei;
                    }

                    // Sum of everything collected in this payment, used in the summary's Totale
                    // line.
                    complessivoTot = anticipoTot + fatturatoTot + insolutoTot;

                    decimal ddtRes = 0.0M;
                    
                    // An empty total table leaves the amount at 0. A missing table makes Tables
                    // return null and .Rows throw.
                    if (ds.Tables["TotDdt"].Rows.Count > 0)
                    {
                        ddtRes = Conversions.ToDecimal(ds.Tables["TotDdt"].Rows[0], "Res");
                    }

                    decimal fatturatiRes = 0.0M;
                    if (ds.Tables["TotFatturati"].Rows.Count > 0)
                    {
                        fatturatiRes = Conversions.ToDecimal(ds.Tables["TotFatturati"].Rows[0], "Res");
                    }
                    if (ds.Tables["TotFattPag"].Rows.Count > 0)
                    {
                        // Outstanding on invoices is the stored residue minus what was paid on
                        // them, plus what this payment collected. Res 500, TotPag 200 and a
                        // collected 50 give 350, and the balance below becomes 350 - 50 = 300.
                        fatturatiRes = fatturatiRes - Conversions.ToDecimal(ds.Tables["TotFattPag"].Rows[0], "TotPag");
                    }
                    fatturatiRes = fatturatiRes + fatturatoTot;
                    decimal insolutiRes = 0.0M;
                    if (ds.Tables["TotInsoluti"].Rows.Count > 0)
                    {
                        insolutiRes = Conversions.ToDecimal(ds.Tables["TotInsoluti"].Rows[0], "Res");
                    }
                    if (ds.Tables["TotInsPag"].Rows.Count > 0)
                    {
                        insolutiRes = insolutiRes - Conversions.ToDecimal(ds.Tables["TotInsPag"].Rows[0], "TotPag");
                    }
                    // Unpaid items are worked out the same way as invoices: residue, minus paid,
                    // plus what this payment collected.
                    insolutiRes = insolutiRes + insolutoTot;
                    decimal complessivoRes = ddtRes + fatturatiRes + insolutiRes;


                    // Balance left after this payment, per category: outstanding minus collected.
                    decimal ddtSaldo = ddtRes - anticipoTot;
                    decimal fatturatiSaldo = fatturatiRes - fatturatoTot;
                    decimal insolutiSaldo = insolutiRes - insolutoTot;
                    decimal complessivoSaldo = complessivoRes - complessivoTot;

                    // Riepilogo //
                    y += rhei;
                    printerEngine.FontSize = 10;
                    printerEngine.DrawText("Riepilogo", 5, y);
                    y += rhei;
                    printerEngine.FontSize = 9;

                    // New edges for the summary. The three numeric columns end 2 units before 50,
                    // 75 and 100.
                    x0 = 5;
                    x1 = 25;
                    x2 = 50;
                    x3 = 75;
                    x4 = 100;

                    printerEngine.FontBold = true;
                    // Outstanding, collected and residual, in that order, matching the three
                    // amounts printed on each category line.
                    RightAlign(printerEngine, "Tot. sospesi", x2 - xoffs, y);
                    RightAlign(printerEngine, "Incassato", x3 - xoffs, y);
                    RightAlign(printerEngine, "Residuo", x4 - xoffs, y);
                    printerEngine.FontBold = false;
                    y += 3;
                    printerEngine.DrawLine(5, y, 98, y);
                    y += 2;

                    // Delivery notes pair the DDT residue with the advances, since rows with Num 0
                    // feed anticipoTot.
                    printerEngine.DrawText("DDT", x0, y);
                    RightAlign(printerEngine, ddtRes, x2 - xoffs, y);
                    RightAlign(printerEngine, anticipoTot, x3 - xoffs, y);
                    RightAlign(printerEngine, ddtSaldo, x4 - xoffs, y);
                    y += rhei;
                    
                    printerEngine.DrawText("Fatturato", x0, y);
                    RightAlign(printerEngine, fatturatiRes, x2 - xoffs, y);
                    RightAlign(printerEngine, fatturatoTot, x3 - xoffs, y);
                    RightAlign(printerEngine, fatturatiSaldo, x4 - xoffs, y);
                    y += rhei;

                    printerEngine.DrawText("Insoluti", x0, y);
                    RightAlign(printerEngine, insolutiRes, x2 - xoffs, y);
                    RightAlign(printerEngine, insolutoTot, x3 - xoffs, y);
                    RightAlign(printerEngine, insolutiSaldo, x4 - xoffs, y);

                    // A rule separates the three categories from the grand total line, which is
                    // drawn bold.
                    y += 3;
                    printerEngine.DrawLine(5, y, 98, y);
                    y += 2;
                    printerEngine.FontBold = true;
                    printerEngine.DrawText("Totale", x0, y);
                    RightAlign(printerEngine, complessivoRes, x2 - xoffs, y);
                    RightAlign(printerEngine, complessivoTot, x3 - xoffs, y);
                    RightAlign(printerEngine, complessivoSaldo, x4 - xoffs, y);
                    printerEngine.FontBold = false;

                    y += rhei;
                    y += rhei;
                    // Leaves one empty line and then prints the signature label at mid-width.
                    printerEngine.DrawText("Firma", 50, y);
                    // ***************** // 
                    y += rhei;

                    
                    
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    printerEngine.EndDoc();
                    // After the document ends, the paper is set back to 10 by 50. This happens
                    // before the outer finally calls ShutDown.
                    printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 10, 50);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (printerEngine != null)
                    printerEngine.ShutDown();
            }
        }

        /// <summary>
        /// Prints a deposit slip from the first row of DistintaVersamento: the amounts collected on
        /// documents and on due dates, and their sum. The agent header comes from TbAgenti.
        /// </summary>
        protected override void PrintDiVersCore(DataSet ds, int PrintPort)
        {

            try
            {
                // Selezione della stampante
                if (parametriAz.SelezioneStampante)
                {
                    printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                    printerEngine.SelectPrinter(true);
                }
                else
                {
                    switch (PrintPort)
                    {
                        case 998:
                            printerEngine.SetupPrinter("default", "default", "default");
                            break;
                        case 999:
                            throw new NotSupportedException("Stampa su file non supportata");
                        default:
                            printerEngine.SetupPrinter("ZEBRA", "COM" + PrintPort.ToString(), "19200");
                            printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 100, 500);
                            break;
                    }
                }

                printerEngine.StartDoc();

                DataTable rows;        // tabella delle righe
                // The table name is fixed here, unlike the other two prints, which take it as a
                // parameter.
                const string rowDTname = "DistintaVersamento";
                int y;		// posizione verticale della stampa

                try
                {

                    rows = ds.Tables[rowDTname];
                    if (rows == null || rows.Rows.Count == 0)
                    {
                        throw new ArgumentException(string.Format("Tabella righe {0} inesistente nel dataset", rowDTname));
                    }

                    printerEngine.FontSize = 10;
                    

                    y = 0;
                    y = this.IntestazioneDiVers(ds);

                    int rhei = 4;

                    // Riepilogo //
                    DataRow dr = rows.Rows[0];
                    // Only the first row is read. ImpPagDoc 120.50 and ImpPagSca 30 give a total
                    // of 150.50.
                    decimal impDoc = Conversions.ToDecimal(dr, "ImpPagDoc");
                    decimal impSca = Conversions.ToDecimal(dr, "ImpPagSca");
                    decimal impTotPag = impDoc + impSca;
                    printerEngine.FontSize = 9;
                    printerEngine.DrawText("Incassato su documenti", 5, y);
                    RightAlign(printerEngine, impDoc, 50, y);
                    y += rhei;
                    printerEngine.DrawText("Incassato su scadenze", 5, y);
                    RightAlign(printerEngine, impSca, 50, y);
                    // The gap is doubled so the bold total stands apart from the two parts.
                    y += rhei * 2;
                    printerEngine.FontBold = true;
                    printerEngine.DrawText("Totale versato", 5, y);
                    RightAlign(printerEngine, impTotPag, 50, y);
                    printerEngine.FontBold = false;

                    y += rhei;
                    y += rhei;

                    printerEngine.DrawText("Firma: ....................................", 1, y);
                    
                    y += rhei;

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    printerEngine.EndDoc();
                    // Restores the same 10 by 50 paper as PrintPagCore before the engine is shut
                    // down.
                    printerEngine.SetupPaperCustom(Mobile.Report.Drivers.PaperOrientation.Portrait, 10, 50);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (printerEngine != null)
                    printerEngine.ShutDown();
            }
        }

        /// <summary>
        /// Draws one lot and returns the index of the next one. Lots go two per line: even indexes
        /// at offset 0 and odd ones at offset 40, with a "Lotti: " label before the first. With
        /// three lots, lot 0 sits at x 15 with the label and lot 1 at x 55, then y moves down. Lot
        /// 2 goes back to x 15 and, being last, moves y down again. The caller keeps subRowIdx
        /// inside the array.
        /// </summary>
        private int SubRowDettaglio(int subRowIdx, DataRow[] subRows, DataSet ds, ref int y)
        {
            int rowHeight = 4;

            // The first lot gets the label and always starts in the left column.
            if (subRowIdx == 0)
            {
                printerEngine.DrawText("Lotti: ", 5, y);
                lottiXOffset = 0;
            }
            else if (subRowIdx % 2 == 0)
            {
                lottiXOffset = 0;
            }
            else
            {
                lottiXOffset = 40;
            }

            printerEngine.FontItalic = true;
            // When the LottiCodAlt setting is on and the trimmed CodAlt is not empty, CodAlt is
            // printed. Otherwise CodLotto is printed.
            string strLotto = Conversions.ToString(subRows[subRowIdx], "CodAlt").Trim();
            if (!parametriAz.LottiCodAlt || strLotto == "")
            {
                strLotto = Conversions.ToString(subRows[subRowIdx], "CodLotto");
            }
            printerEngine.DrawText(strLotto, 15 + lottiXOffset, y);
            printerEngine.FontItalic = false;
            printerEngine.DrawText(Conversions.ToString(subRows[subRowIdx], "CodUm"), 30 + lottiXOffset, y);
            // The quantity is printed left-aligned with two decimals. The unit and the quantity
            // sit 15 and 20 units right of the lot code.
            printerEngine.DrawText(Conversions.ToDecimal(subRows[subRowIdx], "Qta").ToString("##0.00"), 35 + lottiXOffset, y);

            // y moves only after the right-hand lot, or after the last lot when it is left alone.
            // A left lot that is not last shares its line with the next one.
            if (lottiXOffset == 40 || subRowIdx == subRows.Length - 1)
            {
                y = y + rowHeight;
            }
            subRowIdx++;

            return subRowIdx;
        }

        #region Metodi privati

        /// <summary>
        /// Header for the payment list, with its data taken from the Pagamenti master row. Company
        /// lines sit at x 50 beside the logo, and the customer and destination blocks sit at x 40.
        /// Every company line is printed even when empty. Returns the y below the last line.
        /// </summary>
        private int IntestazionePagamento(DataSet ds)
        {

            // Nel dataset la "testata" è la riga della tabella dei pagamenti

            DataRow mte = DataUtils.MasterTableRow(ds, "Pagamenti");

            int y = 5;
            int rowHeight = 4;

            // The logo goes in the top-left corner, at the same height as the first company line.
            DrawLogo(5, 5);

            printerEngine.DrawText(parametriAz.RagioneSociale, 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.RagioneSociale2, 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.DescrizioneAttivita, 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.Indirizzo, 50, y);
            y += rowHeight;

            printerEngine.DrawText(string.Format("{0} {1} {2}", parametriAz.Cap, parametriAz.Citta, parametriAz.Provincia), 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.TelFax, 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.PIvaCFis, 50, y);
            y += rowHeight;

            y += rowHeight;
            y += rowHeight;

            // Two empty lines separate the company block from the addressee.
            printerEngine.DrawText("Spett.le", 40, y);
            y += rowHeight;

            // ***** //
            printerEngine.FontBold = true;
            printerEngine.DrawText(Conversions.ToString(mte, "RagSoc"), 40, y);
            printerEngine.FontBold = false;

            y += rowHeight;

            printerEngine.FontBold = true;
            // The payment number goes on the left of the line that holds the customer address at x
            // 40.
            printerEngine.DrawText("Pagamento Nr. " + Conversions.ToInt(mte, "Nr").ToString("####0"), 5, y);
            printerEngine.FontBold = false;

            // ***** //
            printerEngine.DrawText(Conversions.ToString(mte, "Ind"), 40, y);

            y += rowHeight;
            DateTime d = Conversions.ToDate(mte, "DataPag");

            printerEngine.DrawText("Del " + d.ToString("dd/MM/yyyy"), 5, y);
            // Prints the current clock time, not a time taken from the data.
            printerEngine.DrawText(DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00"), 28, y);

            printerEngine.DrawText( Conversions.ToString( mte, "Cap" ), 40, y );
            printerEngine.DrawText( Conversions.ToString( mte, "Citta" ), 50, y );
            printerEngine.DrawText( Conversions.ToString( mte, "Prov" ), 80, y);
            y += rowHeight;

            // The competence year is printed only when it differs from the year of the payment
            // date.
            if (d.Year != Conversions.ToShort(mte, "Anno"))
            {
                printerEngine.DrawText("Anno competenza " + Conversions.ToShort(mte, "Anno"), 5, y);
            }

            printerEngine.DrawText(Conversions.ToInt(mte, "AnaCod").ToString("####0"), 40, y);
            printerEngine.DrawText("P.IVA   " + Conversions.ToString(mte, "ParIva"), 60, y);

            y += rowHeight;

            y += rowHeight;

            
            printerEngine.FontBold = true;
            printerEngine.DrawText("Agente", 5, y);
            printerEngine.FontBold = false;
            
            // The agent's label goes on the left, and the destination's name, address and town go
            // at x 40 on the following lines.
            printerEngine.DrawText(Conversions.ToString(mte, "RagSocAnagDest"), 40, y);
            
            y += rowHeight;

            
            printerEngine.DrawText(Conversions.ToString(mte, "Des"), 5, y);

            printerEngine.DrawText(Conversions.ToString(mte, "IndAnagDest"), 40, y);

            y += rowHeight;

            string tmpString;
            tmpString = Conversions.ToString(mte, "CapAnagDest");
            // A postal code stored as "0" is left out. The town and province are still printed.
            if (tmpString != "0")
            {
                printerEngine.DrawText(tmpString, 40, y);
            }
            printerEngine.DrawText(Conversions.ToString(mte, "CittaAnagDest"), 50, y);
            printerEngine.DrawText(Conversions.ToString(mte, "ProvAnagDest"), 80, y);
            
            y += rowHeight;
            y += rowHeight;

            return y;
        }

        /// <summary>
        /// Looks in pathDbProfile for Logo.bmp first, then Logo.png, and draws the first one found
        /// at (x, y). If neither exists, nothing is drawn and no error is raised.
        /// </summary>
        private void DrawLogo(int x, int y)
        {
            string logoBitmap;
            string[] filename = {"bmp","png"};

            foreach (string ext in filename)
            {
                logoBitmap = System.IO.Path.Combine(this.pathDbProfile, "Logo." + ext);

                if (System.IO.File.Exists(logoBitmap))
                {
                    printerEngine.DrawPicture(logoBitmap, x, y);
                    break;
                }
            }
        }

        /// <summary>
        /// Header for the deposit slip, with data from the TbAgenti master row. Text is
        /// left-aligned at x 1, and the logo sits at x 30. The second company name takes a line
        /// only when it is set. Returns the y below the date line.
        /// </summary>
        private int IntestazioneDiVers(DataSet ds)
        {

            // Nel dataset la "testata" è la riga dell'agente

            DataRow mte = DataUtils.MasterTableRow(ds, "TbAgenti");
            
            int y = 5;
            int rowHeight = 4;

            DrawLogo( 30 , 5 );

            printerEngine.DrawText(parametriAz.RagioneSociale, 1, y);
            y += rowHeight;

            if (!string.IsNullOrEmpty(parametriAz.RagioneSociale2))
            {
                printerEngine.DrawText(parametriAz.RagioneSociale2, 1, y);
                y += rowHeight;
            }
            printerEngine.DrawText(parametriAz.TelFax, 1, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.PIvaCFis, 1, y);
            y += rowHeight;

            y += rowHeight;
            
            // ***** //
            printerEngine.FontBold = true;
            // The title is drawn at size 12 and the earlier size is put back. Bold stays on
            // through the agent line and is cleared after it.
            int oldFontSize = printerEngine.FontSize;
            printerEngine.FontSize = 12;
            printerEngine.DrawText("Distinta di versamento", 15, y);
            printerEngine.FontSize = oldFontSize;

            y += rowHeight;
            y += rowHeight;

            
            printerEngine.DrawText("Agente", 1, y);
            
            printerEngine.DrawText(Conversions.ToString(mte, "Des"), 10, y);
            printerEngine.FontBold = false;

            y += rowHeight;

            printerEngine.FontSize = 9;
            // The slip is dated with the current time in dd/MM/yyyy HH:mm format, not a date from
            // the dataset.
            printerEngine.DrawText("Data versamento " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), 1, y);
            
            y += rowHeight;
            y += rowHeight;
            

            return y;
        }


        /// <summary>
        /// Header for a sales document, drawn from the master rows of Anag, DocTes, tbDocTipo,
        /// tbAgenti, AnagDest, tbCauTra and tbPaga. Unlike IntestazionePagamento, empty
        /// RagioneSociale2 and DescrizioneAttivita lines are skipped, so the block shrinks. Returns
        /// the y below the payment line.
        /// </summary>
        private int Intestazione(DataSet ds)
        {

            // Nel dataset la "testata" è composta dalla tabella di testata più quella sulla cliente

            
            int y = 5;
            int rowHeight = 4;
            
            DrawLogo( 5, 5 );

            printerEngine.DrawText(parametriAz.RagioneSociale, 50, y);
            y += rowHeight;
            if (parametriAz.RagioneSociale2 != "")
            {
                printerEngine.DrawText(parametriAz.RagioneSociale2, 50, y);
                y += rowHeight;
            }
            if (parametriAz.DescrizioneAttivita != "")
            {
                printerEngine.DrawText(parametriAz.DescrizioneAttivita, 50, y);
                y += rowHeight;
            }
            printerEngine.DrawText(parametriAz.Indirizzo, 50, y);
            y += rowHeight;

            printerEngine.DrawText(string.Format("{0} {1} {2}", parametriAz.Cap, parametriAz.Citta, parametriAz.Provincia), 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.TelFax, 50, y);
            y += rowHeight;

            printerEngine.DrawText(parametriAz.PIvaCFis, 50, y);
            y += rowHeight;

            // Three empty lines separate the company block from the addressee.
            y += rowHeight;
            y += rowHeight;
            y += rowHeight;

            printerEngine.DrawText("Spett.le", 40, y);
            y += rowHeight;

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "RagSoc"), 40, y);
            y += rowHeight;

            // ***** //
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbDocTipo"), "DesSint"), 5, y);

            // Document number, then "/" and the series a few units to the right, on the same line
            // as the document type abbreviation.
            printerEngine.DrawText(Conversions.ToInt(DataUtils.MasterTableRow(ds, "DocTes"), "Nr").ToString("####0"), 19, y);
            printerEngine.DrawText("/" + Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "Serie"), 25, y);
            // ***** //
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Ind"), 40, y);

            y += rowHeight;
            
            printerEngine.DrawText(Conversions.ToDate(DataUtils.MasterTableRow(ds, "DocTes"), "Data").ToString("dd/MM/yyyy"), 5, y);
            // Prints the current clock time next to the document date.
            printerEngine.DrawText(DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00"), 25, y);

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Cap"), 40, y);
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Citta"), 50, y);
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Prov"), 80, y);
            y += rowHeight;

            printerEngine.DrawText(Conversions.ToInt(DataUtils.MasterTableRow(ds, "DocTes"), "AnaCod").ToString("####0"), 40, y);


            // Both values are trimmed so a VAT number made only of blanks counts as empty.
            string pIva = Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "ParIva").Trim();
            string cFis = Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "CodFis").Trim();
            string pIvaCFis = "";
            // Conversions.ToLong turns an all-zero VAT number (such as "00000000000") into 0, and
            // such a number is treated as missing. The tax code is printed in its place. The VAT
            // number is printed whenever it is non-zero.
            if( pIva == "" || Conversions.ToLong(pIva) == 0 )
            {
                pIvaCFis = "C.FIS.  " + cFis;
            }
            else
            {
                pIvaCFis = "P.IVA   " + pIva;
            }
            
            printerEngine.DrawText(pIvaCFis, 60, y);

            y += rowHeight;

            y += rowHeight;

            
            // The agent, the vehicle plate and the transport reason go on the left, each beside
            // one line of the destination block at x 40.
            printerEngine.DrawText(Conversions.ToString( DataUtils.MasterTableRow(ds, "tbAgenti"), "Des" ), 5, y);
            
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "RagSoc"), 40, y);
            y += rowHeight;

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "Targa"), 5, y);

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Ind"), 40, y);

            y += rowHeight;

            string tmpString;
            tmpString = Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Cap");
            // A destination postal code of "0" is left out, as in the payment header.
            if (tmpString != "0")
            {
                printerEngine.DrawText(tmpString, 40, y);
            }
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Citta"), 50, y);
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Prov"), 80, y);
            
            y += rowHeight;

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbCauTra"), "Des"), 5, y);

            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDest"), 40, y);
            y += rowHeight;

            // Header discounts are joined with " + ", and zero ones are left out. Sco1 10, Sco2 0
            // and ScoComm 5 print as "10% + 5%". Values are rounded to whole numbers by "#0". When
            // all three are zero, the line is skipped and y does not move.
            decimal sco1 = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "DocTes"), "Sco1");
            decimal sco2 = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "DocTes"), "Sco2");
            decimal sco3 = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "DocTes"), "ScoComm");
            if (sco1 != 0 || sco2 != 0 || sco3 != 0)
            {
                string scontiTesta;

                scontiTesta = "";
                if (sco1 != 0)
                {
                    scontiTesta = sco1.ToString("#0") + "%";
                }
                if (sco2 != 0)
                {
                    if (scontiTesta != "")
                    {
                        scontiTesta += " + ";
                    }
                    scontiTesta = scontiTesta + sco2.ToString("#0") + "%";
                }
                if (sco3 != 0)
                {
                    if (scontiTesta != "")
                    {
                        scontiTesta += " + ";
                    }
                    scontiTesta = scontiTesta + sco3.ToString("#0") + "%";
                }
                printerEngine.DrawText("Sconti di testata: " + scontiTesta, 5, y);
                y += rowHeight;
            }

            // The payment terms label and the description of the tbPaga master row.
            printerEngine.DrawText("Pagamento: ", 5, y);
            printerEngine.DrawText(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbPaga"), "Des"), 25, y);

            y += rowHeight;

            return y;
        }


        private int Dettaglio(DataRow row, DataSet ds, int y, byte tipoUmAnag)
        {

            string causaleMag = Conversions.ToString(row, "tbCauMag_DesSint");

            string stampaRes = "";
            // The marker in the margin is "O" when TipoOmag is non-zero and otherwise "R" when the
            // stock reason's ValResoCli is "-". The first test wins.
            string scontiArticolo = "";
            //Stampa Omag
            if (Conversions.ToByte(row, "TipoOmag") != 0)
            {
                stampaRes = "O";
            }
            else if (Conversions.ToString(row, "tbCauMag_ValResoCli") == "-")
            {
                stampaRes = "R";
            }
            else
            {
                stampaRes = "";
            }
            if (stampaRes != "")
            {
                printerEngine.DrawText(stampaRes, 2, y);
            }

            printerEngine.DrawText(Conversions.ToString(row, "CodArt"), 5, y);

            string descrizioneArt = Conversions.ToString(row, "DesArt").Trim();
            // The base DrawText fits the description into width 33. Its return value is used as
            // the number of characters drawn, and the rest is kept for the second line, where it
            // is drawn in full.
            int printedDesc = base.DrawText(descrizioneArt, 20, y, 33);
            if (printedDesc < descrizioneArt.Length)
            {
                descrizioneArt = descrizioneArt.Substring(printedDesc);
            }
            else
            {
                descrizioneArt = "";
            }

            // "no init" marks a unit that was not read. Qta 2 skips the document unit, and Qta 0
            // or a customer TipoUm of 0 skips the customer unit.
            string codUm = "no init";
            decimal qta = 0;
            if (parametriAz.Qta != 2)
            {
                codUm = Conversions.ToString(row, "CodUm");
                qta = Conversions.ToDecimal(row, "Qta");
            }

            string codUmCli = "no init";
            decimal qtaCli = 0;
            if (tipoUmAnag != 0 && parametriAz.Qta != 0)
            {
                codUmCli = Conversions.ToString(row, "CodUmAnag");
                qtaCli = Conversions.ToDecimal(row, "QtaAnag");
            }

            if (codUm != "no init")
            {
                printerEngine.DrawText(codUm, 55, y);
                RightAlign(printerEngine, qta.ToString("##0.00"), 68, y);
            }

            if (codUmCli != "no init")
            {
                // The customer unit and quantity use x 70 and an edge of 83, over the title
                // columns for price and amount.
                printerEngine.DrawText(codUmCli, 70, y);
                RightAlign(printerEngine, qtaCli.ToString("##0.00"), 83, y);
            }

            // With prices on, the VAT rate is always printed. Price and amount follow only when at
            // most one unit pair was printed and the customer's Rifat flag is false.
            if (stampaPrezzi)
            {
                printerEngine.DrawText(Conversions.ToDecimal(row, "tbIva_Aliq").ToString("#0"), 95, y);

                if (codUmCli == "no init" || codUm == "no init")
                {
                    if (!Conversions.ToBool(DataUtils.MasterTableRow(ds, "Anag"), "Rifat"))
                    {
                        RightAlign(printerEngine, Conversions.ToDecimal(row, "Imp").ToString("#,##0.00"), 93, y);
                        // The PrezzoNetto setting prints the net price and no discount list.
                        // Otherwise the gross price prints, and non-zero Sco1 to Sco6 are joined.
                        // Sco1 10 and Sco3 5 give "Sc. %: 10 + 5".
                        if (parametriAz.PrezzoNetto)
                        {
                            RightAlign(printerEngine, Conversions.ToDecimal(row, "PrzNetto").ToString(FORMAT_PREZZO), 80, y);
                        }
                        else
                        {
                            RightAlign(printerEngine, Conversions.ToDecimal(row, "Prz").ToString(FORMAT_PREZZO), 80, y);
                            for (int i = 1; i < 7; i++)
                            {
                                decimal sconto = Conversions.ToDecimal(row, "Sco" + i);
                                if (sconto != 0)
                                {
                                    if (scontiArticolo != "")
                                    {
                                        scontiArticolo += " + ";
                                    }
                                    scontiArticolo += sconto.ToString("#0");
                                }
                            }

                        }
                    }
                }
            }
            
            // A second line is needed for leftover description, for the discount list, or for
            // both.
            if (descrizioneArt != "" || scontiArticolo != "")
            {
                y += 3;
                if (descrizioneArt != "")
                {
                    printerEngine.DrawText(descrizioneArt, 20, y);
                }
                if (scontiArticolo != "")
                {
                    printerEngine.DrawText("Sc. %: " + scontiArticolo, 60, y);
                }
            }
                        
            return y + 5;
        }

        /// <summary>
        /// Draws the customer's own article code on its own line under the main line of the row and
        /// moves down 5.
        /// </summary>
        private int Dettaglio1(DataRow row, DataSet ds, int y)
        {
            printerEngine.DrawText(Conversions.ToString(row, "ArtCliFor_CodArtCF"), 5, y);            
            return y + 5;
        }

        /// <summary>
        /// Draws the document footer: the VAT summary by rate, a grid of commercial totals,
        /// packages, notes and the closing text. Totals come from a DocTotali built on the dataset.
        /// Of the parameters, only ds and y are read.
        /// </summary>
        private int Piede(bool lastPage, DataRow row, DataSet ds, int y)
        {
            
            int rowHeight=5;

            Mobile.Report.DocTotali totali = new DocTotali(ds);

            bool rifat = Conversions.ToBool(DataUtils.MasterTableRow(ds, "Anag"), "Rifat");

            string idDocTipo = Conversions.ToString(DataUtils.MasterTableRow(ds, "tbDocTipo"), "DocTipo");
            // By default both totals and the customer situation follow price printing, and the
            // grid's visibility follows the TotaliPiede setting.
            bool stampaTotali = stampaPrezzi;
            bool stampaSituComm = stampaPrezzi;
            bool visualSituComm = parametriAz.TotaliPiede;
            bool stamSeRifat = parametriAz.TotaliSeRifat;
            
            // A header with a CodDocPro takes its own StamTot and StamSitCF, and the grid is shown
            // when either one is set.
            if (Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDocPro") != "")
            {
                stampaTotali = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamTot");
                stampaSituComm = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamSitCF");
                visualSituComm = stampaTotali || stampaSituComm;
            }

            // Stampo i dati riepilogativi per aliquota
            if (stampaTotali)
            {
                // The VAT summary is printed only for types FV, FA, NC and NF, compared without
                // case. It reads Aliquota, Imponibile and Imposta for slots 1 to 5 of Totali and
                // skips slots with a zero taxable amount.
                if (string.Compare(idDocTipo, "FV", true) == 0 || string.Compare(idDocTipo, "FA", true) == 0 ||
                    string.Compare(idDocTipo, "NC", true) == 0 || string.Compare(idDocTipo, "NF", true) == 0)
                {
                    bool intestazione = false;
                    decimal aliq;
                    decimal imponibile;
                    decimal imposta;
                    for (int i = 1; i < 6; i++)
                    {
                        aliq = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "Totali"), "Aliquota" + i);
                        imponibile = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "Totali"), "Imponibile" + i);
                        imposta = Conversions.ToDecimal(DataUtils.MasterTableRow(ds, "Totali"), "Imposta" + i);
                        if (imponibile != 0)
                        {
                            // The column titles print once, above the first non-zero slot. If no
                            // slot is printed, there are no titles and no closing rule.
                            if (!intestazione)
                            {
                                RightAlign(printerEngine, "Imponib.", 40, y);
                                RightAlign(printerEngine, "Iva %", 60, y);
                                RightAlign(printerEngine, "Imposta", 80, y);
                                y += 4;
                                intestazione = true;

                            }
                            RightAlign(printerEngine, imponibile.ToString("###,##0.00"), 40, y);
                            RightAlign(printerEngine, aliq.ToString("###,##0.00"), 60, y);
                            RightAlign(printerEngine, imposta.ToString("###,##0.00"), 80, y);
                            y += 4;
                        }
                    }
                    if (intestazione)
                    {
                        y += 1;
                        printerEngine.DrawLine(5, y, 98, y);
                    }
                }
            }
            
            // The grid has two pairs of lines, titles and then values. Each value is right-aligned
            // to the edge at 20, 40, 60, 80 or 97, so a missing value leaves its column blank
            // under the title.
            if (visualSituComm)
            {
                int x0Several = 20;
                int x1Several = 40;
                int x2Several = 60;
                int x3Several = 80;
                int x4Several = 97;

                RightAlign(printerEngine, "Sosp. fatt.", x0Several, y);
                RightAlign(printerEngine, "Sosp. ddt.", x1Several, y);
                RightAlign(printerEngine, "Tot. sosp.", x2Several, y);
                RightAlign(printerEngine, "Tot. omag.", x3Several, y);
                RightAlign(printerEngine, "Imponibile", x4Several, y);
                y += rowHeight;
                // Outstanding amounts are printed only when the customer situation is on and Rifat
                // is false.
                if (stampaSituComm && !rifat)
                {
                    RightAlign(printerEngine, totali.SospFat.ToString("###,##0.00"), x0Several, y);
                    RightAlign(printerEngine, totali.TotDdtSosp.ToString("###,##0.00"), x1Several, y);
                    RightAlign(printerEngine, totali.SospTot.ToString("###,##0.00"), x2Several, y);
                }
                if (stampaTotali)
                {
                    // This test holds when Rifat is false or TotaliSeRifat is set. With Rifat true
                    // and the setting off, the amounts are hidden.
                    if (rifat == false || (rifat && stamSeRifat != false))
                    {
                        RightAlign(printerEngine, totali.TotOmag.ToString("###0.00"), x3Several, y);
                        RightAlign(printerEngine, totali.TotImp.ToString("###,##0.00"), x4Several, y);
                    }
                }
                
                y += rowHeight;
                RightAlign(printerEngine, "Saldo Sosp.", x0Several, y);
                RightAlign(printerEngine, "Tot. a pagare", x1Several, y);
                RightAlign(printerEngine, "Tot. incassato", x2Several, y);
                RightAlign(printerEngine, "Tot. iva", x3Several, y);
                printerEngine.FontBold = true;
                RightAlign(printerEngine, "Tot. doc.", x4Several, y);
                printerEngine.FontBold = false;
                y += rowHeight;
                if (stampaSituComm && !rifat)
                {
                    RightAlign(printerEngine, totali.Saldo.ToString("###,##0.00"), x0Several, y);
                }
                if (stampaSituComm)
                {
                    if (rifat == false || (rifat && stamSeRifat != false))
                    {
                        RightAlign(printerEngine, totali.TotDocDaPag.ToString("###,##0.00"), x1Several, y);
                    }
                }
                // The amount paid is printed even with the situation off, as long as it is
                // non-zero, still subject to the Rifat rule.
                if (stampaSituComm || totali.TotPag != 0)
                {
                    if (rifat == false || (rifat && stamSeRifat != false))
                    {
                        RightAlign(printerEngine, totali.TotPag.ToString("###,##0.00"), x2Several, y);
                    }
                }
                if (stampaTotali)
                {
                    if (rifat == false || (rifat && stamSeRifat != false))
                    {
                        RightAlign(printerEngine, totali.TotIva.ToString("###,##0.00"), x3Several, y);
                        printerEngine.FontBold = true;
                        RightAlign(printerEngine, totali.TotDoc.ToString("###,##0.00"), x4Several, y);
                        printerEngine.FontBold = false;
                    }
                }
                y += 5;
                printerEngine.DrawLine(5, y, 98, y);
            }
            
            // The package section appears only for a non-zero package total, printed with two
            // decimals under its label.
            if (totali.TotColli != 0)
            {
                // Stampa numero colli
                y += 1;
                printerEngine.DrawText("Tot. colli", 5, y);
                y += 4;
                printerEngine.DrawText(totali.TotColli.ToString("###,##0.00"), 5, y);
                y += 5;

                printerEngine.DrawLine(5, y, 98, y);
            }

            // With the StampaNoteDoc setting on, each line of the note, split on '\n', is printed
            // one row lower than the last.
            string noteDoc = Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "Note");
            if (parametriAz.StampaNoteDoc && noteDoc != "")
            {
                foreach (string s in noteDoc.Split('\n'))
                {
                    y += rowHeight;
                    printerEngine.DrawText(s, 5, y);
                }
            }

            // With no NotaPiede, three rows of space are left and a default line with two
            // signature labels is printed.
            string notaPiede = parametriAz.NotaPiede;
            if (notaPiede == string.Empty || notaPiede == null)
            {
                y += rowHeight * 3;
                notaPiede = "     Firma del conducente              Firma del destinatario";
            }
            // A literal backslash followed by n in the setting is turned into a newline, so a
            // one-line parameter can hold several lines.
            string notaReplaced = notaPiede.Replace("\\n", "\n");

            foreach (string s in notaReplaced.Split('\n'))
            {
                string tmp = s;
                y += rowHeight;
                // A line starting with "%8pt%" is drawn at size 8 with those five characters
                // removed. Every other line is drawn at size 10.
                if (s.StartsWith("%8pt%"))
                {
                    printerEngine.FontSize = 8;
                    tmp = s.Substring(5);
                }
                else
                {
                    printerEngine.FontSize = 10;
                }
                printerEngine.DrawText(tmp, 5, y);
            }
            // Size 10 is put back so a final 8-point line does not leave the engine at the smaller
            // size.
            printerEngine.FontSize = 10;
            printerEngine.DrawText("", 5, y);
            y += rowHeight;

            return y;
        }

        #endregion
    }
}
