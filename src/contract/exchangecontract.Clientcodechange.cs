/*
 * Builds and runs one Oracle query for an exchange, after it checks the process type, the
 * operation value and the reference data. The public method needs the caller's open connection. It
 * confirms that the exchange has parameters and that both the regular and the odd-lot book type
 * and settlement pairs exist for the transaction date. It then puts the SQL together from
 * string-table fragments, with the firm, the exchange, the book types, the settlements and two
 * integer flags spliced in. Status passes through the shared loLdcommon object, and once the try
 * block is entered the method disposes loLdcommon.gcConn and sets it to null, so the caller must
 * assign and open a new connection before calling again. The private helper doubles quotes in the
 * text codes placed into the query.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using BLL;
using Loader;

namespace contract
{
    // Exchange contract class
    public partial class exchangecontract : BllDisposable
    {
        /// <summary>
        /// Returns the filled result table, or null on any failure, with the reason left in
        /// loLdcommon.gcErrormessage. tcExchangeOperation must not be null, because it is trimmed
        /// before it is compared, and it must match one of two string-table values. tcBooktype and
        /// tcOddlotBooktype appear only in error messages, while the matching code parameters drive
        /// the lookups and the query filters. On success the connection is closed and disposed, and
        /// the status text holds a fixed prefix plus the row count.
        /// </summary>
        public DataTable Clientcodechange(int tnDatasessionid, string tcExchangecode, string tcBooktypecode, int tnSettlement, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcBooktype, string tcExchangeOperation, string tcOddlotbooktypecode, string tcOddlotBooktype, int tnOddlotSettlement, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, int tnIgnoreInstitution, int tnFamilyinstmovement)
        {
            // Only a 32-bit process on a 64-bit system is refused; on a 32-bit system this check
            // is skipped entirely.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    // The connection is closed before returning, since the caller gets no table to
                    // work with.
                    loLdcommon.gcErrormessage = StringTable.GetString(153);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }

            // The method never opens the connection itself, so the caller must open it first.
            // Nothing is closed on this path because the connection is not open. Both of these
            // early returns come before the try block, so the finally block does not run and
            // gcConn stays assigned.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = StringTable.GetString(222524);
                return null;
            }

            // Declared outside the try block so that the catch can hand the SQL built so far to
            // the error log; a failure inside Fill logs the complete statement.
            string loSql = string.Empty;
            try
            {
                // Only the two accepted operation values pass, and surrounding spaces are ignored
                // because of the trim. Because this gate rejects every other value, the later
                // branches can treat "not the first value" as "the second value".
                if (tcExchangeOperation.Trim() != StringTable.GetString(488553))
                {
                    if (tcExchangeOperation.Trim() != StringTable.GetString(488556))
                    {
                        loLdcommon.gcErrormessage = StringTable.GetString(2488754);

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // Loads the exchange parameters for tcExchangecode. The returned table is used
                // only to confirm that at least one row exists; none of its values are read below.
                DataTable loDt = loLdAddon.getExchangeparameter(1, 1, "", "", StringTable.GetString(1221217), StringTable.GetString(1221234), tcExchangecode, "", loLdcommon);

                // The helpers report status in gcErrormessage. Its first two characters are
                // compared with a fixed string-table code, and any other prefix means the helper
                // failed; its message is then left for the caller. A message shorter than two
                // characters makes Substring throw, which lands in the catch.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.GetString(488580))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Each early exit clears its locals and disposes the tables loaded so far. The
                    // finally block still runs afterwards and disposes the adapter and the
                    // connection.
                    loSql = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }

                if (loDt.Rows.Count == 0)
                {
                    // The exchange code is appended as given, untrimmed. For example, code "X1"
                    // yields the fixed text followed directly by "X1".
                    loLdcommon.gcErrormessage = StringTable.GetString(1221247) + tcExchangecode;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSql = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }
                
                // This empty table is replaced by the lookup result two statements later.
                DataTable loDtsettlement = new DataTable();
                int lnQueryoption = 5;
                
                // The settlement lookup is keyed to the transaction date. The regular book type and
                // settlement are checked first, then the odd-lot pair.
                loDtsettlement = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcBooktypecode, tnSettlement, tdTransactiondate, loLdcommon);
                // Same two-character status check as after the exchange parameter lookup.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.GetString(488580))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSql = null;
                    loDtsettlement?.Dispose();
                    loDtsettlement = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }
                
                if (loDtsettlement.Rows.Count == 0)
                {
                    // Names the display book type, not its code, and the settlement number. For
                    // example, exchange "X1", book type "Normal" and settlement 7 place "X1",
                    // "Normal" and "7" between the fixed fragments.
                    loLdcommon.gcErrormessage = StringTable.GetString(2488879) + tcExchangecode.Trim() + StringTable.GetString(1221136) + tcBooktype.Trim() + StringTable.GetString(2488950) + tnSettlement.ToString() + StringTable.GetString(1215890);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSql = null;
                    loDtsettlement?.Dispose();
                    loDtsettlement = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }
                // Empties the regular pair's table before the variable is reused for the odd-lot
                // lookup.
                loDtsettlement?.Clear();
                
                lnQueryoption = 5;
                // Same query option and transaction date, with the odd-lot code and settlement.
                // Both pairs must exist, or the method stops before any SQL is built.
                loDtsettlement = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcOddlotbooktypecode, tnOddlotSettlement, tdTransactiondate, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != StringTable.GetString(488580))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSql = null;
                    loDtsettlement?.Dispose();
                    loDtsettlement = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }

                if (loDtsettlement.Rows.Count == 0)
                {
                    // Same message shape as for the regular pair, filled with the odd-lot book
                    // type name and settlement.
                    loLdcommon.gcErrormessage = StringTable.GetString(2488879) + tcExchangecode.Trim() + StringTable.GetString(1221136) + tcOddlotBooktype.Trim() + StringTable.GetString(2488950) + tnOddlotSettlement.ToString() + StringTable.GetString(1215890);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSql = null;
                    loDtsettlement?.Dispose();
                    loDtsettlement = null;
                    loDt?.Dispose();
                    loDt = null;
                    return null;
                }

                DataTable loDtresult = new DataTable();
                                
                // The statement consists of two nearly parallel fragment sequences followed by a
                // tail chosen by the operation value. The first sequence is filtered by the
                // regular book type code and settlement, the second by the odd-lot ones. Fragment
                // order matters, because each spliced value must sit between the fixed fragments
                // around it.
                loSql = string.Empty;
                loSql += StringTable.GetString(2488987);
                loSql += StringTable.GetString(2489024);
                loSql += StringTable.GetString(2489139);
                loSql += StringTable.GetString(2489254);
                loSql += StringTable.GetString(2489371);
                loSql += StringTable.GetString(2489484);
                loSql += StringTable.GetString(2489597);
                loSql += StringTable.GetString(2489708);
                loSql += StringTable.GetString(2489825);
                loSql += StringTable.GetString(2489965);
                loSql += StringTable.GetString(2490080);
                loSql += StringTable.GetString(2490197);
                loSql += StringTable.GetString(2490238);
                loSql += StringTable.GetString(2490438);
                loSql += StringTable.GetString(2490491);
                loSql += StringTable.GetString(2490536);
                loSql += StringTable.GetString(2490589);

                // Extra fragments are added only for the second accepted operation value. The same
                // condition is tested again at each point where that operation differs, so the
                // pieces it adds stay in step across both sequences.
                if (tcExchangeOperation.Trim() == StringTable.GetString(488556))
                {
                    loSql += StringTable.GetString(2490650);
                }

                loSql += StringTable.GetString(2490729);
                loSql += StringTable.GetString(2490879);
                loSql += StringTable.GetString(2491069);
                loSql += StringTable.GetString(2491176);
                // For the other operation the ternary appends an empty string, so only the fixed
                // fragment before it is added.
                loSql = loSql + StringTable.GetString(2491326) + (tcExchangeOperation.Trim() == StringTable.GetString(488556) ? StringTable.GetString(2491415) : "");
                // The firm number, the exchange code and the book type code each sit between an
                // opening fragment and the closing fragment 556. The two text codes have their
                // quotes doubled first.
                loSql = loSql + StringTable.GetString(259343) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                loSql = loSql + StringTable.GetString(2491448) + QuoteOracleLiteral(tcExchangecode) + StringTable.GetString(556);
                loSql = loSql + StringTable.GetString(2491509) + QuoteOracleLiteral(tcBooktypecode) + StringTable.GetString(556);
                // The settlement is numeric and goes in as plain integer text without quote
                // doubling; for example, 2 becomes "2" between its fragments.
                loSql = loSql + StringTable.GetString(2491566) + tnSettlement.ToString().Trim() + StringTable.GetString(5273);
                loSql += StringTable.GetString(1690112);

                if (tcExchangeOperation.Trim() == StringTable.GetString(488556))
                {
                    loSql += StringTable.GetString(2491621);
                    loSql += StringTable.GetString(2491718);
                    loSql += StringTable.GetString(2491807);
                    loSql += StringTable.GetString(2491888);
                    loSql += StringTable.GetString(2491969);
                }

                loSql += StringTable.GetString(2492070);
                loSql += StringTable.GetString(2492195);
                loSql += StringTable.GetString(2492329);
                loSql += StringTable.GetString(1690047);
                loSql += StringTable.GetString(2492416);
                loSql += StringTable.GetString(2492515);
                loSql += StringTable.GetString(2492606);
                loSql += StringTable.GetString(2492713);
                loSql += StringTable.GetString(2492810);
                loSql += StringTable.GetString(2492909);
                loSql += StringTable.GetString(977839);
                loSql += StringTable.GetString(2493030);
                loSql += StringTable.GetString(977942);
                loSql += StringTable.GetString(2493155);
                loSql += StringTable.GetString(2493311);
                loSql += StringTable.GetString(2493346);
                // The second sequence reuses many fragments of the first, with some replaced by
                // different ones.
                loSql += StringTable.GetString(2489139);
                loSql += StringTable.GetString(2489254);
                loSql += StringTable.GetString(2493457);
                loSql += StringTable.GetString(2489484);
                loSql += StringTable.GetString(2489597);
                loSql += StringTable.GetString(2489708);
                loSql += StringTable.GetString(2493566);
                loSql += StringTable.GetString(2489965);
                loSql += StringTable.GetString(2490080);
                loSql += StringTable.GetString(2490197);
                loSql += StringTable.GetString(2490238);
                loSql += StringTable.GetString(2493702);
                loSql += StringTable.GetString(2490491);
                loSql += StringTable.GetString(2493751);
                loSql += StringTable.GetString(2490589);

                if (tcExchangeOperation.Trim() == StringTable.GetString(488556))
                {
                    loSql += StringTable.GetString(2490650);
                }

                loSql += StringTable.GetString(2490729);
                loSql += StringTable.GetString(2493800);
                loSql += StringTable.GetString(2493996);
                loSql += StringTable.GetString(2494107);
                loSql = loSql + StringTable.GetString(2494255) + (tcExchangeOperation.Trim() == StringTable.GetString(488556) ? StringTable.GetString(2491415) : "");
                loSql = loSql + StringTable.GetString(259343) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                loSql = loSql + StringTable.GetString(2491448) + QuoteOracleLiteral(tcExchangecode) + StringTable.GetString(556);
                // Here the odd-lot book type code and settlement replace the regular ones, while
                // the firm and exchange filters stay the same.
                loSql = loSql + StringTable.GetString(2491509) + QuoteOracleLiteral(tcOddlotbooktypecode) + StringTable.GetString(556);
                loSql = loSql + StringTable.GetString(2491566) + tnOddlotSettlement.ToString().Trim() + StringTable.GetString(5273);
                loSql += StringTable.GetString(1690112);

                if (tcExchangeOperation.Trim() == StringTable.GetString(488556))
                {
                    loSql += StringTable.GetString(2491621);
                    loSql += StringTable.GetString(2491718);
                    loSql += StringTable.GetString(2491807);
                    loSql += StringTable.GetString(2491888);
                    loSql += StringTable.GetString(2491969);
                }

                loSql += StringTable.GetString(2492070);
                loSql += StringTable.GetString(2492195);
                loSql += StringTable.GetString(2492329);
                loSql += StringTable.GetString(2494356);
                loSql += StringTable.GetString(2492416);
                loSql += StringTable.GetString(2492515);
                loSql += StringTable.GetString(2494423);
                loSql += StringTable.GetString(2492606);
                loSql += StringTable.GetString(2492713);
                loSql += StringTable.GetString(2492810);
                loSql += StringTable.GetString(977839);
                loSql += StringTable.GetString(977942);
                loSql += StringTable.GetString(2493155);
                loSql += StringTable.GetString(2494553);
                loSql += StringTable.GetString(2494676);

                // This branch is chosen on the trimmed operation value, as the check at the start.
                if (tcExchangeOperation.Trim() == StringTable.GetString(488553))
                {
                    // Tail for the first accepted operation value. The firm number is spliced in
                    // at four separate points.
                    loSql += StringTable.GetString(2494713);
                    loSql += StringTable.GetString(2494816);
                    loSql += StringTable.GetString(2494895);
                    loSql += StringTable.GetString(2494980);
                    loSql += StringTable.GetString(2495065);
                    loSql += StringTable.GetString(2495150);
                    loSql += StringTable.GetString(2495239);
                    loSql += StringTable.GetString(2495360);
                    loSql += StringTable.GetString(2495449);
                    loSql += StringTable.GetString(2495540);
                    loSql += StringTable.GetString(2495647);
                    loSql += StringTable.GetString(2495740);
                    loSql += StringTable.GetString(2495791);
                    loSql = loSql + StringTable.GetString(2495870) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2495945);
                    loSql += StringTable.GetString(2496052);
                    loSql = loSql + StringTable.GetString(2496131) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2496206);
                    loSql += StringTable.GetString(281657);
                    loSql = loSql + StringTable.GetString(2496307) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2496412);
                    loSql += StringTable.GetString(2496544);
                    loSql = loSql + StringTable.GetString(2496627) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2496704);
                    loSql += StringTable.GetString(2496803);
                    loSql += StringTable.GetString(2496882);
                    loSql += StringTable.GetString(2496985);
                    loSql += StringTable.GetString(2497088);
                    // tnFamilyinstmovement is written twice and tnIgnoreInstitution once, both as
                    // plain integer text; a flag of 1 becomes "1". Both tails surround them with
                    // the same fragments.
                    loSql = loSql + StringTable.GetString(2497314) + tnFamilyinstmovement.ToString() + StringTable.GetString(2497359) + tnFamilyinstmovement.ToString() + StringTable.GetString(2497378);
                    loSql = loSql + StringTable.GetString(2497389) + tnIgnoreInstitution.ToString() + StringTable.GetString(2497418);
                    loSql += StringTable.GetString(2497481);
                    loSql += StringTable.GetString(2497560);
                    loSql += StringTable.GetString(2497627);
                    loSql += StringTable.GetString(2497690);
                    loSql += StringTable.GetString(2497751);
                    loSql += StringTable.GetString(2497816);
                    loSql += StringTable.GetString(2497881);
                    loSql += StringTable.GetString(2497946);
                    loSql += StringTable.GetString(2498039);
                    loSql += StringTable.GetString(2498104);
                    loSql += StringTable.GetString(2498191);
                    loSql += StringTable.GetString(2498252);
                }
                else
                {
                    // Tail for the second accepted operation value. Besides the same four firm
                    // number splices, it filters on the exchange and on both the regular and the
                    // odd-lot book type codes.
                    loSql += StringTable.GetString(2498281);
                    loSql += StringTable.GetString(2498370);
                    loSql += StringTable.GetString(2498491);
                    loSql += StringTable.GetString(2498536);
                    loSql += StringTable.GetString(2498732);
                    loSql += StringTable.GetString(2498781);
                    loSql += StringTable.GetString(2498822);
                    loSql += StringTable.GetString(2498871);
                    loSql += StringTable.GetString(2498944);
                    loSql += StringTable.GetString(2499025);
                    loSql += StringTable.GetString(2499146);
                    loSql += StringTable.GetString(2494816);
                    loSql += StringTable.GetString(2494895);
                    loSql += StringTable.GetString(2499231);
                    loSql += StringTable.GetString(2495065);
                    loSql += StringTable.GetString(2499312);
                    loSql += StringTable.GetString(2499407);
                    loSql += StringTable.GetString(2499492);
                    loSql += StringTable.GetString(2499571);
                    loSql += StringTable.GetString(2495540);
                    loSql += StringTable.GetString(2499664);
                    loSql += StringTable.GetString(2499771);
                    loSql += StringTable.GetString(2495740);
                    loSql += StringTable.GetString(2499886);
                    loSql = loSql + StringTable.GetString(2495870) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2495945);
                    loSql += StringTable.GetString(2496052);
                    loSql = loSql + StringTable.GetString(2496131) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2499969);
                    loSql += StringTable.GetString(281657);
                    loSql = loSql + StringTable.GetString(2496307) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2496412);
                    loSql += StringTable.GetString(2496544);
                    loSql = loSql + StringTable.GetString(2496627) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql += StringTable.GetString(2496704);
                    loSql += StringTable.GetString(2500070);
                    loSql += StringTable.GetString(2500157);
                    loSql += StringTable.GetString(2500270);
                    loSql += StringTable.GetString(2496803);
                    loSql += StringTable.GetString(2496882);
                    loSql += StringTable.GetString(2500373);
                    loSql += StringTable.GetString(2500464);
                    loSql += StringTable.GetString(2500600);
                    loSql += StringTable.GetString(2500754);
                    loSql = loSql + StringTable.GetString(2500857) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    loSql = loSql + StringTable.GetString(2500976) + QuoteOracleLiteral(tcExchangecode) + StringTable.GetString(556);
                    // The regular and odd-lot book type codes each close with their own fragment
                    // instead of 556.
                    loSql = loSql + StringTable.GetString(2501091) + QuoteOracleLiteral(tcBooktypecode) + StringTable.GetString(2501210);
                    loSql = loSql + StringTable.GetString(2501221) + QuoteOracleLiteral(tcOddlotbooktypecode) + StringTable.GetString(588836);
                    loSql += StringTable.GetString(2501340);
                    loSql += StringTable.GetString(2501421);
                    loSql += StringTable.GetString(2501557);
                    loSql += StringTable.GetString(2497088);
                    loSql = loSql + StringTable.GetString(2497314) + tnFamilyinstmovement.ToString() + StringTable.GetString(2497359) + tnFamilyinstmovement.ToString() + StringTable.GetString(2497378);
                    loSql = loSql + StringTable.GetString(2497389) + tnIgnoreInstitution.ToString() + StringTable.GetString(2497418);
                    loSql += StringTable.GetString(2501666);
                    loSql += StringTable.GetString(2501697);
                    loSql += StringTable.GetString(2498491);
                    loSql += StringTable.GetString(2498536);
                    loSql += StringTable.GetString(2498732);
                    loSql += StringTable.GetString(2498781);
                    loSql += StringTable.GetString(2498822);
                    loSql += StringTable.GetString(2501754);
                    loSql += StringTable.GetString(2501795);
                    loSql += StringTable.GetString(2501852);
                    loSql += StringTable.GetString(2501937);
                    loSql += StringTable.GetString(2502022);
                    loSql += StringTable.GetString(2502101);
                    loSql += StringTable.GetString(2502160);
                    loSql += StringTable.GetString(2502215);
                    loSql += StringTable.GetString(2502268);
                    loSql += StringTable.GetString(2502325);
                    loSql += StringTable.GetString(2502382);
                    loSql += StringTable.GetString(2502441);
                    loSql += StringTable.GetString(2502496);
                    loSql += StringTable.GetString(2502559);
                    loSql += StringTable.GetString(2502634);
                }

                // The adapter is stored on loLdcommon, so the finally block can dispose it whether
                // Fill succeeds or throws.
                loLdcommon.moDataadapter = new OracleDataAdapter(loSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDtresult);
                // On success the status is overwritten with a fixed prefix plus the row count; for
                // example, 12 rows give the prefix followed by "12". An empty result still returns
                // a non-null table, and the status ends in "0".
                loLdcommon.gcErrormessage = StringTable.GetString(495448) + loDtresult.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The locals are released, but the result table is handed to the caller, who owns
                // it from then on.
                loSql = null;
                loDtsettlement?.Dispose();
                loDtsettlement = null;
                loDt?.Dispose();
                loDt = null;
                return loDtresult;
            }
            catch (Exception ex)
            {
                // iRetValue stays 0 unless the stack trace matches the pattern at an index after
                // its start; a match at index 0 is ignored. Otherwise the number is parsed from
                // the stack trace text that starts six characters past a marker string and runs to
                // the end.
                int iRetValue = 0;
                if (Regex.IsMatch(ex.StackTrace, StringTable.GetString(222382)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.GetString(222382)).Index > 0)
                    {
                        iRetValue = Convert.ToInt32(ex.StackTrace.Substring((ex.StackTrace.IndexOf(StringTable.GetString(222393), 0) + 6)));
                    }
                }

                // Combines the exception message, a newline, the method name and the parsed number
                // between fixed fragments.
                loLdcommon.gcErrormessage = StringTable.GetString(222406) + ex.Message + System.Environment.NewLine +
                                             StringTable.GetString(222453) +
                                             MethodBase.GetCurrentMethod().Name + StringTable.GetString(222472) + iRetValue.ToString();

                // The log entry carries the firm number, the user id and the SQL as far as it was
                // built when the exception occurred.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, loSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return inside the try block and after the catch. It disposes
                // the adapter and the connection and sets both to null, so loLdcommon.gcConn is
                // null once the method returns.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        // Doubles single quotes so the value stays inside its Oracle string literal
        private static string QuoteOracleLiteral(string tcValue)
        {
            // For example, O'Brien becomes O''Brien. A null value stays null, and concatenating it
            // into the query adds nothing.
            return tcValue?.Replace("'", "''");
        }
    }
}
