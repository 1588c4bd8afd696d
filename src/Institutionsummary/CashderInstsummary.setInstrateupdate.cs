/*
 * Applies rate updates for the orders in a contract XML file to an Oracle database inside one
 * transaction. It checks the shared connection and the process bitness, loads the XML rows, fills
 * a second table from a query built out of StringTable fragments, and reads a cash-settlement flag
 * from that result's first row. Each flagged XML row then runs one statement for a cover order or
 * three for an open regular order. The regular-order statements use a per-scrip count taken from
 * the query rows. It commits and returns true, or logs, rolls back and returns false; on every
 * exit gcConn is disposed and set to null.
 */
using Microsoft.VisualBasic;
using System;
using System.Linq;
using System.Text;
using BLL;
using System.Data;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;
using Loader;

using System.Diagnostics;
namespace Institutionsummary
{
    public partial class CashderInstsummary : BllDisposable
    {
		
		/// <summary>
		/// Returns true only when every qualifying XML row has been written and the transaction
		/// committed. Returns false when the connection is not open, when a 64-bit OS runs this as
		/// a 32-bit process, or when any step throws. loLdcommon must carry a non-null, open gcConn
		/// and a firm number. The two settlement filter strings become part of the query text
		/// exactly as given, and the start and end times add a window to the regular-order
		/// statements. The two terminal flags pick one of three statement variants, and
		/// tnClearingmethod selects between two column layouts.
		/// </summary>
		public bool setInstrateupdate(Ldcommon.ldclasslibrary loLdcommon, string tcContractxmlfile, string tcClientcode, string tcScripcode, string tcBuysellindicator, string tcClearCashsettlementfilter, string tcCashsettlementfilter, bool tlTerminal, string tcStarttime, string tcEndtime, bool tlCtclTerminal, int tnClearingmethod)
        {
            // Declared outside the try so the catch can hand it to the error log. It is set only
            // while building the selection query, so when a later row statement fails, the log
            // still receives the selection query text rather than the statement that failed.
            string gcSql = string.Empty;
            // Stays null until BeginTransaction runs, which happens after the selection query. Any
            // failure before that reaches the catch with nothing to roll back, and the null check
            // there skips Rollback.
            Oracle.ManagedDataAccess.Client.OracleTransaction loOratransaction = null;
            try
            {
                // An unopened connection ends the call with false and the message set, before the
                // XML is read. The finally block still runs on this early return, so gcConn is
                // disposed and nulled here too. A null gcConn on entry throws at this line; the
                // catch and the finally then throw again when they touch gcConn, so the caller
                // gets an exception instead of false.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "ERROR - Connection tO database fAILED";
                    return false;
                }

                // Only the combination of a 64-bit OS and a 32-bit process is refused. A 64-bit OS
                // with a 64-bit process continues, and a 32-bit OS passes without the inner test.
                // The refusal closes the connection itself before returning false, and the finally
                // block then disposes it.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Unable to start order updation";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return false;
                    }
                }


                // loDtbl holds the XML rows that drive the loop. loDtbl2 holds the selection query
                // rows, which supply the cash-settlement flag and the FV_COUNTER values that are
                // raised in memory as rows are processed.
                DataTable loDtbl = new DataTable();
                DataTable loDtbl2 = new DataTable();
                // DataTable.ReadXml cannot infer a schema, so the file has to carry an inline
                // schema, such as one written with XmlWriteMode.WriteSchema; without one it throws
                // and the call returns false. The file must also contain every column read by name
                // below, since indexing a missing column throws ArgumentException on the first row
                // that reads it.
                loDtbl.ReadXml(tcContractxmlfile);

