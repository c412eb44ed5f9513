/*
 * Prints two kinds of output on a serial ASCII printer through the PrinterCE engine: a paged goods
 * document built from a row DataTable, and a one-page payment receipt. PrintDocCore opens the
 * port, sends the setup commands, then walks the document rows as a small state machine: a page
 * header (Intestazione), one or more detail lines per row (Dettaglio, Dettaglio1, SubRowDettaglio
 * for lots) and a footer (Piede) each time DETAIL_LENGHT detail lines fill a page. PrintPagCore
 * instead builds the whole receipt as one string, from GetIntestazionePagamento, a list of
 * collected items and a summary table, and sends it in a single Text call, or writes it to
 * standard error when port -1 selects debugMode. PrintDocCore sets the shared stampaPrezzi flag
 * before any detail or footer line is printed, and Dettaglio and Piede read it. Both print methods
 * close the port and then shut the engine down in finally blocks.
 */
using System;
using System.Data;
using FieldSoftware.PrinterCE_NetCF;
using Mobile.Report;
using System.Threading;
using LorleTec.Core;


namespace BriraRa
{
    /// <summary>
    /// Overrides the three print hooks of PrintAsciiBase and works through the members it inherits
    /// from that base, such as printerEngine, parametriAz, stampaPrezzi, debugMode, Avanza, Spazi
    /// and FormatField.
    /// </summary>
    class PrintAscii : PrintAsciiBase
    {
        /// <summary>
        /// Prints the document whose lines are in the rowDatatableName table; an empty
        /// subrowDatatableName means no lot lines are looked up. PrintPort is a COM port number, or
        /// 999 for the special port selection below.
        /// </summary>
        protected override void PrintDocCore(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort)
        {
            try
            {
                // The port number becomes an enum name parsed case-insensitively, e.g. 3 gives
                // "COM3", opened at 4800 baud with software handshake; Enum.Parse throws
                // ArgumentException when no COM member matches the number.
                if (PrintPort != 999)
                {
                    printerEngine.SelectPort((AsciiCE.ASCIIPORT)Enum.Parse(typeof(AsciiCE.ASCIIPORT), "COM" + PrintPort.ToString(), true), (PrinterCE_Base.PORT_SPEED)Enum.Parse(typeof(PrinterCE_Base.PORT_SPEED), "S_4800", true), (PrinterCE_Base.SERIAL_HANDSHAKE)Enum.Parse(typeof(PrinterCE_Base.SERIAL_HANDSHAKE), "SOFTWARE", true));
                }
                else unchecked
                    {
                        // Port 999 selects the port by raw enum value 8, with no speed or
                        // handshake arguments.
                        printerEngine.SelectPort((AsciiCE.ASCIIPORT)8);
                    }

                try
                {
                    // The cast needs a non-null string in the first tbDocTipo row; an empty table
                    // or a DBNull value throws.
                    string docTipo = (string)ds.Tables["tbDocTipo"].Rows[0]["DocTipo"];

                    // For document types BV, OV and MM, compared case-insensitively, price
                    // printing follows the company parameter StampaValori; every other type prints
                    // prices.
                    if (string.Compare(docTipo, "BV", true) == 0 ||
                        string.Compare(docTipo, "OV", true) == 0 ||
                        string.Compare(docTipo, "MM", true) == 0)
                    {
                        stampaPrezzi = parametriAz.StampaValori;
                    }
                    else
                    {
                        stampaPrezzi = true;
                    }
                    // A non-empty CodDocPro on the document header overrides both choices above
                    // with the header's own StamPrz flag.
                    if (Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDocPro") != "")
                    {
                        stampaPrezzi = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamPrz");
                    }

                    // Printer setup: init, page length, compressed print, each separated by a
                    // pause, with the longest pause right after CMD_INIT. These must go out before
                    // any text.
                    Thread.Sleep(250);
                    SendCommand(CMD_INIT);
                    Thread.Sleep(2500);
                    SendCommand(CMD_PAGELENGHT);
                    Thread.Sleep(250);
                    SendCommand(CMD_COMPRESSO);
                    Thread.Sleep(250);

                    // ds.Tables[name] returns null for an unknown name, which is why the row table
                    // is checked below. A missing subrow table also yields null, and then no lots
                    // are printed.
                    System.Data.DataTable rowDataTable = ds.Tables[rowDatatableName];
                    System.Data.DataTable subRowDataTable = null;

                    if (subrowDatatableName != "")
                        subRowDataTable = ds.Tables[subrowDatatableName];

                    if (rowDataTable == null)
                        throw new ArgumentException(string.Format("Tabella righe {0} inesistente nel dataset", rowDatatableName));

                    // TipoUm of the first Anag row, or 0 when Anag has no rows; Dettaglio uses it
                    // to decide whether a second unit and quantity are printed.
                    byte tipoUmAnag = 0;
                    if (ds.Tables["Anag"].Rows.Count > 0)
                        tipoUmAnag = Conversions.ToByte(ds.Tables["Anag"].Rows[0], "TipoUm");

                    // Position of the next detail line on the current page, starting at 1. It is
                    // shared by all document rows, so a row can start on one page and continue on
                    // the next. Only detail lines are counted here; header and footer feeds are
                    // not.
                    int detailIdx = 1;
                    for (int docRowIdx = 0; docRowIdx < rowDataTable.Rows.Count; docRowIdx++)
                    {
                        System.Data.DataRow docRow = rowDataTable.Rows[docRowIdx];

                        DataRow[] subRows = null;

                        int subRowIdx = 0;
                        // State of the current row: 0 prints the main line, 1 the customer article
                        // code line, 2 one lot line per pass.
                        int dettaglioRiga = 0;

                        // A non-empty customer or supplier article code adds the extra state-1
                        // line for this row.
                        bool rifAnag = Conversions.ToString(docRow, "ArtCliFor_CodArtCF") != string.Empty;
                        bool existLotti = false;


                        // Each pass prints exactly one detail line for this row; the pass that
                        // prints the row's last line breaks out.
                        while (true)
                        {
                            // The header is printed whenever a page starts, including in the
                            // middle of a row, so continuation lines still appear under a fresh
                            // header.
                            if (detailIdx == 1)
                                Intestazione(docRow, ds);

                            if (dettaglioRiga == 0)
                            {
                                Dettaglio(docRow, ds, tipoUmAnag);

                                if (subRowDataTable != null)
                                    {
                                    // The lot rows are matched on the six key columns Az, Tipo,
                                    // Anno, Serie, Nr and Riga and sorted by codlotto. Single
                                    // quotes in string keys are doubled for the Select expression,
                                    // e.g. serie A'1 becomes 'A''1'. The direct casts need those
                                    // exact column types and non-null values.
                                    short az = (short)docRow["Az"];
                                    string tipo = (string)docRow["Tipo"];
                                    short anno = (short)docRow["Anno"];
                                    string serie = (string)docRow["Serie"];
                                    int nr = (int)docRow["Nr"];
                                    int riga = (int)docRow["Riga"];
                                    subRows = subRowDataTable.Select("Az = " + az.ToString()
                                                                   + " AND tipo = '" + tipo.Replace("'", "''") + "' AND anno = " + anno.ToString()
                                                                   + " AND serie = '" + serie.Replace("'", "''") + "' AND Nr = " + nr.ToString()
                                                                   + " AND riga = " + riga.ToString(), "codlotto ASC");
                                    // Lot lines are printed only when at least one lot row
                                    // matched.
                                    existLotti = subRows != null && subRows.Length != 0;
                                }
                            }
                            else if (dettaglioRiga == 1)
                                Dettaglio1(docRow, ds);
                            else
                                subRowIdx = SubRowDettaglio(subRowIdx, subRows, ds);

                            // The line just printed was the page's last slot. lastPage is true
                            // only when that line was also the last line of the whole document:
                            // the main line of the last row with no extra lines, its article code
                            // line with no lots, or its final lot. Example: last row, no article
                            // code, no lots, printed in the last slot, so the totals footer prints
                            // here and the closing block after the loop is skipped.
                            if (detailIdx == DETAIL_LENGHT)
                            {
                                bool lastPage =
                                    ((dettaglioRiga == 0 && !rifAnag && !existLotti && docRowIdx >= rowDataTable.Rows.Count-1)
                                     || (dettaglioRiga == 1 && rifAnag && !existLotti && docRowIdx >= rowDataTable.Rows.Count-1)
                                     || (dettaglioRiga == 2 && existLotti && docRowIdx >= rowDataTable.Rows.Count-1 && subRowIdx >= subRows.Length));

                                // The footer is followed by a page advance.
                                Piede(lastPage, docRow, ds);
                                AvanzaPag();

                                // Set to 0 so the increment below makes it 1, which prints the
                                // header before the next line.
                                detailIdx = 0;
                            }
                            detailIdx++;

                            // Transitions: state 0 goes to 1 when there is an article code,
                            // otherwise to 2; state 1 goes to 2. Example with an article code and
                            // two lots: main line, code line, lot 0, lot 1; after lot 1 subRowIdx
                            // is 2, greater than 1, so the loop breaks.
                            if (dettaglioRiga == 0 && rifAnag == true)
                            {
                                dettaglioRiga = 1;
                            }
                            else
                            {
                                dettaglioRiga = 2;
                                // Without lots the row ends right after its main or code line.
                                // With lots it ends once SubRowDettaglio has moved subRowIdx past
                                // the last lot, which also keeps SubRowDettaglio from indexing
                                // beyond the array.
                                if (!existLotti || (existLotti && subRowIdx > subRows.Length - 1))
                                    break;
                            }
                        }
                    }

                    //Handle attuali pagine incomplete
                    if (detailIdx != 1)
                    {
                        // A partly filled page gets blank lines up to the page length before the
                        // closing footer. E.g. with detailIdx at 8, seven lines were printed and
                        // DETAIL_LENGHT minus 8 line feeds are added. A detailIdx of 1 means the
                        // last page was already closed at the loop's footer, or no rows were
                        // printed.
                        if (detailIdx < DETAIL_LENGHT)
                            Avanza(DETAIL_LENGHT - detailIdx);

                        // This footer always counts as the last page, so the totals are printed.
                        Piede(true, rowDataTable.Rows[0], ds);
                        AvanzaPag();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The port is closed whether printing succeeded or threw. The outer finally
                    // then shuts the engine down, so close comes before shutdown.
                    printerEngine.ClosePort();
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
        /// Prints a payment receipt: header from the Pagamenti table, one line per collected item
        /// in rowDatatableName, a summary built from the Tot* tables, and the total at a fixed
        /// line.
        /// </summary>
        protected override void PrintPagCore(System.Data.DataSet ds, string rowDatatableName, int PrintPort)
        {
            try
            {
                //PORTA -1 = STAMPA SU SCHERMO
                if (PrintPort == -1)
                {
                    // Port -1 opens no port; the receipt is written to standard error instead of
                    // being printed.
                    debugMode = true;
                }
                else if (PrintPort != 999)
                {
                    printerEngine.SelectPort((AsciiCE.ASCIIPORT)Enum.Parse(typeof(AsciiCE.ASCIIPORT), "COM" + PrintPort.ToString(), true), (PrinterCE_Base.PORT_SPEED)Enum.Parse(typeof(PrinterCE_Base.PORT_SPEED), "S_4800", true), (PrinterCE_Base.SERIAL_HANDSHAKE)Enum.Parse(typeof(PrinterCE_Base.SERIAL_HANDSHAKE), "SOFTWARE", true));
                }
                else
                    unchecked
                    {
                        printerEngine.SelectPort((AsciiCE.ASCIIPORT)8);
                    }

                try
                {
                    //PORTA -1 = STAMPA SU SCHERMO
                    if (!debugMode)
                    {
                        // Same setup sequence as for documents, skipped in debug mode.
                        Thread.Sleep(250);
                        SendCommand(CMD_INIT);
                        Thread.Sleep(2500);
                        SendCommand(CMD_PAGELENGHT);
                        Thread.Sleep(250);
                        SendCommand(CMD_COMPRESSO);
                        Thread.Sleep(250);
                    }

                    System.Data.DataTable rowDataTable = ds.Tables[rowDatatableName];

                    if (rowDataTable == null)
                        throw new ArgumentException(string.Format("Tabella righe {0} inesistente nel dataset", rowDatatableName));

                    //Testata
                    string data = GetIntestazionePagamento(ds);

                    //Intestazione DOC
                    data += "\n";
                    // Two blank lines separate the header block from the item list.
                    data += "\n";

                    // These flags record whether a section label is already written, so each label
                    // appears at most once. Labels are written when the first row of their kind
                    // appears, in row order.
                    bool fatturati = false;
                    bool insoluti = false;
                    bool condizionati = true;

                    data += "Elenco Incassi\n";
                    // List columns are separated by one space. The rule is 11+11+5+6+4+5+10 plus 6
                    // separators = 58 dashes long.
                    int colonnaLength = 1;
                    string separator = Spazi(colonnaLength);
                    int impScadCol = 11, impPagCol = 11, serieCol = 5, numCol = 6, rataCol = 4, annoCol = 5, dataFattCol = 10;
                    string headerString = "".PadRight(impScadCol + impPagCol + serieCol + numCol + rataCol + annoCol + dataFattCol + 6 * colonnaLength, '-');
                    // Amounts and numbers are right-aligned with PadLeft and text left-aligned
                    // with PadRight. Neither method cuts a longer value, so an oversized value
                    // shifts the rest of the line.
                    data += "Imp Scad.".PadLeft(impScadCol) + separator;
                    data += "Imp Pag".PadLeft(impPagCol) + separator;
                    data += "Serie".PadRight(serieCol) + separator;
                    data += "Num".PadLeft(numCol) + separator;
                    data += "Rata".PadLeft(rataCol) + separator;
                    data += "Anno".PadRight(annoCol) + separator;
                    data += "Data Fatt".PadRight(dataFattCol) + separator;
                    data += "\n";
                    data += headerString + "\n";

                    // Totals for this receipt by kind. inlabel counts the labels and rows written
                    // to the list and is later used to fit the page.
                    decimal anticipo = 0, fatAmount = 0, insAmount = 0, totAmount = 0;
                    int inlabel = 0;

                    for (int docRowIdx = 0; docRowIdx < rowDataTable.Rows.Count; docRowIdx++)
                    {
                        System.Data.DataRow docRow = rowDataTable.Rows[docRowIdx];

                        string serie = Conversions.ToString(docRow, "Serie");
                        int num = Conversions.ToInt(docRow, "Num");
                        short anno = Conversions.ToShort(docRow, "Anno");
                        short rata = Conversions.ToShort(docRow, "Rata");
                        DateTime dataFattura = Conversions.ToDate(docRow, "DataFat");
                        decimal impPag = Conversions.ToDecimal(docRow, "ImpPag");
                        decimal impScad = Conversions.ToDecimal(docRow, "Imp");
                        bool insoluto = Conversions.ToBool(docRow, "Ins");

                        // Each row goes to one bucket: Num 0 is an advance, otherwise Ins false
                        // means an invoiced item and Ins true an unpaid one. Its ImpPag is added
                        // to that bucket's total.
                        if (num == 0)
                        {
                            if (!condizionati)
                            {
                                data += Spazi(5) + "Anticipo:\n";
                                condizionati = true;
                            }

                            anticipo += impPag;
                        }
                        else if (!insoluto)
                        {
                            if (!fatturati)
                            {
                                data += Spazi(5) + "Fatturati:\n";
                                fatturati = true;
                                inlabel++;
                            }
                            fatAmount += impPag;
                        }
                        else
                        {
                            if (!insoluti)
                            {
                                data += Spazi(5) + "Insoluti:\n";
                                insoluti = true;
                                inlabel++;
                            }
                            insAmount += impPag;
                        }

                        // The "###,##0.00" format uses the current culture's separators; e.g.
                        // 1234.5 prints as 1,234.50 with invariant settings, then is padded to 11
                        // characters.
                        data += impScad.ToString("###,##0.00").PadLeft(impScadCol) + separator;
                        data += impPag.ToString("###,##0.00").PadLeft(impPagCol) + separator;
                        data += serie.PadRight(serieCol).PadRight(serieCol) + separator;
                        data += num.ToString("######0").PadLeft(numCol) + separator;
                        data += rata.ToString("##0").PadLeft(rataCol) + separator;
                        data += anno.ToString("####0").PadRight(annoCol) + separator;
                        data += dataFattura.ToString("dd/MM/yyyy").PadRight(dataFattCol) + separator;
                        data += "\n";
                        inlabel++;
                    }
                    data += "\n";
                    // Total collected with this receipt, over all three buckets.
                    totAmount = anticipo + fatAmount + insAmount;

                    // The suspended amounts come from the first row of each Tot* table, defaulting
                    // to 0 when a table has no rows. All five tables must exist in the DataSet, or
                    // .Rows fails on null.
                    decimal ddt = 0;
                    if (ds.Tables["TotDdt"].Rows.Count > 0)
                        ddt = Conversions.ToDecimal(ds.Tables["TotDdt"].Rows[0], "Res");

                    // Invoiced balance is outstanding Res minus TotPag already paid, plus what
                    // this receipt collects. E.g. Res 500, TotPag 100 and fatAmount 150 give fat
                    // 550, and fatRes below gives 400.
                    decimal fat = 0;
                    if (ds.Tables["TotFatturati"].Rows.Count > 0)
                        fat = Conversions.ToDecimal(ds.Tables["TotFatturati"].Rows[0], "Res");

                    if (ds.Tables["TotFattPag"].Rows.Count > 0)
                        fat -= Conversions.ToDecimal(ds.Tables["TotFattPag"].Rows[0], "TotPag");

                    fat += fatAmount;

                    // Unpaid items follow the same rule as invoiced ones, using TotInsoluti and
                    // TotInsPag.
                    decimal ins = 0;
                    if (ds.Tables["TotInsoluti"].Rows.Count > 0)
                        ins = Conversions.ToDecimal(ds.Tables["TotInsoluti"].Rows[0], "Res");

                    if (ds.Tables["TotInsPag"].Rows.Count > 0)
                        ins -= Conversions.ToDecimal(ds.Tables["TotInsPag"].Rows[0], "TotPag");

                    ins += insAmount;

                    decimal tot = ddt + fat + ins;

                    // Each residual is the suspended amount minus what this receipt collected;
                    // e.g. ddt 300 with anticipo 50 leaves 250.
                    decimal ddtResRes = ddt - anticipo;
                    decimal fatRes = fat - fatAmount;
                    decimal insRes = ins - insAmount;
                    decimal totResRes = tot - totAmount;

                    string riepData = "";

                    riepData += "Riepilogo\n";
                    // The summary reuses the width variables as four columns of 13, 14, 14 and 14.
                    // With 3 separators its rules are 58 characters, the same as the list rule.
                    impScadCol = 13;
                    impPagCol = 14;
                    serieCol = 14;
                    numCol = 14;
                    headerString = "".PadRight(impScadCol + impPagCol + serieCol + numCol + 3 * colonnaLength, '-');
                    string footerString = "".PadRight(impScadCol + impPagCol + serieCol + numCol + 3 * colonnaLength, '=');
                    // Column layout: row label, then suspended total, collected amount, residual.
                    riepData += "".PadLeft(impScadCol) + separator;
                    riepData += "Tot. sospesi".PadLeft(impPagCol) + separator;
                    riepData += "Incassato".PadLeft(serieCol) + separator;
                    riepData += "Residuo".PadLeft(numCol);
                    riepData += "\n";
                    riepData += headerString + "\n";
                    riepData += "DDT".PadRight(impScadCol) + separator;
                    riepData += ddt.ToString("###,##0.00").PadLeft(impPagCol) + separator;
                    riepData += anticipo.ToString("###,##0.00").PadLeft(serieCol) + separator;
                    riepData += ddtResRes.ToString("###,##0.00").PadLeft(numCol);
                    riepData += "\n";
                    riepData += "Fatturato".PadRight(impScadCol) + separator;
                    riepData += fat.ToString("###,##0.00").PadLeft(impPagCol) + separator;
                    riepData += fatAmount.ToString("###,##0.00").PadLeft(serieCol) + separator;
                    riepData += fatRes.ToString("###,##0.00").PadLeft(numCol);
                    riepData += "\n";
                    riepData += "Insoluti".PadRight(impScadCol) + separator;
                    riepData += ins.ToString("###,##0.00").PadLeft(impPagCol) + separator;
                    riepData += insAmount.ToString("###,##0.00").PadLeft(serieCol) + separator;
                    riepData += insRes.ToString("###,##0.00").PadLeft(numCol);
                    riepData += "\n";
                    riepData += footerString + "\n";
                    riepData += "Totale".PadRight(impScadCol) + separator;
                    riepData += tot.ToString("###,##0.00").PadLeft(impPagCol) + separator;
                    riepData += totAmount.ToString("###,##0.00").PadLeft(serieCol) + separator;
                    riepData += totResRes.ToString("###,##0.00").PadLeft(numCol) + separator;
                    riepData += "\n";

                    //Righe a disposizione per differenza
                    int itemInPage = inlabel + 1 + 1 + 1 + 1 + 1;
                    // riepData holds 8 lines, each ending in a newline, so Split returns 9 pieces
                    // and the summary counts as 9 lines.
                    int spaceOccupiedByRiepilogo = riepData.Split(new char[] { '\n' }).Length;


                    // The summary is printed only while the lines so far plus its 9 stay under 20,
                    // i.e. itemInPage at most 10. Otherwise it is dropped and its space is not
                    // counted. Example: one label and three rows give inlabel 4, itemInPage 9, and
                    // 9+9=18, so it is printed.
                    if (itemInPage + spaceOccupiedByRiepilogo < 20)
                        data += riepData;
                    else
                        spaceOccupiedByRiepilogo = 0;

                    for (int itemIdx = itemInPage + spaceOccupiedByRiepilogo; itemIdx < 26; itemIdx++)
                    {
                        data += "\n";
                    }

                    //Importo
                    data += totAmount.ToString("###,##0.00").PadLeft(52);


                    //PORTA -1 = STAMPA SU SCHERMO
                    if (!debugMode)
                    {
                        // The whole receipt goes out in one Text call, then a pause, a line feed
                        // and a page advance.
                        printerEngine.Text(data);

                        Thread.Sleep(500);
                        printerEngine.CrLf();
                        AvanzaPag();
                    }
                    else
                    {
                        Console.Error.WriteLine(data);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closes the port on every path; the outer finally then shuts the engine down.
                    printerEngine.ClosePort();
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
        /// Payment deposit slips cannot be printed in ASCII mode; every call throws
        /// NotSupportedException.
        /// </summary>
        protected override void PrintDiVersCore(System.Data.DataSet ds, int PrintPort)
        {
            throw new NotSupportedException("Stampa ASCII distinta di versamento non supportata");
        }


        /// <summary>
        /// Builds the receipt header as 9 newline-terminated lines: the left column is 23
        /// characters wide via TwoColumns, and the right column holds the customer and then the
        /// destination data.
        /// </summary>
        private string GetIntestazionePagamento(DataSet ds)
        {
            string data = "";
            int colIntest = 23;
            System.Data.DataRow pagRow = DataUtils.MasterTableRow(ds, "Pagamenti");

            //Info Pag
            DateTime dataPag = Conversions.ToDate(pagRow, "DataPag");
            string annoComp = "";
            // The competence-year line is filled only when the payment date's year differs from
            // the Anno column; otherwise that left cell stays empty.
            if (dataPag.Year != Conversions.ToShort(pagRow, "Anno"))
                annoComp = string.Format("Anno competenza {0}", Conversions.ToShort(pagRow, "Anno"));
      

            data += "\n";
            data += TwoColumns("Ricevuta", Conversions.ToString(pagRow, "RagSoc"), colIntest) + "\n";
            data += TwoColumns(string.Format("Pagamento Nr. {0}", Conversions.ToInt(pagRow, "Nr").ToString("####0")), Conversions.ToString(pagRow, "Ind"), colIntest) + "\n";
            data += TwoColumns(string.Format("Del {0}", dataPag.ToString("dd/MM/yyyy hh:mm")), string.Format("{0} {1} {2} ", Conversions.ToString(pagRow, "Cap"), Conversions.ToString(pagRow, "Citta"), Conversions.ToString(pagRow, "Prov")), colIntest) + "\n";
            data += TwoColumns(annoComp, string.Format("{0} {1}", Conversions.ToInt(pagRow, "AnaCod"), Conversions.ToString(pagRow, "ParIva")), colIntest) + "\n";
            data += "\n";
            data += TwoColumns("Agente", Conversions.ToString(pagRow, "RagSocAnagDest"), colIntest) + "\n";
            data += TwoColumns(Conversions.ToString(pagRow, "Des"), Conversions.ToString(pagRow, "IndAnagDest"), colIntest) + "\n";
            data += TwoColumns("", string.Format("{0} {1} {2}", Conversions.ToString(pagRow, "CapAnagDest"), Conversions.ToString(pagRow, "CittaAnagDest"), Conversions.ToString(pagRow, "ProvAnagDest")), colIntest) + "\n";

            return data;
        }
        /// <summary>
        /// Prints the lot at subRowIdx and returns the next index. The caller must keep subRowIdx
        /// below subRows.Length, which the loop's break guarantees.
        /// </summary>
        private int SubRowDettaglio(int subRowIdx, DataRow[] subRows, System.Data.DataSet ds)
        {
            string newText = "";
            // The first lot line starts with the 8-character " Lotti: " label and later lines with
            // 8 spaces, so lot codes line up in one column.
            if (subRowIdx == 0)
                newText = " Lotti: ";
            else
                newText = "        ";

            // The trimmed alternative code CodAlt is used only when parametriAz.LottiCodAlt is set
            // and the code is non-empty; otherwise CodLotto is printed.
            string codLotto = Conversions.ToString(subRows[subRowIdx], "CodAlt").Trim();
            if (!parametriAz.LottiCodAlt || codLotto == "")
                codLotto = Conversions.ToString(subRows[subRowIdx], "CodLotto");

            newText += FormatField(codLotto, 12, true);
            newText += "         ";
            newText += FormatField(Conversions.ToString(subRows[subRowIdx], "CodUm"), 2, true);
            newText += FormatField(Conversions.ToDecimal(subRows[subRowIdx], "Qta").ToString("##0.00"), 6, false);


            printerEngine.Text(newText);

            Avanza(1);
            subRowIdx++;
            return subRowIdx;
        }
        /// <summary>
        /// Prints the page header block from the first rows of Anag, tbDocTipo, DocTes, tbAgenti,
        /// AnagDest and tbCauTra. Its line feeds add up to 10 lines, none of them counted in
        /// detailIdx.
        /// </summary>
        private void Intestazione(DataRow row, System.Data.DataSet ds)
        {
            //info altre
            printerEngine.Text(Spazi(23));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "RagSoc"), 35, true));
            Avanza(1);
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbDocTipo"), "DesSint"), 5, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToInt(DataUtils.MasterTableRow(ds, "DocTes"), "Nr").ToString("####0"), 5, false));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField("/" + Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "Serie"), 3, false));
            printerEngine.Text(Spazi(7));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Ind"), 35, true));
            Avanza(1);
            printerEngine.Text(Spazi(1));
            printerEngine.Text(Conversions.ToDate(DataUtils.MasterTableRow(ds, "DocTes"), "Data").ToString("dd/MM/yyyy"));
            printerEngine.Text(Spazi(2));
            // The time printed is the current device time, not the document's.
            printerEngine.Text(DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00"));
            printerEngine.Text(Spazi(5));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Cap"), 5, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Citta"), 26, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "Prov"), 2, true));
            Avanza(1);
            printerEngine.Text(Spazi(23));
            printerEngine.Text(FormatField(Conversions.ToInt(DataUtils.MasterTableRow(ds, "DocTes"), "AnaCod").ToString("####0"), 5, false));
            printerEngine.Text(Spazi(1));
            printerEngine.Text("P.IVA ");
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "Anag"), "ParIva"), 11, true));
            Avanza(2);
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbAgenti"), "Des"), 16, true));
            printerEngine.Text(Spazi(6));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "RagSoc"), 35, true));
            Avanza(1);
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "Targa"), 16, true));
            printerEngine.Text(Spazi(6));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Ind"), 35, true));
            Avanza(1);
            printerEngine.Text(Spazi(23));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Cap"), 5, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Citta"), 25, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "AnagDest"), "Prov"), 2, true));
            Avanza(1);
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "tbCauTra"), "Des"), 20, false));
            printerEngine.Text(Spazi(2));
            printerEngine.Text(FormatField(Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDest"), 5, false));
            Avanza(2);

        }
        /// <summary>
        /// Prints the main line of one document row: movement type, article code and description,
        /// up to two unit and quantity blocks, price and amount or blanks, and the VAT rate.
        /// </summary>
        private void Dettaglio(DataRow row, System.Data.DataSet ds, byte tipoUmAnag)
        {
            //Dettaglio
            string desSint = Conversions.ToString(row, "tbCauMag_DesSint");
            string tipoMov = "";
            // "no init" is a marker for a unit block that was not selected; it is checked below
            // instead of null.
            string codUMAnag = "no init";
            decimal qtaAnag = 0;
            string codUMOrd = "no init";
            decimal qtaOrd = 0;
            // A non-zero TipoOmag prints "O". Otherwise the first character of the cause's short
            // description is used only when it has at least 2 characters, so a one-character
            // description leaves the column blank.
            if (Conversions.ToByte(row, "TipoOmag") != 0)
                tipoMov = "O";
            else
            {
                if (desSint.Length > 1)
                    tipoMov = desSint.Substring(0, 1);
            }

            printerEngine.Text(FormatField(tipoMov, 1, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(row, "CodArt"), 5, true));
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(row, "DesArt"), 20, true));
            printerEngine.Text(Spazi(1));

            // parametriAz.Qta 2 suppresses the ordered unit, and 0 suppresses the registry unit.
            // The registry unit also needs a non-zero tipoUmAnag, so Qta 1 can print both.
            if (parametriAz.Qta != 2)
            {
                codUMOrd = Conversions.ToString(row, "CodUm");
                qtaOrd = Conversions.ToDecimal(row, "Qta");
            }

            if (tipoUmAnag != 0 && parametriAz.Qta != 0)
            {
                codUMAnag = Conversions.ToString(row, "CodUmAnag");
                qtaAnag = Conversions.ToDecimal(row, "QtaAnag");
            }

            if (codUMOrd != "no init")
            {
                printerEngine.Text(FormatField(codUMOrd, 1, true));
                printerEngine.Text(Spazi(1));
                printerEngine.Text(FormatField(qtaOrd.ToString("##0.00"), 6, false));
                printerEngine.Text(Spazi(1));
            }

            if (codUMAnag != "no init")
            {
                printerEngine.Text(FormatField(codUMAnag, 1, true));
                printerEngine.Text(Spazi(1));
                printerEngine.Text(FormatField(qtaAnag.ToString("##0.00"), 6, false));
                printerEngine.Text(Spazi(1));
            }

            // Each unit block is 1+1+6+1 = 9 characters and the price block is 7+1+8+1 = 17. When
            // both units are printed or the customer has Rifat, blanks replace the prices: with
            // two units, the second unit's 9 plus 8 spaces gives 17 characters; with Rifat and one
            // unit, 9 + 8 = 17 again.
            if (((codUMAnag != "no init" && codUMOrd != "no init")) ||
                Conversions.ToBool(DataUtils.MasterTableRow(ds, "Anag"), "Rifat"))
            {
                if (codUMOrd == "no init")
                    printerEngine.Text(Spazi(9));
                if (codUMAnag == "no init")
                    printerEngine.Text(Spazi(9));

                printerEngine.Text(Spazi(8));
            }
            else
            {
                if (stampaPrezzi)
                {
                    printerEngine.Text(FormatField(Conversions.ToDecimal(row, "Prz").ToString("##0.000"), 7, false));
                    printerEngine.Text(Spazi(1));
                    printerEngine.Text(FormatField(Conversions.ToDecimal(row, "Imp").ToString("#,##0.00"), 8, false));
                }
                else
                {
                    printerEngine.Text(Spazi(7));
                    printerEngine.Text(Spazi(1));
                    printerEngine.Text(Spazi(8));
                }
                printerEngine.Text(Spazi(1));
            }

            // The VAT rate takes a 2-character column, blank when prices are hidden.
            if (stampaPrezzi)
            {
                printerEngine.Text(FormatField(Conversions.ToDecimal(row, "tbIva_Aliq").ToString("#0"), 2, true));
            }
            else
                printerEngine.Text(Spazi(2));
            Avanza(1);
        }
        /// <summary>
        /// Prints the customer/supplier article code on its own line for rows where it is set.
        /// </summary>
        private void Dettaglio1(DataRow row, System.Data.DataSet ds)
        {
            printerEngine.Text(Spazi(1));
            printerEngine.Text(FormatField(Conversions.ToString(row, "ArtCliFor_CodArtCF"), 20, true));
            Avanza(1);
        }
        /// <summary>
        /// On the last page, prints the totals block with 6 line feeds whether or not a summary
        /// appears. Otherwise it feeds 4 lines, prints SEGUE after 20 spaces and feeds 1.
        /// </summary>
        private void Piede(bool lastPage, DataRow row, System.Data.DataSet ds)
        {
            if (lastPage)
            {
                Avanza(3);
                // Totals are computed from the whole DataSet, not from the row passed in.
                DocTotali dt = new DocTotali(ds);

                bool rifat = Conversions.ToBool(DataUtils.MasterTableRow(ds, "Anag"), "Rifat");
                bool stampaTot = stampaPrezzi;
                bool stampaSit = stampaPrezzi;
                bool stampaRiep = parametriAz.TotaliPiede;
                bool stampaSeRifat = parametriAz.TotaliSeRifat;
                // With a non-empty CodDocPro, the header's StamTot and StamSitCF flags decide
                // totals and account situation, and the summary is printed when either is set.
                if (Conversions.ToString(DataUtils.MasterTableRow(ds, "DocTes"), "CodDocPro") != "")
                {
                    stampaTot = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamTot");
                    stampaSit = Conversions.ToBool(DataUtils.MasterTableRow(ds, "DocTes"), "StamSitCF");
                    stampaRiep = stampaTot || stampaSit;
                }

                if (stampaRiep)
                {
                    // The situation block is 1+10+1+10+1+10+1 = 34 characters, the same width as
                    // the blanks printed when it is hidden for no situation or a Rifat customer.
                    if (!stampaSit || rifat)
                        printerEngine.Text(Spazi(34));
                    else
                    {
                        printerEngine.Text(Spazi(1));
                        printerEngine.Text(FormatField(dt.SospFat.ToString("###,##0.00"), 10, false));
                        printerEngine.Text(Spazi(1));
                        printerEngine.Text(FormatField(dt.TotDdtSosp.ToString("###,##0.00"), 10, false));
                        printerEngine.Text(Spazi(1));
                        printerEngine.Text(FormatField(dt.TotPagSospFat.ToString("###,##0.00"), 10, false));
                        printerEngine.Text(Spazi(1));
                    }
                    // Document totals appear only when stampaTot holds and the customer is not
                    // Rifat, or TotaliSeRifat allows it for Rifat customers.
                    if (stampaTot && (!rifat || (rifat && stampaSeRifat == true)))
                        printerEngine.Text(FormatField(dt.TotOmag.ToString("###0.00"), 7, false));
                    else
                        printerEngine.Text(Spazi(7));

                    printerEngine.Text(Spazi(1));

                    if (stampaTot && (!rifat || (rifat && stampaSeRifat == true)))
                        printerEngine.Text(FormatField(dt.TotDoc.ToString("###,##0.00"), 10, false));
                    else
                        printerEngine.Text(Spazi(10));

                    Avanza(2);

                    // The second line keeps the same alignment: 4+10+9 = 23 characters of balance,
                    // or 23 blanks.
                    if (!stampaSit || rifat)
                        printerEngine.Text(Spazi(23));
                    else
                    {
                        printerEngine.Text(Spazi(4));
                        printerEngine.Text(FormatField(dt.SaldoSospFat.ToString("###,##0.00"), 10, false));
                        printerEngine.Text(Spazi(9));
                    }

                    if (stampaSit && (!rifat || (rifat && stampaSeRifat == true)))
                        printerEngine.Text(FormatField(dt.TotDocDaPag.ToString("###,##0.00"), 10, false));
                    else
                        printerEngine.Text(Spazi(10));

                    printerEngine.Text(Spazi(10));

                    if (stampaSit && (!rifat || (rifat && stampaSeRifat == true)))
                        printerEngine.Text(FormatField(dt.TotDocPag.ToString("###,##0.00"), 10, false));
                    else
                        printerEngine.Text(Spazi(10));

                    Avanza(1);
                }
                else
                {
                    Avanza(3);
                }
            }
            else
            {
                Avanza(4);

                printerEngine.Text(Spazi(20));

                printerEngine.Text("SEGUE");

                Avanza(1);
            }
        }
    }
}
