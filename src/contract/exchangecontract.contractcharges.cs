/*
 * Builds a journal-voucher text file of contract-charge postings for one firm and date range, and
 * returns the rows it was built from. One Oracle query unions invoice rows from invmst and
 * invmst_asctl with their chqlst entries and client records, gives every row the same
 * caller-supplied charge as total_amt, and sorts by branch and party. A single pass over those
 * rows groups them by branch_code. At each group break it reads a series number and writes one
 * debit line, plus credit lines for the charge and each GST component, to a pipe-delimited .ssi
 * file. Failures are reported through loLdcommon.gcErrormessage with a null return, and the shared
 * connection and adapter on loLdcommon are disposed and cleared on every exit.
 */
using System;
using System.Data;

namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// On success, returns a copy of the fetched rows and puts the written file path in
        /// tcOutputfile. On any validation, data or series failure, returns null with
        /// gcErrormessage set. The finally block disposes gcConn and sets it to null, so the caller
        /// must assign a newly opened connection to loLdcommon before any later call that uses it.
        /// </summary>
        public System.Data.DataTable contractcharges(System.DateTime tdStartdate, System.DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon,
            int tnDatasessionid, double tnContractcharge, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode,
            string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4,
            string tcSpecialjv, string tcOffsetaccount, System.DateTime tdJournaldate, string tcSpecialbooktypecode,
            int tnSpecialvallan, out string tcOutputfile, int tnActiveclients, string tcCgstoffsetaccount, string tcSgstoffsetaccount, string tcIgstoffsetaccount, string tcUgstoffsetaccount,
                    string tcSettlementfilter, string tcServicestate)
        {
            // Declared outside the try so the catch block can log whichever SQL text was built
            // last, either the main query or a series lookup.
            string lcSqlcmd = string.Empty;
            try
            {
                string fileBasePath;
                string lcSubbranchcode;
                DataTable loTable;
                DataTable loTable1;
                System.IO.StreamWriter loStreamwriter;
                System.IO.StreamWriter loSplitwriter;
                string lcFile;
                string lcBooknumber;
                string lcParty = string.Empty;
                string lcLine = string.Empty;
                double lnAmount;
                double lnTotalamount;
                double lnCgstamount;
                double lnSgstamount;
                double lnUgstamount;
                double lnIgstamount;
                double lnContractcharges;
                double lnCgstpercentage;
                double lnSgstpercentage;
                double lnUgstpercentage;
                double lnIgstpercentage;
                // An out parameter must be assigned on every path; it stays null unless a later
                // step reports a written file.
                tcOutputfile = null;

                // The connection must already be open, because this method never opens it. Even on
                // this early return the finally block still disposes and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection to database server failed";
                    return null;
                }

                // Refuses to run as a 32-bit process on a 64-bit OS; on a 32-bit OS the check is
                // skipped entirely.
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Application is set to 32 Bit . ";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Every fetched row carries tnContractcharge as its amount, so a zero charge would
                // make every group total zero and nothing would be posted; the run is stopped
                // before any query runs.
                if (tnContractcharge == 0)
                {
                    loLdcommon.gcErrormessage = "Amount is 0 cannot proceed with contract charges";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // An empty or blank path falls back to the system temp folder; otherwise the
                // trimmed path is used as given.
                if (tcFilepath.Trim() == "")
                    fileBasePath = System.IO.Path.GetTempPath() + "";
                else
                    fileBasePath = tcFilepath.Trim();

                // If Createdirectory returns false, the run ends before any query is executed or
                // file is created.
                if (loLdcommon.Createdirectory(fileBasePath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                lcSqlcmd = string.Empty;
                // The CTE named inv gathers invoice rows with prefix E or M, joined to their
                // chqlst row by branch, av_code and invoice number/type, leaving out chqlst
                // entries whose xn_mode is FT.
                lcSqlcmd += "with inv as (select a.branch_code, a.av_code,a.inv_no,a.client_code,a.CONTRACTNO,a.company,a.up,";
                // ptax becomes 0 when the multi_bank row has no ptax value, including when no bank
                // row matched, and 0.1 otherwise.
                lcSqlcmd += "b.nbank_code,b.ch_no, decode(C.ptax,null,0,0.1) as ptax,b.tra_type,b.net_credit,b.net_debit,";
                lcSqlcmd += "nvl(b.other_charge,0) as other_charge,nvl(a.service,0) as service,nvl(a.cgst,0) as cgst,nvl(a.sgst,0) as sgst,nvl(a.ugst,0) as ugst,nvl(a.igst,0) as igst,nvl(a.ccharge,0) as ccharge,nvl(a.scharge,0) as scharge,";
                // exch_code is forced to XC for banks whose prmclcode is S4. Otherwise a chqlst
                // exch_code of '0' is reported as BK, and any other stored code is kept.
                lcSqlcmd += "a.inv_no_date,a.termcode,a.mastercode,a.noggrpcode,( Case When C.prmclcode = 'S4' then 'XC' else Case When b.exch_code = '0' Then 'BK' Else b.exch_code End End) as exch_code,a.trans_mode,";
                // family keeps only the text before the first '#', so A12#X yields A12; values
                // without '#' pass through unchanged.
                lcSqlcmd += "(Case When instr(a.family,'#')>0 then substr(a.family,1,instr(a.family,'#')-1) else a.family End) as family,";
                lcSqlcmd += "b.ssetcode,a.gets_share_of ";
                lcSqlcmd += "from invmst a, chqlst b, multi_bank c ";
                // The (+) markers make multi_bank an Oracle outer join, so invoice rows without a
                // matching bank record are still returned, with null bank columns.
                lcSqlcmd += "where a.branch_code=b.branch_code and a.av_code=b.av_Code and c.branch_code(+)=b.branch_code and b.nbank_code=c.nbank_code(+) ";
                lcSqlcmd += "and a.inv_no=b.rec_no and a.inv_type=b.rec_type and (a.prefix) in ('E','M') and b.xn_mode<>'FT' ";
                // Single quotes in the firm number are doubled so the value stays inside its SQL
                // string literal.
                lcSqlcmd += "and a.branch_code='" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                // tcSettlementfilter is spliced in as raw SQL in both halves of the union. It must
                // therefore be empty, or a complete condition that begins with its own connective
                // such as AND.
                lcSqlcmd += " " + tcSettlementfilter + " ";
                lcSqlcmd += "and a.trans_date <= ";
                // Both date bounds are inclusive and are compared after TO_DATE converts the
                // dd/MM/yyyy text.
                lcSqlcmd += "TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "', 'dd/MM/yyyy') ";
                lcSqlcmd += "and a.trans_date >= ";
                lcSqlcmd += "TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "', 'dd/MM/yyyy') ";
                // The second branch repeats the same columns and filters against invmst_asctl.
                // UNION ALL keeps both copies, so an invoice found in both tables yields two rows
                // and two charges.
                lcSqlcmd += "UNION ALL SELECT a.branch_code, a.av_code,a.inv_no,a.client_code,a.CONTRACTNO,a.company,a.up,";
                lcSqlcmd += "b.nbank_code,b.ch_no, decode(C.ptax,null,0,0.1) as ptax,b.tra_type,b.net_credit,b.net_debit,";
                lcSqlcmd += "nvl(b.other_charge,0) as other_charge,nvl(a.service,0) as service,nvl(a.cgst,0) as cgst,nvl(a.sgst,0) as sgst,nvl(a.ugst,0) as ugst,nvl(a.igst,0) as igst,nvl(a.ccharge,0) as ccharge,nvl(a.scharge,0) as scharge,";
                lcSqlcmd += "a.inv_no_date,a.termcode,a.mastercode,a.noggrpcode,( Case When C.prmclcode = 'S4' then 'XC' else Case When b.exch_code = '0' Then 'BK' Else b.exch_code End End) as exch_code,a.trans_mode,";
                lcSqlcmd += "(Case When instr(a.family,'#')>0 then substr(a.family,1,instr(a.family,'#')-1) else  a.family End) as family,";
                lcSqlcmd += "b.ssetcode,a.gets_share_of ";
                lcSqlcmd += "from invmst_asctl a, chqlst b, multi_bank c ";
                lcSqlcmd += "where a.branch_code=b.branch_code and a.av_code=b.av_Code and c.branch_code(+)=b.branch_code and b.nbank_code=c.nbank_code(+) ";
                lcSqlcmd += "and a.inv_no=b.rec_no and a.inv_type=b.rec_type and (a.prefix) in ('E','M') and b.xn_mode<>'FT' ";
                lcSqlcmd += "and a.branch_code='" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                lcSqlcmd += " " + tcSettlementfilter + " ";
                lcSqlcmd += "and a.trans_date <= ";
                lcSqlcmd += "TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "', 'dd/MM/yyyy') ";
                lcSqlcmd += "and a.trans_date >= ";
                lcSqlcmd += "TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "', 'dd/MM/yyyy') ";
                // total_amt is the same literal charge on every row; the loop below sums it per
                // branch.
                lcSqlcmd += ") select inv.*, " + tnContractcharge.ToString() + " as total_amt ";

                // Without a service state, rows are joined only to the client master. With one,
                // the branch table is joined too, and only branches whose service_state matches
                // are kept.
                if (string.IsNullOrEmpty(tcServicestate))
                {
                    lcSqlcmd += "from inv, mclient e ";
                    // A client row qualifies only for the current firm, and only if the invoice
                    // date falls inside its start/end validity window.
                    lcSqlcmd += "where inv.client_code = e.client_code and inv.inv_no_date BETWEEN e.start_Date AND e.end_Date ";
                    lcSqlcmd += "and e.branch_code='" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                    // A tnActiveclients of 1 further keeps only clients whose end date has not
                    // passed by the database clock.
                    if (tnActiveclients == 1)
                        lcSqlcmd += "and e.end_Date >= SYSDATE ";
                }
                else
                {
                    lcSqlcmd += "from inv, mclient e, branch h ";
                    lcSqlcmd += "where inv.client_code = e.client_code and inv.inv_no_date BETWEEN e.start_Date AND e.end_Date ";
                    lcSqlcmd += "and h.branch_code = inv.branch_code ";
                    lcSqlcmd += "AND h.service_state = '" + tcServicestate.Replace("'", "''") + "' ";
                    lcSqlcmd += "and e.branch_code='" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                    if (tnActiveclients == 1)
                        lcSqlcmd += "and e.end_Date >= SYSDATE ";
                }

                // The loop detects a group when branch_code changes between consecutive rows, so
                // this ordering is what keeps each branch's rows together.
                lcSqlcmd += "order by inv.branch_code, inv.av_code ";

                // The adapter is stored on loLdcommon so the finally block can dispose it; each
                // later series lookup replaces it.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                loTable = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(loTable);

                // With no qualifying rows nothing is written and no file is created; the
                // connection is closed and null is returned.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found to process contract charges";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    dataTable?.Dispose();
                    dataTable = null;
                    loTable?.Dispose();
                    loTable = null;
                    return null;
                }

                loTable.TableName = "tmp_contractcharge_";

                // loTable1 is reused for every series lookup and cleared before each one, so
                // Rows[0] always holds the latest lookup's result.
                loTable1 = new System.Data.DataTable();
                loStreamwriter = null;
                loSplitwriter = null;
                // The name carries a timestamp to the second. Two runs in the same second into the
                // same folder get the same path, and StreamWriter(string) overwrites an existing
                // file.
                lcFile = fileBasePath + "/exchangecontract_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".ssi";


                // The file is created before any group is processed, so a later series failure can
                // leave an empty or partial file on disk.
                loStreamwriter = new System.IO.StreamWriter(lcFile);
                lcParty = string.Empty;
                lcSubbranchcode = string.Empty;
                lcLine = string.Empty;
                // All accumulators start at zero; a zero lnAmount is what tells the first group
                // break that nothing is pending to write.
                lnAmount = 0;
                lnContractcharges = 0;
                lnCgstamount = 0;
                lnSgstamount = 0;
                lnUgstamount = 0;
                lnIgstamount = 0;
                lnTotalamount = 0;
                lnCgstpercentage = 0;
                lnSgstpercentage = 0;
                lnUgstpercentage = 0;
                lnIgstpercentage = 0;

                // Single pass over the sorted rows: each run of one branch_code is one group. Its
                // postings are written when the next group starts or, for the last group, after
                // the loop.
                for (int i = 0; i <= loTable.Rows.Count - 1; i++)
                {
                    // The empty-string test makes the first row open a group; after that, only a
                    // branch_code change does. A change in av_code alone does not start a new
                    // group.
                    if (lcSubbranchcode != System.Convert.ToString(loTable.Rows[i]["branch_code"]) || string.IsNullOrEmpty(lcSubbranchcode))
                    {
                        // A nonzero lnAmount means the previous group collected rows whose
                        // postings have not been written yet.
                        if (lnAmount != 0)
                        {
                            loTable1?.Clear();

                            // Reads the current value of the voucher series for this firm,
                            // financial year, series code and tag. This method never advances it,
                            // so every group in a run gets the same number unless the view returns
                            // a different value between reads.
                            lcSqlcmd = "SELECT CURRVALUE FROM VW_TRN_SERIESGEN WHERE SERIES_CODE = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                            lcSqlcmd += "AND YEAR_CODE = '" + loLdcommon.gcFinancialyear?.Replace("'", "''") + "' AND SERIESCODE = '" + tcSeriescode?.Replace("'", "''") + "' AND SERIESTAG = '" + tcSeriestag?.Replace("'", "''") + "'";

                            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(loTable1);

                            // A missing series row stops the whole run: the writer, connection and
                            // tables are released and null is returned. tcOutputfile is left null
                            // even though the file already exists.
                            if (loTable1.Rows.Count == 0)
                            {
                                if (loStreamwriter != null)
                                    loStreamwriter.Close();
                                if (loSplitwriter != null)
                                    loSplitwriter.Close();
                                loLdcommon.gcErrormessage = "Series number not found in generating contract charges";
                                if (loLdcommon.gcConn.State == ConnectionState.Open)
                                {
                                    loLdcommon.gcConn.Close();
                                }
                                loStreamwriter?.Dispose();
                                loStreamwriter = null;
                                loSplitwriter?.Dispose();
                                loSplitwriter = null;
                                dataTable?.Dispose();
                                dataTable = null;
                                loTable1?.Dispose();
                                loTable1 = null;
                                loTable?.Dispose();
                                loTable = null;

                                return null;
                            }

                            // The book number is CURRVALUE minus one; for example, CURRVALUE 42
                            // gives 41.
                            lcBooknumber = (System.Convert.ToInt32(loTable1.Rows[0]["CURRVALUE"]) - 1).ToString().Trim();
                            // The voucher id is SS, then the series code padded right to five
                            // characters, then the book number zero-padded to seven. Series code
                            // JV with book 41 gives SSJV   0000041. PadRight does not shorten a
                            // series code longer than five characters.
                            lcLine = "SS" + tcSeriescode.PadRight(5, ' ') + lcBooknumber.PadLeft(7, '0');

                            // Each tax is the group amount times its percentage over 100, rounded
                            // to two decimals: lnAmount 30 at CGST 9 gives 2.7. The += adds to a
                            // value already reset to zero for this group.
                            lnCgstamount += System.Math.Round((lnAmount * lnCgstpercentage) / 100, 2);
                            lnSgstamount += System.Math.Round((lnAmount * lnSgstpercentage) / 100, 2);
                            lnUgstamount += System.Math.Round((lnAmount * lnUgstpercentage) / 100, 2);
                            lnIgstamount += System.Math.Round((lnAmount * lnIgstpercentage) / 100, 2);

                            // lnTotalamount holds only the tax sum, so the debit below is charge
                            // plus taxes. With CGST and SGST at 9 and the others at 0, that is 30
                            // + 2.7 + 2.7 = 35.4.
                            lnTotalamount += lnCgstamount + lnSgstamount + lnUgstamount + lnIgstamount;

                            // One debit (D) line per group, posted to the branch code as the
                            // account for the full charge-plus-tax amount. The party is the
                            // av_code of the group's last row. Fields are pipe-separated and end
                            // with the same long run of empty fields used on every line.
                            loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + lcSubbranchcode + "|" + (lnAmount + lnTotalamount).ToString() +
                                "|D|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");

                            // Credit (C) lines follow, each written only when nonzero: the charge
                            // to tcOffsetaccount, then each tax to its own offset account.
                            // Together they add up to the debit line.
                            if (lnContractcharges != 0)
                            {
                                loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcOffsetaccount +
                                    "|" + lnContractcharges.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                            }
                            // Amounts are written with double.ToString, so a rounded tax such as
                            // 2.7 appears without trailing zeros.
                            if (lnCgstamount != 0)
                            {
                                loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcCgstoffsetaccount +
                                    "|" + lnCgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                            }
                            if (lnSgstamount != 0)
                            {
                                loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcSgstoffsetaccount +
                                    "|" + lnSgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                            }
                            if (lnUgstamount != 0)
                            {
                                loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcUgstoffsetaccount +
                                    "|" + lnUgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                            }
                            if (lnIgstamount != 0)
                            {
                                loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcIgstoffsetaccount +
                                    "|" + lnIgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                                    "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                            }
                        }
                        // Opens the new group: the accumulators are reset, and the tax percentages
                        // come from this group's first row; later rows in the group do not change
                        // them.
                        lnContractcharges = 0;
                        lcParty = System.Convert.ToString(loTable.Rows[i]["av_code"]);

                        lnAmount = 0;
                        lnTotalamount = 0;
                        lnCgstamount = 0;
                        lnSgstamount = 0;
                        lnUgstamount = 0;
                        lnIgstamount = 0;
                        lnCgstpercentage = System.Convert.ToDouble(loTable.Rows[i]["cgst"]);
                        lnSgstpercentage = System.Convert.ToDouble(loTable.Rows[i]["sgst"]);
                        lnUgstpercentage = System.Convert.ToDouble(loTable.Rows[i]["ugst"]);
                        lnIgstpercentage = System.Convert.ToDouble(loTable.Rows[i]["igst"]);
                        lcSubbranchcode = System.Convert.ToString(loTable.Rows[i]["branch_code"]);
                    }

                    // Updated on every row, so the party written for a group is the av_code of its
                    // last row.
                    lcSubbranchcode = System.Convert.ToString(loTable.Rows[i]["branch_code"]);
                    lcParty = System.Convert.ToString(loTable.Rows[i]["av_code"]);
                    // Both accumulators add the same total_amt, so lnAmount and lnContractcharges
                    // stay equal: a charge of 10 over three rows in one branch brings both to 30.
                    lnAmount += System.Convert.ToDouble(loTable.Rows[i]["total_amt"]);
                    lnContractcharges += System.Convert.ToDouble(loTable.Rows[i]["total_amt"]);
                }

                // Writes the last group, which the loop leaves pending because no later row
                // triggers a break.
                if (lnAmount != 0)
                {
                    loTable1?.Clear();

                    lcSqlcmd = "SELECT CURRVALUE FROM VW_TRN_SERIESGEN WHERE SERIES_CODE = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' ";
                    lcSqlcmd += "AND YEAR_CODE = '" + loLdcommon.gcFinancialyear?.Replace("'", "''") + "' AND SERIESCODE = '" + tcSeriescode?.Replace("'", "''") + "' AND SERIESTAG = '" + tcSeriestag?.Replace("'", "''") + "'";

                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlcmd, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loTable1);

                    // Same stop as inside the loop, except that tcOutputfile is set to the partly
                    // written file before null is returned.
                    if (loTable1.Rows.Count == 0)
                    {
                        if (loStreamwriter != null)
                            loStreamwriter.Close();
                        if (loSplitwriter != null)
                            loSplitwriter.Close();
                        loLdcommon.gcErrormessage = "Series number not found in generating contract charges";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        tcOutputfile = lcFile;
                        loStreamwriter?.Dispose();
                        loStreamwriter = null;
                        loSplitwriter?.Dispose();
                        loSplitwriter = null;
                        dataTable?.Dispose();
                        dataTable = null;
                        loTable1?.Dispose();
                        loTable1 = null;
                        return null;
                    }



                    // Same book-number and voucher-id derivation as in the loop, for the final
                    // group.
                    lcBooknumber = (System.Convert.ToInt32(loTable1.Rows[0]["CURRVALUE"]) - 1).ToString().Trim();
                    lcLine = "SS" + tcSeriescode.PadRight(5, ' ') + lcBooknumber.PadLeft(7, '0');

                    // Taxes for the final group, using the percentages taken from its first row.
                    lnCgstamount += System.Math.Round((lnAmount * lnCgstpercentage) / 100, 2);
                    lnSgstamount += System.Math.Round((lnAmount * lnSgstpercentage) / 100, 2);
                    lnUgstamount += System.Math.Round((lnAmount * lnUgstpercentage) / 100, 2);
                    lnIgstamount += System.Math.Round((lnAmount * lnIgstpercentage) / 100, 2);

                    lnTotalamount += lnCgstamount + lnSgstamount + lnUgstamount + lnIgstamount;

                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + lcSubbranchcode + "|" + (lnAmount + lnTotalamount).ToString() +
                       "|D|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                       "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                       "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }

                // These credit lines sit outside the block above and use the values the final
                // group left behind, including lcLine set just above.
                if (lnContractcharges != 0)
                {
                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcOffsetaccount +
                        "|" + lnContractcharges.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }
                if (lnCgstamount != 0)
                {
                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcCgstoffsetaccount +
                        "|" + lnCgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }
                if (lnSgstamount != 0)
                {
                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcSgstoffsetaccount +
                        "|" + lnSgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }
                if (lnUgstamount != 0)
                {
                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcUgstoffsetaccount +
                        "|" + lnUgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }
                if (lnIgstamount != 0)
                {
                    loStreamwriter.WriteLine(lcLine + "|" + tdJournaldate.ToString("dd/MM/yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + lcParty + "|" + tcSpecialjv + "|" + tcIgstoffsetaccount +
                        "|" + lnIgstamount.ToString() + "|C|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||" +
                        "||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||||");
                }
                // Closing the writer flushes the file before its path is returned.
                if (loStreamwriter != null)
                    loStreamwriter.Close();
                tcOutputfile = lcFile;
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                loSplitwriter?.Dispose();
                loSplitwriter = null;
                dataTable?.Dispose();
                dataTable = null;
                loTable1?.Dispose();
                loTable1 = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // On success gcErrormessage carries a status text with the row count rather than
                // an error.
                loLdcommon.gcErrormessage = "Total records read.. " + loTable.Rows.Count.ToString();
                // DefaultView has no filter or sort here, so ToTable returns a new table holding
                // all fetched rows in query order.
                return loTable.DefaultView.ToTable();
            }
            catch (System.Exception ex)
            {
                // Takes part of the stack trace for the error text. When los occurs after the
                // first character, lcStack keeps the text from six characters past its first
                // occurrence to the end; otherwise lcStack stays empty.
                string lcStack = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"los"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"los").Index > 0)
                        lcStack = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("los", 0) + 6));
                }

                // The message combines the exception text, this method's name and the stack
                // fragment. The log call also receives lcSqlcmd, the last SQL built before the
                // failure.
                loLdcommon.gcErrormessage = "Generating contract charges is failed.." + ex.Message + Environment.NewLine + "Function name.:" + System.Reflection.MethodBase.GetCurrentMethod().Name + "..Procedure name.:" + lcStack;
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSqlcmd);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Any file path is dropped on failure, even if a file was partly written.
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns: the adapter and connection are
                // disposed and their references on loLdcommon set to null. The shared object
                // cannot run further queries until a new connection is assigned.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
