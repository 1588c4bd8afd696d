/*
 * Applies rate and price updates for derivative contract rows to an Oracle database, driven by a
 * contract table read from an XML file. It first runs one query, built from string-table fragments
 * plus the firm number and the settlement and client filters, and takes from its result a flag
 * that adds an extra fragment to every later statement. The same result also serves as an
 * in-memory lookup for order numbers. It then opens one transaction and walks the contract rows,
 * choosing an update statement from the row's user tags, the clearing method and the terminal
 * flags. All of those statements are committed together or rolled back together. On every exit,
 * including the early returns, the shared connection is disposed and set to null on the common
 * object.
 */
using System;
using System.Data;

using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Reflection;
using Loader;

namespace Institutionsummary
{
    public partial class CashderInstsummary : BLL.BllDisposable
    {

        /// <summary>
        /// Returns true only after the transaction commits, and false with
        /// loLdcommon.gcErrormessage set otherwise. tcContractxmlfile is the path handed to
        /// DataTable.ReadXml. tnClearingmethod 0 picks one family of SQL fragments and any other
        /// value picks the second. tlTerminal and tlCtclTerminal only matter for rows where User
        /// Tag2 alone is "#". tcStarttime and tcEndtime add a time range only when both are
        /// non-blank. The caller must pass an open connection in loLdcommon.gcConn and cannot reuse
        /// it afterwards, because the finally block disposes it.
        /// </summary>
        public bool setDerInstrateupdate(Ldcommon.ldclasslibrary loLdcommon, string tcContractxmlfile, string tcClientcode, string tcScripcode, string tcBuysellindicator, string tcClearFosettlementfilter,
                                        string tcFosettlementfilter, bool tlTerminal, string tcStarttime, string tcEndtime, bool tlCtclTerminal, int tnClearingmethod)
        {
            // Declared outside the try so the catch block can hand the read query to the error log
            // when anything fails.
            string lcSqlstatement = string.Empty;
            // Kept outside the try and left null until BeginTransaction runs, so the catch block
            // can tell whether there is anything to roll back.
            OracleTransaction transaction = null;

            try
            {
                // The method never opens the connection itself, so a closed one is a precondition.
                // Returning here still runs the finally block, which disposes the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.Get(222524);
                    return false;
                }

                // Refuses to run as a 32-bit process on a 64-bit OS. It closes the connection
                // before returning false, and the finally block then disposes it.
                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = StringTable.Get(153);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                // Every column read later ("User Tag1" through "OtpFlag", "BankRemarks", "Customer
                // ID info" and the rest) must exist in this XML. A missing column or an
                // unconvertible value throws inside the loop, and the catch then rolls back all
                // rows.
                DataTable loContract = new DataTable();
                loContract.ReadXml(tcContractxmlfile);

                // Both branches build the read query from largely the same fragments. They differ
                // in three fragments near the start and in the position of fragment 689005 near
                // the end. Keep the branches aligned when changing either one.
                if (tnClearingmethod == 0)
                {
                    lcSqlstatement = lcSqlstatement + StringTable.Get(687507);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701545);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701638);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701729);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701818);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701911);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701992);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702095);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(687809);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702186);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702506);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(688273);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702565);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702682);
                    // The firm number is joined as plain text between two fragments rather than
                    // bound as a parameter.
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702791) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702870);
                    // The caller's filter text is appended unchanged between two copies of
                    // fragment 702870. An empty filter therefore leaves those two fragments next
                    // to each other.
                    lcSqlstatement = lcSqlstatement + tcClearFosettlementfilter;
                    // The client condition is added only for a non-empty client code. A null or
                    // empty code leaves the query unfiltered by client.
                    if (!string.IsNullOrEmpty(tcClientcode))
                    {
                        lcSqlstatement = lcSqlstatement + StringTable.Get(657018) + tcClientcode.Replace(StringTable.Get(488719), StringTable.Get(657067)) + StringTable.Get(588836);
                    }
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702870);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(688811);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584709);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584758);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703034);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703095);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703164);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584570);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584619);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584664);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703221);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689005);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703272);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689164);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689179);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689234);
                    // The second filter always comes last, so whatever text the caller passes ends
                    // the query.
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689325) + tcFosettlementfilter;
                }
                else
                {
                    // Same layout as the clearing-method-0 query above, with the three alternative
                    // fragments after the third one and 689005 moved ahead of 584664.
                    lcSqlstatement = lcSqlstatement + StringTable.Get(687507);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701545);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701638);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703327);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703428);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703545);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(701992);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702095);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(687809);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702186);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702506);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(688273);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702565);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702682);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702791) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702870);
                    lcSqlstatement = lcSqlstatement + tcClearFosettlementfilter;
                    if (!string.IsNullOrEmpty(tcClientcode))
                    {
                        lcSqlstatement = lcSqlstatement + StringTable.Get(657018) + tcClientcode.Replace(StringTable.Get(488719), StringTable.Get(657067)) + StringTable.Get(588836);
                    }
                    lcSqlstatement = lcSqlstatement + StringTable.Get(702870);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(688811);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584709);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584758);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703034);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703095);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703164);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584570);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584619);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689005);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(584664);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703221);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(703272);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689164);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689179);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689234);
                    lcSqlstatement = lcSqlstatement + StringTable.Get(689325) + tcFosettlementfilter;
                }


                // The adapter is stored on the shared object rather than in a local, so the
                // finally block can dispose it on every exit path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                DataTable loProsplfield = new DataTable();
                // This result is used twice: its first row supplies the flag below, and later its
                // rows are searched with Select to find and raise order numbers.
                loLdcommon.moDataadapter.Fill(loProsplfield);
                // Defaults to 0 when the query returns no rows. Only the value 1 causes fragment
                // 703798 to be inserted into the update statements.
                short lnIsprosplfield = 0;
                if (loProsplfield.Rows.Count != 0)
                {
                    lnIsprosplfield = Convert.ToInt16(loProsplfield.Rows[0]["isprosplfeild"]);
                }



                // One command object is reused for every statement in the loop. That is why each
                // statement first clears Parameters before adding its own set.
                OracleCommand cmd = loLdcommon.gcConn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The transaction begins only after the read query has run, so the fill above is
                // not part of it. Every ExecuteNonQuery below runs inside it and stays pending
                // until the commit after the loop.
                transaction = loLdcommon.gcConn.BeginTransaction();
                cmd.Transaction = transaction;


                // These three values carry state from one row to the next. They remember the
                // previous row's padded "Int Ord ID", the order number found for it, and whether
                // the lookup was already done. All three are reset whenever the instrument changes
                // between consecutive rows.
                string lcDer_instrutment = string.Empty;
                int lnOrderno = 0;
                bool llUpdate = false;
                // The times go into the SQL text: a quote in them is doubled so that it stays text.
                tcStarttime = tcStarttime?.Replace("'", "''");
                tcEndtime = tcEndtime?.Replace("'", "''");
                // Rows are processed in file order. That matters because the instrument-change
                // reset above only compares each row with the one immediately before it.
                for (int i = 0; i <= loContract.Rows.Count - 1; i++)
                {
                    // Skips a row unless at least one of the three tags, trimmed, equals "#". The
                    // flags below compare untrimmed text, so a tag such as " #" lets the row pass
                    // this check yet sets no flag. Rows whose only "#" is in User Tag3, or in User
                    // Tags 2 and 3 together, also pass here but match none of the branches, so no
                    // statement runs for them.
                    if (Convert.ToString(loContract.Rows[i]["User Tag1"]).Trim() != "#")
                    {
                        if (Convert.ToString(loContract.Rows[i]["User Tag2"]).Trim() != "#")
                        {
                            if (Convert.ToString(loContract.Rows[i]["User Tag3"]).Trim() != "#")
                            {
                                continue;
                            }
                        }
                    }

                    double lnRate = Convert.ToDouble(loContract.Rows[i]["Rate"]);
                    double lnLMTPriceP = Convert.ToDouble(loContract.Rows[i]["LMT Price in P"]);

                    // Routing example: Tag1 "#" with Tag2 "x" takes the first branch. Tag1 and
                    // Tag2 both "#" take the second branch, whatever Tag3 holds. Tag2 "#" with
                    // Tag1 and Tag3 not "#" takes the third branch.
                    bool llTag1Success = Convert.ToString(loContract.Rows[i]["User Tag1"]) == "#";
                    bool llTag2Success = Convert.ToString(loContract.Rows[i]["User Tag2"]) == "#";
                    bool llTag3Success = Convert.ToString(loContract.Rows[i]["User Tag3"]) == "#";
                    // PadRight only lengthens a value, so "AB" becomes "AB  " while a
                    // five-character code stays as it is. These padded forms are what the
                    // statements bind and what the Select filter compares against.
                    string lcExchcode = System.Convert.ToString(loContract.Rows[i]["Exch Code"]).PadRight(4);
                    string lcInstname = System.Convert.ToString(loContract.Rows[i]["Inst Name"]).PadRight(2);
                    int lnStrkprice = System.Convert.ToInt32(loContract.Rows[i]["Strike Pri"]);
                    double lnMarketPrice = Convert.ToDouble(loContract.Rows[i]["Current Mkt Pr in P"]);
                    // Guarantees a non-null string for the remarks parameter.
                    string lcBankRemarks = string.IsNullOrEmpty(Convert.ToString(loContract.Rows[i]["BankRemarks"])) ? "" : Convert.ToString(loContract.Rows[i]["BankRemarks"]);
                    // Compares the current row with the previous row's instrument before
                    // lcDer_instrutment is overwritten further down. A change resets the order
                    // number to 0 and allows the lookup to run again.
                    if (lcDer_instrutment != Convert.ToString(loContract.Rows[i]["Int Ord ID"]).PadRight(10))
                    {
                        llUpdate = false;
                        lnOrderno = 0;
                    }
                    // Parsed once here for binding, but the branch tests further down convert the
                    // column again on their own.
                    short lnMsgaction = Convert.ToInt16(loContract.Rows[i]["Msg Ac Action"]);
                    string lcOrderNo = Convert.ToString(loContract.Rows[i]["Org Ord No"]).PadRight(10);
                    string lcTaggingValue = Convert.ToString(loContract.Rows[i]["Tag 50"]);

                    string lcSymbol = Convert.ToString(loContract.Rows[i]["Symbol"]).PadRight(20, ' ');
                    int lnMTplier = System.Convert.ToInt32(loContract.Rows[i]["Mkt Rpt Ord 2"]);
                    string lcOptiontype = Convert.ToString(loContract.Rows[i]["OptionType"]).PadRight(6);
                    string lcCustomerIDInfo = Convert.ToString(loContract.Rows[i]["Customer ID info"]).PadRight(16);
                    // Assigned only after the comparison above, so the next row is compared
                    // against this row's instrument.
                    lcDer_instrutment = Convert.ToString(loContract.Rows[i]["Int Ord ID"]).PadRight(10);
                    // First branch: Tag1 only. The statement text depends only on the clearing
                    // method and the prosplfield flag.
                    if (llTag1Success && !llTag2Success)
                    {
                        cmd.CommandText = StringTable.Get(703717);
                        cmd.CommandText = cmd.CommandText + StringTable.Get(690493);
                        if (tnClearingmethod == 0)
                        {
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690602);
                            if (lnIsprosplfield == 1)
                            {
                                cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                            }
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690746);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(703875);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(691956);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(704027);
                        }
                        else
                        {
                            cmd.CommandText = cmd.CommandText + StringTable.Get(691438);
                            if (lnIsprosplfield == 1)
                            {
                                cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                            }
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690746);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(703875);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(692086);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(704159);
                        }
                        cmd.Parameters.Clear();
                        // ODP.NET binds parameters by position unless BindByName is set, and it is
                        // not set here. The order of these Add calls must therefore match the
                        // placeholder order in the text just built. This branch adds "Mkt Rpt Ord
                        // 2" before "Symbol", while the next branch adds them the other way round.
                        cmd.Parameters.Add("LnRate", lnRate);
                        cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                        // The value bound under this name is the firm number from the common
                        // object, the same value used in the read query.
                        cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                        cmd.Parameters.Add("Exch Code", lcExchcode);
                        cmd.Parameters.Add("Inst Name", lcInstname);
                        cmd.Parameters.Add("Strike Pri", lnStrkprice);
                        cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                        cmd.Parameters.Add("Org Ord No", lcOrderNo);
                        cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                        cmd.Parameters.Add("Symbol", lcSymbol);
                        cmd.ExecuteNonQuery();
                    }
                    else if ((llTag1Success) && (llTag2Success))
                    {
                        cmd.CommandText = StringTable.Get(703717);
                        cmd.CommandText = cmd.CommandText + StringTable.Get(690493);
                        if (tnClearingmethod == 0)
                        {
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690602);
                            if (lnIsprosplfield == 1)
                            {
                                cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                            }
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690746);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(704280);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(691956);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(691237);
                        }
                        else
                        {
                            cmd.CommandText = cmd.CommandText + StringTable.Get(691438);
                            if (lnIsprosplfield == 1)
                            {
                                cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                            }
                            cmd.CommandText = cmd.CommandText + StringTable.Get(690746);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(704280);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(704430);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(692228);
                        }
                        // Must be cleared because the command still holds the previous statement's
                        // parameters.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("LnRate", lnRate);
                        cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                        cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                        cmd.Parameters.Add("Exch Code", lcExchcode);
                        cmd.Parameters.Add("Inst Name", lcInstname);
                        cmd.Parameters.Add("Strike Pri", lnStrkprice);
                        cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                        cmd.Parameters.Add("Org Ord No", lcOrderNo);
                        cmd.Parameters.Add("Symbol", lcSymbol);
                        cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                        cmd.ExecuteNonQuery();
                    }

                    else if ((llTag2Success) && (!llTag1Success) && (!llTag3Success))
                    {
                        if (Convert.ToInt16(loContract.Rows[i]["Msg Ac Action"]) == 0)
                        {
                            if (Convert.ToString(loContract.Rows[i]["OtpFlag"]) == "#")
                            {
                                // The lookup and increment run once per run of consecutive rows
                                // with the same instrument. Later rows in that run reuse
                                // lnOrderno.
                                if (llUpdate == false)
                                {
                                    // The filter matches the unpadded "Int Ord ID" and "Org Ord
                                    // No" but the padded exchange code and instrument name. The
                                    // strike price and the multiplier are compared as numbers.
                                    // Fragment 692547 joins the multiplier to the filter.
                                    DataRow[] lnselect = loProsplfield.Select("Der_instrument = '" + Convert.ToString(loContract.Rows[i]["Int Ord ID"]) + "' and Der_exchangeordno = '"
                                                            + Convert.ToString(loContract.Rows[i]["Org Ord No"]) + "' and Der_symbol = '" + lcExchcode + "' and Der_series = '" + lcInstname
                                                            + "' and Der_strikeprice = " + lnStrkprice.ToString() + StringTable.Get(692547) + lnMTplier.ToString());
                                    // When nothing matches, lnOrderno keeps its current value.
                                    // That value is 0 after an instrument change or at the first
                                    // row.
                                    if (lnselect.Length != 0)
                                    {
                                        // Raises the order number only in the in-memory table, so
                                        // a later lookup of the same row sees the raised value.
                                        // Example: Der_orderno 3 becomes 4 and lnOrderno is 4; the
                                        // next run with the same keys gets 5. A value above 32767
                                        // makes Convert.ToInt16 throw.
                                        lnselect[0]["Der_orderno"] = Convert.ToInt16(lnselect[0]["Der_orderno"]) + 1;
                                        lnOrderno = Convert.ToInt16(lnselect[0]["Der_orderno"]);
                                    }
                                    llUpdate = true;
                                }

                                // Exactly one of the three variants runs. When both flags are
                                // true, tlTerminal is tested first, so the terminal variant wins
                                // over the CTCL one.
                                if (tlTerminal == false && (tlCtclTerminal == false))
                                {
                                    cmd.CommandText = StringTable.Get(704572);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692827);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692914);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704669);
                                    if (tnClearingmethod == 0)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704746);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704815);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704888);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        // The time range is added only when both times are
                                        // non-blank. A single supplied time is ignored.
                                        if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705947);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706161);
                                            // The doubled quotes from the earlier step keep each
                                            // time inside its literal. The times are the only
                                            // values in this statement joined as text rather than
                                            // bound.
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    else
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706355);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706436);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706533);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706606);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706856);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    // The plain variant binds fourteen values, including the order
                                    // number found above under parameter name 694950. The terminal
                                    // variant adds OptionType at the end, and the CTCL variant
                                    // adds the customer ID information at the end.
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add("LnRate", lnRate);
                                    cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                                    cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                    cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                    cmd.Parameters.Add("Exch Code", lcExchcode);
                                    cmd.Parameters.Add("Inst Name", lcInstname);
                                    cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                    cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                    cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                    cmd.Parameters.Add("Tag 50", lcTaggingValue);
                                    cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                    cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                    cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                    cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                    cmd.ExecuteNonQuery();
                                }
                                else if (tlTerminal == true)
                                {
                                    cmd.CommandText = StringTable.Get(704572);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692827);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692914);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704669);
                                    if (tnClearingmethod == 0)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704746);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704815);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704888);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706990);
                                        if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705947);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706161);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    else
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706355);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706436);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706533);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706990);
                                        if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706606);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706856);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add("LnRate", lnRate);
                                    cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                                    cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                    cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                    cmd.Parameters.Add("Exch Code", lcExchcode);
                                    cmd.Parameters.Add("Inst Name", lcInstname);
                                    cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                    cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                    cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                    cmd.Parameters.Add("Tag 50", lcTaggingValue);
                                    cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                    cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                    cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                    cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                    cmd.Parameters.Add("OptionType", lcOptiontype);
                                    cmd.ExecuteNonQuery();
                                }
                                else if (tlCtclTerminal == true)
                                {
                                    cmd.CommandText = StringTable.Get(704572);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692827);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(692914);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704669);
                                    if (tnClearingmethod == 0)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704746);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704815);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704888);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        // The second operand is always true here, so this
                                        // condition never skips the block.
                                        if ((!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime))) || tlCtclTerminal == true)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705947);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706161);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(707061);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                            {
                                                cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            }
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    else
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706355);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706436);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706533);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                        if (lnIsprosplfield == 1)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                        }
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                        if ((!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime))) || tlCtclTerminal == true)
                                        {
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706606);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(706856);
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(707061);
                                            if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                            {
                                                cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                            }
                                            cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                        }
                                    }
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.Add("LnRate", lnRate);
                                    cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                                    cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                    cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                    cmd.Parameters.Add("Exch Code", lcExchcode);
                                    cmd.Parameters.Add("Inst Name", lcInstname);
                                    cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                    cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                    cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                    cmd.Parameters.Add("Tag 50", lcTaggingValue);
                                    cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                    cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                    cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                    cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                    cmd.Parameters.Add(StringTable.Get(690385), lcCustomerIDInfo);
                                    cmd.ExecuteNonQuery();
                                }
                                // A follow-up statement runs after whichever update variant ran
                                // for this row. It binds the order number, keys, action, market
                                // price, remarks, symbol and multiplier, but not the rate.
                                cmd.CommandText = StringTable.Get(695535);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(695636);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(695717);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(695790);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(695867);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(695932);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(696001);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(696080);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(707182);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(707269);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(707352);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(696343);
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                cmd.Parameters.Add("Exch Code", lcExchcode);
                                cmd.Parameters.Add("Inst Name", lcInstname);
                                cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                cmd.Parameters.Add("Symbol", lcSymbol);
                                cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                cmd.ExecuteNonQuery();
                                // Skips the non-OtpFlag block below so the row is not updated a
                                // second time.
                                continue;
                            }
                        }
                        // Reached for Tag2-only rows whose OtpFlag is not "#". Also reached with
                        // no effect when the action is not 0.
                        if (Convert.ToInt16(loContract.Rows[i]["Msg Ac Action"]) == 0)
                        {
                            // Unlike the OtpFlag path, this lookup has no llUpdate guard, so every
                            // such row raises the order number again. Example: two consecutive
                            // rows with the same keys and Der_orderno 3 get 4 and then 5.
                            DataRow[] lnselect = loProsplfield.Select("Der_instrument = '" + Convert.ToString(loContract.Rows[i]["Int Ord ID"]) + "' and Der_exchangeordno = '"
                                                        + Convert.ToString(loContract.Rows[i]["Org Ord No"]) + "' and Der_symbol = '" + lcExchcode + "' and Der_series = '" + lcInstname
                                                        + "' and Der_strikeprice = " + lnStrkprice.ToString() + StringTable.Get(692547) + lnMTplier.ToString());
                            if (lnselect.Length != 0)
                            {
                                lnselect[0]["Der_orderno"] = Convert.ToInt16(lnselect[0]["Der_orderno"]) + 1;
                                lnOrderno = Convert.ToInt16(lnselect[0]["Der_orderno"]);
                            }

                            // Only tlTerminal selects the variant here; tlCtclTerminal has no
                            // effect on this path. The non-terminal text uses fragment 707439
                            // where other statements use 705413.
                            if (tlTerminal == false)
                            {
                                cmd.CommandText = StringTable.Get(704572);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(692827);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(692914);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(704669);
                                if (tnClearingmethod == 0)
                                {
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704746);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704815);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704888);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                    if (lnIsprosplfield == 1)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                    }
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                    // The flag fragment is placed differently in each variant.
                                    // When editing, copy the fragment order of the variant being
                                    // changed, not that of another variant.
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(707439);
                                    if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705947);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706161);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                    }
                                }
                                else
                                {
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706355);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706436);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706533);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                    if (lnIsprosplfield == 1)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                    }
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(707439);
                                    if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706606);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706856);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                    }
                                }
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add("LnRate", lnRate);
                                cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                                cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                cmd.Parameters.Add("Exch Code", lcExchcode);
                                cmd.Parameters.Add("Inst Name", lcInstname);
                                cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                cmd.Parameters.Add("Tag 50", lcTaggingValue);
                                cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                // Terminal variant of this path: adds fragment 706990 and binds
                                // OptionType as the last parameter.
                                cmd.CommandText = StringTable.Get(704572);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(692827);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(692914);
                                cmd.CommandText = cmd.CommandText + StringTable.Get(704669);
                                if (tnClearingmethod == 0)
                                {
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704746);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704815);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704888);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                    if (lnIsprosplfield == 1)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                    }
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706990);
                                    if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705947);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706161);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                    }
                                }
                                else
                                {
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706355);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706436);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706533);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(704949);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705022);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705093);
                                    if (lnIsprosplfield == 1)
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(703798);
                                    }
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705158);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705253);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705336);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(705413);
                                    cmd.CommandText = cmd.CommandText + StringTable.Get(706990);
                                    if (!string.IsNullOrWhiteSpace(tcStarttime) && (!string.IsNullOrWhiteSpace(tcEndtime)))
                                    {
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705496);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705626);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(705731);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706606);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706856);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(706282) + tcStarttime + StringTable.Get(671101) + tcEndtime + StringTable.Get(556);
                                        cmd.CommandText = cmd.CommandText + StringTable.Get(213339);
                                    }
                                }
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add("LnRate", lnRate);
                                cmd.Parameters.Add(StringTable.Get(691912), lnLMTPriceP);
                                cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                                cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                                cmd.Parameters.Add("Exch Code", lcExchcode);
                                cmd.Parameters.Add("Inst Name", lcInstname);
                                cmd.Parameters.Add("Strike Pri", lnStrkprice);
                                cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                                cmd.Parameters.Add("Org Ord No", lcOrderNo);
                                cmd.Parameters.Add("Tag 50", lcTaggingValue);
                                cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                                cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                                cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                                cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                                cmd.Parameters.Add("OptionType", lcOptiontype);
                                cmd.ExecuteNonQuery();
                            }
                            // Same follow-up statement and parameter order as the one in the
                            // OtpFlag path, run after either variant above.
                            cmd.CommandText = StringTable.Get(695535);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(695636);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(695717);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(695790);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(695867);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(695932);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(696001);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(696080);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(707182);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(707269);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(707352);
                            cmd.CommandText = cmd.CommandText + StringTable.Get(696343);
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(StringTable.Get(694950), lnOrderno);
                            cmd.Parameters.Add("LnNewOrdno", loLdcommon.gcFirmnumber);
                            cmd.Parameters.Add("Exch Code", lcExchcode);
                            cmd.Parameters.Add("Inst Name", lcInstname);
                            cmd.Parameters.Add("Strike Pri", lnStrkprice);
                            cmd.Parameters.Add("Int Ord ID", lcDer_instrutment);
                            cmd.Parameters.Add("Org Ord No", lcOrderNo);
                            cmd.Parameters.Add(StringTable.Get(694965), lnMsgaction);
                            cmd.Parameters.Add("Current Mkt Pr in P", lnMarketPrice);
                            cmd.Parameters.Add("BankRemarks", lcBankRemarks);
                            cmd.Parameters.Add("Symbol", lcSymbol);
                            cmd.Parameters.Add("Mkt Rpt Ord 2", lnMTplier);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                // Reached only when every row succeeded. Any exception before this point leaves
                // all statements of this call uncommitted, and the catch rolls them back.
                transaction.Commit();
                // Overwrites any earlier message, so after a true return the caller sees this
                // text.
                loLdcommon.gcErrormessage = " criteria updated successfully into Database... ";

                // Closing is not strictly needed here, because the finally block disposes the
                // connection anyway.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Releases the local tables, command and transaction before returning. A
                // transaction that has already been committed can be disposed without undoing
                // anything.
                loContract?.Dispose();
                loContract = null;
                loProsplfield?.Dispose();
                loProsplfield = null;
                cmd?.Parameters?.Clear();
                cmd?.Dispose();
                cmd = null;
                transaction?.Dispose();
                transaction = null;
                // The finally block still runs after this return and sets loLdcommon.gcConn to
                // null.
                return true;

            }
            catch (Exception ex)
            {
                // Builds a location hint from the stack trace. When the trace contains "line", the
                // hint is the rest of the trace starting six characters after the first
                // occurrence. A match at index 0 leaves the hint empty.
                string pcMethodName = String.Empty;
                if ((Regex.IsMatch(ex.StackTrace, "line") == true))
                {
                    if (Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        pcMethodName = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6));
                    }
                }
                // The method name comes from reflection at run time, so it follows any rename of
                // this method.
                loLdcommon.gcErrormessage = StringTable.Get(222406) + ex.Message + Environment.NewLine + "Method =" + MethodBase.GetCurrentMethod().Name + " Line No" + pcMethodName;
                // The logged SQL is the read query only. The update statement that failed is held
                // in cmd.CommandText and is not part of this log entry.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSqlstatement);
                // Rolls back only when the transaction was started and still has a connection. A
                // committed transaction reports a null Connection, so an exception thrown after
                // the commit skips the rollback.
                if (transaction != null)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                }
                // The connection is closed here, and the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return false;
            }

            finally
            {
                // Runs on every exit: the two early returns, success and failure. The shared
                // adapter and connection are disposed, and gcConn is set to null, so the caller
                // must supply a new open connection before calling again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