                // Zero selects the first layout of the selection query; every other value, not
                // just 1, selects the second.
                if (tnClearingmethod == 0)
                {
                    // The query is the plain concatenation of StringTable entries in this order,
                    // so inserting, removing or reordering a key changes the SQL that runs.
                    // Nothing is added between entries, so each one must already contain whatever
                    // spacing it needs.
                    gcSql += StringTable.GetString(687507);
                    gcSql += StringTable.GetString(687556);
                    gcSql += StringTable.GetString(201930);
                    gcSql += StringTable.GetString(8143);
                    gcSql += StringTable.GetString(8228);
                    gcSql += StringTable.GetString(687645);
                    gcSql += StringTable.GetString(8402);
                    gcSql += StringTable.GetString(687722);
                    gcSql += StringTable.GetString(687809);
                    gcSql += StringTable.GetString(687918);
                    gcSql += StringTable.GetString(688222);
                    gcSql += StringTable.GetString(688273);
                    gcSql += StringTable.GetString(688358);
                    gcSql += StringTable.GetString(688471);
                    // The firm number and tcClearCashsettlementfilter go into the query as text,
                    // not as bind values. The firm number sits between keys 688576 and 556, and
                    // the filter follows directly after it. The filter must therefore be SQL that
                    // fits at that spot; an empty filter simply adds nothing.
                    gcSql = gcSql + StringTable.GetString(688576) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    gcSql += tcClearCashsettlementfilter;
                    gcSql += StringTable.GetString(688651);
                    // The client clause is added only for a non-null, non-empty code; a code made
                    // only of spaces still passes this test. Before splicing, string.Replace
                    // substitutes every occurrence of StringTable entry 488719 in the code with
                    // entry 588793. The result sits between keys 588748 and 588836.
                    if (!string.IsNullOrEmpty(tcClientcode))
                    {
                        gcSql = gcSql + StringTable.GetString(588748) + tcClientcode.Replace(StringTable.GetString(488719), StringTable.GetString(588793)) + StringTable.GetString(588836);
                    }
                    gcSql += StringTable.GetString(688811);
                    gcSql += StringTable.GetString(481297);
                    gcSql += StringTable.GetString(481342);
                    gcSql += StringTable.GetString(688830);
                    gcSql += StringTable.GetString(688887);
                    gcSql += StringTable.GetString(688952);
                    gcSql += StringTable.GetString(689005);
                    gcSql += StringTable.GetString(481170);
                    gcSql += StringTable.GetString(481215);
                    gcSql += StringTable.GetString(481256);
                    gcSql += StringTable.GetString(689066);
                    gcSql += StringTable.GetString(689113);
                    gcSql += StringTable.GetString(689164);
                    gcSql += StringTable.GetString(689179);
                    gcSql += StringTable.GetString(689234);
                    // tcCashsettlementfilter is appended last, right after key 689325, so it ends
                    // the query text exactly as passed. A null or empty value adds nothing.
                    gcSql = gcSql + StringTable.GetString(689325) + tcCashsettlementfilter;
                }
                else
                {
                    // This layout shares its first three keys and everything from 8402 onward with
                    // the zero layout. Where the zero layout has 8143, 8228 and 687645, it has six
                    // entries, 689354 to 689883. The firm number, both filters and the client
                    // clause are spliced in the same way.
                    gcSql += StringTable.GetString(687507);
                    gcSql += StringTable.GetString(687556);
                    gcSql += StringTable.GetString(201930);
                    gcSql += StringTable.GetString(689354);
                    gcSql += StringTable.GetString(689451);
                    gcSql += StringTable.GetString(689564);
                    gcSql += StringTable.GetString(689653);
                    gcSql += StringTable.GetString(689760);
                    gcSql += StringTable.GetString(689883);
                    gcSql += StringTable.GetString(8402);
                    gcSql += StringTable.GetString(687722);
                    gcSql += StringTable.GetString(687809);
                    gcSql += StringTable.GetString(687918);
                    gcSql += StringTable.GetString(688222);
                    gcSql += StringTable.GetString(688273);
                    gcSql += StringTable.GetString(688358);
                    gcSql += StringTable.GetString(688471);
                    gcSql = gcSql + StringTable.GetString(688576) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    gcSql += tcClearCashsettlementfilter;
                    gcSql += StringTable.GetString(688651);
                    if (!string.IsNullOrEmpty(tcClientcode))
                    {
                        gcSql = gcSql + StringTable.GetString(588748) + tcClientcode.Replace(StringTable.GetString(488719), StringTable.GetString(588793)) + StringTable.GetString(588836);
                    }
                    gcSql += StringTable.GetString(688811);
                    gcSql += StringTable.GetString(481297);
                    gcSql += StringTable.GetString(481342);
                    gcSql += StringTable.GetString(688830);
                    gcSql += StringTable.GetString(688887);
                    gcSql += StringTable.GetString(688952);
                    // In this tail, keys 481170 and 481215 come before 689005, while the zero
                    // layout puts 689005 first. The set of keys in the tail is otherwise the same.
                    gcSql += StringTable.GetString(481170);
                    gcSql += StringTable.GetString(481215);
                    gcSql += StringTable.GetString(689005);
                    gcSql += StringTable.GetString(481256);
                    gcSql += StringTable.GetString(689066);
                    gcSql += StringTable.GetString(689113);
                    gcSql += StringTable.GetString(689164);
                    gcSql += StringTable.GetString(689179);
                    gcSql += StringTable.GetString(689234);
                    gcSql = gcSql + StringTable.GetString(689325) + tcCashsettlementfilter;
                }
                // The adapter is kept on loLdcommon.moDataadapter and disposed in the finally
                // block, which leaves that field pointing at a disposed adapter. Because the
                // connection is already open, Fill runs the query and leaves the connection open.
                // This query runs before the transaction begins, so it is not part of any
                // rollback.
                loLdcommon.moDataadapter = new OracleDataAdapter(gcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDtbl2);

                // Starts at 0 and stays 0 when the query returns no rows; otherwise it takes the
                // first row's value in the column named by key 689982. Only the value 1 adds the
                // extra cash-settlement fragments to the update statements below; 0, 2 or any
                // other value leaves them out. A null in that column throws InvalidCastException
                // and the call returns false.
                short lnCashsettlement = 0;
                if (loDtbl2.Rows.Count != 0)
                {
                    lnCashsettlement = Convert.ToInt16(loDtbl2.Rows[0][StringTable.GetString(689982)]);
                }

                // One command object carries every statement of the run. Each statement rebuilds
                // CommandText from its first fragment and clears the parameter list before adding
                // values, so nothing from the previous statement carries over.
                OracleCommand loOracmd2;
                loOracmd2 = loLdcommon.gcConn.CreateCommand();
                loOracmd2.CommandType = CommandType.Text;
                // A single transaction covers all rows. If the statement for the fiftieth
                // qualifying row throws, the writes for the first forty-nine are rolled back as
                // well; nothing is committed until the loop has finished.
                loOratransaction = loLdcommon.gcConn.BeginTransaction();
                loOracmd2.Transaction = loOratransaction;

                // These three values persist from one row to the next. tcScripcode_Old holds the
                // padded SCRIPCODE of the last qualifying row, and lnDissemination_count holds the
                // count bound into the regular-order statements. lncheckcount records whether the
                // count has already been looked up for the current scrip on the rate-update path.
                string tcScripcode_Old = string.Empty;
                int lnDissemination_count = 0;
                bool lncheckcount = false;
                // The times go into the SQL text: a quote in them is doubled so that it stays text.
                tcStarttime = tcStarttime?.Replace("'", "''");
                tcEndtime = tcEndtime?.Replace("'", "''");

