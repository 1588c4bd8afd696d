/*
 * Builds and runs an Oracle query over the shared connection held by loLdcommon to list contract
 * rows for one transaction date, then turns each row into a row of an output table that carries a
 * generated file path and a flag for whether that file already exists. Control runs in this order:
 * connection and process checks, branch-restriction fragments from the session's branch settings,
 * an optional segment-specific opening, one of several query bodies chosen by the bounced,
 * failure, merge and name-filter arguments, a shared tail of optional filters, and then two more
 * queries for the output layout and the firm settings. All SQL text comes from StringTable entries
 * joined with caller and session values. The finally block runs on every exit and disposes
 * loLdcommon's adapter and connection, setting both to null. Errors come back as a null return
 * with text in loLdcommon.gcErrormessage.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Loader;

namespace contract
{

    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Returns a fresh copy of the filled output table, or null when the connection is not
        /// open, the process is 32-bit on a 64-bit OS, the main query finds no rows, the firm
        /// settings query finds no rows, or any exception is thrown. Most int arguments act as
        /// flags compared with 1. tnAngleselection and tnSegment pick among fixed values.
        /// tnStartcontractno and tnEndcontractno are read only when tnEntirecontract is 0.
        /// loLdcommon supplies the connection, firm number, financial year and branch settings, and
        /// it receives the error message. After the call its gcConn is always null.
        /// </summary>
        public DataTable Contdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath, int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcFodbillfilter, string tcFocbillfilter, int tnGlobalcontract, int tnIgnoreinstitution, int tnSegment, int tnOnlyQrcodeclients, int tnOnlyCommodityclients)
        {
            // Declared at method scope so the catch block can pass the statement that was last
            // being built or run to the error log. A failure while the file names are being built
            // logs the firm settings statement, because that was the last one assigned.
            string lcSqlquery = null;
            string lcCollectbranches;
            string lcCollectsubbranchho;
            string lcCollectsubbranchcode;
            string lcCollectheadofficebranches;
            string lcCollectfilebranches;
            string lcCollectfilesubbranchho;
            string lcClientcond;
            string lcClientfocond;
            string lcClientfodcond;
            string lcClientfoccond;
            DataTable loDatatabletemp;
            DataTable loDatatablereturn;
            DataTable loDatatabledlinedetail;
            // Stays null unless the try block reaches its last line, so every exception path
            // returns null through the single return at the end.
            DataTable loDatafinal = null;
            try
            {
                // The method never opens the connection itself, so the caller must hand over one
                // that is already open. A closed connection still goes through the finally block,
                // which disposes gcConn and sets it to null, so the caller has to supply a new
                // connection before calling again.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.GetString(222524);
                    return null;
                }

                // Rejects a 32-bit process that runs on a 64-bit OS. The message comes from entry
                // 153, and the connection is closed here before the finally block disposes it.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = StringTable.GetString(153);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)      // Global conn object
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // A null or empty settlement filter is replaced by a fixed default fragment. The
                // cash and F&O filters are spliced unconditionally into several query bodies
                // below, so they must never be missing.
                if (string.IsNullOrEmpty(tcCashsettlementfilter))
                    tcCashsettlementfilter = StringTable.GetString(2235);
                if (string.IsNullOrEmpty(tcFosettlementfilter))
                    tcFosettlementfilter = StringTable.GetString(2373);

                // All six branch strings start empty. When the branch block below is skipped they
                // stay empty, and concatenating them later adds nothing, so the query then carries
                // no branch restriction.
                lcCollectsubbranchho = string.Empty;
                lcCollectsubbranchcode = string.Empty;
                lcCollectheadofficebranches = string.Empty;
                lcCollectbranches = string.Empty;
                lcCollectfilebranches = string.Empty;
                lcCollectfilesubbranchho = string.Empty;
                int lnLirow;
                // Branch restriction applies only when gcBranchid starts with the character from
                // entry 498 and is not exactly entry 501. An empty gcBranchid makes Substring(0,
                // 1) throw, and the catch block turns that into a null return.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.GetString(498))
                {
                    if (loLdcommon.gcBranchid != StringTable.GetString(501))
                    {
                        // With gnSubho set to 1, the restriction is a list built from the
                        // gaSubbranchho array. Any other value restricts to the single
                        // gcBranchcode in the else branch.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // Each of the five lists starts with the same opening fragment, entry
                            // 512. The loop then adds one element per array entry, each using a
                            // list-specific prefix and the shared closing entry 556.
                            lcCollectheadofficebranches = StringTable.GetString(512);
                            lcCollectbranches = StringTable.GetString(512);
                            lcCollectsubbranchho = StringTable.GetString(512);
                            lcCollectfilebranches = StringTable.GetString(512);
                            lcCollectfilesubbranchho = StringTable.GetString(512);
                            // Example with gaSubbranchho = {"A", "B", ""}. At index 0 the loop
                            // appends prefix+"A"+556, sees that "B" is non-blank and appends entry
                            // 700. At index 1 it appends prefix+"B"+556, sees a blank next entry,
                            // appends entry 709 and breaks. The blank entry therefore ends the
                            // list and is never added.
                            for (lnLirow = 0; lnLirow <= loLdcommon.gaSubbranchho.Length - 1; lnLirow++)
                            {
                                lcCollectheadofficebranches = lcCollectheadofficebranches + StringTable.GetString(561) + loLdcommon.gaSubbranchho[lnLirow] + StringTable.GetString(556);
                                lcCollectbranches = lcCollectbranches + StringTable.GetString(525) + loLdcommon.gaSubbranchho[lnLirow] + StringTable.GetString(556);
                                lcCollectsubbranchho = lcCollectsubbranchho + StringTable.GetString(657391) + loLdcommon.gaSubbranchho[lnLirow] + StringTable.GetString(556);
                                lcCollectfilebranches = lcCollectfilebranches + StringTable.GetString(1341124) + loLdcommon.gaSubbranchho[lnLirow] + StringTable.GetString(556);
                                lcCollectfilesubbranchho = lcCollectfilesubbranchho + StringTable.GetString(1341159) + loLdcommon.gaSubbranchho[lnLirow] + StringTable.GetString(556);
                                // Looks one entry ahead to decide whether a separator (700) or the
                                // terminating fragment (709) follows the element just added. The
                                // bounds test keeps the lookahead from indexing past the array
                                // end.
                                if (lnLirow + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnLirow + 1].Trim() != string.Empty)
                                    {
                                        lcCollectheadofficebranches = lcCollectheadofficebranches + StringTable.GetString(700);
                                        lcCollectbranches = lcCollectbranches + StringTable.GetString(700);
                                        lcCollectsubbranchho = lcCollectsubbranchho + StringTable.GetString(700);
                                        lcCollectfilebranches = lcCollectfilebranches + StringTable.GetString(700);
                                        lcCollectfilesubbranchho = lcCollectfilesubbranchho + StringTable.GetString(700);
                                    }
                                    else
                                    {
                                        lcCollectheadofficebranches = lcCollectheadofficebranches + StringTable.GetString(709);
                                        lcCollectbranches = lcCollectbranches + StringTable.GetString(709);
                                        lcCollectsubbranchho = lcCollectsubbranchho + StringTable.GetString(709);
                                        lcCollectfilebranches = lcCollectfilebranches + StringTable.GetString(709);
                                        lcCollectfilesubbranchho = lcCollectfilesubbranchho + StringTable.GetString(709);
                                        // Stops at the first blank entry. Entries after a blank
                                        // are ignored even if they hold values.
                                        break;
                                    }
                                }
                            }

                            // A sub-branch code list is built only when at least one of the seven
                            // session filter flags is 1. This happens only inside the gnSubho == 1
                            // path, so lcCollectsubbranchcode stays empty for single-branch
                            // sessions.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(512);
                                // Each element gets one prefix, chosen by a fixed priority:
                                // family, sub-family, dealer, current dealer, team leader,
                                // introducer, and then the final else. When several flags are set,
                                // only the first in this order decides the prefix, and every
                                // element uses that same prefix.
                                for (lnLirow = 0; lnLirow <= loLdcommon.gaSubbranchcode.Length - 1; lnLirow++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(712) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(745) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(784) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(589252) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(931) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(974) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }
                                    else
                                    {
                                        // Reached only when gnRelationshipfilter is the flag that
                                        // made the outer condition true, because all the other
                                        // flags have already been tested.
                                        lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(1025) + loLdcommon.gaSubbranchcode[lnLirow] + StringTable.GetString(556);
                                    }

                                    // Uses the same lookahead rule as the branch lists. A
                                    // following blank code appends entry 709 and ends the loop,
                                    // and a following non-blank code appends separator 700.
                                    if (lnLirow + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnLirow + 1].Trim() != string.Empty)
                                        {
                                            lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(700);
                                        }
                                        else
                                        {
                                            lcCollectsubbranchcode = lcCollectsubbranchcode + StringTable.GetString(709);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A single-branch session gets one element per list, each built from
                            // gcBranchcode between a list-specific prefix and closing entry 556.
                            // No sub-branch code list is built here.
                            lcCollectheadofficebranches = StringTable.GetString(2072) + loLdcommon.gcBranchcode + StringTable.GetString(556);
                            lcCollectbranches = StringTable.GetString(2033) + loLdcommon.gcBranchcode + StringTable.GetString(556);
                            lcCollectsubbranchho = StringTable.GetString(657630) + loLdcommon.gcBranchcode + StringTable.GetString(556);
                            lcCollectfilebranches = StringTable.GetString(2468300) + loLdcommon.gcBranchcode + StringTable.GetString(556);
                            lcCollectfilesubbranchho = StringTable.GetString(2468343) + loLdcommon.gcBranchcode + StringTable.GetString(556);
                        }
                    }
                }

                // The four client condition strings start empty. They stay empty unless
                // tcClientfilter has text, and in that case the mode chosen further down fills one
                // or all four of them.
                lcClientcond = string.Empty;
                lcClientfocond = string.Empty;
                lcClientfodcond = string.Empty;
                lcClientfoccond = string.Empty;
                lcSqlquery = string.Empty;
                // Entry 2468386 always opens the statement. Everything after it is appended in
                // order, so the order of the appends below decides the SQL.
                lcSqlquery += StringTable.GetString(2468386);
                // A non-zero tnSegment adds a long segment-specific section ahead of the main
                // body. It splices in the firm number, the settlement filters, the branch lists
                // and tnSegment itself. Zero skips the whole section.
                if (tnSegment != 0)
                {
                    lcSqlquery += StringTable.GetString(2468399);
                    lcSqlquery += StringTable.GetString(2468436);
                    lcSqlquery += StringTable.GetString(1694977);
                    lcSqlquery += StringTable.GetString(1695117);
                    lcSqlquery += StringTable.GetString(1695222);
                    lcSqlquery += StringTable.GetString(1695394);
                    lcSqlquery += StringTable.GetString(1695847) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(1695948);
                    lcSqlquery += StringTable.GetString(1696055);
                    lcSqlquery += StringTable.GetString(1039010);
                    lcSqlquery += StringTable.GetString(1696156);
                    lcSqlquery += StringTable.GetString(1696193);
                    lcSqlquery += StringTable.GetString(1690323);
                    lcSqlquery += StringTable.GetString(1690412);
                    lcSqlquery += StringTable.GetString(1690469);
                    lcSqlquery += StringTable.GetString(1690576);
                    lcSqlquery += StringTable.GetString(1690706);
                    // Angle 3 adds the same three fragments (1689043, 1690844, 1690947) in this
                    // sub-block and again in the two matching sub-blocks below.
                    if (tnAngleselection == 3)
                    {
                        lcSqlquery += StringTable.GetString(1689043);
                        lcSqlquery += StringTable.GetString(1690844);
                        lcSqlquery += StringTable.GetString(1690947);
                    }
                    // Every spliced firm number in the method is followed by the same closing
                    // entry 556. Values inserted here become literal SQL text, not bound
                    // parameters.
                    lcSqlquery += StringTable.GetString(585883) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(5273) + tcFosettlementfilter + StringTable.GetString(5273) + lcClientfocond + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(1691444);
                    lcSqlquery += StringTable.GetString(1691527);
                    lcSqlquery += StringTable.GetString(1691614);
                    // tnSegment is spliced as its decimal text three times. For tnSegment = 2 each
                    // gap between the four fragments receives "2".
                    lcSqlquery += StringTable.GetString(1696310) + tnSegment.ToString() + StringTable.GetString(1696341) + tnSegment.ToString() + StringTable.GetString(1696354) + tnSegment.ToString() + StringTable.GetString(1027034);
                    // Angle 53 or 4 adds entry 1691703. The same test and fragment repeat in the
                    // next two matching sub-blocks.
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlquery += StringTable.GetString(1691703);
                    }
                    lcSqlquery += StringTable.GetString(1691768);
                    lcSqlquery += StringTable.GetString(1691891);
                    lcSqlquery += StringTable.GetString(1692055);
                    lcSqlquery += StringTable.GetString(283079);
                    lcSqlquery += StringTable.GetString(1696367);
                    lcSqlquery += StringTable.GetString(1696420);
                    lcSqlquery += StringTable.GetString(1690323);
                    lcSqlquery += StringTable.GetString(1690412);
                    lcSqlquery += StringTable.GetString(1690469);
                    lcSqlquery += StringTable.GetString(1690576);
                    lcSqlquery += StringTable.GetString(1690706);
                    lcSqlquery += StringTable.GetString(219014);
                    lcSqlquery += StringTable.GetString(1696539);
                    lcSqlquery += StringTable.GetString(1696654);
                    if (tnAngleselection == 3)
                    {
                        lcSqlquery += StringTable.GetString(1689043);
                        lcSqlquery += StringTable.GetString(1690844);
                        lcSqlquery += StringTable.GetString(1690947);
                    }
                    lcSqlquery += StringTable.GetString(585883) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(5273) + tcFosettlementfilter + StringTable.GetString(5273) + lcClientfocond + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(1691444);
                    lcSqlquery += StringTable.GetString(1691527);
                    lcSqlquery += StringTable.GetString(1691614);
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlquery += StringTable.GetString(1691703);
                    }
                    lcSqlquery += StringTable.GetString(1691768);
                    lcSqlquery += StringTable.GetString(1691891);
                    // The head-office branch list comes straight after fragment 1692055. When no
                    // branch restriction was built, the list is empty and nothing is added.
                    lcSqlquery += StringTable.GetString(1692055) + lcCollectheadofficebranches;
                    // Only gnSpecialnavigation = 1 together with segment 3 takes entry 1696753.
                    // Every other combination takes 1696883.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSqlquery += StringTable.GetString(1696753);
                    }
                    else
                    {
                        lcSqlquery += StringTable.GetString(1696883);
                    }
                    lcSqlquery += StringTable.GetString(1342144);
                    lcSqlquery += StringTable.GetString(1696912);
                    lcSqlquery += StringTable.GetString(1688909);
                    lcSqlquery += StringTable.GetString(1688994);
                    if (tnAngleselection == 3)
                    {
                        lcSqlquery += StringTable.GetString(1689043);
                        lcSqlquery += StringTable.GetString(1689110);
                        lcSqlquery += StringTable.GetString(1689209);
                    }
                    // This sub-block filters on the cash settlement filter and the sub-branch
                    // head-office list. The sub-blocks around it use the F&O filter and client
                    // condition instead.
                    lcSqlquery += StringTable.GetString(1224300) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(5273) + tcCashsettlementfilter + StringTable.GetString(5273) + lcCollectsubbranchho + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(1689885);
                    lcSqlquery += StringTable.GetString(1689964);
                    lcSqlquery += StringTable.GetString(1690047);
                    lcSqlquery += StringTable.GetString(1690112) + lcCollectbranches;
                    // With special navigation on, segments other than 3 add 1696883 here. Segment
                    // 3 instead received 1696753 in the earlier choice above.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        lcSqlquery += StringTable.GetString(1696883);
                    }
                    lcSqlquery += StringTable.GetString(689164);
                    lcSqlquery += StringTable.GetString(1696991);
                    lcSqlquery += StringTable.GetString(1697012);
                    lcSqlquery += StringTable.GetString(1690323);
                    lcSqlquery += StringTable.GetString(1690412);
                    lcSqlquery += StringTable.GetString(1690469);
                    lcSqlquery += StringTable.GetString(1690576);
                    lcSqlquery += StringTable.GetString(1690706);
                    lcSqlquery += StringTable.GetString(219014);
                    lcSqlquery += StringTable.GetString(1696539);
                    lcSqlquery += StringTable.GetString(1696654);
                    if (tnAngleselection == 3)
                    {
                        lcSqlquery += StringTable.GetString(1689043);
                        lcSqlquery += StringTable.GetString(1690844);
                        lcSqlquery += StringTable.GetString(1690947);
                    }
                    lcSqlquery += StringTable.GetString(585883) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(5273) + tcFosettlementfilter + StringTable.GetString(5273) + lcClientfocond + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(1691444);
                    lcSqlquery += StringTable.GetString(1691527);
                    lcSqlquery += StringTable.GetString(1691614);
                    if (tnAngleselection == 53 || tnAngleselection == 4)
                    {
                        lcSqlquery += StringTable.GetString(1691703);
                    }
                    lcSqlquery += StringTable.GetString(1691768);
                    lcSqlquery += StringTable.GetString(1691891);
                    lcSqlquery += StringTable.GetString(1692055) + lcCollectheadofficebranches;
                    // Uses the same test as before but a different fragment, 1697129, for the
                    // special-navigation segment 3 case. The default 1696883 is unchanged.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSqlquery += StringTable.GetString(1697129);
                    }
                    else
                    {
                        lcSqlquery += StringTable.GetString(1696883);
                    }
                    lcSqlquery += StringTable.GetString(567447);
                    lcSqlquery += StringTable.GetString(2468570);
                    lcSqlquery += StringTable.GetString(2468621);
                    lcSqlquery += StringTable.GetString(885916);
                    lcSqlquery += StringTable.GetString(1697475);
                    lcSqlquery += StringTable.GetString(1697697);
                    lcSqlquery += StringTable.GetString(1698003);
                    lcSqlquery += StringTable.GetString(1697475);
                    lcSqlquery += StringTable.GetString(1698082);
                    lcSqlquery += StringTable.GetString(1698396);
                    lcSqlquery += StringTable.GetString(1698473);
                    // tnSegment is spliced three more times, between fragments 1698695, 1699011,
                    // 1699028 and 1699045.
                    lcSqlquery += StringTable.GetString(1698695) + tnSegment.ToString() + StringTable.GetString(1699011) + tnSegment.ToString() + StringTable.GetString(1699028) + tnSegment.ToString() + StringTable.GetString(1699045);
                    lcSqlquery += StringTable.GetString(1699064);
                    lcSqlquery += StringTable.GetString(1699157);
                    lcSqlquery += StringTable.GetString(1699395);
                    lcSqlquery += StringTable.GetString(1699569);
                    lcSqlquery += StringTable.GetString(1699654);
                    lcSqlquery += StringTable.GetString(1699932);
                    lcSqlquery += StringTable.GetString(1700019);
                    lcSqlquery += StringTable.GetString(2030906);
                    lcSqlquery += StringTable.GetString(1700221);
                    lcSqlquery += StringTable.GetString(1700330);
                    lcSqlquery += StringTable.GetString(1700496);
                    lcSqlquery += StringTable.GetString(1700646);
                    lcSqlquery += StringTable.GetString(1700753);
                    lcSqlquery += StringTable.GetString(1700925);
                    lcSqlquery += StringTable.GetString(1701030);
                    lcSqlquery += StringTable.GetString(1701483);
                    lcSqlquery += StringTable.GetString(1701645);
                    lcSqlquery += StringTable.GetString(2031349) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(2031642);
                    // The two special-navigation tests exclude each other: segment 3 takes
                    // 2153290, other segments take 2031474. Neither is added when
                    // gnSpecialnavigation is not 1.
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment != 3)
                    {
                        lcSqlquery += StringTable.GetString(2031474);
                    }
                    if (loLdcommon.gnSpecialnavigation == 1 && tnSegment == 3)
                    {
                        lcSqlquery += StringTable.GetString(2153290);
                    }
                    lcSqlquery += StringTable.GetString(2153434);
                    lcSqlquery += StringTable.GetString(1702651);
                    lcSqlquery += StringTable.GetString(2468763);
                    lcSqlquery += StringTable.GetString(1702827);
                    lcSqlquery += StringTable.GetString(1702876);
                    lcSqlquery += StringTable.GetString(160700);
                    lcSqlquery += StringTable.GetString(1703018);
                    lcSqlquery += StringTable.GetString(160810);
                    lcSqlquery += StringTable.GetString(1703174);
                    lcSqlquery += StringTable.GetString(1703326);
                    lcSqlquery += StringTable.GetString(1703582);
                    lcSqlquery += StringTable.GetString(1703720);
                    lcSqlquery += StringTable.GetString(1703383);
                    lcSqlquery += StringTable.GetString(1703523);
                    lcSqlquery += StringTable.GetString(1703777);
                    lcSqlquery += StringTable.GetString(1703856);
                    lcSqlquery += StringTable.GetString(1098902);
                    lcSqlquery += StringTable.GetString(1703917);

                    // The column list is built once from ten fixed entries and then reused
                    // unchanged in every block the switch below adds. A change to it affects all
                    // segment variants at once.
                    string lcSegmentcolumns = StringTable.GetString(1704073) + StringTable.GetString(6127) + StringTable.GetString(1704223) + StringTable.GetString(6253) + StringTable.GetString(1704387) + StringTable.GetString(1704547) + StringTable.GetString(1704612) + StringTable.GetString(1704760) + StringTable.GetString(1704827) + StringTable.GetString(1704973);
                    // The number of blocks added depends on the segment: 1 and 5 add one block, 4
                    // adds three, 2 adds six, and 3 adds twelve. After the first, each block
                    // starts with 1705229 and ends with a segment-specific fragment. A non-zero
                    // value outside 1 to 5 adds no block, but 402 still closes the section.
                    switch (tnSegment)
                    {
                        case 1:
                            {
                                lcSqlquery += StringTable.GetString(1704016) + lcSegmentcolumns + StringTable.GetString(1705038);
                                break;
                            }
                        case 5:
                            {
                                lcSqlquery += StringTable.GetString(1704016) + lcSegmentcolumns + StringTable.GetString(1705099);
                                break;
                            }
                        case 4:
                            {
                                lcSqlquery += StringTable.GetString(1704016) + lcSegmentcolumns + StringTable.GetString(2032011);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705286);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705351);
                                break;
                            }
                        case 2:
                            {
                                lcSqlquery += StringTable.GetString(1704016) + lcSegmentcolumns + StringTable.GetString(1705414);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705481);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705546);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705611);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705676);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705743);
                                break;
                            }
                        case 3:
                            {
                                lcSqlquery += StringTable.GetString(1704016) + lcSegmentcolumns + StringTable.GetString(1705806);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705873);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1705940);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706009);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706074);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706143);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706212);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706281);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706350);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706417);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706484);
                                lcSqlquery += StringTable.GetString(1705229) + lcSegmentcolumns + StringTable.GetString(1706551);
                                break;
                            }
                    }
                    // Closes the segment section. It runs for any non-zero tnSegment, including
                    // values the switch does not handle.
                    lcSqlquery += StringTable.GetString(709960);
                }

                // The transaction date is formatted once with the pattern from entry 220200 and
                // spliced as text into every date comparison below. DateTime.ToString with a
                // custom pattern follows the current culture for any name or separator parts.
                string lcSqldate = tdTransactiondate.ToString(StringTable.GetString(220200));
                string lcSqlproxy;
                // Bounced mode wins over failures mode when both flags are 1. Only when neither is
                // 1 does the merge and name-filter logic run.
                if (tnPrintonlybounced == 1)
                {
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        // In bounced mode only the cash-style client condition is built.
                        // Occurrences of entry 488719 in tcClientfilter are replaced by entry
                        // 1225840 and the result is wrapped in 1225765 and 588836. The three F&O
                        // conditions stay empty.
                        lcClientcond = StringTable.GetString(1225765) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(1225840)) + StringTable.GetString(588836);
                    }
                    lcSqlquery += StringTable.GetString(2468850);
                    lcSqlquery += StringTable.GetString(2468887);
                    lcSqlquery += StringTable.GetString(2468930);
                    lcSqlquery += StringTable.GetString(2469045);
                    lcSqlquery += StringTable.GetString(2469142) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(2469241);
                    // The date appears twice in this body, here and at 430, each time closed by
                    // entry 259489, and a third time in the later sub-section at 439.
                    lcSqlquery += StringTable.GetString(2469356) + lcSqldate + StringTable.GetString(259489);
                    lcSqlquery += StringTable.GetString(2469481);
                    lcSqlquery += StringTable.GetString(2469582);
                    lcSqlquery += StringTable.GetString(2469683);
                    lcSqlquery += StringTable.GetString(2469796);
                    lcSqlquery += StringTable.GetString(2469909);
                    lcSqlquery += StringTable.GetString(2470022);
                    lcSqlquery += StringTable.GetString(2470135);
                    lcSqlquery += StringTable.GetString(2470248);
                    lcSqlquery += StringTable.GetString(2470363);
                    // The client condition is added in two places in the bounced body, here and at
                    // 437, so a client filter narrows both parts of this body.
                    lcSqlquery += StringTable.GetString(2470478) + lcClientcond;
                    lcSqlquery += StringTable.GetString(2469356) + lcSqldate + StringTable.GetString(259489);
                    lcSqlquery += StringTable.GetString(2469241);
                    lcSqlquery += StringTable.GetString(2470589);
                    lcSqlquery += StringTable.GetString(2470612);
                    lcSqlquery += StringTable.GetString(2470655);
                    lcSqlquery += StringTable.GetString(1688347);
                    lcSqlquery += StringTable.GetString(1688440) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(2470770) + lcClientcond + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(2470859);
                    lcSqlquery += StringTable.GetString(1688535) + lcSqldate + StringTable.GetString(259489);
                    lcSqlquery += StringTable.GetString(2470970);
                }
                else if (tnPrintonlyFailures == 1)
                {
                    // Failures mode builds the client condition exactly as bounced mode does, but
                    // its body is shorter. It reuses fragments 2468887 to 2469142 and 2469356 to
                    // 2469241.
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcClientcond = StringTable.GetString(1225765) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(1225840)) + StringTable.GetString(588836);
                    }
                    lcSqlquery += StringTable.GetString(2470987);
                    lcSqlquery += StringTable.GetString(2468887);
                    lcSqlquery += StringTable.GetString(2468930);
                    lcSqlquery += StringTable.GetString(2469045);
                    lcSqlquery += StringTable.GetString(2469142) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                    lcSqlquery += StringTable.GetString(2471022) + lcClientcond;
                    lcSqlquery += StringTable.GetString(2469356) + lcSqldate + StringTable.GetString(259489);
                    lcSqlquery += StringTable.GetString(2469241);
                    lcSqlquery += StringTable.GetString(2471198);
                }
                else
                {
                    // In the normal mode, tcClientfilter becomes four separate conditions. Each
                    // uses its own wrapper and its own replacement for entry 488719: lcClientcond
                    // goes with the cash filter, lcClientfocond with the F&O settlement filter,
                    // lcClientfodcond with tcFodbillfilter and lcClientfoccond with
                    // tcFocbillfilter.
                    if (!string.IsNullOrEmpty(tcClientfilter))
                    {
                        lcClientcond = StringTable.GetString(588748) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(588793)) + StringTable.GetString(588836);
                        lcClientfocond = StringTable.GetString(657018) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(657067)) + StringTable.GetString(588836);
                        lcClientfodcond = StringTable.GetString(1340539) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(2471211)) + StringTable.GetString(588836);
                        lcClientfoccond = StringTable.GetString(1340635) + tcClientfilter.Replace(StringTable.GetString(488719), StringTable.GetString(2471258)) + StringTable.GetString(588836);
                    }

                    // With merge on, three body shapes exist: no name filter with angles 50 to 53,
                    // no name filter with any other angle, and a name filter. With merge off, two
                    // shapes exist, chosen only by the name filter.
                    if (tnMergecontract == 1)
                    {
                        if (string.IsNullOrEmpty(tcClientnamefilter))
                        {
                            // Angles 50, 51, 52 and 53 share this body. Inside it only 52 and 53
                            // differ, through lcSqlproxy.
                            if (tnAngleselection == 50 || tnAngleselection == 51 || tnAngleselection == 52 || tnAngleselection == 53)
                            {
                                lcSqlproxy = string.Empty;
                                // lcSqlproxy is entry 2471305 for angles 52 and 53 and empty for
                                // 50 and 51. It is appended after many fragments below, so an
                                // empty value leaves those fragments unchanged.
                                if (tnAngleselection == 52 || tnAngleselection == 53)
                                    lcSqlproxy = StringTable.GetString(2471305);
                                lcSqlquery += StringTable.GetString(2470987);
                                lcSqlquery += StringTable.GetString(2471316);
                                lcSqlquery += StringTable.GetString(2471401);
                                lcSqlquery += StringTable.GetString(2132870);
                                lcSqlquery += StringTable.GetString(2471482);
                                lcSqlquery += StringTable.GetString(2471563);
                                lcSqlquery += StringTable.GetString(2471662);
                                lcSqlquery += StringTable.GetString(487264) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                // The cash settlement filter, the client condition and the branch
                                // list are joined with nothing in between. The text of each one
                                // therefore has to fit at this point of the statement as it
                                // stands.
                                lcSqlquery += tcCashsettlementfilter + lcClientcond + lcCollectbranches;
                                lcSqlquery += StringTable.GetString(2471777) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2471864) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2471943) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2472014) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2472085) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2472156);
                                lcSqlquery += StringTable.GetString(2472241);
                                lcSqlquery += StringTable.GetString(2472310);
                                lcSqlquery += StringTable.GetString(2472385) + lcSqlproxy;
                                // The two date-bounded fragments are added only when
                                // tnGlobalcontract is 0. Any other value leaves this part of the
                                // query without a date restriction.
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2472512) + lcSqlproxy + StringTable.GetString(2472567) + lcSqldate + StringTable.GetString(259489);
                                    lcSqlquery += StringTable.GetString(2472588) + lcSqldate + StringTable.GetString(259489);
                                }
                                // Only the cash part of this body uses entry 2472649 for
                                // commodity-only clients. The F&O and bill parts use 2474341.
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2472649);
                                }
                                lcSqlquery += StringTable.GetString(2472746);
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2472840);
                                lcSqlquery += StringTable.GetString(2472889);
                                lcSqlquery += StringTable.GetString(2472938);
                                lcSqlquery += StringTable.GetString(2472991);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(1672496);
                                lcSqlquery += StringTable.GetString(587124);
                                lcSqlquery += StringTable.GetString(1040371);
                                lcSqlquery += StringTable.GetString(2473034);
                                lcSqlquery += StringTable.GetString(2473111);
                                lcSqlquery += StringTable.GetString(2473202);
                                lcSqlquery += StringTable.GetString(1343592) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                // The F&O part pairs the F&O settlement filter with lcClientfocond
                                // and the head-office branch list, and closes them with entry
                                // 5273.
                                lcSqlquery += tcFosettlementfilter + lcClientfocond + lcCollectheadofficebranches + StringTable.GetString(5273);
                                lcSqlquery += StringTable.GetString(2473354) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2473445) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2473528) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2473603) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2473678) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2473753);
                                lcSqlquery += StringTable.GetString(2473842);
                                lcSqlquery += StringTable.GetString(2473915);
                                lcSqlquery += StringTable.GetString(2473994);
                                lcSqlquery += StringTable.GetString(2474085);
                                lcSqlquery += StringTable.GetString(2474160);
                                lcSqlquery += StringTable.GetString(2474209) + lcSqlproxy;
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2474489) + lcSqlproxy + StringTable.GetString(2472567) + lcSqldate + StringTable.GetString(259489);
                                    lcSqlquery += StringTable.GetString(2474546) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2474611);
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2096552);
                                lcSqlquery += StringTable.GetString(2096605);
                                lcSqlquery += StringTable.GetString(2474686);
                                lcSqlquery += StringTable.GetString(2474737);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(2474784);
                                lcSqlquery += StringTable.GetString(2474817);
                                lcSqlquery += StringTable.GetString(2474894);
                                lcSqlquery += StringTable.GetString(1105053);
                                lcSqlquery += StringTable.GetString(2474967);
                                lcSqlquery += StringTable.GetString(2475040);
                                lcSqlquery += StringTable.GetString(2475127);
                                lcSqlquery += StringTable.GetString(1344980) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                // The bill part wraps tcFodbillfilter between two 5273 entries and
                                // ends with 1023267. An empty bill filter just leaves the two
                                // wrappers next to each other.
                                lcSqlquery += StringTable.GetString(5273) + tcFodbillfilter + StringTable.GetString(5273) + lcClientfodcond + StringTable.GetString(1023267);
                                lcSqlquery += StringTable.GetString(1345033);
                                // This merge body appends the file branch list after entry
                                // 2475311. The other merge and name-filter bodies use 1345116 at
                                // the matching point.
                                lcSqlquery += StringTable.GetString(2475311) + lcCollectfilebranches;
                                lcSqlquery += StringTable.GetString(1345177);
                                lcSqlquery += StringTable.GetString(1345276);
                                lcSqlquery += StringTable.GetString(1345367);
                                lcSqlquery += StringTable.GetString(2475372);
                                lcSqlquery += StringTable.GetString(2475437) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2475536) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2475627) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2475710) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2475793) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2475876);
                                lcSqlquery += StringTable.GetString(2475973);
                                lcSqlquery += StringTable.GetString(2476054);
                                lcSqlquery += StringTable.GetString(2476141);
                                lcSqlquery += StringTable.GetString(2476240);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    // The two bill parts have one date-bounded fragment each,
                                    // unlike the cash and F&O parts, which have two.
                                    lcSqlquery += StringTable.GetString(2476323) + lcSqlproxy + StringTable.GetString(2472567) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(1928411);
                                lcSqlquery += StringTable.GetString(2476386);
                                lcSqlquery += StringTable.GetString(2472938);
                                lcSqlquery += StringTable.GetString(2476439);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(2474784);
                                lcSqlquery += StringTable.GetString(2476486);
                                lcSqlquery += StringTable.GetString(2476567);
                                lcSqlquery += StringTable.GetString(1040371);
                                lcSqlquery += StringTable.GetString(1581548);
                                lcSqlquery += StringTable.GetString(2473111);
                                lcSqlquery += StringTable.GetString(2476644);
                                lcSqlquery += StringTable.GetString(1345792) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                // The second bill part pairs tcFocbillfilter with lcClientfoccond,
                                // and then adds the file sub-branch head-office list at 596.
                                lcSqlquery += StringTable.GetString(5273) + tcFocbillfilter + StringTable.GetString(5273) + lcClientfoccond + StringTable.GetString(1023267);
                                lcSqlquery += StringTable.GetString(1345845);
                                lcSqlquery += StringTable.GetString(2476828) + lcCollectfilesubbranchho;
                                lcSqlquery += StringTable.GetString(1345989);
                                lcSqlquery += StringTable.GetString(1346088);
                                lcSqlquery += StringTable.GetString(1345367);
                                lcSqlquery += StringTable.GetString(2476889) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2476988) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2477079) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2477162) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2477245) + lcSqlproxy;
                                lcSqlquery += StringTable.GetString(2477328);
                                lcSqlquery += StringTable.GetString(2477425);
                                lcSqlquery += StringTable.GetString(2477506);
                                lcSqlquery += StringTable.GetString(2477593);
                                lcSqlquery += StringTable.GetString(2477692);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2477775) + lcSqlproxy + StringTable.GetString(2472567) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(1930167);
                                lcSqlquery += StringTable.GetString(1930040);
                                lcSqlquery += StringTable.GetString(2477840);
                                lcSqlquery += StringTable.GetString(2477885);
                                // Closes the angle 50 to 53 merge body with entry 1027034, which
                                // also closed the segment splice at 195.
                                lcSqlquery += StringTable.GetString(1027034);
                            }
                            else
                            {
                                // This merge body serves angles outside 50 to 53. It adds no
                                // lcSqlproxy text, and it has extra angle-specific filters at 675,
                                // 714 and 750.
                                lcSqlquery += StringTable.GetString(2477924);
                                lcSqlquery += StringTable.GetString(2477969);
                                lcSqlquery += StringTable.GetString(2473111);
                                lcSqlquery += StringTable.GetString(2471662);
                                lcSqlquery += StringTable.GetString(1018089) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                lcSqlquery += tcCashsettlementfilter + lcClientcond + lcCollectbranches;
                                lcSqlquery += StringTable.GetString(2471777);
                                lcSqlquery += StringTable.GetString(2471864);
                                lcSqlquery += StringTable.GetString(2471943);
                                lcSqlquery += StringTable.GetString(2472014);
                                lcSqlquery += StringTable.GetString(2472085);
                                lcSqlquery += StringTable.GetString(2472156);
                                lcSqlquery += StringTable.GetString(2472241);
                                lcSqlquery += StringTable.GetString(2472310);
                                lcSqlquery += StringTable.GetString(2472385);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    // This body uses its own commodity fragment, 2478048, in the
                                    // cash part, while the later parts keep 2474341.
                                    lcSqlquery += StringTable.GetString(2478048);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                                    lcSqlquery += StringTable.GetString(2472588) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2472746);
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2478250);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(2478297);
                                lcSqlquery += StringTable.GetString(2478396);
                                lcSqlquery += StringTable.GetString(2478505);
                                lcSqlquery += StringTable.GetString(1343592) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                lcSqlquery += tcFosettlementfilter + lcClientfocond + lcCollectheadofficebranches + StringTable.GetString(5273);
                                lcSqlquery += StringTable.GetString(2473354);
                                lcSqlquery += StringTable.GetString(2473445);
                                lcSqlquery += StringTable.GetString(2473528);
                                lcSqlquery += StringTable.GetString(2473603);
                                lcSqlquery += StringTable.GetString(2473678);
                                lcSqlquery += StringTable.GetString(2473753);
                                lcSqlquery += StringTable.GetString(2473842);
                                lcSqlquery += StringTable.GetString(2473915);
                                lcSqlquery += StringTable.GetString(2474209);
                                lcSqlquery += StringTable.GetString(2473994);
                                lcSqlquery += StringTable.GetString(2474085);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                // Angle 4 adds entry 2411246 to the F&O part only.
                                if (tnAngleselection == 4)
                                {
                                    lcSqlquery += StringTable.GetString(2411246);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                                    lcSqlquery += StringTable.GetString(2474546) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2474611);
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2478665);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(2474784);
                                lcSqlquery += StringTable.GetString(2478716);
                                lcSqlquery += StringTable.GetString(2473111);
                                lcSqlquery += StringTable.GetString(2475127);
                                lcSqlquery += StringTable.GetString(1344980) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                lcSqlquery += StringTable.GetString(5273) + tcFodbillfilter + StringTable.GetString(5273) + lcClientfodcond + StringTable.GetString(1023267);
                                lcSqlquery += StringTable.GetString(1345033);
                                lcSqlquery += StringTable.GetString(1345116) + lcCollectfilebranches;
                                lcSqlquery += StringTable.GetString(1345177);
                                lcSqlquery += StringTable.GetString(1345276);
                                lcSqlquery += StringTable.GetString(1345367);
                                lcSqlquery += StringTable.GetString(2475372);
                                lcSqlquery += StringTable.GetString(2475437);
                                lcSqlquery += StringTable.GetString(2475536);
                                lcSqlquery += StringTable.GetString(2475627);
                                lcSqlquery += StringTable.GetString(2475710);
                                lcSqlquery += StringTable.GetString(2475793);
                                lcSqlquery += StringTable.GetString(2475876);
                                lcSqlquery += StringTable.GetString(2475973);
                                lcSqlquery += StringTable.GetString(2476054);
                                lcSqlquery += StringTable.GetString(2476141);
                                lcSqlquery += StringTable.GetString(2476240);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                // Angles 4 and 5 add entry 1581371 to each of the two bill parts,
                                // here and at 750.
                                if (tnAngleselection == 4 || tnAngleselection == 5)
                                {
                                    lcSqlquery += StringTable.GetString(1581371);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2478797) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2478880);
                                lcSqlquery += StringTable.GetString(1343364);
                                lcSqlquery += StringTable.GetString(2474784);
                                lcSqlquery += StringTable.GetString(2476486);
                                lcSqlquery += StringTable.GetString(2473111);
                                lcSqlquery += StringTable.GetString(2476644);
                                lcSqlquery += StringTable.GetString(1345792) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                                lcSqlquery += StringTable.GetString(5273) + tcFocbillfilter + StringTable.GetString(5273) + lcClientfoccond + StringTable.GetString(1023267);
                                lcSqlquery += StringTable.GetString(1345845);
                                lcSqlquery += StringTable.GetString(1345928) + lcCollectfilesubbranchho;
                                lcSqlquery += StringTable.GetString(1345989);
                                lcSqlquery += StringTable.GetString(1346088);
                                lcSqlquery += StringTable.GetString(1345367);
                                lcSqlquery += StringTable.GetString(2476889);
                                lcSqlquery += StringTable.GetString(2476988);
                                lcSqlquery += StringTable.GetString(2477079);
                                lcSqlquery += StringTable.GetString(2477162);
                                lcSqlquery += StringTable.GetString(2477245);
                                lcSqlquery += StringTable.GetString(2477328);
                                lcSqlquery += StringTable.GetString(2477425);
                                lcSqlquery += StringTable.GetString(2477506);
                                lcSqlquery += StringTable.GetString(2477593);
                                lcSqlquery += StringTable.GetString(2477692);
                                if (tnOnlyCommodityclients == 1)
                                {
                                    lcSqlquery += StringTable.GetString(2474341);
                                }
                                if (tnAngleselection == 4 || tnAngleselection == 5)
                                {
                                    lcSqlquery += StringTable.GetString(1581371);
                                }
                                if (tnGlobalcontract == 0)
                                {
                                    lcSqlquery += StringTable.GetString(2478797) + lcSqldate + StringTable.GetString(259489);
                                }
                                lcSqlquery += StringTable.GetString(2472817);
                                lcSqlquery += StringTable.GetString(2478931);
                                lcSqlquery += StringTable.GetString(1459407);
                                lcSqlquery += StringTable.GetString(2468850);
                                lcSqlquery += StringTable.GetString(2478982);
                                lcSqlquery += StringTable.GetString(2479093);
                                lcSqlquery += StringTable.GetString(2479212);
                                lcSqlquery += StringTable.GetString(2479301);
                                lcSqlquery += StringTable.GetString(2479326);
                                lcSqlquery += StringTable.GetString(213339);
                            }
                        }
                        else
                        {
                            // This merge body with a client name filter puts tcClientnamefilter
                            // into each of the four parts. Angles 50 and 51 add extra fragments at
                            // several points.
                            lcSqlquery += StringTable.GetString(2477924);
                            lcSqlquery += StringTable.GetString(2479405);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2479502);
                            }
                            lcSqlquery += StringTable.GetString(2478396);
                            lcSqlquery += StringTable.GetString(2479585);
                            lcSqlquery += StringTable.GetString(1018089) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                            lcSqlquery += StringTable.GetString(1343206);
                            // tcClientnamefilter is inserted verbatim after 1343289, so its text
                            // becomes part of the statement. It is inserted again in the other
                            // three parts and once more in the shared tail at 1195.
                            lcSqlquery += StringTable.GetString(1343289) + tcClientnamefilter;
                            lcSqlquery += tcCashsettlementfilter + lcClientcond + lcCollectbranches;
                            lcSqlquery += StringTable.GetString(2471777);
                            lcSqlquery += StringTable.GetString(2471864);
                            lcSqlquery += StringTable.GetString(2471943);
                            lcSqlquery += StringTable.GetString(2472014);
                            lcSqlquery += StringTable.GetString(2472085);
                            lcSqlquery += StringTable.GetString(2472385);
                            // Here the cash and F&O date-bounded fragments are added whatever
                            // tnGlobalcontract is. In the two bill parts of this body (869, 907)
                            // they still depend on it.
                            lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2472588) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2472746);
                            if (tnOnlyCommodityclients == 1)
                            {
                                lcSqlquery += StringTable.GetString(2472649);
                            }
                            lcSqlquery += StringTable.GetString(2472817);
                            lcSqlquery += StringTable.GetString(2478250);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2479694);
                            }
                            lcSqlquery += StringTable.GetString(1343364);
                            lcSqlquery += StringTable.GetString(2478297);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2479735);
                            }
                            lcSqlquery += StringTable.GetString(2478396);
                            lcSqlquery += StringTable.GetString(2479822);
                            lcSqlquery += StringTable.GetString(1343592) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                            lcSqlquery += StringTable.GetString(1344656);
                            lcSqlquery += StringTable.GetString(1344743) + tcClientnamefilter;
                            lcSqlquery += tcFosettlementfilter + lcClientfocond + lcCollectheadofficebranches + StringTable.GetString(5273);
                            lcSqlquery += StringTable.GetString(2473354);
                            lcSqlquery += StringTable.GetString(2473445);
                            lcSqlquery += StringTable.GetString(2473528);
                            lcSqlquery += StringTable.GetString(2473603);
                            lcSqlquery += StringTable.GetString(2473678);
                            lcSqlquery += StringTable.GetString(2474209);
                            lcSqlquery += StringTable.GetString(2473994);
                            lcSqlquery += StringTable.GetString(2474085);
                            if (tnOnlyCommodityclients == 1)
                            {
                                lcSqlquery += StringTable.GetString(2474341);
                            }
                            if (tnGlobalcontract == 0)
                            {
                                lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                                lcSqlquery += StringTable.GetString(2474546) + lcSqldate + StringTable.GetString(259489);
                            }
                            lcSqlquery += StringTable.GetString(2474611);
                            lcSqlquery += StringTable.GetString(2472817);
                            lcSqlquery += StringTable.GetString(2478665);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2479976);
                            }
                            lcSqlquery += StringTable.GetString(1343364);
                            lcSqlquery += StringTable.GetString(1040036);
                            lcSqlquery += StringTable.GetString(2478716);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2480021);
                            }
                            lcSqlquery += StringTable.GetString(2473111);
                            // Angle 3 adds entry 1343124 right after 2480090. Any other angle adds
                            // an empty string, and the second bill part repeats the same choice at
                            // 887.
                            lcSqlquery += StringTable.GetString(2480090) + (tnAngleselection == 3 ? StringTable.GetString(1343124) : "");
                            lcSqlquery += StringTable.GetString(1344980) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                            lcSqlquery += StringTable.GetString(5273) + tcFodbillfilter + StringTable.GetString(5273) + lcClientfodcond + StringTable.GetString(1023267);
                            lcSqlquery += StringTable.GetString(1345033);
                            lcSqlquery += StringTable.GetString(1345116) + lcCollectfilebranches;
                            lcSqlquery += StringTable.GetString(1345177);
                            lcSqlquery += StringTable.GetString(1345276);
                            lcSqlquery += StringTable.GetString(1345367);
                            lcSqlquery += StringTable.GetString(2475372);
                            lcSqlquery += StringTable.GetString(2475437);
                            lcSqlquery += StringTable.GetString(2475536);
                            lcSqlquery += StringTable.GetString(2475627);
                            lcSqlquery += StringTable.GetString(2475710);
                            lcSqlquery += StringTable.GetString(2475793);
                            lcSqlquery += StringTable.GetString(2476141);
                            lcSqlquery += StringTable.GetString(2476240);
                            if (tnOnlyCommodityclients == 1)
                            {
                                lcSqlquery += StringTable.GetString(2474341);
                            }
                            if (tnGlobalcontract == 0)
                            {
                                lcSqlquery += StringTable.GetString(2478797) + lcSqldate + StringTable.GetString(259489);
                            }
                            // In the first bill part the name filter comes after fragment 2480365,
                            // following the date test, not next to the firm number as in the cash
                            // and F&O parts.
                            lcSqlquery += StringTable.GetString(2480270);
                            lcSqlquery += StringTable.GetString(2480365) + tcClientnamefilter;
                            lcSqlquery += StringTable.GetString(2472817);
                            lcSqlquery += StringTable.GetString(2478880);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2480452);
                            }
                            lcSqlquery += StringTable.GetString(1343364);
                            lcSqlquery += StringTable.GetString(1040036);
                            lcSqlquery += StringTable.GetString(2476486);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2480497);
                            }
                            lcSqlquery += StringTable.GetString(2473111);
                            lcSqlquery += StringTable.GetString(2480566) + (tnAngleselection == 3 ? StringTable.GetString(1343124) : "");
                            lcSqlquery += StringTable.GetString(1345792) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                            lcSqlquery += StringTable.GetString(5273) + tcFocbillfilter + StringTable.GetString(5273) + lcClientfoccond + StringTable.GetString(1023267);
                            lcSqlquery += StringTable.GetString(1345845);
                            lcSqlquery += StringTable.GetString(1345928) + lcCollectfilesubbranchho;
                            lcSqlquery += StringTable.GetString(1345989);
                            lcSqlquery += StringTable.GetString(1346088);
                            lcSqlquery += StringTable.GetString(1345367);
                            lcSqlquery += StringTable.GetString(2476889);
                            lcSqlquery += StringTable.GetString(2476988);
                            lcSqlquery += StringTable.GetString(2477079);
                            lcSqlquery += StringTable.GetString(2477162);
                            lcSqlquery += StringTable.GetString(2477593);
                            lcSqlquery += StringTable.GetString(2477692);
                            if (tnOnlyCommodityclients == 1)
                            {
                                lcSqlquery += StringTable.GetString(2474341);
                            }
                            if (tnGlobalcontract == 0)
                            {
                                lcSqlquery += StringTable.GetString(2478797) + lcSqldate + StringTable.GetString(259489);
                            }
                            lcSqlquery += StringTable.GetString(2477245);
                            lcSqlquery += StringTable.GetString(2480746);
                            lcSqlquery += StringTable.GetString(2480841) + tcClientnamefilter;
                            lcSqlquery += StringTable.GetString(2472817);
                            lcSqlquery += StringTable.GetString(2478931);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2480928);
                            }
                            lcSqlquery += StringTable.GetString(1459407);
                            lcSqlquery += StringTable.GetString(2468850);
                            lcSqlquery += StringTable.GetString(2478982);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2480973);
                            }
                            lcSqlquery += StringTable.GetString(2479093);
                            lcSqlquery += StringTable.GetString(2479212);
                            lcSqlquery += StringTable.GetString(2479301);
                            lcSqlquery += StringTable.GetString(2479326);
                            if (tnAngleselection == 50 || tnAngleselection == 51)
                            {
                                lcSqlquery += StringTable.GetString(2481058);
                            }
                            lcSqlquery += StringTable.GetString(213339);
                        }
                    }
                    else if (string.IsNullOrEmpty(tcClientnamefilter))
                    {
                        // With merge off and no name filter, one body with a cash part and an F&O
                        // part is used. It closes with entry 161613.
                        lcSqlquery += StringTable.GetString(2468850);
                        lcSqlquery += StringTable.GetString(2481117);
                        lcSqlquery += StringTable.GetString(965774);
                        lcSqlquery += StringTable.GetString(1040371);
                        lcSqlquery += StringTable.GetString(965851);
                        lcSqlquery += StringTable.GetString(2481192);
                        lcSqlquery += StringTable.GetString(1673731);
                        lcSqlquery += StringTable.GetString(2473111);
                        lcSqlquery += StringTable.GetString(2481269);
                        lcSqlquery += StringTable.GetString(1018089) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                        lcSqlquery += tcCashsettlementfilter + lcClientcond + lcCollectbranches;
                        lcSqlquery += StringTable.GetString(2472156);
                        lcSqlquery += StringTable.GetString(2472241);
                        lcSqlquery += StringTable.GetString(2472310);
                        lcSqlquery += StringTable.GetString(2481413);
                        lcSqlquery += StringTable.GetString(2481500);
                        lcSqlquery += StringTable.GetString(2471777);
                        lcSqlquery += StringTable.GetString(2471864);
                        lcSqlquery += StringTable.GetString(2471943);
                        lcSqlquery += StringTable.GetString(2472014);
                        lcSqlquery += StringTable.GetString(2472085);
                        lcSqlquery += StringTable.GetString(2472385);
                        if (tnOnlyCommodityclients == 1)
                        {
                            lcSqlquery += StringTable.GetString(2472649);
                        }
                        if (tnGlobalcontract == 0)
                        {
                            lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2472588) + lcSqldate + StringTable.GetString(259489);
                        }
                        lcSqlquery += StringTable.GetString(2472746);
                        lcSqlquery += StringTable.GetString(2481571);
                        lcSqlquery += StringTable.GetString(1104066);
                        lcSqlquery += StringTable.GetString(1103883);
                        lcSqlquery += StringTable.GetString(1103940);
                        lcSqlquery += StringTable.GetString(2481626);
                        lcSqlquery += StringTable.GetString(2481679);
                        lcSqlquery += StringTable.GetString(1343364);
                        lcSqlquery += StringTable.GetString(2481738);
                        lcSqlquery += StringTable.GetString(1210442);
                        lcSqlquery += StringTable.GetString(1040371);
                        lcSqlquery += StringTable.GetString(2473034);
                        lcSqlquery += StringTable.GetString(2481815);
                        lcSqlquery += StringTable.GetString(1673731);
                        lcSqlquery += StringTable.GetString(2473111);
                        lcSqlquery += StringTable.GetString(2481896);
                        lcSqlquery += StringTable.GetString(1343592) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                        lcSqlquery += tcFosettlementfilter + lcClientfocond + lcCollectheadofficebranches + StringTable.GetString(5273);
                        lcSqlquery += StringTable.GetString(2473753);
                        lcSqlquery += StringTable.GetString(2473842);
                        lcSqlquery += StringTable.GetString(2473915);
                        lcSqlquery += StringTable.GetString(2473354);
                        lcSqlquery += StringTable.GetString(1505758);
                        lcSqlquery += StringTable.GetString(2473445);
                        lcSqlquery += StringTable.GetString(2473528);
                        lcSqlquery += StringTable.GetString(2473603);
                        lcSqlquery += StringTable.GetString(2473678);
                        lcSqlquery += StringTable.GetString(2473994);
                        lcSqlquery += StringTable.GetString(2474085);
                        lcSqlquery += StringTable.GetString(2474209);
                        if (tnOnlyCommodityclients == 1)
                        {
                            lcSqlquery += StringTable.GetString(2474341);
                        }
                        if (tnGlobalcontract == 0)
                        {
                            lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2474546) + lcSqldate + StringTable.GetString(259489);
                        }
                        lcSqlquery += StringTable.GetString(2474611);
                        lcSqlquery += StringTable.GetString(473469);
                        lcSqlquery += StringTable.GetString(2482046);
                        lcSqlquery += StringTable.GetString(1925668);
                        lcSqlquery += StringTable.GetString(2482097);
                        lcSqlquery += StringTable.GetString(1925715);
                        lcSqlquery += StringTable.GetString(2482148);
                        lcSqlquery += StringTable.GetString(2482199);
                        lcSqlquery += StringTable.GetString(161613);
                    }
                    else
                    {
                        // This matches the merge-off body above except for five differences:
                        // 2482252 in place of 2481269, the name filter added to both parts,
                        // commodity fragment 2482426 in the cash part, 2482525 in place of
                        // 2481896, and closing entry 213339 in place of 161613.
                        lcSqlquery += StringTable.GetString(2468850);
                        lcSqlquery += StringTable.GetString(2481117);
                        lcSqlquery += StringTable.GetString(965774);
                        lcSqlquery += StringTable.GetString(1040371);
                        lcSqlquery += StringTable.GetString(965851);
                        lcSqlquery += StringTable.GetString(2481192);
                        lcSqlquery += StringTable.GetString(1673731);
                        lcSqlquery += StringTable.GetString(2473111);
                        lcSqlquery += StringTable.GetString(2482252);
                        lcSqlquery += StringTable.GetString(1018089) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                        lcSqlquery += StringTable.GetString(1343206);
                        lcSqlquery += StringTable.GetString(1343289) + tcClientnamefilter;
                        lcSqlquery += tcCashsettlementfilter + lcClientcond + lcCollectbranches;
                        lcSqlquery += StringTable.GetString(2472156);
                        lcSqlquery += StringTable.GetString(2472241);
                        lcSqlquery += StringTable.GetString(2472310);
                        lcSqlquery += StringTable.GetString(2481413);
                        lcSqlquery += StringTable.GetString(2481500);
                        lcSqlquery += StringTable.GetString(2471777);
                        lcSqlquery += StringTable.GetString(2471864);
                        lcSqlquery += StringTable.GetString(2471943);
                        lcSqlquery += StringTable.GetString(2472014);
                        lcSqlquery += StringTable.GetString(2472085);
                        lcSqlquery += StringTable.GetString(2472385);
                        if (tnOnlyCommodityclients == 1)
                        {
                            lcSqlquery += StringTable.GetString(2482426);
                        }
                        if (tnGlobalcontract == 0)
                        {
                            lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2472588) + lcSqldate + StringTable.GetString(259489);
                        }
                        lcSqlquery += StringTable.GetString(2472746);
                        lcSqlquery += StringTable.GetString(2481571);
                        lcSqlquery += StringTable.GetString(1104066);
                        lcSqlquery += StringTable.GetString(1103883);
                        lcSqlquery += StringTable.GetString(1103940);
                        lcSqlquery += StringTable.GetString(2481626);
                        lcSqlquery += StringTable.GetString(2481679);
                        lcSqlquery += StringTable.GetString(1343364);
                        lcSqlquery += StringTable.GetString(2481738);
                        lcSqlquery += StringTable.GetString(1210442);
                        lcSqlquery += StringTable.GetString(1040371);
                        lcSqlquery += StringTable.GetString(2473034);
                        lcSqlquery += StringTable.GetString(2481815);
                        lcSqlquery += StringTable.GetString(1673731);
                        lcSqlquery += StringTable.GetString(2473111);
                        lcSqlquery += StringTable.GetString(2482525);
                        lcSqlquery += StringTable.GetString(1343592) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                        lcSqlquery += StringTable.GetString(1344656);
                        lcSqlquery += StringTable.GetString(1344743) + tcClientnamefilter;
                        lcSqlquery += tcFosettlementfilter + lcClientfocond + lcCollectheadofficebranches + StringTable.GetString(5273);
                        lcSqlquery += StringTable.GetString(2473753);
                        lcSqlquery += StringTable.GetString(2473842);
                        lcSqlquery += StringTable.GetString(2473915);
                        lcSqlquery += StringTable.GetString(2473354);
                        lcSqlquery += StringTable.GetString(2473445);
                        lcSqlquery += StringTable.GetString(2473528);
                        lcSqlquery += StringTable.GetString(2473603);
                        lcSqlquery += StringTable.GetString(2473678);
                        lcSqlquery += StringTable.GetString(1505758);
                        lcSqlquery += StringTable.GetString(2473994);
                        lcSqlquery += StringTable.GetString(2474085);
                        lcSqlquery += StringTable.GetString(2474209);
                        if (tnOnlyCommodityclients == 1)
                        {
                            lcSqlquery += StringTable.GetString(2474341);
                        }
                        if (tnGlobalcontract == 0)
                        {
                            lcSqlquery += StringTable.GetString(2478175) + lcSqldate + StringTable.GetString(259489);
                            lcSqlquery += StringTable.GetString(2474546) + lcSqldate + StringTable.GetString(259489);
                        }
                        lcSqlquery += StringTable.GetString(2474611);
                        lcSqlquery += StringTable.GetString(473469);
                        lcSqlquery += StringTable.GetString(2482046);
                        lcSqlquery += StringTable.GetString(1925668);
                        lcSqlquery += StringTable.GetString(2482097);
                        lcSqlquery += StringTable.GetString(1925715);
                        lcSqlquery += StringTable.GetString(2482148);
                        lcSqlquery += StringTable.GetString(2482199);
                        lcSqlquery += StringTable.GetString(213339);
                    }
                }

                // The shared tail is appended after whichever body was chosen, whatever the mode.
                lcSqlquery += StringTable.GetString(2482705);
                lcSqlquery += StringTable.GetString(1228969);
                lcSqlquery += StringTable.GetString(1016408);
                lcSqlquery += StringTable.GetString(1016481);
                lcSqlquery += StringTable.GetString(1229058);
                lcSqlquery += StringTable.GetString(1229131);
                lcSqlquery += StringTable.GetString(1229196);
                lcSqlquery += StringTable.GetString(1229265);
                lcSqlquery += StringTable.GetString(1016924);
                lcSqlquery += StringTable.GetString(1229342);
                lcSqlquery += StringTable.GetString(1229435);
                lcSqlquery += StringTable.GetString(1229550);
                lcSqlquery += StringTable.GetString(1229665);
                lcSqlquery += StringTable.GetString(1229780);
                lcSqlquery += StringTable.GetString(1229873);
                lcSqlquery += StringTable.GetString(1230005);
                lcSqlquery += StringTable.GetString(1230137);
                lcSqlquery += StringTable.GetString(2482802);
                lcSqlquery += StringTable.GetString(1230384);
                lcSqlquery += StringTable.GetString(2482887);
                lcSqlquery += StringTable.GetString(2482984);
                lcSqlquery += StringTable.GetString(2483069);
                lcSqlquery += StringTable.GetString(2483154);
                lcSqlquery += StringTable.GetString(2483239);
                lcSqlquery += StringTable.GetString(2483320);
                // Bounced and failures modes add the five fragments 2483413 to 2483585. Merge-off
                // adds 2483626 to 2483974. Merge-on always adds 2483974 first.
                if (tnPrintonlybounced == 1 || tnPrintonlyFailures == 1)
                {
                    lcSqlquery += StringTable.GetString(2483413);
                    lcSqlquery += StringTable.GetString(2483454);
                    lcSqlquery += StringTable.GetString(2483503);
                    lcSqlquery += StringTable.GetString(2483544);
                    lcSqlquery += StringTable.GetString(2483585);
                }
                else if (tnMergecontract == 0)
                {
                    lcSqlquery += StringTable.GetString(2483626);
                    lcSqlquery += StringTable.GetString(2483707);
                    lcSqlquery += StringTable.GetString(2483804);
                    lcSqlquery += StringTable.GetString(2483885);
                    lcSqlquery += StringTable.GetString(2483974);
                }
                else
                {
                    lcSqlquery += StringTable.GetString(2483974);
                    // With merge on, angles 50, 51 and 53 add three fragments after 2483974. Angle
                    // 52 is left out here even though it used the angle 50 to 53 body above.
                    if (tnAngleselection == 50 || tnAngleselection == 51 || tnAngleselection == 53)
                    {
                        lcSqlquery += StringTable.GetString(2483626);
                        lcSqlquery += StringTable.GetString(2483804);
                        lcSqlquery += StringTable.GetString(2483885);
                    }
                }
                lcSqlquery += StringTable.GetString(1231187);
                lcSqlquery += StringTable.GetString(2484063);
                lcSqlquery += StringTable.GetString(1231440);
                lcSqlquery += StringTable.GetString(1231531);
                lcSqlquery += StringTable.GetString(1231648);
                lcSqlquery += StringTable.GetString(2484154);
                lcSqlquery += StringTable.GetString(2484259);
                lcSqlquery += StringTable.GetString(1232007);
                lcSqlquery += StringTable.GetString(1232157);
                lcSqlquery += StringTable.GetString(1232307);
                lcSqlquery += StringTable.GetString(2484358);
                lcSqlquery += StringTable.GetString(1232591);
                lcSqlquery += StringTable.GetString(2484461);
                lcSqlquery += StringTable.GetString(2484576);
                lcSqlquery += StringTable.GetString(2484683);
                lcSqlquery += StringTable.GetString(2484758);
                lcSqlquery += StringTable.GetString(2484843);
                lcSqlquery += StringTable.GetString(1708717);
                lcSqlquery += StringTable.GetString(1709368);
                lcSqlquery += StringTable.GetString(2484926);
                lcSqlquery += StringTable.GetString(2485047);
                // A non-zero segment adds two tail fragments, to match the segment section added
                // at the start of the statement.
                if (tnSegment != 0)
                {
                    lcSqlquery += StringTable.GetString(2081503);
                    lcSqlquery += StringTable.GetString(1710231);
                }
                lcSqlquery += StringTable.GetString(2053196);
                lcSqlquery += StringTable.GetString(2053285);
                lcSqlquery += StringTable.GetString(2053394);
                lcSqlquery += StringTable.GetString(2051811);
                lcSqlquery += StringTable.GetString(2051872);
                lcSqlquery += StringTable.GetString(2051967);
                lcSqlquery += StringTable.GetString(479627);
                lcSqlquery += StringTable.GetString(1708756);
                lcSqlquery += StringTable.GetString(1708855);
                lcSqlquery += StringTable.GetString(2485160);
                lcSqlquery += StringTable.GetString(2485249);
                lcSqlquery += StringTable.GetString(1237947) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                // The sub-branch head-office list, the sub-branch code list and the client name
                // filter are joined directly here in every mode. Each is empty when not set.
                lcSqlquery += StringTable.GetString(5273) + lcCollectsubbranchho + lcCollectsubbranchcode + tcClientnamefilter;
                // tnIgnoreeconfirm values 1 and 2 each add their own fragment. Any other value
                // adds none.
                if (tnIgnoreeconfirm == 1)
                {
                    lcSqlquery += StringTable.GetString(2485356);
                }
                else if (tnIgnoreeconfirm == 2)
                {
                    lcSqlquery += StringTable.GetString(1348294);
                }
                if (tnIgnoresubbroker == 1)
                {
                    lcSqlquery += StringTable.GetString(1225424);
                }
                if (tnIgnoreFamily == 1)
                {
                    lcSqlquery += StringTable.GetString(1225493);
                }
                lcSqlquery += StringTable.GetString(1347516);
                // The contract number range is added only when tnEntirecontract is 0. The double
                // bounds are turned into text with ToString, so 1500.0 becomes "1500", and a
                // fractional bound would use the current culture's decimal separator.
                if (tnEntirecontract == 0)
                {
                    lcSqlquery += StringTable.GetString(2485427) + tnStartcontractno.ToString() + StringTable.GetString(5273);
                    lcSqlquery += StringTable.GetString(2485492) + tnEndcontractno.ToString() + StringTable.GetString(5273);
                }
                // Ignoring institutions adds two fragments, 2485557 and 1348162, together.
                if (tnIgnoreinstitution == 1)
                {
                    lcSqlquery += StringTable.GetString(2485557);
                    lcSqlquery += StringTable.GetString(1348162);
                }
                if (tnOnlyQrcodeclients == 1)
                {
                    lcSqlquery += StringTable.GetString(1710434);
                }
                lcSqlquery += StringTable.GetString(1020939);
                lcSqlquery += StringTable.GetString(2485727);

                // The adapter is stored in loLdcommon.moDataadapter so the finally block can
                // dispose it. Fill on an already open connection leaves it open for the next two
                // queries.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlquery, loLdcommon.gcConn);
                loDatatabletemp = new DataTable();
                int lndataadap1 = loLdcommon.moDataadapter.Fill(loDatatabletemp);
                // No matching rows is reported with message 1240453 and a null return. The
                // temporary table is disposed here, and the finally block still disposes the
                // connection.
                if (loDatatabletemp.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.GetString(1240453);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)      // Global conn object
                        loLdcommon.gcConn.Close();
                    loDatatabletemp?.Dispose();
                    loDatatabletemp = null;
                    lcSqlquery = null;
                    return null;
                }

                // The second query fills the table that becomes the output. Its columns must
                // include every name assigned in the row loop, or the DataRow indexer throws and
                // the catch block returns null. Any rows it returns are kept ahead of the
                // generated rows.
                loDatatablereturn = new DataTable();
                lcSqlquery = StringTable.GetString(2485770);
                lcSqlquery += StringTable.GetString(2485835);
                lcSqlquery += StringTable.GetString(2485898);
                lcSqlquery += StringTable.GetString(2485963);
                lcSqlquery += StringTable.GetString(2486028);
                lcSqlquery += StringTable.GetString(2486095);
                lcSqlquery += StringTable.GetString(2486164);
                lcSqlquery += StringTable.GetString(2486229);
                lcSqlquery += StringTable.GetString(2486296);
                lcSqlquery += StringTable.GetString(2486365);
                lcSqlquery += StringTable.GetString(2486432);
                lcSqlquery += StringTable.GetString(2486493);
                lcSqlquery += StringTable.GetString(2486560);
                lcSqlquery += StringTable.GetString(2486623);
                lcSqlquery += StringTable.GetString(2486690);
                lcSqlquery += StringTable.GetString(2486759);
                lcSqlquery += StringTable.GetString(2486804);
                lcSqlquery += StringTable.GetString(2486865);
                lcSqlquery += StringTable.GetString(2486926);
                lcSqlquery += StringTable.GetString(2486997);
                lcSqlquery += StringTable.GetString(711725);
                lcSqlquery += StringTable.GetString(2487058);
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlquery, loLdcommon.gcConn);
                lndataadap1 = loLdcommon.moDataadapter.Fill(loDatatablereturn);

                // The firm settings query is filtered only by firm number. Only column 2488301 of
                // its first row is read later, and only by the merge path for angles other than
                // 50, 51 and 53.
                loDatatabledlinedetail = new DataTable();
                lcSqlquery = StringTable.GetString(2487101);
                lcSqlquery += StringTable.GetString(2487198);
                lcSqlquery += StringTable.GetString(2487285) + loLdcommon.gcFirmnumber + StringTable.GetString(556);
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlquery, loLdcommon.gcConn);
                lndataadap1 = loLdcommon.moDataadapter.Fill(loDatatabledlinedetail);
                // A firm with no settings row gets a message that names the firm number. All three
                // tables are disposed before returning null.
                if (loDatatabledlinedetail.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.GetString(2487360) + loLdcommon.gcFirmnumber + StringTable.GetString(2487377);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)      // Global conn object
                        loLdcommon.gcConn.Close();
                    loDatatabledlinedetail?.Dispose();
                    loDatatabledlinedetail = null;
                    loDatatablereturn?.Dispose();
                    loDatatablereturn = null;
                    loDatatabletemp?.Dispose();
                    loDatatabletemp = null;
                    return null;
                }

                // The file date uses its own pattern from entry 488603, separate from the SQL date
                // pattern. Every file name in the loop uses this one string.
                string lcFiledate = tdTransactiondate.ToString(StringTable.GetString(488603));
                // Each row of the main result produces exactly one output row. Only the file path
                // and the three merge-dependent columns vary by mode.
                for (int lnRowno = 0; lnRowno <= loDatatabletemp.Rows.Count - 1; lnRowno++)
                {
                    DataRow loRow = loDatatabletemp.Rows[lnRowno];
                    string lcSrnofileprefix = string.Empty;
                    DataRow loDatarow;
                    string lcProvider;
                    // With merge off, the file name pattern depends on the trimmed
                    // tcDigitalprovider. Each provider branch passes a different column set to
                    // string.Format, with a trailing 0 argument.
                    if (tnMergecontract == 0)
                    {
                        lcProvider = tcDigitalprovider.Trim();
                        if (lcProvider == StringTable.GetString(2487482))
                        {
                            lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487557), lcFiledate, Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), Convert.ToString(loRow[StringTable.GetString(487964)]).Trim(), loRow[StringTable.GetString(2487610)], 0);
                        }
                        else if (lcProvider == StringTable.GetString(2487487))
                        {
                            lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487633), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(487964)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), 0);
                        }
                        else if (lcProvider == StringTable.GetString(2487504) || lcProvider == StringTable.GetString(2487533))
                        {
                            // Two provider values share this pattern. It passes seven arguments,
                            // and two of them are raw column values that string.Format formats
                            // with the current culture.
                            lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487684), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), loRow[StringTable.GetString(964538)], Convert.ToString(loRow[StringTable.GetString(487964)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), loRow[StringTable.GetString(2487610)], lcFiledate, 0);
                        }
                        else if (lcProvider == StringTable.GetString(2487544))
                        {
                            // This provider branch first checks the trimmed tax code column, and
                            // then the value in column 690245 to pick one of several patterns.
                            string lcStaxcode = Convert.ToString(loRow[StringTable.GetString(222026)]).Trim();
                            string lcFundspc = Convert.ToString(loRow[StringTable.GetString(690245)]);
                            // Six values count as special here. The last three (1252086 to
                            // 1252096) are also matched on their own at 1351 when the tax code is
                            // neither of the two handled codes.
                            bool llSpecialfund = lcFundspc == StringTable.GetString(2487765) || lcFundspc == StringTable.GetString(2487770) || lcFundspc == StringTable.GetString(2487775) || lcFundspc == StringTable.GetString(1252086) || lcFundspc == StringTable.GetString(1252091) || lcFundspc == StringTable.GetString(1252096);
                            if (lcStaxcode == StringTable.GetString(488553))
                            {
                                if (llSpecialfund)
                                {
                                    // gcFinancialyear.Substring(4, 2) takes the two characters at
                                    // indexes 4 and 5, so for "ABCDEFGH" it gives "EF". A shorter
                                    // year string throws and the whole call returns null. The
                                    // contract column needs more than four characters after
                                    // trimming for Substring(4), so "ABCD5678" gives "5678".
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487780), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                                }
                                else if (lcFundspc == StringTable.GetString(987643))
                                {
                                    // This special value gets a short name made of the first
                                    // column and the file date only.
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487845), (object)Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), (object)lcFiledate);
                                }
                                else
                                {
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487878), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                                }
                            }
                            else if (lcStaxcode == StringTable.GetString(2359672))
                            {
                                if (llSpecialfund)
                                {
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487941), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                                }
                                else if (lcFundspc == StringTable.GetString(987643))
                                {
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2488008), (object)Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), (object)lcFiledate);
                                }
                                else
                                {
                                    lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487878), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                                }
                            }
                            else if (lcFundspc == StringTable.GetString(2488043) || lcFundspc == StringTable.GetString(2488048))
                            {
                                lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2488053), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                            }
                            else if (lcFundspc == StringTable.GetString(1252086) || lcFundspc == StringTable.GetString(1252091) || lcFundspc == StringTable.GetString(1252096))
                            {
                                lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2487780), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                            }
                            else
                            {
                                lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2488116), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), lcFiledate, Convert.ToString(loRow[StringTable.GetString(222026)]).Trim(), loLdcommon.gcFinancialyear.Substring(4, 2), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().Substring(4), 0);
                            }
                        }
                        else
                        {
                            // Any other provider left-pads the contract column to 7 characters
                            // with '0' and drops the first four. "123" becomes "0000123" and then
                            // "123", "45" becomes "045", and "12345678" stays 8 long and gives
                            // "5678".
                            lcSrnofileprefix = tcFilepath + string.Format(StringTable.GetString(2488179), Convert.ToString(loRow[StringTable.GetString(690287)]).Trim(), Convert.ToString(loRow[StringTable.GetString(964538)]).Trim().PadLeft(7, '0').Substring(4), Convert.ToString(loRow[StringTable.GetString(487964)]).Trim(), Convert.ToString(loRow[StringTable.GetString(690245)]).Trim(), 0);
                        }
                    }
                    else if (tnAngleselection == 50 || tnAngleselection == 51 || tnAngleselection == 53)
                    {
                        // For merge with angles 50, 51 and 53, the name is tcFilepath + 2488246 +
                        // file date + 488162 + column 690287 + 488162 + columns 487964 and 2487610
                        // joined directly + 2488253. Both arms of the provider test build this
                        // same string.
                        if (tcDigitalprovider.Trim() == StringTable.GetString(2487482))
                        {
                            lcSrnofileprefix = tcFilepath + StringTable.GetString(2488246) + lcFiledate + StringTable.GetString(488162) + Convert.ToString(loRow[StringTable.GetString(690287)]).Trim() + StringTable.GetString(488162) + Convert.ToString(loRow[StringTable.GetString(487964)]).Trim() + Convert.ToString(loRow[StringTable.GetString(2487610)]).Trim() + StringTable.GetString(2488253);
                        }
                        else
                        {
                            lcSrnofileprefix = tcFilepath + StringTable.GetString(2488246) + lcFiledate + StringTable.GetString(488162) + Convert.ToString(loRow[StringTable.GetString(690287)]).Trim() + StringTable.GetString(488162) + Convert.ToString(loRow[StringTable.GetString(487964)]).Trim() + Convert.ToString(loRow[StringTable.GetString(2487610)]).Trim() + StringTable.GetString(2488253);
                        }
                    }
                    else
                    {
                        lcProvider = tcDigitalprovider.Trim();
                        // The file name column is 690287 when the provider equals entry 2487482 or
                        // differs from entry 2488266. Column 2488366 is used only when neither
                        // holds.
                        string lcSrnocolumn = lcProvider == StringTable.GetString(2487482) || lcProvider != StringTable.GetString(2488266) ? StringTable.GetString(690287) : StringTable.GetString(2488366);
                        // The firm setting in row 0 must convert to Int16. A value of 1, or the
                        // commodity-only flag, picks suffix 2488322, and otherwise 2488349 is
                        // used.
                        if (Convert.ToInt16(loDatatabledlinedetail.Rows[0][StringTable.GetString(2488301)]) == 1 || tnOnlyCommodityclients == 1)
                        {
                            lcSrnofileprefix = tcFilepath + StringTable.GetString(2488246) + lcFiledate + StringTable.GetString(488162) + Convert.ToString(loRow[lcSrnocolumn]).Trim() + StringTable.GetString(2488322);
                        }
                        else
                        {
                            lcSrnofileprefix = tcFilepath + StringTable.GetString(2488246) + lcFiledate + StringTable.GetString(488162) + Convert.ToString(loRow[lcSrnocolumn]).Trim() + StringTable.GetString(2488349);
                        }
                    }

                    // The new row takes the schema of the second query's table. Firm number and
                    // financial year come from the session, and entry 2488436 is written as a
                    // fixed value in column 2488417.
                    loDatarow = loDatatablereturn.NewRow();
                    loDatarow[StringTable.GetString(2488385)] = loLdcommon.gcFirmnumber;
                    loDatarow[StringTable.GetString(2488400)] = loLdcommon.gcFinancialyear;
                    loDatarow[StringTable.GetString(488009)] = loRow[StringTable.GetString(690287)];
                    loDatarow[StringTable.GetString(493341)] = loRow[StringTable.GetString(1215967)];
                    loDatarow[StringTable.GetString(2488417)] = StringTable.GetString(2488436);
                    loDatarow[StringTable.GetString(2488453)] = tdTransactiondate;
                    // Merge with angles other than 50, 51 and 53 writes empty strings and 0 in
                    // place of the three per-contract columns, because those bodies do not give
                    // per-contract values. Non-merge and the angle 50, 51 and 53 merge copy them
                    // from the result row.
                    if (tnMergecontract == 1)
                    {
                        if (tnAngleselection == 50 || tnAngleselection == 51 || tnAngleselection == 53)
                        {
                            loDatarow[StringTable.GetString(2488472)] = loRow[StringTable.GetString(487964)];
                            loDatarow[StringTable.GetString(2488491)] = loRow[StringTable.GetString(2488491)];
                            loDatarow[StringTable.GetString(964538)] = loRow[StringTable.GetString(964538)];
                        }
                        else
                        {
                            loDatarow[StringTable.GetString(2488472)] = "";
                            loDatarow[StringTable.GetString(2488491)] = "";
                            loDatarow[StringTable.GetString(964538)] = 0;
                        }
                    }
                    else
                    {
                        loDatarow[StringTable.GetString(2488472)] = loRow[StringTable.GetString(487964)];
                        loDatarow[StringTable.GetString(2488491)] = loRow[StringTable.GetString(2488491)];
                        loDatarow[StringTable.GetString(964538)] = loRow[StringTable.GetString(964538)];
                    }
                    // Stores the full generated path. It is tcFilepath joined to the name with no
                    // separator added by this code, so tcFilepath must already end as the name
                    // requires.
                    loDatarow[StringTable.GetString(488107)] = lcSrnofileprefix;
                    loDatarow[StringTable.GetString(2488510)] = "";
                    loDatarow[StringTable.GetString(2488523)] = "";
                    loDatarow[StringTable.GetString(2488542)] = loRow[StringTable.GetString(2488542)];
                    loDatarow[StringTable.GetString(2488559)] = loRow[StringTable.GetString(2488578)];
                    loDatarow[StringTable.GetString(2488595)] = loRow[StringTable.GetString(2488595)];
                    // Column 2488608 always starts at 0, and the two columns before it start as
                    // empty strings, whatever the mode.
                    loDatarow[StringTable.GetString(2488608)] = 0;
                    loDatarow[StringTable.GetString(2488627)] = loRow[StringTable.GetString(2488640)];
                    loDatarow[StringTable.GetString(1026377)] = loRow[StringTable.GetString(2488655)];
                    loDatarow[StringTable.GetString(2488678)] = loRow[StringTable.GetString(2488678)];
                    // File.Exists returns false rather than throwing for an empty, malformed or
                    // unreadable path. Such rows therefore get the not-found marker 2488731
                    // instead of stopping the loop.
                    if (File.Exists(lcSrnofileprefix))
                    {
                        loDatarow[StringTable.GetString(2488693)] = StringTable.GetString(2488716);
                    }
                    else
                    {
                        loDatarow[StringTable.GetString(2488693)] = StringTable.GetString(2488731);
                    }
                    loDatatablereturn.Rows.Add(loDatarow);
                }

                // Closes the connection on success before the finally block disposes it.
                // lcSqlquery is cleared next, so a later exception would log no statement.
                if (loLdcommon.gcConn.State == ConnectionState.Open)      // Global conn object
                    loLdcommon.gcConn.Close();
                lcSqlquery = null;
                loDatatabledlinedetail?.Rows?.Clear();
                loDatatabletemp?.Rows?.Clear();
                loDatatabledlinedetail?.Dispose();
                loDatatabletemp?.Dispose();
                // DefaultView.ToTable gives a new table with the rows in view order. No sort or
                // filter is set on the view here, so it holds the same rows as loDatatablereturn.
                loDatafinal = loDatatablereturn.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string msTrace = string.Empty;
                // The trimmed trace is kept only when pattern 222382 matches at a position after
                // the start. The kept text starts six characters past the first occurrence of
                // entry 222393.
                if (Regex.IsMatch(ex.StackTrace, StringTable.GetString(222382)))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.GetString(222382)).Index > 0)
                        msTrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.GetString(222393), 0) + 6));
                }

                // The message joins the exception text, the current method name and the trimmed
                // trace. It overwrites any message set earlier in this call.
                loLdcommon.gcErrormessage = StringTable.GetString(222406) + ex.Message + Environment.NewLine + StringTable.GetString(222453) + MethodBase.GetCurrentMethod().Name + StringTable.GetString(495541) + msTrace;
                // The log receives the method name, the full stack trace, the composed message and
                // whatever statement lcSqlquery held when the exception happened.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", StringTable.GetString(5273), lcSqlquery);
                if (loLdcommon.gcConn.State == ConnectionState.Open)      // Global conn object
                    loLdcommon.gcConn.Close();
                loDatafinal = null;
            }
            finally
            {
                // Runs after every return and every exception, so moDataadapter is always null
                // after the call, whichever adapter was stored last.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection is disposed and set to null on every path, including a successful
                // one. Because gcConn is dereferenced here, it must not be null when the method is
                // called.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            // Returns loDatafinal, which is null for every exception and the copied output table
            // only when the try block finished.
            return loDatafinal;
        }
    }
}
