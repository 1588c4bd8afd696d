/*
 * Builds and runs the Oracle queries behind contract notes for one firm. It returns the contract
 * rows as a DataTable, or null with the reason left in loLdcommon.gcErrormessage. It first checks
 * the shared connection and the process bitness. For some angle selections it then runs a
 * pre-check query, folds the qualifying rows into the error message, and stops unless that message
 * passes a two-character test. It then assembles one large SQL text from StringTable fragments and
 * the client, branch and segment filters, and fills it through an adapter stored on loLdcommon.
 * Whatever the outcome, the finally block disposes that adapter and the connection and clears both
 * fields.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Loader;
using Microsoft.VisualBasic.CompilerServices;

namespace contract
{
	public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Most string parameters are SQL fragments that are appended to the statement as they
        /// stand, in the same form as the defaults set below for the cash and FO filters. Most int
        /// parameters act as flags compared with 1, or as selectors compared with fixed values.
        /// Every failure path returns null and leaves a message in loLdcommon.gcErrormessage, so
        /// callers must test for null before using the result.
        /// </summary>
        public DataTable Mergecontract_gst_client(Ldcommon.ldclasslibrary loLdcommon, string tcCashsettlementfilter, string tcFosettlementfilter, string tcSettlementfilter, string tcLedgerfilter, string tcDigitalfilter, string tcContractFilter, string tcBillchargesfilter, string tcClientfilter, string tcExchangefilter, DateTime tdTransactiondate, int tnPrintbouncedcontract, int tnOnlyfailures, int tnAngleselection, string tcScripfilter, int tnSortorder, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, int tnIgnoreeconfirm, string tcCliinstfilter, LdAddon.ldclasslibrary loLdAddon, int tnIgnoreinstitution, string tcStartclientcode, string tcEndclientcode, string tcFodbillfilter, string tcFocbillfilter, string tcDeliverystatus, int tnPrintatHo, string tcBuysellindicator, int tnSegment, int tnExcludeGstclients, int tnOnlyQrcodeclients, bool tlYearendcontract, DateTime tdStartdate, DateTime tdEnddate, string tcStartclientname, string tcEndclientname)
        {
            // One buffer holds the pre-check SQL first and is then reset for the main query. The
            // catch block passes it to the error log, so the log shows whatever text had been
            // built when the exception was thrown.
            string lcSqlStatement = string.Empty;
            // Reused for both result sets: the pre-check table is disposed and nulled, and a new
            // table is then created for the main query.
            DataTable loDatachk;
            try
            {
                // Returning here still runs the finally block. That block disposes the connection
                // and sets loLdcommon.gcConn to null, so the caller must supply a new open
                // connection before any further call on the same loLdcommon.
                if (!(loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcErrormessage = "Database connection was not established, clientshare function";
                    return null;
                }
                // Refuses to run only for a 32-bit process on a 64-bit operating system. A 32-bit
                // process on a 32-bit OS, or a 64-bit process, passes this test.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Database connection was not established, To Run Ensure your environment is specific-cpu, Team Working.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The filters go into the SQL text: a quote in them is doubled so that it stays text.
                tcClientfilter = tcClientfilter?.Replace("'", "''");
                tcStartclientcode = tcStartclientcode?.Replace("'", "''");
                tcEndclientcode = tcEndclientcode?.Replace("'", "''");
                tcStartclientname = tcStartclientname?.Replace("'", "''");
                tcEndclientname = tcEndclientname?.Replace("'", "''");
                tcDeliverystatus = tcDeliverystatus?.Replace("'", "''");
                // Operators.CompareString treats a null string as equal to an empty one, so a null
                // filter counts as empty here. The single & evaluates both comparisons, but its
                // result is the same as &&. The method stops only when both settlement filters are
                // empty. If just one is empty, it is given a default below.
                if (Operators.CompareString(tcCashsettlementfilter, "", false) == 0 & Operators.CompareString(tcFosettlementfilter, "", false) == 0)
                {
                    loLdcommon.gcErrormessage = "No Global Settlement filter parameter passed, mergecontract_gst()";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // Because of the check above, at most one of the two settlement filters can be
                // empty at this point. The empty one is replaced by a fragment that limits the
                // rows to its own tag.
                if (Operators.CompareString(tcCashsettlementfilter, "", false) == 0)
                {
                    tcCashsettlementfilter = "and clistran.tagname = 'CASH'";
                }
                if (Operators.CompareString(tcFosettlementfilter, "", false) == 0)
                {
                    tcFosettlementfilter = "and clistran.tagname = 'FUTOPT'";
                }
                // After the defaults above, the cash and FO filters are never empty here. This
                // check can therefore only fail on an empty settlement, ledger, contract or
                // bill-charges filter, with null again counting as empty. The single | evaluates
                // every comparison and gives the same result as ||. Other filters, such as the
                // digital and bill filters, are not checked.
                if (Operators.CompareString(tcCashsettlementfilter, "", false) == 0 | Operators.CompareString(tcFosettlementfilter, "", false) == 0 | Operators.CompareString(tcSettlementfilter, "", false) == 0 | Operators.CompareString(tcLedgerfilter, "", false) == 0 | Operators.CompareString(tcContractFilter, "", false) == 0 | Operators.CompareString(tcBillchargesfilter, "", false) == 0)
                {
                    loLdcommon.gcErrormessage = "Filter parameters Empty, clientshare()";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Only angle selections 1, 50, 51, 53 and 57 run the pre-check query. For every
                // other selection, the gate after this block tests whatever message the caller
                // left in gcErrormessage on entry.
                if (tnAngleselection == 1 || tnAngleselection == 50 || tnAngleselection == 51 || tnAngleselection == 53 || tnAngleselection == 57)
                {
                    // Separate table for the pre-check rows. It is disposed before the main query
                    // reuses the variable.
                    loDatachk = new DataTable();

                    //Start of Segments Checking The Records for Empty Values Before Everything Else.
                    if (tlYearendcontract)
                    {
                        // Year-end form of the pre-check. It is two sub-queries built from largely
                        // the same fragments, each restricted to the firm, the settlement filter
                        // and the start and end dates, joined by the fragment at key 485226.
                        lcSqlStatement += StringTable.Get(1336046);
                        lcSqlStatement += StringTable.Get(1336137);
                        lcSqlStatement += StringTable.Get(1336218);
                        lcSqlStatement += StringTable.Get(1336331);
                        lcSqlStatement += StringTable.Get(1336408);
                        lcSqlStatement += StringTable.Get(1336485);
                        lcSqlStatement += StringTable.Get(1336548);
                        lcSqlStatement += StringTable.Get(1336637);
                        lcSqlStatement += StringTable.Get(1336706);
                        lcSqlStatement += StringTable.Get(1336775);
                        lcSqlStatement += StringTable.Get(1336864);
                        lcSqlStatement += StringTable.Get(1336957);
                        lcSqlStatement += StringTable.Get(1337046);
                        lcSqlStatement += StringTable.Get(1337139);
                        lcSqlStatement += StringTable.Get(1337232);
                        lcSqlStatement += StringTable.Get(1337321);
                        lcSqlStatement += StringTable.Get(1337402);
                        lcSqlStatement += StringTable.Get(1337483);
                        lcSqlStatement += StringTable.Get(1337564);
                        lcSqlStatement += StringTable.Get(1337645);
                        lcSqlStatement += StringTable.Get(1337726);
                        lcSqlStatement += StringTable.Get(1337795);
                        lcSqlStatement += StringTable.Get(1337904);
                        lcSqlStatement += StringTable.Get(1338001);
                        lcSqlStatement += StringTable.Get(1338098);
                        lcSqlStatement += StringTable.Get(1338183);
                        lcSqlStatement += StringTable.Get(1338270);
                        // The firm number is placed between two fixed fragments, and the
                        // settlement filter is appended right after them as raw SQL. The second
                        // sub-query repeats the same pattern.
                        lcSqlStatement += StringTable.Get(1338369) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcSettlementfilter;
                        lcSqlStatement += StringTable.Get(1338430);
                        lcSqlStatement += StringTable.Get(1338529);
                        lcSqlStatement += StringTable.Get(1338612);
                        lcSqlStatement += StringTable.Get(1338669);
                        lcSqlStatement += StringTable.Get(1338762);
                        lcSqlStatement += StringTable.Get(1338847);
                        lcSqlStatement += StringTable.Get(1338930);
                        lcSqlStatement += StringTable.Get(1683280);
                        lcSqlStatement += StringTable.Get(1683365);
                        // Both date bounds use the same format string from the table and the same
                        // closing fragment. Changing the format at key 220200 changes every date
                        // literal in this method.
                        lcSqlStatement += StringTable.Get(1683450) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        lcSqlStatement += StringTable.Get(1683523) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        // Join point between the two sub-queries. Everything after it repeats the
                        // first half except for the fragments that differ from it, starting at key
                        // 1339090.
                        lcSqlStatement += StringTable.Get(485226);
                        lcSqlStatement += StringTable.Get(1336046);
                        lcSqlStatement += StringTable.Get(1336137);
                        lcSqlStatement += StringTable.Get(1336218);
                        lcSqlStatement += StringTable.Get(1336331);
                        lcSqlStatement += StringTable.Get(1336408);
                        lcSqlStatement += StringTable.Get(1336485);
                        lcSqlStatement += StringTable.Get(1336548);
                        lcSqlStatement += StringTable.Get(1336637);
                        lcSqlStatement += StringTable.Get(1336706);
                        lcSqlStatement += StringTable.Get(1336775);
                        lcSqlStatement += StringTable.Get(1336864);
                        lcSqlStatement += StringTable.Get(1336957);
                        lcSqlStatement += StringTable.Get(1337046);
                        lcSqlStatement += StringTable.Get(1337139);
                        lcSqlStatement += StringTable.Get(1337232);
                        lcSqlStatement += StringTable.Get(1337321);
                        lcSqlStatement += StringTable.Get(1337402);
                        lcSqlStatement += StringTable.Get(1337483);
                        lcSqlStatement += StringTable.Get(1337564);
                        lcSqlStatement += StringTable.Get(1337645);
                        lcSqlStatement += StringTable.Get(1337726);
                        lcSqlStatement += StringTable.Get(1337795);
                        lcSqlStatement += StringTable.Get(1337904);
                        lcSqlStatement += StringTable.Get(1338001);
                        lcSqlStatement += StringTable.Get(1338098);
                        lcSqlStatement += StringTable.Get(1338183);
                        // From here the second sub-query selects from different fragments than the
                        // first one, which used keys 1338270 and 1338669 to 1338930 at the
                        // matching places.
                        lcSqlStatement += StringTable.Get(1339090);
                        lcSqlStatement += StringTable.Get(1338369) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcSettlementfilter;
                        lcSqlStatement += StringTable.Get(1338430);
                        lcSqlStatement += StringTable.Get(1338529);
                        lcSqlStatement += StringTable.Get(1338612);
                        lcSqlStatement += StringTable.Get(1339197);
                        lcSqlStatement += StringTable.Get(1339294);
                        lcSqlStatement += StringTable.Get(1339383);
                        lcSqlStatement += StringTable.Get(1339470);
                        lcSqlStatement += StringTable.Get(1683596);
                        lcSqlStatement += StringTable.Get(1683685);
                        lcSqlStatement += StringTable.Get(1683450) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        lcSqlStatement += StringTable.Get(1683523) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        // Closes the combined pre-check statement. The three fragments that follow
                        // finish it in both the year-end and the normal forms.
                        lcSqlStatement += StringTable.Get(481151);
                        lcSqlStatement += StringTable.Get(1339638);
                        lcSqlStatement += StringTable.Get(1339657);
                        lcSqlStatement += StringTable.Get(1339676);
                    }
                    else
                    {
                        // Same pre-check without the date bounds. The firm number and the
                        // settlement filter are still applied to both sub-queries.
                        lcSqlStatement += StringTable.Get(1336046);
                        lcSqlStatement += StringTable.Get(1336137);
                        lcSqlStatement += StringTable.Get(1336218);
                        lcSqlStatement += StringTable.Get(1336331);
                        lcSqlStatement += StringTable.Get(1336408);
                        lcSqlStatement += StringTable.Get(1336485);
                        lcSqlStatement += StringTable.Get(1336548);
                        lcSqlStatement += StringTable.Get(1336637);
                        lcSqlStatement += StringTable.Get(1336706);
                        lcSqlStatement += StringTable.Get(1336775);
                        lcSqlStatement += StringTable.Get(1336864);
                        lcSqlStatement += StringTable.Get(1336957);
                        lcSqlStatement += StringTable.Get(1337046);
                        lcSqlStatement += StringTable.Get(1337139);
                        lcSqlStatement += StringTable.Get(1337232);
                        lcSqlStatement += StringTable.Get(1337321);
                        lcSqlStatement += StringTable.Get(1337402);
                        lcSqlStatement += StringTable.Get(1337483);
                        lcSqlStatement += StringTable.Get(1337564);
                        lcSqlStatement += StringTable.Get(1337645);
                        lcSqlStatement += StringTable.Get(1337726);
                        lcSqlStatement += StringTable.Get(1337795);
                        lcSqlStatement += StringTable.Get(1337904);
                        lcSqlStatement += StringTable.Get(1338001);
                        lcSqlStatement += StringTable.Get(1338098);
                        lcSqlStatement += StringTable.Get(1338183);
                        lcSqlStatement += StringTable.Get(1338270);
                        lcSqlStatement += StringTable.Get(1338369) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcSettlementfilter;
                        lcSqlStatement += StringTable.Get(1338430);
                        lcSqlStatement += StringTable.Get(1338529);
                        lcSqlStatement += StringTable.Get(1338612);
                        lcSqlStatement += StringTable.Get(1338669);
                        lcSqlStatement += StringTable.Get(1338762);
                        lcSqlStatement += StringTable.Get(1338847);
                        lcSqlStatement += StringTable.Get(1338930);
                        lcSqlStatement += StringTable.Get(1683280);
                        lcSqlStatement += StringTable.Get(1683365);
                        // Same join fragment as in the year-end form. The two halves differ in the
                        // same places as there.
                        lcSqlStatement += StringTable.Get(485226);
                        lcSqlStatement += StringTable.Get(1336046);
                        lcSqlStatement += StringTable.Get(1336137);
                        lcSqlStatement += StringTable.Get(1336218);
                        lcSqlStatement += StringTable.Get(1336331);
                        lcSqlStatement += StringTable.Get(1336408);
                        lcSqlStatement += StringTable.Get(1336485);
                        lcSqlStatement += StringTable.Get(1336548);
                        lcSqlStatement += StringTable.Get(1336637);
                        lcSqlStatement += StringTable.Get(1336706);
                        lcSqlStatement += StringTable.Get(1336775);
                        lcSqlStatement += StringTable.Get(1336864);
                        lcSqlStatement += StringTable.Get(1336957);
                        lcSqlStatement += StringTable.Get(1337046);
                        lcSqlStatement += StringTable.Get(1337139);
                        lcSqlStatement += StringTable.Get(1337232);
                        lcSqlStatement += StringTable.Get(1337321);
                        lcSqlStatement += StringTable.Get(1337402);
                        lcSqlStatement += StringTable.Get(1337483);
                        lcSqlStatement += StringTable.Get(1337564);
                        lcSqlStatement += StringTable.Get(1337645);
                        lcSqlStatement += StringTable.Get(1337726);
                        lcSqlStatement += StringTable.Get(1337795);
                        lcSqlStatement += StringTable.Get(1337904);
                        lcSqlStatement += StringTable.Get(1338001);
                        lcSqlStatement += StringTable.Get(1338098);
                        lcSqlStatement += StringTable.Get(1338183);
                        lcSqlStatement += StringTable.Get(1339090);
                        lcSqlStatement += StringTable.Get(1338369) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcSettlementfilter;
                        lcSqlStatement += StringTable.Get(1338430);
                        lcSqlStatement += StringTable.Get(1338529);
                        lcSqlStatement += StringTable.Get(1338612);
                        lcSqlStatement += StringTable.Get(1339197);
                        lcSqlStatement += StringTable.Get(1339294);
                        lcSqlStatement += StringTable.Get(1339383);
                        lcSqlStatement += StringTable.Get(1339470);
                        lcSqlStatement += StringTable.Get(1683596);
                        lcSqlStatement += StringTable.Get(1683685);
                        lcSqlStatement += StringTable.Get(481151);
                        lcSqlStatement += StringTable.Get(1339638);
                        lcSqlStatement += StringTable.Get(1339657);
                        lcSqlStatement += StringTable.Get(1339676);
                    }

                    // The adapter is kept on loLdcommon so that the finally block can dispose it.
                    // A second adapter later replaces this field for the main query.
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(loDatachk);
                    // True until the first qualifying row has been written into the message. It
                    // decides between replacing the message and appending to it.
                    bool tlBlankRecordFound = true;
                    // Baseline message for the scan. If no row qualifies, the message keeps this
                    // text, and the gate after the block judges it by its first two characters.
                    loLdcommon.gcErrormessage = StringTable.Get(495448);
                    int i = 0;
                    // Walks every pre-check row by index. With zero rows the loop body never runs
                    // and the baseline message stays in place.
                    while (i <= loDatachk.Rows.Count - 1)
                    {
                        // Convert.ToString turns DBNull into an empty string, so a null in this
                        // column compares as empty rather than throwing. Rows whose value equals
                        // the fixed text at key 477314 are skipped.
                        if (Convert.ToString(loDatachk.Rows[i][StringTable.Get(1221010)]) != StringTable.Get(477314))
                        {
                            // && binds tighter than ||. A row is therefore reported when tnSegment
                            // is 0, or when tnSegment is 1 or 5 and the second column differs from
                            // the text at key 987643. For segments 2, 3 and 4, no row is ever
                            // reported.
                            if (tnSegment == 0 || (tnSegment == 1 || tnSegment == 5) && Convert.ToString(loDatachk.Rows[i][StringTable.Get(1683774)]) != StringTable.Get(987643))
                            {
                                if (tlBlankRecordFound)
                                {
                                    // The first reported row replaces the baseline message with
                                    // three column values from that row. Convert.ToInt32 throws on
                                    // DBNull, and that exception reaches the catch block. A value
                                    // such as 7.0 becomes "7".
                                    loLdcommon.gcErrormessage = StringTable.Get(1221037) + Convert.ToString(loDatachk.Rows[i][StringTable.Get(987776)]) + StringTable.Get(1221136) + Convert.ToString(loDatachk.Rows[i][StringTable.Get(1221165)]) + StringTable.Get(1221184) + Convert.ToString(Convert.ToInt32(loDatachk.Rows[i][StringTable.Get(487996)]));
                                    tlBlankRecordFound = false;
                                }
                                else
                                {
                                    // Each later reported row is appended after the separator at
                                    // key 1339693. For example, three reported rows give the first
                                    // row's text followed by two separator-and-values groups.
                                    loLdcommon.gcErrormessage = loLdcommon.gcErrormessage + StringTable.Get(1339693) + Convert.ToString(loDatachk.Rows[i][StringTable.Get(987776)]) + StringTable.Get(1221136) + Convert.ToString(loDatachk.Rows[i][StringTable.Get(1221165)]) + StringTable.Get(1221184) + Convert.ToString(Convert.ToInt32(loDatachk.Rows[i][StringTable.Get(487996)]));
                                }
                            }
                        }
                        i++;
                    }

                    // The pre-check table is released before the gate, so only the message carries
                    // its outcome forward.
                    loDatachk?.Dispose();
                    loDatachk = null;
                    //End of Segment Checking The Records for Empty Values Before Everything Else.
                }

                // Continues only when the first two characters of gcErrormessage equal the text at
                // key 488580. Otherwise the method returns null and the message explains why.
                // Substring(0, 2) requires a message of at least two characters.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.Get(488580))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Five variants of the same client restriction. Each one opens with its own prefix
                // because each is placed into a different part of the main query. All stay empty
                // when no client filter or complete code range is given.
                string lcClientFilter = string.Empty;
                string lcClientFilterC = string.Empty;
                string lcContractClientFilter = string.Empty;
                string lcClientFilterL = string.Empty;
                string lcClientFilterEl = string.Empty;

                // Angle selection 3 uses its own set of prefixes, the same one for all five
                // variants, instead of the per-variant prefixes used below.
                if (tnAngleselection == 3)
                {
                    // tcClientfilter must not be null here, because Trim is called on it directly.
                    if (tcClientfilter.Trim() != string.Empty)
                    {
                        // A filter containing a comma is inserted unchanged as a list between the
                        // prefix and the closing fragment at key 588836.
                        if (tcClientfilter.Contains(","))
                        {
                            lcClientFilter = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                            lcClientFilterC = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                            lcContractClientFilter = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                            lcClientFilterL = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                            lcClientFilterEl = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                        }
                        else
                        {
                            // Without a comma, the text at key 488719 inside the filter is
                            // replaced before insertion. The first three variants use the
                            // replacement at key 1340058.
                            lcClientFilter = StringTable.Get(1340015) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340058)) + StringTable.Get(588836);
                            lcClientFilterC = StringTable.Get(1340015) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340058)) + StringTable.Get(588836);
                            lcContractClientFilter = StringTable.Get(1340015) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340058)) + StringTable.Get(588836);
                            // The last two variants use the replacement at key 1340099 instead of
                            // the one used by the first three.
                            lcClientFilterL = StringTable.Get(1340015) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340099)) + StringTable.Get(588836);
                            lcClientFilterEl = StringTable.Get(1340015) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340099)) + StringTable.Get(588836);
                        }
                    }
                    else if (tcStartclientcode != string.Empty && tcEndclientcode != string.Empty)
                    {
                        // With no client filter, a code range is used, but only when both bounds
                        // are non-empty. A single bound adds no restriction.
                        lcClientFilter = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340189) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterC = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340189) + tcEndclientcode + StringTable.Get(588836);
                        // The contract and the last two variants place the bounds around the
                        // fragment at key 1340236. The first two variants use the fragment at key
                        // 1340189.
                        lcContractClientFilter = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340236) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterL = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340236) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterEl = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340236) + tcEndclientcode + StringTable.Get(588836);
                    }
                }
                else if (tcClientfilter.Trim() != string.Empty)
                {
                    if (tcClientfilter.Contains(","))
                    {
                        lcClientFilter = StringTable.Get(1221355) + tcClientfilter + StringTable.Get(588836);
                        lcClientFilterC = StringTable.Get(1340285) + tcClientfilter + StringTable.Get(588836);
                        lcContractClientFilter = StringTable.Get(1221410) + tcClientfilter + StringTable.Get(588836);
                        lcClientFilterL = StringTable.Get(1340344) + tcClientfilter + StringTable.Get(588836);
                        lcClientFilterEl = StringTable.Get(1340403) + tcClientfilter + StringTable.Get(588836);
                    }
                    else
                    {
                        // The same replace-then-wrap pattern as for angle 3, but each variant has
                        // its own prefix and its own replacement text.
                        lcClientFilter = StringTable.Get(588748) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(588793)) + StringTable.Get(588836);
                        lcClientFilterC = StringTable.Get(657018) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(657067)) + StringTable.Get(588836);
                        lcContractClientFilter = StringTable.Get(588931) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(588978)) + StringTable.Get(588836);
                        lcClientFilterL = StringTable.Get(1340539) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340588)) + StringTable.Get(588836);
                        lcClientFilterEl = StringTable.Get(1340635) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1340684)) + StringTable.Get(588836);
                    }
                }
                else if (tcStartclientcode != string.Empty)
                {
                    // A start code alone does nothing: the range is built only when the end code
                    // is also non-empty. For example, start "A100" with end "A199" yields five
                    // range clauses.
                    if (tcEndclientcode != string.Empty)
                    {
                        lcClientFilter = StringTable.Get(1222762) + tcStartclientcode + StringTable.Get(1222813) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterC = StringTable.Get(1340731) + tcStartclientcode + StringTable.Get(1340786) + tcEndclientcode + StringTable.Get(588836);
                        lcContractClientFilter = StringTable.Get(1222862) + tcStartclientcode + StringTable.Get(1222915) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterL = StringTable.Get(1340839) + tcStartclientcode + StringTable.Get(1340894) + tcEndclientcode + StringTable.Get(588836);
                        lcClientFilterEl = StringTable.Get(1340949) + tcStartclientcode + StringTable.Get(1341004) + tcEndclientcode + StringTable.Get(588836);
                    }
                }

                // Branch-level restrictions that are appended later. Each stays empty unless the
                // branch id rules below fill it.
                string lcBranchCode = string.Empty;
                string lcTaxing = string.Empty;
                string lcStateCode = string.Empty;
                string lcSortOrder = string.Empty;
                string lcGstNo = string.Empty;
                string lcBranchGst = string.Empty;

                // Only branch ids whose first character is "8" are restricted, and the id "80351"
                // is excluded from this. Substring(0, 1) needs a non-empty gcBranchid.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "8")
                {
                    if (loLdcommon.gcBranchid != "80351")
                    {
                        // A sub-HO login restricts by its list of sub-branches. Other logins
                        // restrict by their single branch code, in the else part below.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i;
                            // Lists of up to 75 entries, or any list under an individual login,
                            // are written inline. Longer lists are replaced by sub-queries keyed
                            // on the firm number and user id.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                // Every list starts with the same opener at key 512. The loop
                                // below adds one wrapped entry per sub-branch, with its own prefix
                                // for each of the five restrictions.
                                lcBranchCode = StringTable.Get(512);
                                lcTaxing = StringTable.Get(512);
                                lcStateCode = StringTable.Get(512);
                                lcGstNo = StringTable.Get(512);
                                lcBranchGst = StringTable.Get(512);

                                // Each sub-branch code is added to all five lists at once, so the
                                // lists always hold the same entries in the same order.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcBranchCode += StringTable.Get(657391) + loLdcommon.gaSubbranchho[i] + StringTable.Get(556);
                                    lcTaxing += StringTable.Get(525) + loLdcommon.gaSubbranchho[i] + StringTable.Get(556);
                                    lcStateCode += StringTable.Get(561) + loLdcommon.gaSubbranchho[i] + StringTable.Get(556);
                                    lcGstNo += StringTable.Get(1341124) + loLdcommon.gaSubbranchho[i] + StringTable.Get(556);
                                    lcBranchGst += StringTable.Get(1341159) + loLdcommon.gaSubbranchho[i] + StringTable.Get(556);
                                    // Looks ahead one entry. A non-blank next entry adds the
                                    // separator at key 700. A blank next entry adds the terminator
                                    // at key 709 and ends the loop. For example, {"B1","B2",""}
                                    // gives B1, separator, B2, terminator.
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchCode += StringTable.Get(700);
                                            lcTaxing += StringTable.Get(700);
                                            lcStateCode += StringTable.Get(700);
                                            lcGstNo += StringTable.Get(700);
                                            lcBranchGst += StringTable.Get(700);
                                        }
                                        else
                                        {
                                            lcBranchCode += StringTable.Get(709);
                                            lcTaxing += StringTable.Get(709);
                                            lcStateCode += StringTable.Get(709);
                                            lcGstNo += StringTable.Get(709);
                                            lcBranchGst += StringTable.Get(709);
                                            // Stops at the first blank entry, so any codes after a
                                            // blank slot are not included.
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Sub-query form for long lists. Each restriction opens with its
                                // own fragment, inserts the firm number and gcUserid between fixed
                                // fragments, and closes with the fragment at key 1386.
                                lcBranchCode = StringTable.Get(1341194);
                                lcBranchCode += StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcBranchCode += StringTable.Get(1386);
                                lcTaxing = StringTable.Get(1080);
                                lcTaxing += StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcTaxing += StringTable.Get(1386);
                                lcStateCode = StringTable.Get(1471);
                                lcStateCode += StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcStateCode += StringTable.Get(1386);
                                lcGstNo = StringTable.Get(1341550);
                                lcGstNo += StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcGstNo += StringTable.Get(1386);
                                lcBranchGst = StringTable.Get(1341726);
                                lcBranchGst += StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcBranchGst += StringTable.Get(1386);
                            }

                            // Adds a second restriction when any of the seven hierarchy flags is
                            // 1. Its entries come from gaSubbranchcode rather than gaSubbranchho.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                // Uses the same opener as the branch lists. Entries are separated
                                // and terminated with the same keys 700 and 709, and the same
                                // blank-entry rule ends the list.
                                lcSortOrder += StringTable.Get(512);
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    // The flags are checked in a fixed priority: family,
                                    // sub-family, dealer, current dealer, team leader, introducer,
                                    // and otherwise relationship. Only the first set flag picks
                                    // the fragment, and it is the same for every entry.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(712) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(745) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(784) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(589252) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(931) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(974) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    else
                                    {
                                        lcSortOrder = lcSortOrder + StringTable.Get(1025) + loLdcommon.gaSubbranchcode[i] + StringTable.Get(556);
                                    }
                                    // Same look-ahead as the branch list: a blank next code
                                    // terminates the list and ends the loop.
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                        {
                                            lcSortOrder = lcSortOrder + StringTable.Get(700);
                                        }
                                        else
                                        {
                                            lcSortOrder = lcSortOrder + StringTable.Get(709);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Single-branch restriction built from gcBranchcode. Each of the five
                            // strings gets one clause with its own prefix, and lcSortOrder stays
                            // empty.
                            lcBranchCode = StringTable.Get(657630) + loLdcommon.gcBranchcode + StringTable.Get(556);
                            lcTaxing = lcTaxing + StringTable.Get(2033) + loLdcommon.gcBranchcode + StringTable.Get(556);
                            lcStateCode = lcStateCode + StringTable.Get(2072) + loLdcommon.gcBranchcode + StringTable.Get(556);
                            lcGstNo = lcGstNo + StringTable.Get(1341975) + loLdcommon.gcBranchcode + StringTable.Get(556);
                            lcBranchGst = lcBranchGst + StringTable.Get(1342022) + loLdcommon.gcBranchcode + StringTable.Get(556);
                        }
                    }
                }

                // The main query starts from a new table and an empty buffer, so no pre-check text
                // carries over.
                loDatachk = new DataTable();
                lcSqlStatement = string.Empty;
                // The opener at key 1686211 is shared by all four query forms chosen below.
                lcSqlStatement += StringTable.Get(1686211);
                // The forms are tried in a fixed order: bounced contracts, then failures only,
                // then year-end, then the normal settlement-based query. The first flag that
                // matches decides, and the others are ignored.
                if (tnPrintbouncedcontract == 1)
                {
                    string lcDigital = string.Empty;
                    // Extra digital-client restriction built from the client filter, with the text
                    // at key 488719 replaced by the one at key 1225840. It stays empty for a null
                    // or empty filter.
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcDigital = StringTable.Get(1225765) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1225840)) + StringTable.Get(588836);
                    }
                    lcSqlStatement += StringTable.Get(1686252);
                    lcSqlStatement += StringTable.Get(1686313);
                    lcSqlStatement += StringTable.Get(1686440);
                    // The firm number and the transaction date restrict this part. The date uses
                    // the same format string as every other date in the method.
                    lcSqlStatement += StringTable.Get(1686531) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(1686624);
                    lcSqlStatement += StringTable.Get(1686733) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1686852);
                    lcSqlStatement += StringTable.Get(1686947);
                    lcSqlStatement += StringTable.Get(1687042);
                    lcSqlStatement += StringTable.Get(1687149);
                    lcSqlStatement += StringTable.Get(1687256);
                    lcSqlStatement += StringTable.Get(1687363);
                    lcSqlStatement += StringTable.Get(1687470);
                    lcSqlStatement += StringTable.Get(1687577);
                    lcSqlStatement += StringTable.Get(1687686);
                    lcSqlStatement += StringTable.Get(1687795);
                    // tcDigitalfilter and lcDigital are appended as raw SQL, each preceded by the
                    // fragment at key 5273.
                    lcSqlStatement += StringTable.Get(5273) + tcDigitalfilter + StringTable.Get(5273) + lcDigital;
                    lcSqlStatement += StringTable.Get(1687900);
                    lcSqlStatement += StringTable.Get(1687919);
                    lcSqlStatement += StringTable.Get(1687940);
                    // The second part repeats the firm and transaction-date restrictions. The
                    // digital filter follows the fragment at key 1688067, and the part is closed
                    // at key 283079.
                    lcSqlStatement += StringTable.Get(1686440);
                    lcSqlStatement += StringTable.Get(1686531) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(1686624);
                    lcSqlStatement += StringTable.Get(1686733) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1688067) + tcDigitalfilter + StringTable.Get(5273) + lcDigital;
                    lcSqlStatement += StringTable.Get(283079);
                }
                else if (tnOnlyfailures == 1)
                {
                    string lcDigital = string.Empty;
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcDigital = StringTable.Get(1225765) + tcClientfilter.Replace(StringTable.Get(488719), StringTable.Get(1225840)) + StringTable.Get(588836);
                    }
                    // Failures-only form. A single part is restricted by firm, transaction date,
                    // tcDigitalfilter and lcDigital, and is closed by the fragment at key 709960.
                    lcSqlStatement += StringTable.Get(1688154);
                    lcSqlStatement += StringTable.Get(1688217);
                    lcSqlStatement += StringTable.Get(1688347);
                    lcSqlStatement += StringTable.Get(1688440) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(1688535) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(259489) + tcDigitalfilter;
                    lcSqlStatement += StringTable.Get(1688656) + lcDigital + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(709960);
                }
                else if (tlYearendcontract)
                {
                    // Year-end form. Each part is restricted by the start and end dates instead of
                    // by the cash, FO and bill settlement filters, which this form does not use.
                    lcSqlStatement += StringTable.Get(1688828);
                    lcSqlStatement += StringTable.Get(1688909);
                    lcSqlStatement += StringTable.Get(1688994);
                    // Extra fragments are added when angle 3 is selected or a start client name is
                    // given. This applies to all four parts below, with separate fragments for the
                    // first two and the last two parts.
                    if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1689110);
                        lcSqlStatement += StringTable.Get(1689209);
                    }
                    lcSqlStatement += StringTable.Get(1689300);
                    lcSqlStatement += StringTable.Get(1689369);
                    lcSqlStatement += StringTable.Get(1689474);
                    lcSqlStatement += StringTable.Get(1689571);
                    lcSqlStatement += StringTable.Get(1689666);
                    lcSqlStatement += StringTable.Get(1224300) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    // The main client filter sits between fragments at key 5273, so an empty
                    // filter leaves only those fragments in place.
                    lcSqlStatement += StringTable.Get(5273) + lcClientFilter + StringTable.Get(5273) + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1689755) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1689820) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    // The client-name range is added only when both names are non-empty. The names
                    // had their quotes doubled at the start of the method.
                    if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                    {
                        lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                    }
                    lcSqlStatement += StringTable.Get(1689885);
                    lcSqlStatement += StringTable.Get(1689964);
                    lcSqlStatement += StringTable.Get(1690047);
                    // The branch tax restriction built earlier, which may be empty, is appended
                    // after this fragment.
                    lcSqlStatement += StringTable.Get(1690112) + lcTaxing;
                    lcSqlStatement += StringTable.Get(1690185);
                    lcSqlStatement += StringTable.Get(1690208);
                    lcSqlStatement += StringTable.Get(1690323);
                    lcSqlStatement += StringTable.Get(1690412);
                    lcSqlStatement += StringTable.Get(1690469);
                    lcSqlStatement += StringTable.Get(1690576);
                    lcSqlStatement += StringTable.Get(1690706);
                    if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1690844);
                        lcSqlStatement += StringTable.Get(1690947);
                    }
                    lcSqlStatement += StringTable.Get(1689300);
                    lcSqlStatement += StringTable.Get(1691042);
                    lcSqlStatement += StringTable.Get(1691151);
                    lcSqlStatement += StringTable.Get(1691252);
                    lcSqlStatement += StringTable.Get(1691351);
                    // Second part, restricted by the firm number and the C client filter and then
                    // by the same date range and name range as the first part.
                    lcSqlStatement += StringTable.Get(585883) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(5273) + lcClientFilterC + StringTable.Get(5273) + StringTable.Get(5273);
                    if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                    {
                        lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                    }
                    lcSqlStatement += StringTable.Get(1689755) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1689820) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1691444);
                    lcSqlStatement += StringTable.Get(1691527);
                    lcSqlStatement += StringTable.Get(1691614);
                    lcSqlStatement += StringTable.Get(2198518);
                    // Angle selections 53 and 4 add an extra fragment here. Those two selections
                    // also skip the third and fourth parts further down.
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlStatement += StringTable.Get(1691703);
                    }
                    lcSqlStatement += StringTable.Get(1691768);
                    lcSqlStatement += StringTable.Get(1691891);
                    // The state-code restriction built earlier, which may be empty, closes the
                    // second part.
                    lcSqlStatement += StringTable.Get(1692055) + lcStateCode;
                    // The third and fourth parts are added only when the angle is neither 53 nor
                    // 4.
                    if (tnAngleselection != 53 && tnAngleselection != 4)
                    {
                        lcSqlStatement += StringTable.Get(1692164);
                        lcSqlStatement += StringTable.Get(1692181);
                        lcSqlStatement += StringTable.Get(1692218);
                        lcSqlStatement += StringTable.Get(1692301);
                        lcSqlStatement += StringTable.Get(1263635);
                        lcSqlStatement += StringTable.Get(1692352);
                        lcSqlStatement += StringTable.Get(1692461);
                        if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                        {
                            lcSqlStatement += StringTable.Get(1692562);
                            lcSqlStatement += StringTable.Get(1692623);
                            lcSqlStatement += StringTable.Get(1692720);
                        }
                        lcSqlStatement += StringTable.Get(1689300);
                        lcSqlStatement += StringTable.Get(1692809);
                        lcSqlStatement += StringTable.Get(1692918);
                        lcSqlStatement += StringTable.Get(1693019);
                        lcSqlStatement += StringTable.Get(1693118);
                        // Third part, restricted by the firm number, the L client filter, the date
                        // range and the optional name range.
                        lcSqlStatement += StringTable.Get(1693211) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        lcSqlStatement += StringTable.Get(5273) + lcClientFilterL + StringTable.Get(5273);
                        lcSqlStatement += StringTable.Get(1689755) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        lcSqlStatement += StringTable.Get(1689820) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                        {
                            lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                        }
                        lcSqlStatement += StringTable.Get(1693270);
                        // The branch GST-number restriction built earlier is appended here and may
                        // be empty.
                        lcSqlStatement += StringTable.Get(1693359) + lcGstNo;
                        lcSqlStatement += StringTable.Get(1693434);
                        lcSqlStatement += StringTable.Get(1693541);
                        lcSqlStatement += StringTable.Get(1693560);
                        lcSqlStatement += StringTable.Get(1693599);
                        lcSqlStatement += StringTable.Get(1693684);
                        lcSqlStatement += StringTable.Get(1693737);
                        lcSqlStatement += StringTable.Get(1693816);
                        lcSqlStatement += StringTable.Get(1693925);
                        if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                        {
                            lcSqlStatement += StringTable.Get(1692562);
                            lcSqlStatement += StringTable.Get(1694026);
                            lcSqlStatement += StringTable.Get(1694123);
                        }
                        lcSqlStatement += StringTable.Get(1689300);
                        lcSqlStatement += StringTable.Get(1694212);
                        lcSqlStatement += StringTable.Get(1694321);
                        lcSqlStatement += StringTable.Get(1694422);
                        lcSqlStatement += StringTable.Get(1694521);
                        // Fourth part, restricted by the firm number, the El client filter, the
                        // optional name range and the date range.
                        lcSqlStatement += StringTable.Get(1345792) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        lcSqlStatement += StringTable.Get(5273) + lcClientFilterEl + StringTable.Get(5273);
                        if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                        {
                            lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                        }
                        lcSqlStatement += StringTable.Get(1689755) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        lcSqlStatement += StringTable.Get(1689820) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                        lcSqlStatement += StringTable.Get(1694614);
                        // The branch-level restriction at key 1694697 is appended from lcBranchGst
                        // and may be empty.
                        lcSqlStatement += StringTable.Get(1694697) + lcBranchGst;
                        lcSqlStatement += StringTable.Get(1345367);
                    }
                    // The closing fragment is shared with the normal form, so both forms end the
                    // same way whichever parts were included.
                    lcSqlStatement += StringTable.Get(1039010);
                }
                else
                {
                    // Normal form. It has the same four-part layout as the year-end form, but uses
                    // the settlement filters in place of the date range.
                    lcSqlStatement += StringTable.Get(1688828);
                    lcSqlStatement += StringTable.Get(1688909);
                    lcSqlStatement += StringTable.Get(1688994);
                    if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1689110);
                        lcSqlStatement += StringTable.Get(1689209);
                    }
                    lcSqlStatement += StringTable.Get(1224300) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    // The cash settlement filter and the main client filter go into the first part
                    // as raw SQL, each preceded by the fragment at key 5273.
                    lcSqlStatement += StringTable.Get(5273) + tcCashsettlementfilter + StringTable.Get(5273) + lcClientFilter + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1689885);
                    lcSqlStatement += StringTable.Get(1689964);
                    lcSqlStatement += StringTable.Get(1690047);
                    lcSqlStatement += StringTable.Get(1690112) + lcTaxing;
                    // Here the name range follows the tax restriction, whereas in the year-end
                    // form it follows the dates.
                    if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                    {
                        lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                    }
                    lcSqlStatement += StringTable.Get(1690185);
                    lcSqlStatement += StringTable.Get(1690208);
                    lcSqlStatement += StringTable.Get(1690323);
                    lcSqlStatement += StringTable.Get(1690412);
                    lcSqlStatement += StringTable.Get(1690469);
                    lcSqlStatement += StringTable.Get(1690576);
                    lcSqlStatement += StringTable.Get(1690706);
                    if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1690844);
                        lcSqlStatement += StringTable.Get(1690947);
                    }
                    lcSqlStatement += StringTable.Get(585883) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    // The FO settlement filter and the C client filter restrict the second part in
                    // the same way.
                    lcSqlStatement += StringTable.Get(5273) + tcFosettlementfilter + StringTable.Get(5273) + lcClientFilterC + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1691444);
                    lcSqlStatement += StringTable.Get(1691527);
                    lcSqlStatement += StringTable.Get(1691614);
                    lcSqlStatement += StringTable.Get(2198518);
                    if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                    {
                        lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                    }
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlStatement += StringTable.Get(1691703);
                    }
                    lcSqlStatement += StringTable.Get(1691768);
                    lcSqlStatement += StringTable.Get(1691891);
                    lcSqlStatement += StringTable.Get(1692055) + lcStateCode;
                    if (tnAngleselection != 53 && tnAngleselection != 4)
                    {
                        lcSqlStatement += StringTable.Get(1692164);
                        lcSqlStatement += StringTable.Get(1692181);
                        lcSqlStatement += StringTable.Get(1692218);
                        lcSqlStatement += StringTable.Get(1692301);
                        lcSqlStatement += StringTable.Get(1263635);
                        lcSqlStatement += StringTable.Get(1692352);
                        lcSqlStatement += StringTable.Get(1692461);
                        if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                        {
                            lcSqlStatement += StringTable.Get(1692562);
                            lcSqlStatement += StringTable.Get(1692623);
                            lcSqlStatement += StringTable.Get(1692720);
                        }
                        lcSqlStatement += StringTable.Get(1693211) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        // The third part is restricted by tcFodbillfilter and the L client filter.
                        // tcFodbillfilter is not checked for emptiness at the start of the method.
                        lcSqlStatement += StringTable.Get(5273) + tcFodbillfilter + StringTable.Get(5273) + lcClientFilterL + StringTable.Get(5273);
                        if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                        {
                            lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                        }
                        lcSqlStatement += StringTable.Get(1693270);
                        lcSqlStatement += StringTable.Get(1693359) + lcGstNo;
                        lcSqlStatement += StringTable.Get(1693434);
                        lcSqlStatement += StringTable.Get(1693541);
                        lcSqlStatement += StringTable.Get(1693560);
                        lcSqlStatement += StringTable.Get(1693599);
                        lcSqlStatement += StringTable.Get(1693684);
                        lcSqlStatement += StringTable.Get(1693737);
                        lcSqlStatement += StringTable.Get(1693816);
                        lcSqlStatement += StringTable.Get(1693925);
                        if (tnAngleselection == 3 || !string.IsNullOrEmpty(tcStartclientname))
                        {
                            lcSqlStatement += StringTable.Get(1692562);
                            lcSqlStatement += StringTable.Get(1694026);
                            lcSqlStatement += StringTable.Get(1694123);
                        }
                        lcSqlStatement += StringTable.Get(1345792) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        // The fourth part is restricted by tcFocbillfilter and the El client
                        // filter, followed by the branch restriction and the optional name range.
                        lcSqlStatement += StringTable.Get(5273) + tcFocbillfilter + StringTable.Get(5273) + lcClientFilterEl + StringTable.Get(5273);
                        lcSqlStatement += StringTable.Get(1694614);
                        lcSqlStatement += StringTable.Get(1694697) + lcBranchGst;
                        if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                        {
                            lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                        }
                        lcSqlStatement += StringTable.Get(1345367);
                    }
                    lcSqlStatement += StringTable.Get(1039010);
                }

                // Any non-zero segment appends a further block built around tnSegment, after
                // whichever of the four forms was chosen.
                if (tnSegment != 0)
                {
                    lcSqlStatement += StringTable.Get(1694766);
                    lcSqlStatement += StringTable.Get(1694805);
                    lcSqlStatement += StringTable.Get(1694977);
                    lcSqlStatement += StringTable.Get(1695117);
                    lcSqlStatement += StringTable.Get(1695222);
                    lcSqlStatement += StringTable.Get(1695394);
                    lcSqlStatement += StringTable.Get(1695570);
                    lcSqlStatement += StringTable.Get(2198704);
                    lcSqlStatement += StringTable.Get(1695847) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(1695948);
                    lcSqlStatement += StringTable.Get(1696055);
                    lcSqlStatement += StringTable.Get(1039010);
                    lcSqlStatement += StringTable.Get(1696156);
                    lcSqlStatement += StringTable.Get(1696193);
                    lcSqlStatement += StringTable.Get(1690323);
                    lcSqlStatement += StringTable.Get(1690412);
                    lcSqlStatement += StringTable.Get(1690469);
                    lcSqlStatement += StringTable.Get(1690576);
                    lcSqlStatement += StringTable.Get(1690706);
                    // In this block only angle 3 adds the extra fragments. A client-name range
                    // does not add them here, unlike in the forms above.
                    if (tnAngleselection == 3)
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1690844);
                        lcSqlStatement += StringTable.Get(1690947);
                    }
                    lcSqlStatement += StringTable.Get(585883) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    // The FO settlement filter and the C client filter are reused here, even in
                    // year-end mode.
                    lcSqlStatement += StringTable.Get(5273) + tcFosettlementfilter + StringTable.Get(5273) + lcClientFilterC + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1691444);
                    lcSqlStatement += StringTable.Get(1691527);
                    lcSqlStatement += StringTable.Get(1691614);
                    // The segment number is inserted three times as plain digits. For example,
                    // tnSegment 2 inserts "2" at all three places.
                    lcSqlStatement += StringTable.Get(1696310) + tnSegment.ToString() + StringTable.Get(1696341) + tnSegment.ToString() + StringTable.Get(1696354) + tnSegment.ToString() + StringTable.Get(1027034);
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlStatement += StringTable.Get(1691703);
                    }
                    lcSqlStatement += StringTable.Get(1691768);
                    lcSqlStatement += StringTable.Get(1691891);
                    lcSqlStatement += StringTable.Get(1692055) + lcStateCode;
                    lcSqlStatement += StringTable.Get(283079);
                    lcSqlStatement += StringTable.Get(1696367);
                    lcSqlStatement += StringTable.Get(1696420);
                    lcSqlStatement += StringTable.Get(1690323);
                    lcSqlStatement += StringTable.Get(1690412);
                    lcSqlStatement += StringTable.Get(1690469);
                    lcSqlStatement += StringTable.Get(1690576);
                    lcSqlStatement += StringTable.Get(1690706);
                    lcSqlStatement += StringTable.Get(219014);
                    lcSqlStatement += StringTable.Get(1696539);
                    lcSqlStatement += StringTable.Get(1696654);
                    if (tnAngleselection == 3)
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1690844);
                        lcSqlStatement += StringTable.Get(1690947);
                    }
                    lcSqlStatement += StringTable.Get(585883) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(5273) + tcFosettlementfilter + StringTable.Get(5273) + lcClientFilterC + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1691444);
                    lcSqlStatement += StringTable.Get(1691527);
                    lcSqlStatement += StringTable.Get(1691614);
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlStatement += StringTable.Get(1691703);
                    }
                    lcSqlStatement += StringTable.Get(1691768);
                    lcSqlStatement += StringTable.Get(1691891);
                    lcSqlStatement += StringTable.Get(1692055) + lcStateCode;
                    // When gnSpecialnavigation is 1 and the segment is 3, an alternative fragment
                    // is used here. In every other case the fragment at key 1696883 is used.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSqlStatement += StringTable.Get(1696753);
                    }
                    else
                    {
                        lcSqlStatement += StringTable.Get(1696883);
                    }
                    lcSqlStatement += StringTable.Get(1342144);
                    lcSqlStatement += StringTable.Get(1696912);
                    lcSqlStatement += StringTable.Get(1688909);
                    lcSqlStatement += StringTable.Get(1688994);
                    if (tnAngleselection == 3)
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1689110);
                        lcSqlStatement += StringTable.Get(1689209);
                    }
                    lcSqlStatement += StringTable.Get(1224300) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(5273) + tcCashsettlementfilter + StringTable.Get(5273) + lcClientFilter + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1689885);
                    lcSqlStatement += StringTable.Get(1689964);
                    lcSqlStatement += StringTable.Get(1690047);
                    lcSqlStatement += StringTable.Get(1690112) + lcTaxing;
                    // With gnSpecialnavigation set and any segment other than 3, the fragment at
                    // key 1696883 is added here. Segment 3 gets its alternative at the matching
                    // later point instead.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        lcSqlStatement += StringTable.Get(1696883);
                    }
                    lcSqlStatement += StringTable.Get(689164);
                    lcSqlStatement += StringTable.Get(1696991);
                    lcSqlStatement += StringTable.Get(1697012);
                    lcSqlStatement += StringTable.Get(1690323);
                    lcSqlStatement += StringTable.Get(1690412);
                    lcSqlStatement += StringTable.Get(1690469);
                    lcSqlStatement += StringTable.Get(1690576);
                    lcSqlStatement += StringTable.Get(1690706);
                    lcSqlStatement += StringTable.Get(219014);
                    lcSqlStatement += StringTable.Get(1696539);
                    lcSqlStatement += StringTable.Get(1696654);
                    if (tnAngleselection == 3)
                    {
                        lcSqlStatement += StringTable.Get(1689043);
                        lcSqlStatement += StringTable.Get(1690844);
                        lcSqlStatement += StringTable.Get(1690947);
                    }
                    lcSqlStatement += StringTable.Get(585883) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(5273) + tcFosettlementfilter + StringTable.Get(5273) + lcClientFilterC + StringTable.Get(5273);
                    lcSqlStatement += StringTable.Get(1691444);
                    lcSqlStatement += StringTable.Get(1691527);
                    lcSqlStatement += StringTable.Get(1691614);
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlStatement += StringTable.Get(1691703);
                    }
                    lcSqlStatement += StringTable.Get(1691768);
                    lcSqlStatement += StringTable.Get(1691891);
                    lcSqlStatement += StringTable.Get(1692055) + lcStateCode;
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSqlStatement += StringTable.Get(1697129);
                    }
                    else
                    {
                        lcSqlStatement += StringTable.Get(1696883);
                    }
                    lcSqlStatement += StringTable.Get(567447);
                    lcSqlStatement += StringTable.Get(1697250);
                    lcSqlStatement += StringTable.Get(1697295);
                    lcSqlStatement += StringTable.Get(885916);
                    lcSqlStatement += StringTable.Get(1697475);
                    lcSqlStatement += StringTable.Get(1697697);
                    lcSqlStatement += StringTable.Get(1698003);
                    lcSqlStatement += StringTable.Get(1697475);
                    lcSqlStatement += StringTable.Get(1698082);
                    lcSqlStatement += StringTable.Get(1698396);
                    lcSqlStatement += StringTable.Get(1698473);
                    // Second place where the segment number is inserted three times, with
                    // different surrounding fragments than the first.
                    lcSqlStatement += StringTable.Get(1698695) + tnSegment.ToString() + StringTable.Get(1699011) + tnSegment.ToString() + StringTable.Get(1699028) + tnSegment.ToString() + StringTable.Get(1699045);
                    lcSqlStatement += StringTable.Get(1699064);
                    lcSqlStatement += StringTable.Get(1699157);
                    lcSqlStatement += StringTable.Get(1699395);
                    lcSqlStatement += StringTable.Get(1699569);
                    lcSqlStatement += StringTable.Get(1699654);
                    lcSqlStatement += StringTable.Get(1699932);
                    lcSqlStatement += StringTable.Get(1700019);
                    lcSqlStatement += StringTable.Get(1700100);
                    lcSqlStatement += StringTable.Get(1700221);
                    lcSqlStatement += StringTable.Get(1700330);
                    lcSqlStatement += StringTable.Get(1700496);
                    lcSqlStatement += StringTable.Get(1700646);
                    lcSqlStatement += StringTable.Get(1700753);
                    lcSqlStatement += StringTable.Get(1700925);
                    lcSqlStatement += StringTable.Get(1701030);
                    lcSqlStatement += StringTable.Get(1701200);
                    lcSqlStatement += StringTable.Get(2198876);
                    lcSqlStatement += StringTable.Get(1701483);
                    lcSqlStatement += StringTable.Get(1701645);
                    lcSqlStatement += StringTable.Get(1701831) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    lcSqlStatement += StringTable.Get(1701944);
                    // The same special-navigation rule for segments other than 3 adds this
                    // fragment. With segment 3, or without special navigation, it is left out.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        lcSqlStatement += StringTable.Get(1702185);
                    }
                    lcSqlStatement += StringTable.Get(1702053);
                    lcSqlStatement += StringTable.Get(1702489);
                    lcSqlStatement += StringTable.Get(1702651);
                    lcSqlStatement += StringTable.Get(1702702);
                    lcSqlStatement += StringTable.Get(1702827);
                    lcSqlStatement += StringTable.Get(1702876);
                    lcSqlStatement += StringTable.Get(160700);
                    lcSqlStatement += StringTable.Get(1703018);
                    lcSqlStatement += StringTable.Get(160810);
                    lcSqlStatement += StringTable.Get(1703174);
                    lcSqlStatement += StringTable.Get(1703326);
                    lcSqlStatement += StringTable.Get(1703383);
                    lcSqlStatement += StringTable.Get(1703523);
                    lcSqlStatement += StringTable.Get(1703582);
                    lcSqlStatement += StringTable.Get(1703720);
                    lcSqlStatement += StringTable.Get(1703777);
                    lcSqlStatement += StringTable.Get(1703856);
                    lcSqlStatement += StringTable.Get(1098902);
                    lcSqlStatement += StringTable.Get(1703917);
                    // Appends a run of nearly identical blocks, one per sub-part of the segment.
                    // Each block ends in its own distinct fragment. A segment value not listed
                    // here appends nothing before the closing fragment.
                    switch (tnSegment)
                    {
                        // Segment 1: a single block ending in the fragment at key 1705038.
                        case 1:
                            lcSqlStatement += StringTable.Get(1704016);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705038);
                            break;
                        // Segment 5: a single block, the same as segment 1 except for its closing
                        // fragment at key 1705099.
                        case 5:
                            lcSqlStatement += StringTable.Get(1704016);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705099);
                            break;
                        // Segment 4: three blocks. Each block after the first starts with the
                        // fragment at key 1705229 in place of the first block's opener at key
                        // 1704016.
                        case 4:
                            lcSqlStatement += StringTable.Get(1704016);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705162);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705286);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705351);
                            break;
                        // Segment 2: six blocks joined in the same way, with closing fragments at
                        // keys 1705414 to 1705743.
                        case 2:
                            lcSqlStatement += StringTable.Get(1704016);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705414);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705481);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705546);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705611);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705676);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705743);
                            break;
                        // Segment 3: twelve blocks joined in the same way, with closing fragments
                        // at keys 1705806 to 1706551.
                        case 3:
                            lcSqlStatement += StringTable.Get(1704016);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705806);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705873);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1705940);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706009);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706074);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706143);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706212);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706281);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706350);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706417);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706484);
                            lcSqlStatement += StringTable.Get(1705229);
                            lcSqlStatement += StringTable.Get(1704073);
                            lcSqlStatement += StringTable.Get(6127);
                            lcSqlStatement += StringTable.Get(1704223);
                            lcSqlStatement += StringTable.Get(6253);
                            lcSqlStatement += StringTable.Get(1704387);
                            lcSqlStatement += StringTable.Get(1704547);
                            lcSqlStatement += StringTable.Get(1704612);
                            lcSqlStatement += StringTable.Get(1704760);
                            lcSqlStatement += StringTable.Get(1704827);
                            lcSqlStatement += StringTable.Get(1704973);
                            lcSqlStatement += StringTable.Get(1706551);
                            break;
                    }
                    // Closes the segment block for every non-zero segment, including values the
                    // switch does not handle.
                    lcSqlStatement += StringTable.Get(709960);
                }

                // Contract-level part, appended for every form. It filters the rows gathered above
                // by contract data.
                lcSqlStatement += StringTable.Get(1706614);
                lcSqlStatement += StringTable.Get(1706655);
                lcSqlStatement += StringTable.Get(1706734);
                lcSqlStatement += StringTable.Get(1706815);
                // Year-end mode adds five more fragments before the contract restrictions.
                if (tlYearendcontract)
                {
                    lcSqlStatement += StringTable.Get(1707109);
                    lcSqlStatement += StringTable.Get(1707180);
                    lcSqlStatement += StringTable.Get(1707289);
                    lcSqlStatement += StringTable.Get(1707390);
                    lcSqlStatement += StringTable.Get(1707489);
                }
                // The contract filter is appended as raw SQL directly after the firm restriction.
                lcSqlStatement += StringTable.Get(1707582) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcContractFilter;
                // Contract numbers are doubles converted with ToString. For example, 1 and 250
                // become "1" and "250", while a fractional value would keep its decimals.
                lcSqlStatement += StringTable.Get(1707657) + tnStartcontractno.ToString() + StringTable.Get(5273);
                lcSqlStatement += StringTable.Get(1707728) + tnEndcontractno.ToString() + StringTable.Get(5273);
                if (tlYearendcontract)
                {
                    // Year-end mode also limits the contracts to the start and end dates, using
                    // the shared date format.
                    lcSqlStatement += StringTable.Get(1707799) + tdStartdate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                    lcSqlStatement += StringTable.Get(1707874) + tdEnddate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                }
                // tnEntirecontract is inserted as its digits, so values other than 0 and 1 reach
                // the SQL unchanged.
                lcSqlStatement += StringTable.Get(1707949) + tnEntirecontract.ToString() + StringTable.Get(5273);
                lcSqlStatement += StringTable.Get(283079);
                lcSqlStatement += StringTable.Get(1707986);
                lcSqlStatement += StringTable.Get(1688828);
                lcSqlStatement += StringTable.Get(1708039);
                lcSqlStatement += StringTable.Get(1708142);
                lcSqlStatement += StringTable.Get(1708227);
                lcSqlStatement += StringTable.Get(1708318);
                lcSqlStatement += StringTable.Get(1708450) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                // The exchange filter's text at key 488719 is replaced with the text at key
                // 1347313 before it is wrapped. Replace is called on tcExchangefilter directly, so
                // it must not be null.
                lcSqlStatement += StringTable.Get(1708541) + tcExchangefilter.Replace(StringTable.Get(488719), StringTable.Get(1347313)) + StringTable.Get(588836);
                // The main client filter is reused here after one fragment inside it is swapped
                // for another. It stays empty when no client restriction was built.
                lcSqlStatement += StringTable.Get(2043908) + lcClientFilter.Replace(StringTable.Get(966552), StringTable.Get(2044990));
                lcSqlStatement += StringTable.Get(689164);
                lcSqlStatement += StringTable.Get(1228890);
                lcSqlStatement += StringTable.Get(1228969);
                lcSqlStatement += StringTable.Get(1016408);
                lcSqlStatement += StringTable.Get(1016481);
                lcSqlStatement += StringTable.Get(1229058);
                lcSqlStatement += StringTable.Get(1229131);
                lcSqlStatement += StringTable.Get(1229196);
                lcSqlStatement += StringTable.Get(1229265);
                lcSqlStatement += StringTable.Get(1016924);
                lcSqlStatement += StringTable.Get(1235573);
                lcSqlStatement += StringTable.Get(1235757);
                lcSqlStatement += StringTable.Get(1708620);
                lcSqlStatement += StringTable.Get(1708717);
                lcSqlStatement += StringTable.Get(479627);
                lcSqlStatement += StringTable.Get(1708756);
                lcSqlStatement += StringTable.Get(1708855);
                lcSqlStatement += StringTable.Get(1708946);
                lcSqlStatement += StringTable.Get(1709023);
                lcSqlStatement += StringTable.Get(1709124);
                lcSqlStatement += StringTable.Get(1709245);
                // Extra join fragments are needed when the QR-only flag, the exclude-GST flag or a
                // delivery status is given. Each of these is used in the restrictions below.
                if (tnOnlyQrcodeclients == 1 || tnExcludeGstclients == 1 || !string.IsNullOrEmpty(tcDeliverystatus))
                {
                    lcSqlStatement += StringTable.Get(1709368);
                    lcSqlStatement += StringTable.Get(1709485);
                    lcSqlStatement += StringTable.Get(1709612);
                }
                // An entire-contract value of 0 adds two more fragments.
                if (tnEntirecontract == 0)
                {
                    lcSqlStatement += StringTable.Get(1709731);
                    lcSqlStatement += StringTable.Get(1709820);
                }
                // Angle 3 adds three fragments. Angle 3 also changes the ordering chosen at the
                // end.
                if (tnAngleselection == 3)
                {
                    lcSqlStatement += StringTable.Get(1709923);
                    lcSqlStatement += StringTable.Get(1709976);
                    lcSqlStatement += StringTable.Get(1710063);
                }
                // A non-zero segment adds two fragments, linking this part to the segment block
                // above.
                if (tnSegment != 0)
                {
                    lcSqlStatement += StringTable.Get(1710138);
                    lcSqlStatement += StringTable.Get(1710231);
                }
                // The firm number is followed by the branch restriction and the hierarchy
                // restriction. Both are empty unless the branch-id rules above filled them.
                lcSqlStatement += StringTable.Get(1237947) + loLdcommon.gcFirmnumber + StringTable.Get(556) + lcBranchCode + lcSortOrder;
                // The contract client filter, empty when no client restriction was built, follows
                // the fragment at key 2199044.
                lcSqlStatement += StringTable.Get(2199044) + lcContractClientFilter;
                if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                {
                    lcSqlStatement += StringTable.Get(1710336) + tcStartclientname + StringTable.Get(1710385) + tcEndclientname + StringTable.Get(556);
                }
                // QR-only takes precedence. When tnOnlyQrcodeclients is 1, the exclude-GST flag is
                // ignored.
                if (tnOnlyQrcodeclients == 1)
                {
                    lcSqlStatement += StringTable.Get(1710434);
                }
                else if (tnExcludeGstclients == 1)
                {
                    lcSqlStatement += StringTable.Get(1710541);
                }
                // A value of 1 for tnPrintatHo adds one more restriction.
                if (tnPrintatHo == 1)
                {
                    lcSqlStatement += StringTable.Get(1347575);
                }
                // The delivery status, with its quotes doubled at the start, is wrapped between
                // two fixed fragments.
                if (!string.IsNullOrEmpty(tcDeliverystatus))
                {
                    lcSqlStatement += StringTable.Get(1347806) + tcDeliverystatus + StringTable.Get(556);
                }
                // Ignoring institutions applies only to angles 1 and 53. For any other angle,
                // tnIgnoreinstitution has no effect.
                if (tnAngleselection == 1 && tnIgnoreinstitution == 1 || tnAngleselection == 53 && tnIgnoreinstitution == 1)
                {
                    lcSqlStatement += StringTable.Get(1347992);
                    lcSqlStatement += StringTable.Get(1348162);
                }
                // Values 1 and 2 each add their own restriction. Any other value adds nothing.
                if (tnIgnoreeconfirm == 1)
                {
                    lcSqlStatement += StringTable.Get(1348225);
                }
                else if (tnIgnoreeconfirm == 2)
                {
                    lcSqlStatement += StringTable.Get(1348294);
                }
                // Ordering: sort order 1 uses the fragment at key 1239952, and 2 or any other
                // value uses the one at key 1239999. Angle 3 puts an extra fragment between the
                // opener and that key.
                if (tnAngleselection == 3)
                {
                    if (tnSortorder == 1)
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1348458);
                        lcSqlStatement += StringTable.Get(1239952);
                    }
                    else if (tnSortorder == 2)
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1348503);
                        lcSqlStatement += StringTable.Get(1239999);
                    }
                    else
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1348503);
                        lcSqlStatement += StringTable.Get(1239999);
                    }
                }
                else
                {
                    // Same choice without the angle-3 fragment. Sort orders other than 1 and 2
                    // fall back to the same ordering as 2.
                    if (tnSortorder == 1)
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1239952);
                    }
                    else if (tnSortorder == 2)
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1239999);
                    }
                    else
                    {
                        lcSqlStatement += StringTable.Get(1020939);
                        lcSqlStatement += StringTable.Get(1239999);
                    }
                }

                // This adapter replaces the pre-check one on loLdcommon and is disposed in the
                // finally block.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatachk);
                // An empty result is treated as a failure: the message asks the user to check the
                // client code and period, and the method returns null.
                if (loDatachk.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Contract Notes Not Found, Please Check The Client.Code In The Entered Period.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDatachk?.Dispose();
                    loDatachk = null;
                    dataTable?.Dispose();
                    dataTable = null;
                    return null;
                }
                else
                {
                    // A table filled by an adapter holds its rows in memory, so the returned table
                    // can still be read after the finally block disposes the connection.
                    return loDatachk;
                }
            }
            catch (Exception ex)
            {
                // Holds a part of the stack trace that is added to the message. It stays empty
                // unless the pattern below is found at an index greater than 0.
                string lcStackTrace = string.Empty;
                // Both the match test and the index test use the same pattern at key 222382, so a
                // match at position 0 leaves lcStackTrace empty.
                if (Regex.IsMatch(ex.StackTrace, StringTable.Get(222382)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.Get(222382)).Index > 0)
                    {
                        // The kept text starts six characters after the first occurrence of the
                        // second pattern at key 222393 and runs to the end of the trace.
                        lcStackTrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.Get(222393), 0) + 6));
                    }
                }
                // The text after the "SqlStatement :" label is the trimmed stack trace. The SQL
                // text itself goes to the error log in the next call.
                loLdcommon.gcErrormessage = "Error :" + ex.Message + Environment.NewLine + "Function: " + MethodBase.GetCurrentMethod().Name + "\r\nSqlStatement : " + lcStackTrace;
                // The log receives the full stack trace, the message, the firm number and the SQL
                // built so far, which shows how far assembly got before the exception.
                loLdcommon.WriteToErrorLog("Mergecontract_gst_client", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.Get(5273), lcSqlStatement);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs on every path, including the early returns. The adapter field is nulled
                // after disposal so that no disposed adapter stays reachable through loLdcommon.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed and cleared here even after a successful query, so
                // loLdcommon.gcConn is always null once this method returns.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