                // Rows are processed in file order, and grouping by scrip relies on rows with the
                // same SCRIPCODE sitting next to each other. For scrips A, A, B, A, the count
                // state is reset three times: at the first row and at each change.
                for (int i = 0; i <= loDtbl.Rows.Count - 1; i++)
                {

                    // A row qualifies when any of the three flags, after trimming, is exactly "Y".
                    // The match is case-sensitive, so "y" does not count, and a null value
                    // converts to an empty string and fails. Rows that do not qualify leave all
                    // loop state untouched, including tcScripcode_Old.
                    if (Convert.ToString(loDtbl.Rows[i]["PUSH_YN"]).Trim() == "Y" || Convert.ToString(loDtbl.Rows[i]["PULL_YN"]).Trim() == "Y" || Convert.ToString(loDtbl.Rows[i]["SQUARE_OFF_YN"]).Trim() == "Y")
                    {
                        double ln_confprice = Convert.ToDouble(loDtbl.Rows[i]["CONFIRMED_PRICE"]);
                        double ln_execQty = Convert.ToDouble(loDtbl.Rows[i]["EXECQTY"]);


                        // These three flags are compared untrimmed and case-sensitively, unlike
                        // the three above, so "Y " counts as false here. Cover without regular
                        // takes the first branch, cover with regular the second, and regular alone
                        // without CSO the third. A row with neither flag, or regular with CSO,
                        // runs no statement but still updates the scrip state.
                        Boolean llCoverorder = Convert.ToString(loDtbl.Rows[i]["COVERORDER"]) == "Y";
                        Boolean llRegorder = Convert.ToString(loDtbl.Rows[i]["REGORDER"]) == "Y";
                        Boolean llCso = Convert.ToString(loDtbl.Rows[i]["CSO"]) == "Y";

                        string lcclientcode;
                        string lcBuySellIndicator;
                        int lnOrderno;
                        // Only the value 1 reads the F_ columns; 0 and every other value read the
                        // plain columns, even though the SQL choices below send every non-zero
                        // value to the second layout. PadRight only lengthens: "AB" becomes "AB"
                        // plus two spaces, a five-character code stays as it is, and "B" becomes
                        // "B ".
                        if (tnClearingmethod == 1)
                        {
                            lcclientcode = Convert.ToString(loDtbl.Rows[i]["F_CLIENTCODE"]).PadRight(4, ' ');
                            lcBuySellIndicator = Convert.ToString(loDtbl.Rows[i]["F_BUYSELLINDICATOR"]).PadRight(2, ' ');
                            lnOrderno = Convert.ToInt32(loDtbl.Rows[i]["F_ORDERNO"]);
                        }
                        else
                        {
                            lcclientcode = Convert.ToString(loDtbl.Rows[i]["CLIENTCODE"]).PadRight(4, ' ');
                            lcBuySellIndicator = Convert.ToString(loDtbl.Rows[i]["BUYSELLINDICATOR"]).PadRight(2, ' ');
                            lnOrderno = Convert.ToInt32(loDtbl.Rows[i]["ORDERNO"]);
                        }

                        // The padded SCRIPCODE is compared with the previous qualifying row's
                        // padded code before tcScripcode_Old is overwritten below. A change resets
                        // the count to 0 and clears lncheckcount, so the next rate-update lookup
                        // runs again for the new scrip. The first qualifying row always differs
                        // from the empty starting value, because padding makes it at least ten
                        // characters long.
                        if (tcScripcode_Old != Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]).PadRight(10, ' '))
                        {
                            lncheckcount = false;
                            lnDissemination_count = 0;

                        }
                        // Order status and the two counters are Int16, so a value outside -32768
                        // to 32767 throws OverflowException and rolls the run back. Only order
                        // status 0 leads to any regular-order statement.
                        short lnOrderstatus = Convert.ToInt16(loDtbl.Rows[i]["ORDERSTATUS"]);

                        short lnAmendcounter = Convert.ToInt16(loDtbl.Rows[i]["AMENDCOUNTER"]);
                        short lnCanclcounter = Convert.ToInt16(loDtbl.Rows[i]["CANCELCOUNTER"]);

                        // EXCH_ORDERID is an Int32. It is bound to the statements and also written
                        // into the lookup filter as its decimal text.
                        int lnexchordrid = Convert.ToInt32(loDtbl.Rows[i]["EXCH_ORDERID"]);

                        // Updated after the comparison so the next row compares against this one.
                        // The same padded, ten-character value is the SCRIPCODE bind value in
                        // every statement for this row, while the lookup filter uses the unpadded
                        // column value.
                        tcScripcode_Old = Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]).PadRight(10, ' ');
                        // The column for this value is named by StringTable key 488026, and the
                        // same key names its bind parameter. The padded copy is bound, while the
                        // lookup filter reads the column again without padding.
                        string lcMatchcode = Convert.ToString(loDtbl.Rows[i][StringTable.GetString(488026)]).PadRight(10, ' ');

                        // Branch code and terminal code stay unpadded; the login name is padded to
                        // six characters and the custom tag to sixteen. The login name is bound
                        // only in the tlTerminal variants, and the custom tag only in the
                        // tlCtclTerminal variants.
                        string lnusrbranchcode = Convert.ToString(loDtbl.Rows[i]["USRBRANCHCODE"]);
                        string lnusrterminalcode = Convert.ToString(loDtbl.Rows[i]["USRTERMINALCODE"]);
                        string lntraversesysloginname = Convert.ToString(loDtbl.Rows[i]["TRAVERSESYSLOGINNAME"]).PadRight(6, ' ');
                        string lncustomtag = Convert.ToString(loDtbl.Rows[i]["CUSTOMTAG"]).PadRight(16, ' ');

                        // Cover orders that are not regular take this single-statement path. It
                        // ignores ORDERSTATUS, CSO and the count state, and it binds the terminal
                        // code rather than the branch code.
                        if (llCoverorder == true && llRegorder == false)
                        {
                            if (tnClearingmethod == 0)
                            {
                                // Seven fragments form the statement, and when lnCashsettlement is
                                // 1, key 691367 is appended at the very end. The second layout
                                // differs in three places: 691438, 691630 and 691770 take the
                                // place of 690602, 691110 and 691237.
                                loOracmd2.CommandText = StringTable.GetString(690416);
                                loOracmd2.CommandText += StringTable.GetString(690493);
                                loOracmd2.CommandText += StringTable.GetString(690602);
                                loOracmd2.CommandText += StringTable.GetString(690746);
                                loOracmd2.CommandText += StringTable.GetString(690956);
                                loOracmd2.CommandText += StringTable.GetString(691110);
                                loOracmd2.CommandText += StringTable.GetString(691237);
                                if (lnCashsettlement == 1)
                                {
                                    loOracmd2.CommandText += StringTable.GetString(691367);
                                }
                            }
                            else
                            {
                                loOracmd2.CommandText = StringTable.GetString(690416);
                                loOracmd2.CommandText += StringTable.GetString(690493);
                                loOracmd2.CommandText += StringTable.GetString(691438);
                                loOracmd2.CommandText += StringTable.GetString(690746);
                                loOracmd2.CommandText += StringTable.GetString(690956);
                                loOracmd2.CommandText += StringTable.GetString(691630);
                                loOracmd2.CommandText += StringTable.GetString(691770);
                                if (lnCashsettlement == 1)
                                {
                                    loOracmd2.CommandText += StringTable.GetString(691367);
                                }
                            }
                            // BindByName is not set on this command, so ODP.NET binds by position:
                            // values pair with placeholders in the order they are added, and the
                            // names given to Add do not decide the pairing. Ten values are bound:
                            // confirmed price, executed quantity, firm, client, buy/sell, order
                            // number, scrip, match code, exchange order id and terminal code.
                            // Adding a placeholder to a fragment therefore needs a matching Add at
                            // the same position.
                            loOracmd2.Parameters.Clear();
                            OracleParameter loOraparam_Trade_price = loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                            loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                            OracleParameter loOraparam_FIRMNO = loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                            OracleParameter loOraparam_CLIENTCODE = loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                            OracleParameter loOraparam_BUYSELLINDICATOR = loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                            OracleParameter loOraparam_ORDERNO = loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                            loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                            loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                            loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                            OracleParameter loOraparam_USRTERMINALCODE = loOracmd2.Parameters.Add("USRTERMINALCODE", lnusrterminalcode);
                            // The affected-row count is not read, so a statement that touches no
                            // rows still lets the loop continue and the run commit.
                            loOracmd2.ExecuteNonQuery();
                        }
                        else if (llCoverorder == true && llRegorder == true)
                        {
                            if (tnClearingmethod == 0)
                            {
                                loOracmd2.CommandText = StringTable.GetString(690416);
                                loOracmd2.CommandText += StringTable.GetString(690493);
                                loOracmd2.CommandText += StringTable.GetString(690602);
                                loOracmd2.CommandText += StringTable.GetString(690746);
                                loOracmd2.CommandText += StringTable.GetString(690956);
                                loOracmd2.CommandText += StringTable.GetString(691956);
                                loOracmd2.CommandText += StringTable.GetString(691237);
                                if (lnCashsettlement == 1)
                                {
                                    loOracmd2.CommandText += StringTable.GetString(691367);
                                }
                            }
                            else
                            {
                                loOracmd2.CommandText = StringTable.GetString(690416);
                                loOracmd2.CommandText += StringTable.GetString(690493);
                                loOracmd2.CommandText += StringTable.GetString(691438);
                                loOracmd2.CommandText += StringTable.GetString(690746);
                                loOracmd2.CommandText += StringTable.GetString(690956);
                                loOracmd2.CommandText += StringTable.GetString(692086);
                                loOracmd2.CommandText += StringTable.GetString(692228);
                                if (lnCashsettlement == 1)
                                {
                                    loOracmd2.CommandText += StringTable.GetString(691367);
                                }
                            }
                            loOracmd2.Parameters.Clear();
                            loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                            OracleParameter loOraparam_Trade_price = loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                            OracleParameter loOraparam_FIRMNO = loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                            OracleParameter loOraparam_CLIENTCODE = loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                            OracleParameter loOraparam_BUYSELLINDICATOR = loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                            OracleParameter loOraparam_ORDERNO = loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                            loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                            loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                            loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                            OracleParameter loOraparam_USRTERMINALCODE = loOracmd2.Parameters.Add("USRTERMINALCODE", lnusrterminalcode);
                            loOracmd2.ExecuteNonQuery();
                        }
                        else if (llRegorder == true && llCoverorder == false && llCso == false)
                        {
                            DataRow[] loRow;
                            // Uses the same conversion as lnOrderstatus, so the two always agree
                            // for this row.
                            if (Convert.ToInt16(loDtbl.Rows[i]["ORDERSTATUS"]) == 0)
                            {
                                // The exact value "Y" takes the rate-update path, where the count
                                // lookup runs once per scrip. Anything else, including blank,
                                // takes the other path, where the lookup runs for every row. Both
                                // paths then run a main statement, a second statement and a third
                                // statement, in that order.
                                if (Convert.ToString(loDtbl.Rows[i]["BRK_INSTR_RATEUPDATE"]) == "Y")
                                {
                                    // lncheckcount limits the lookup to the first rate-update row
                                    // in each run of equal scrips. Later rows in the same run
                                    // reuse lnDissemination_count as it stands and do not raise
                                    // FV_COUNTER again.
                                    if (lncheckcount == false)
                                    {
                                        loRow = null;
                                        if (tnClearingmethod == 0)
                                        {
                                            // DataTable.Select evaluates a filter expression built
                                            // from StringTable separators and row values. It uses
                                            // the raw SCRIPCODE and match-code values, the padded
                                            // client code and buy/sell indicator, and the order
                                            // number and exchange order id as decimal text.
                                            // Because client and buy/sell are padded here, loDtbl2
                                            // must hold them in the same padded form for a row to
                                            // match.
                                            loRow = loDtbl2.Select(StringTable.GetString(692376) + Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]) + StringTable.GetString(692403) + Convert.ToString(loDtbl.Rows[i][StringTable.GetString(488026)]) + StringTable.GetString(692440) + lcclientcode + StringTable.GetString(692475) + lcBuySellIndicator + StringTable.GetString(692518) + lnOrderno.ToString() + StringTable.GetString(692547) + lnexchordrid.ToString());
                                        }
                                        else
                                        {
                                            // The second layout uses its own three separators
                                            // (keys 692584, 692629 and 692682) in front of the
                                            // client code, buy/sell indicator and order number.
                                            // The rest of the filter is built as above.
                                            loRow = loDtbl2.Select(StringTable.GetString(692376) + Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]) + StringTable.GetString(692403) + Convert.ToString(loDtbl.Rows[i][StringTable.GetString(488026)]) + StringTable.GetString(692584) + lcclientcode + StringTable.GetString(692629) + lcBuySellIndicator + StringTable.GetString(692682) + lnOrderno.ToString() + StringTable.GetString(692547) + lnexchordrid.ToString());
                                        }
                                        // With no match, the count keeps whatever it held, which
                                        // is 0 right after a scrip change. With a match, the first
                                        // matching row's FV_COUNTER is raised by one in loDtbl2,
                                        // in memory only and not in the database, and that new
                                        // value becomes the count. For example, a stored 4 becomes
                                        // 5, 5 is bound, and later lookups on the same row see 5.
                                        if (loRow.Length > 0)
                                        {
                                            loRow[0]["FV_COUNTER"] = (Convert.ToInt16(loRow[0]["FV_COUNTER"]) + 1);
                                            lnDissemination_count = Convert.ToInt16(loRow[0]["FV_COUNTER"]);
                                        }
                                        // Set even when nothing matched, so a scrip whose lookup
                                        // found no row keeps a count of 0 for the rest of its run
                                        // instead of searching again.
                                        lncheckcount = true;
                                    }

                                    // Neither flag selects the plain variant, and tlTerminal
                                    // selects the terminal variant whether or not tlCtclTerminal
                                    // is set. tlCtclTerminal alone selects the CTCL variant. The
                                    // three conditions cover every combination, so CommandText is
                                    // always rebuilt before the execute below.
                                    if (!tlTerminal && !tlCtclTerminal)
                                    {
                                        if (tnClearingmethod == 0)
                                        {
                                            // Unlike in the cover statements, the cash-settlement
                                            // fragment 693590 goes in the middle, after 693505 and
                                            // before 693657, so the later fragments follow it.
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(693987);
                                            loOracmd2.CommandText += StringTable.GetString(694133);
                                            // The time window is appended only when both times are
                                            // non-blank. If either is null, empty or whitespace,
                                            // no window is added at all, so a start time given
                                            // alone is ignored. The window closes with key 556,
                                            // the same entry that closes the firm number in the
                                            // selection query, and 694314 then ends the statement.
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(694314);
                                        }
                                        else
                                        {
                                            // The second layout replaces 693080, 693139 and 693202
                                            // with 694446, 694517 and 694604, and replaces 693987
                                            // and 694133 with 694667 and 694861. The
                                            // cash-settlement fragment, the time window and the
                                            // closing key are handled as in the zero layout.
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(694604);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(694667);
                                            loOracmd2.CommandText += StringTable.GetString(694861);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(694314);
                                        }
                                        // Fourteen values are bound in this order: confirmed
                                        // price, executed quantity, count, firm, client, buy/sell,
                                        // order number, scrip, match code, branch code, exchange
                                        // order id, order status, amend counter and cancel
                                        // counter.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }
                                    else if (tlTerminal)
                                    {
                                        // The terminal variant adds key 694986 after 693505, ahead
                                        // of the optional cash-settlement fragment, and ends with
                                        // 695047 instead of 694314.
                                        if (tnClearingmethod == 0)
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            loOracmd2.CommandText += StringTable.GetString(694986);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(693987);
                                            loOracmd2.CommandText += StringTable.GetString(694133);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(695047);
                                        }
                                        else
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(694604);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            loOracmd2.CommandText += StringTable.GetString(694986);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(694667);
                                            loOracmd2.CommandText += StringTable.GetString(694861);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(695047);
                                        }
                                        // Binds fifteen values: the plain variant's fourteen, with
                                        // the six-character login name inserted between order
                                        // status and amend counter.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        OracleParameter loOraparam_USRBRANCHCODE = loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add("TRAVERSESYSLOGINNAME", lntraversesysloginname);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }
                                    else if (tlCtclTerminal)
                                    {
                                        // The CTCL variant inserts key 695181 before the last
                                        // fixed fragment (694133 in the zero layout, 694861 in the
                                        // second) and ends with 695047. In the second layout, it
                                        // also uses 695278 and 695341 where the plain variant uses
                                        // 694604 and 694667.
                                        if (tnClearingmethod == 0)
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(693987);
                                            loOracmd2.CommandText += StringTable.GetString(695181);
                                            loOracmd2.CommandText += StringTable.GetString(694133);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(695047);
                                        }
                                        else
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(695278);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(693754);
                                            loOracmd2.CommandText += StringTable.GetString(693839);
                                            loOracmd2.CommandText += StringTable.GetString(695341);
                                            loOracmd2.CommandText += StringTable.GetString(695181);
                                            loOracmd2.CommandText += StringTable.GetString(694861);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(694220) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(556);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(695047);
                                        }
                                        // Binds fifteen values: the plain variant's fourteen, with
                                        // the sixteen-character custom tag inserted between order
                                        // status and amend counter.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add("CUSTOMTAG", lncustomtag);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }

                                    // Runs whichever main statement was built above, with the
                                    // count as it stands for this row.
                                    loOracmd2.ExecuteNonQuery();

                                    // The second statement follows the main one in the same
                                    // transaction. In the zero layout it is eleven fragments long
                                    // and binds eleven values: count, firm, client, buy/sell,
                                    // order number, scrip, match code, order status, amend
                                    // counter, cancel counter and exchange order id.
                                    if (tnClearingmethod == 0)
                                    {
                                        loOracmd2.CommandText = StringTable.GetString(695535);
                                        loOracmd2.CommandText += StringTable.GetString(695636);
                                        loOracmd2.CommandText += StringTable.GetString(695717);
                                        loOracmd2.CommandText += StringTable.GetString(695790);
                                        loOracmd2.CommandText += StringTable.GetString(695867);
                                        loOracmd2.CommandText += StringTable.GetString(695932);
                                        loOracmd2.CommandText += StringTable.GetString(696001);
                                        loOracmd2.CommandText += StringTable.GetString(696080);
                                        loOracmd2.CommandText += StringTable.GetString(696179);
                                        loOracmd2.CommandText += StringTable.GetString(696264);
                                        loOracmd2.CommandText += StringTable.GetString(696343);
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        // In the second layout, this statement is twenty-four
                                        // fragments long and binds eighteen values. Firm, scrip,
                                        // match code, order status, amend counter, cancel counter
                                        // and exchange order id each appear twice, because
                                        // positional binding needs a separate value for every
                                        // placeholder. Client, buy/sell and order number appear
                                        // once, in the second group.
                                        loOracmd2.CommandText = StringTable.GetString(695535);
                                        loOracmd2.CommandText += StringTable.GetString(696422);
                                        loOracmd2.CommandText += StringTable.GetString(696491);
                                        loOracmd2.CommandText += StringTable.GetString(696548);
                                        loOracmd2.CommandText += StringTable.GetString(696615);
                                        loOracmd2.CommandText += StringTable.GetString(696702);
                                        loOracmd2.CommandText += StringTable.GetString(696775);
                                        loOracmd2.CommandText += StringTable.GetString(696842);
                                        loOracmd2.CommandText += StringTable.GetString(696917);
                                        loOracmd2.CommandText += StringTable.GetString(696964);
                                        loOracmd2.CommandText += StringTable.GetString(697013);
                                        loOracmd2.CommandText += StringTable.GetString(697118);
                                        loOracmd2.CommandText += StringTable.GetString(697225);
                                        loOracmd2.CommandText += StringTable.GetString(697348);
                                        loOracmd2.CommandText += StringTable.GetString(697445);
                                        loOracmd2.CommandText += StringTable.GetString(697554);
                                        loOracmd2.CommandText += StringTable.GetString(697661);
                                        loOracmd2.CommandText += StringTable.GetString(697762);
                                        loOracmd2.CommandText += StringTable.GetString(697881);
                                        loOracmd2.CommandText += StringTable.GetString(697980);
                                        loOracmd2.CommandText += StringTable.GetString(698087);
                                        loOracmd2.CommandText += StringTable.GetString(698214);
                                        loOracmd2.CommandText += StringTable.GetString(698327);
                                        loOracmd2.CommandText += StringTable.GetString(698436);
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698555), loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698580), tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698605), lcMatchcode);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698628), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698651), lnAmendcounter);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698670), lnCanclcounter);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698693), lnexchordrid);
                                        loOracmd2.ExecuteNonQuery();
                                    }

                                    // The third statement is the same for both layouts and always
                                    // follows the second one. It shares its last five fragments
                                    // (696001 to 696343) with the zero-layout second statement and
                                    // binds the same eleven values in the same order.
                                    loOracmd2.CommandText = StringTable.GetString(698720);
                                    loOracmd2.CommandText += StringTable.GetString(698821);
                                    loOracmd2.CommandText += StringTable.GetString(698904);
                                    loOracmd2.CommandText += StringTable.GetString(698979);
                                    loOracmd2.CommandText += StringTable.GetString(699070);
                                    loOracmd2.CommandText += StringTable.GetString(699137);
                                    loOracmd2.CommandText += StringTable.GetString(696001);
                                    loOracmd2.CommandText += StringTable.GetString(696080);
                                    loOracmd2.CommandText += StringTable.GetString(696179);
                                    loOracmd2.CommandText += StringTable.GetString(696264);
                                    loOracmd2.CommandText += StringTable.GetString(696343);
                                    loOracmd2.Parameters.Clear();
                                    loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                    loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                    loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                    loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                    loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                    loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                    loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                    loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                    loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                    loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                    loOracmd2.ExecuteNonQuery();
                                }
                                else
                                {
                                    // This path runs the lookup for every qualifying row and
                                    // neither reads nor sets lncheckcount. Its filter is the
                                    // rate-update filter with StringTable key 5273 appended at the
                                    // end.
                                    loRow = null;

                                    if (tnClearingmethod == 0)
                                    {
                                        loRow = loDtbl2.Select(StringTable.GetString(692376) + Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]) + StringTable.GetString(692403) + Convert.ToString(loDtbl.Rows[i][StringTable.GetString(488026)]) + StringTable.GetString(692440) + lcclientcode + StringTable.GetString(692475) + lcBuySellIndicator + StringTable.GetString(692518) + lnOrderno.ToString() + StringTable.GetString(692547) + lnexchordrid.ToString() + StringTable.GetString(5273));
                                    }
                                    else
                                    {
                                        loRow = loDtbl2.Select(StringTable.GetString(692376) + Convert.ToString(loDtbl.Rows[i]["SCRIPCODE"]) + StringTable.GetString(692403) + Convert.ToString(loDtbl.Rows[i][StringTable.GetString(488026)]) + StringTable.GetString(692584) + lcclientcode + StringTable.GetString(692629) + lcBuySellIndicator + StringTable.GetString(692682) + lnOrderno.ToString() + StringTable.GetString(692547) + lnexchordrid.ToString() + StringTable.GetString(5273));
                                    }

                                    // Every matching row raises FV_COUNTER again. Two rows that
                                    // match the same loDtbl2 row turn a stored 4 into 5 and then
                                    // 6, binding 5 and then 6. Without a match, the count from the
                                    // previous row of the same scrip carries over.
                                    if (loRow.Length > 0)
                                    {
                                        loRow[0]["FV_COUNTER"] = (Convert.ToInt16(loRow[0]["FV_COUNTER"]) + 1);
                                        lnDissemination_count = Convert.ToInt16(loRow[0]["FV_COUNTER"]);
                                    }

                                    // The terminal-flag choice works as on the rate-update path,
                                    // but each variant here uses its own middle and closing
                                    // fragments. A change to one path therefore does not carry
                                    // over to the other.
                                    if (!tlTerminal && !tlCtclTerminal)
                                    {
                                        if (tnClearingmethod == 0)
                                        {
                                            // Compared with the rate-update plain variant, the
                                            // fragments after 693657 are 699220 through 699836,
                                            // and the time window uses 699966 and 700007 around
                                            // the times. The statement ends with 700020 and
                                            // 700145.
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(699590);
                                            loOracmd2.CommandText += StringTable.GetString(699715);
                                            loOracmd2.CommandText += StringTable.GetString(699836);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        else
                                        {
                                            // On this path, the second layout uses key 695278 in
                                            // all three variants. It follows with 700258 and
                                            // 700398 and, for the plain variant, 700554 before the
                                            // window.
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(695278);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(700258);
                                            loOracmd2.CommandText += StringTable.GetString(700398);
                                            loOracmd2.CommandText += StringTable.GetString(700554);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        // Binds the same fourteen values, in the same order, as
                                        // the rate-update plain variant; only the statement text
                                        // differs.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }
                                    else if (tlTerminal)
                                    {
                                        // Here key 694986 comes before 693505, whereas the
                                        // rate-update terminal variant places it after. Fragment
                                        // order is text order, so the two statements differ.
                                        if (tnClearingmethod == 0)
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(694986);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(699590);
                                            loOracmd2.CommandText += StringTable.GetString(699715);
                                            loOracmd2.CommandText += StringTable.GetString(699836);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        else
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(695278);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(694986);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(700258);
                                            loOracmd2.CommandText += StringTable.GetString(700398);
                                            // The terminal variant of the second layout ends its
                                            // fixed part with 700686, where the plain variant uses
                                            // 700554.
                                            loOracmd2.CommandText += StringTable.GetString(700686);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        // Binds fifteen values, with the login name between order
                                        // status and amend counter, in the same order as the
                                        // rate-update terminal variant.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        OracleParameter loOraparam_USRBRANCHCODE = loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add("TRAVERSESYSLOGINNAME", lntraversesysloginname);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }
                                    else if (tlCtclTerminal)
                                    {
                                        // The CTCL variant adds key 700818, placed before 699836
                                        // in the zero layout and before 700950 in the second.
                                        if (tnClearingmethod == 0)
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(693080);
                                            loOracmd2.CommandText += StringTable.GetString(693139);
                                            loOracmd2.CommandText += StringTable.GetString(693202);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(699590);
                                            loOracmd2.CommandText += StringTable.GetString(699715);
                                            loOracmd2.CommandText += StringTable.GetString(700818);
                                            loOracmd2.CommandText += StringTable.GetString(699836);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        else
                                        {
                                            loOracmd2.CommandText = StringTable.GetString(692744);
                                            loOracmd2.CommandText += StringTable.GetString(692827);
                                            loOracmd2.CommandText += StringTable.GetString(692914);
                                            loOracmd2.CommandText += StringTable.GetString(693013);
                                            loOracmd2.CommandText += StringTable.GetString(694446);
                                            loOracmd2.CommandText += StringTable.GetString(694517);
                                            loOracmd2.CommandText += StringTable.GetString(695278);
                                            loOracmd2.CommandText += StringTable.GetString(693253);
                                            loOracmd2.CommandText += StringTable.GetString(693316);
                                            loOracmd2.CommandText += StringTable.GetString(693377);
                                            loOracmd2.CommandText += StringTable.GetString(693432);
                                            loOracmd2.CommandText += StringTable.GetString(693505);
                                            if (lnCashsettlement == 1)
                                            {
                                                loOracmd2.CommandText += StringTable.GetString(693590);
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(693657);
                                            loOracmd2.CommandText += StringTable.GetString(699220);
                                            loOracmd2.CommandText += StringTable.GetString(699331);
                                            loOracmd2.CommandText += StringTable.GetString(699456);
                                            loOracmd2.CommandText += StringTable.GetString(700258);
                                            loOracmd2.CommandText += StringTable.GetString(700398);
                                            loOracmd2.CommandText += StringTable.GetString(700818);
                                            loOracmd2.CommandText += StringTable.GetString(700950);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime))
                                            {
                                                if (!string.IsNullOrWhiteSpace(tcEndtime))
                                                {
                                                    loOracmd2.CommandText += StringTable.GetString(699966) + tcStarttime + StringTable.GetString(694269) + tcEndtime + StringTable.GetString(700007);
                                                }
                                            }
                                            loOracmd2.CommandText += StringTable.GetString(700020);
                                            loOracmd2.CommandText += StringTable.GetString(700145);
                                        }
                                        // Binds fifteen values, with the custom tag between order
                                        // status and amend counter.
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("EXCH_CASH_SETTLEMENT_FILTER", ln_confprice);
                                        loOracmd2.Parameters.Add("Traded_price", ln_execQty);
                                        OracleParameter loOraparam_DISS_DISSEMINATIONCOUNT = loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add("USRBRANCHCODE", lnusrbranchcode);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add("CUSTOMTAG", lncustomtag);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    }
                                    // Runs the main statement with this row's count, which was
                                    // raised if a lookup row matched.
                                    loOracmd2.ExecuteNonQuery();

                                    // This zero-layout second statement uses key 701082 where the
                                    // rate-update path uses 696001. It binds ten values, and the
                                    // match code is not among them.
                                    if (tnClearingmethod == 0)
                                    {
                                        loOracmd2.CommandText = StringTable.GetString(695535);
                                        loOracmd2.CommandText += StringTable.GetString(695636);
                                        loOracmd2.CommandText += StringTable.GetString(695717);
                                        loOracmd2.CommandText += StringTable.GetString(695790);
                                        loOracmd2.CommandText += StringTable.GetString(695867);
                                        loOracmd2.CommandText += StringTable.GetString(695932);
                                        loOracmd2.CommandText += StringTable.GetString(701082);
                                        loOracmd2.CommandText += StringTable.GetString(696080);
                                        loOracmd2.CommandText += StringTable.GetString(696179);
                                        loOracmd2.CommandText += StringTable.GetString(696264);
                                        loOracmd2.CommandText += StringTable.GetString(696343);
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.ExecuteNonQuery();
                                    }
                                    else
                                    {
                                        // The second layout here uses 701163 in place of 696548,
                                        // and 701228, 701345 and 701442 in place of 697762, 697881
                                        // and 697980. It binds seventeen values; the second group
                                        // repeats the scrip but not the match code.
                                        loOracmd2.CommandText = StringTable.GetString(695535);
                                        loOracmd2.CommandText += StringTable.GetString(696422);
                                        loOracmd2.CommandText += StringTable.GetString(696491);
                                        loOracmd2.CommandText += StringTable.GetString(701163);
                                        loOracmd2.CommandText += StringTable.GetString(696615);
                                        loOracmd2.CommandText += StringTable.GetString(696702);
                                        loOracmd2.CommandText += StringTable.GetString(696775);
                                        loOracmd2.CommandText += StringTable.GetString(696842);
                                        loOracmd2.CommandText += StringTable.GetString(696917);
                                        loOracmd2.CommandText += StringTable.GetString(696964);
                                        loOracmd2.CommandText += StringTable.GetString(697013);
                                        loOracmd2.CommandText += StringTable.GetString(697118);
                                        loOracmd2.CommandText += StringTable.GetString(697225);
                                        loOracmd2.CommandText += StringTable.GetString(697348);
                                        loOracmd2.CommandText += StringTable.GetString(697445);
                                        loOracmd2.CommandText += StringTable.GetString(697554);
                                        loOracmd2.CommandText += StringTable.GetString(697661);
                                        loOracmd2.CommandText += StringTable.GetString(701228);
                                        loOracmd2.CommandText += StringTable.GetString(701345);
                                        loOracmd2.CommandText += StringTable.GetString(701442);
                                        loOracmd2.CommandText += StringTable.GetString(698087);
                                        loOracmd2.CommandText += StringTable.GetString(698214);
                                        loOracmd2.CommandText += StringTable.GetString(698327);
                                        loOracmd2.CommandText += StringTable.GetString(698436);
                                        loOracmd2.Parameters.Clear();
                                        loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                        loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                        loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                        loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                        loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698555), loLdcommon.gcFirmnumber);
                                        loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                        loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                        loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698580), tcScripcode_Old);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698628), lnOrderstatus);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698651), lnAmendcounter);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698670), lnCanclcounter);
                                        loOracmd2.Parameters.Add(StringTable.GetString(698693), lnexchordrid);
                                        loOracmd2.ExecuteNonQuery();
                                    }

                                    // Identical to the third statement on the rate-update path,
                                    // both in its fragments and in its eleven bound values.
                                    loOracmd2.CommandText = StringTable.GetString(698720);
                                    loOracmd2.CommandText += StringTable.GetString(698821);
                                    loOracmd2.CommandText += StringTable.GetString(698904);
                                    loOracmd2.CommandText += StringTable.GetString(698979);
                                    loOracmd2.CommandText += StringTable.GetString(699070);
                                    loOracmd2.CommandText += StringTable.GetString(699137);
                                    loOracmd2.CommandText += StringTable.GetString(696001);
                                    loOracmd2.CommandText += StringTable.GetString(696080);
                                    loOracmd2.CommandText += StringTable.GetString(696179);
                                    loOracmd2.CommandText += StringTable.GetString(696264);
                                    loOracmd2.CommandText += StringTable.GetString(696343);
                                    loOracmd2.Parameters.Clear();
                                    loOracmd2.Parameters.Add("RALDAVAN_DISS_DISSEMINATIONCOUNT", lnDissemination_count);
                                    loOracmd2.Parameters.Add("FIRMNO", loLdcommon.gcFirmnumber);
                                    loOracmd2.Parameters.Add("CLIENTCODE", lcclientcode);
                                    loOracmd2.Parameters.Add("BUYSELLINDICATOR", lcBuySellIndicator);
                                    loOracmd2.Parameters.Add("ORDERNO", lnOrderno);
                                    loOracmd2.Parameters.Add("SCRIPCODE", tcScripcode_Old);
                                    loOracmd2.Parameters.Add(StringTable.GetString(488026), lcMatchcode);
                                    loOracmd2.Parameters.Add(StringTable.GetString(694965), lnOrderstatus);
                                    loOracmd2.Parameters.Add(StringTable.GetString(489024), lnAmendcounter);
                                    loOracmd2.Parameters.Add("CANCELCOUNTER", lnCanclcounter);
                                    loOracmd2.Parameters.Add("EXCH_ORDERID", lnexchordrid);
                                    loOracmd2.ExecuteNonQuery();
                                }
                            }
                        }
                    }


                }
                // The commit happens only after every row has been handled. A throw at any point
                // before this leaves all writes uncommitted for the catch to roll back.
                loOratransaction.Commit();
                // gcErrormessage carries this text on success and the exception text on failure,
                // so callers read the same field for both outcomes.
                loLdcommon.gcErrormessage = "Search Completed";
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Tables, command and transaction are disposed only on this path. The finally
                // block still disposes the adapter and the connection after the return below.
                loDtbl2?.Dispose();
                loDtbl2 = null;
                loDtbl?.Dispose();
                loDtbl = null;
                loOracmd2.Parameters.Clear();
                loOracmd2?.Dispose();
                loOracmd2 = null;
                loOratransaction?.Dispose();
                loOratransaction = null;
                // The finally block runs before the caller receives true, so gcConn is already
                // null when the call returns.
                return true;
            }
            catch (Exception ex)
            {
                string lcTagValue = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, " in "))
                {
                    if (Regex.Match(ex.StackTrace, " in ").Index > 0)
                    {
                        lcTagValue = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(" in ", 0) + 6));
                    }
                }
                // Builds a message of the form "Exception : <message>", then a new line, then
                // "Method Name : setInstrateupdate LINE NUMBER = " followed by the tag.
                loLdcommon.gcErrormessage = "Exception : " + ex.Message + Environment.NewLine + "Method Name : " + MethodBase.GetCurrentMethod().Name + " LINE NUMBER = " + lcTagValue;

                // Logged before the rollback, with the stack trace, the message and gcSql, which
                // holds the selection query text. If the log call itself throws, the rollback and
                // close below are skipped, and the exception leaves the method once the finally
                // block has run.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.GetString(5273), gcSql);
                // Rollback is tried only when a transaction was begun and is still tied to a
                // connection.
                if (loOratransaction != null && loOratransaction.Connection != null)
                {
                    loOratransaction.Rollback();
                }
                // Closes the connection before false is returned; the finally block disposes it
                // right after.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }
            finally
            {
                // Runs on every exit, including both early returns. moDataadapter is disposed but
                // not cleared, and gcConn is disposed and set to null, so a caller must assign and
                // open a new connection before calling again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
