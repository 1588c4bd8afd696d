/*
 * Builds one large Oracle query from the caller's filters and options, runs it, and leaves the
 * rows in the class's dataTable field, with a status text in loLdcommon.gcErrormessage. It first
 * checks that loLdcommon.gcConn is open and that the process bitness matches the OS. Next it
 * doubles quotes in five text filters and turns them into client, scrip and buy/sell fragments,
 * then builds sub-branch fragments from the login's branch settings. It then joins StringTable
 * pieces with these fragments, the firm number, financial year and dates, choosing pieces by flags
 * such as tnEnableclearcorp, tnAngleselection and tnGlobalcontract. Any exception is turned into a
 * message, logged with the SQL built so far, and closes gcConn.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using Loader;

namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Nothing is returned: a caller reads dataTable for rows and loLdcommon.gcErrormessage for
        /// the outcome. The integer flags are compared with fixed values only (0, 1, 2, 3, 53), so
        /// any other value falls into the "else" side of each test. For example, tnEnableclearcorp
        /// of 0 takes one piece at every switch, and 1, 2 or -1 all take the other piece.
        /// </summary>
        public void Mergecontractstt(Ldcommon.ldclasslibrary loLdcommon, string tcCashsettlementfilter, string tcFosettlementfilter, string tcSettlementfilter, string tcLedgerfilter, string tcDigitalfilter,
            string tcContractFilter, string tcBillchargesfilter, string tcClientfilter, string tcExchangefilter, DateTime tdTransactiondate, int tnPrintbouncedcontract, int tnOnlyfailures,
            int tnAngleselection, Boolean tlContbillcombine, string tcExchangeOperation, string tcScripfilter, int tnSortorder, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno,
            int tnIgnoresubbroker, int tnIgnoreeconfirm, int tnIgnoreFamily, string tcCliinstfilter, LdAddon.ldclasslibrary loLdAddon,string tcInclFilter, int tnIgnoreinstitution,string tcStartclientcode,
            string tcEndclientcode, int tnGlobalcontract, string tcBuysellindicator, int tnEnableclearcorp, int tnExcludeGstclients, int tnOnlyQrcodeclients, bool tlYearendcontract, DateTime tdStartdate, DateTime tdEnddate)              
        {
            // Declared outside the try block so that the catch block can hand the SQL built so far
            // to WriteToErrorLog. That may be the full query or only part of it.
            string loSql = string.Empty;
            try
            {
                // The method does not open gcConn itself, so the caller must open it first. On a
                // closed or broken connection, only the message is set and dataTable keeps
                // whatever it held before.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "DB Connection Error, Please check the ODBC Parameter and restart the Application";
                    return;
                }
                // A 32-bit process on a 64-bit OS is refused. On a 32-bit OS the inner test is
                // skipped and the method goes on.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "This is 32 bit application Package running in a 64 bit machine. Please contact..";
                        // Closes the connection before leaving, so a caller that retries after
                        // this message has to open gcConn again.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return;
                    }
                }
                // The filters go into the SQL text: a quote in them is doubled so that it stays text.
                tcClientfilter = tcClientfilter.Replace("'", "''");
                // The same doubling for the range bounds, the scrip list and the buy/sell list,
                // e.g. O'Neil becomes O''Neil. A null in any of these five arguments throws here
                // and ends in the catch block, so callers pass empty strings instead of null.
                tcStartclientcode = tcStartclientcode.Replace("'", "''");
                tcEndclientcode = tcEndclientcode.Replace("'", "''");
                tcScripfilter = tcScripfilter.Replace("'", "''");
                tcBuysellindicator = tcBuysellindicator.Replace("'", "''");
                // The seven fragments start empty. Any fragment that no branch below fills adds
                // nothing when it is joined into the query.
                string lcClientselection = string.Empty;
                string lcFoclientselection = string.Empty;
                string lcClientselection1 = string.Empty;
                string lcScripselection = string.Empty;
                string lcScripselection1 = string.Empty;
                string lcBuySellIndicatorSelection = string.Empty;
                string lcBuySellIndicatorSelection1 = string.Empty;
                // Angle 3 uses its own set of client prefixes. The scrip and buy/sell fragments
                // are built from the same table strings in both branches.
                if (tnAngleselection == 3)
                { 
                    // A non-blank client filter takes precedence: the start and end client codes
                    // are only looked at when the filter is blank after trimming.
                    if (tcClientfilter.Trim() != string.Empty) 
                    {  if(tcClientfilter.Contains("$"))
                        {
                            // A filter holding "$" is inserted whole, with no comma replacement.
                            // Under angle 3 the cash fragment and the "1" fragment are the same
                            // text, while the FO fragment has its own prefix.
                            lcClientselection = StringTable.Get(2199206) + tcClientfilter + StringTable.Get(588836);
                            lcClientselection1 = StringTable.Get(2199206) + tcClientfilter + StringTable.Get(588836);
                            lcFoclientselection = StringTable.Get(1339962) + tcClientfilter + StringTable.Get(588836);
                            // Scrip and buy/sell fragments are built only inside a client filter
                            // or client range branch. When neither is given, a scrip or buy/sell
                            // filter passed by the caller adds nothing to the query.
                            if (tcScripfilter.Trim() != string.Empty)
                            {
                                // The plain fragment goes into the cash part of the query with
                                // lcClientselection, and the "1" fragment goes into the FO part
                                // with lcFoclientselection. They differ only in their prefix and
                                // separator strings.
                                lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                                lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                            }
                            if (tcBuysellindicator.Trim() != string.Empty)
                            {
                                // Same pattern for the buy/sell list: each comma becomes a table
                                // separator, and the whole list sits between a prefix and the
                                // shared closing string 588836.
                                lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                                lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                            }
                        }
                        else
                        {
                            // Comma list form. For example, "A1,B2" becomes the prefix 1340015,
                            // then A1, the separator 1340058, B2, and the closing 588836. Under
                            // angle 3 all three client fragments get this same text.
                            lcClientselection = StringTable.Get(1340015) + tcClientfilter.Replace(",", StringTable.Get(1340058)) + StringTable.Get(588836);
                            lcClientselection1 = StringTable.Get(1340015) + tcClientfilter.Replace(",", StringTable.Get(1340058)) + StringTable.Get(588836);
                            lcFoclientselection = StringTable.Get(1340015) + tcClientfilter.Replace(",", StringTable.Get(1340058)) + StringTable.Get(588836);
                            if (tcScripfilter.Trim() != string.Empty)
                            {
                                // Same scrip fragments as the "$" branch; the order of the two
                                // assignments has no effect.
                                lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                                lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                            }
                            if (tcBuysellindicator.Trim() != string.Empty)
                            {
                                lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                                lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                            }
                        }
                    } else
                    {
                        // The bounds are tested against string.Empty without trimming, so a bound
                        // of spaces counts as given. With only a start code and an empty end code,
                        // no client, scrip or buy/sell fragment is built.
                        if (tcStartclientcode != string.Empty)
                        {
                            if (tcEndclientcode != string.Empty)
                            {
                                lcClientselection = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340189) + tcEndclientcode + StringTable.Get(588836);
                                lcClientselection1 = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340189) + tcEndclientcode + StringTable.Get(588836);
                                // The FO range fragment uses a different middle string (1340236)
                                // from the cash and "1" fragments (1340189). The prefix and
                                // closing strings are shared.
                                lcFoclientselection = StringTable.Get(1340140) + tcStartclientcode + StringTable.Get(1340236) + tcEndclientcode + StringTable.Get(588836);
                                if (tcScripfilter.Trim() != string.Empty)
                                {
                                    lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                                    lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                                }
                                if (tcBuysellindicator.Trim() != string.Empty)
                                {
                                    lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                                    lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                                }
                            }
                        }
                    }
                } else
                {
                    // For any angle other than 3, each of the three client fragments has its own
                    // prefix, and for comma lists its own separator, so the three texts differ.
                    if (tcClientfilter.Trim() != string.Empty)
                    {
                        if (tcClientfilter.Contains("$"))
                        {
                            // "$" form for these angles: the filter goes in unchanged between
                            // three different prefixes and the shared closing string.
                            lcClientselection = StringTable.Get(1221355) + tcClientfilter + StringTable.Get(588836);
                            lcClientselection1 = StringTable.Get(1221467) + tcClientfilter + StringTable.Get(588836);
                            lcFoclientselection = StringTable.Get(1340285) + tcClientfilter + StringTable.Get(588836);
                            if (tcScripfilter.Trim() != string.Empty)
                            {
                                lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                                lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                            }
                            if (tcBuysellindicator.Trim() != string.Empty)
                            {
                                lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                                lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                            }
                        }
                        else
                        {
                            // Comma list form for these angles. For example, "C1,C2" becomes
                            // prefix 588748, C1, separator 588793, C2 and closing 588836 for the
                            // cash fragment. The "1" and FO fragments use 1221950/1221993 and
                            // 657018/657067.
                            lcClientselection = StringTable.Get(588748) + tcClientfilter.Replace(",", StringTable.Get(588793)) + StringTable.Get(588836);
                            lcClientselection1 = StringTable.Get(1221950) + tcClientfilter.Replace(",", StringTable.Get(1221993)) + StringTable.Get(588836);
                            lcFoclientselection = StringTable.Get(657018) + tcClientfilter.Replace(",", StringTable.Get(657067)) + StringTable.Get(588836);
                            if (tcScripfilter.Trim() != string.Empty)
                            {
                                lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                                lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                            }
                            if (tcBuysellindicator.Trim() != string.Empty)
                            {
                                lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                                lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                            }
                        }
                    }
                    else if((tcStartclientcode !=string.Empty) &&(tcEndclientcode !=string.Empty))
                    {
                        // Reached only when the filter is blank and both bounds are non-empty, the
                        // same condition as the nested checks in the angle 3 branch. Each fragment
                        // places the start and end codes between its own opening and middle
                        // strings.
                        lcClientselection = StringTable.Get(1222762) + tcStartclientcode + StringTable.Get(1222813) + tcEndclientcode + StringTable.Get(588836);
                        lcClientselection1 = StringTable.Get(2199259) + tcStartclientcode + StringTable.Get(2199304) + tcEndclientcode + StringTable.Get(588836);
                        lcFoclientselection = StringTable.Get(1340731) + tcStartclientcode + StringTable.Get(1340786) + tcEndclientcode + StringTable.Get(588836);
                        if (tcScripfilter.Trim() != string.Empty)
                        {
                            lcScripselection1 = StringTable.Get(657114) + tcScripfilter.Replace(",", StringTable.Get(657163)) + StringTable.Get(588836);
                            lcScripselection = StringTable.Get(588843) + tcScripfilter.Replace(",", StringTable.Get(588888)) + StringTable.Get(588836);
                        }
                        if (tcBuysellindicator.Trim() != string.Empty)
                        {
                            lcBuySellIndicatorSelection = StringTable.Get(1684969) + tcBuysellindicator.Replace(",", StringTable.Get(1685012)) + StringTable.Get(588836);
                            lcBuySellIndicatorSelection1 = StringTable.Get(1685053) + tcBuysellindicator.Replace(",", StringTable.Get(1685100)) + StringTable.Get(588836);
                        }
                    }
                }

                // Sub-branch restrictions: lcSubbroset goes into the cash part and lcSubbroset1
                // into the FO part. Both stay empty unless the branch id starts with "R" and is
                // not exactly "Rxx".
                string lcSubbroset = string.Empty;
                string lcSubbroset1 = string.Empty;
                // Substring(0, 1) throws on an empty gcBranchid, which ends in the catch block, so
                // the login must have set a branch id.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "R")
                {
                    if (loLdcommon.gcBranchid != "Rxx")
                    {
                        // With gnSubho set to 1, the restriction covers the login's list of
                        // sub-branches. Otherwise it covers the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnV = 1;
                            // Lists of up to 75 entries, or any list under an individual login,
                            // are written out item by item. Longer lists are replaced by a
                            // fragment keyed on firm number and user id.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                lcSubbroset = StringTable.Get(512); lcSubbroset1 = StringTable.Get(512);
                                lnV = 0;
                                // Each item is appended, then the next item is checked. A
                                // non-blank next item adds separator 700, and a blank one adds
                                // closing string 709 and stops the loop. For ["B1","B2",""] the
                                // text is 512, B1, 700, B2, 709. The closing string 709 is added
                                // only where a blank entry follows an item, and an empty array
                                // leaves just 512.
                                for (lnV = 0; lnV <= loLdcommon.gaSubbranchho.Length - 1; lnV++)
                                {
                                    // Both lists carry the same items and differ only in the item
                                    // prefix, 525 for the cash fragment and 561 for the FO
                                    // fragment.
                                    lcSubbroset = lcSubbroset + StringTable.Get(525) + loLdcommon.gaSubbranchho[lnV] + StringTable.Get(556);
                                    lcSubbroset1 = lcSubbroset1 + StringTable.Get(561) + loLdcommon.gaSubbranchho[lnV] + StringTable.Get(556);
                                    if (lnV + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // A blank first entry is still appended, because only the
                                        // entry after the current one is checked for blankness.
                                        if (loLdcommon.gaSubbranchho[lnV + 1].Trim() != string.Empty)
                                        {
                                            lcSubbroset += StringTable.Get(700); lcSubbroset1 += StringTable.Get(700);
                                        }
                                        else
                                        {
                                            lcSubbroset += StringTable.Get(709); lcSubbroset1 += StringTable.Get(709);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The two fragments share the firm number, user id and trailing
                                // pieces and differ only in their opening string, 1080 or 1471.
                                lcSubbroset = StringTable.Get(1080);
                                lcSubbroset = lcSubbroset + StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcSubbroset += StringTable.Get(1386);
                                lcSubbroset1 = StringTable.Get(1471);
                                lcSubbroset1 = lcSubbroset1 + StringTable.Get(1252) + loLdcommon.gcFirmnumber + StringTable.Get(1325) + loLdcommon.gcUserid + StringTable.Get(556);
                                lcSubbroset1 += StringTable.Get(1386);
                            }
                        }
                        else
                        {
                            // Single-branch case: gcBranchcode is appended after prefix 2033 for
                            // cash and 2072 for FO. Both fragments start empty here, so the result
                            // is just prefix, code and closing string.
                            lcSubbroset = lcSubbroset + StringTable.Get(2033) + loLdcommon.gcBranchcode + StringTable.Get(556);
                            lcSubbroset1 = lcSubbroset1 + StringTable.Get(2072) + loLdcommon.gcBranchcode + StringTable.Get(556);
                        }
                    }
                }
                // A new table on each call, so rows from an earlier run never mix with this
                // result.
                DataTable loDTab = new System.Data.DataTable();
                // The date comes from a fixed table string that must match dd/MM/yyyy under en-GB,
                // or ParseExact throws FormatException and the catch block runs. It is written
                // back into the SQL twice, once in the cash part and once in the FO part.
                DateTime transrate = DateTime.ParseExact(StringTable.Get(2199351), "dd/MM/yyyy", new CultureInfo("en-GB"));
                loSql = string.Empty;
                // Start of the query text. From here every piece is appended in order, and the
                // order of the appends is the order of the SQL, so moving any append changes the
                // statement.
                loSql += StringTable.Get(2544) + StringTable.Get(1035839) + StringTable.Get(2719) + StringTable.Get(2814) + StringTable.Get(2905)
                    + StringTable.Get(1748181) + StringTable.Get(1036743) + StringTable.Get(1036850) + StringTable.Get(4458);
                // Two-digit pieces of the financial year text are joined. For example, "2023-2024"
                // gives "23" from positions 2 and 3 and "24" from positions 7 and 8, so "2324". A
                // value shorter than nine characters throws ArgumentOutOfRangeException.
                loSql += StringTable.Get(4577) + loLdcommon.gcFinancialyear.Substring(2, 2) + loLdcommon.gcFinancialyear.Substring(7, 2) + StringTable.Get(4678);
                loSql += StringTable.Get(4814);
                // Angle 3 adds three extra pieces here. It adds matching pieces later in both the
                // cash and FO parts.
                if (tnAngleselection == 3)
                {
                    loSql += StringTable.Get(1748276) + StringTable.Get(1748347) + StringTable.Get(1748440);
                }
                // A year-end run adds its own pieces here. It also replaces the contract filter
                // below with a start/end date range.
                if (tlYearendcontract)
                {
                    loSql += StringTable.Get(1689300) + StringTable.Get(1748549) + StringTable.Get(1748660) + StringTable.Get(1748763) + StringTable.Get(1748864);
                }
                // Firm number goes in as given, between prefix 5192 and closing 556. The same
                // closing string 556 ends many other inserted values.
                loSql += StringTable.Get(5192) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                if (tlYearendcontract)
                {
                    // In a custom format the "/" is the current culture's date separator, so the
                    // text matches the literal dd/MM/yyyy only on cultures that use "/". The range
                    // is start date through end date, followed by the "1" client fragment.
                    loSql += StringTable.Get(1748959) + tdStartdate.ToString("dd/MM/yyyy") + StringTable.Get(259489);
                    loSql += StringTable.Get(1749040) + tdEnddate.ToString("dd/MM/yyyy") + StringTable.Get(259489) + lcClientselection1;
                }
                else
                {
                    // Outside year-end runs, the contract filter is inserted as given, wrapped in
                    // 5273 strings and followed by the "1" client fragment. tcContractFilter is
                    // used nowhere else, so year-end runs ignore it.
                    loSql += StringTable.Get(5273) + tcContractFilter + StringTable.Get(5273) + lcClientselection1 + StringTable.Get(5273);
                }
                loSql += StringTable.Get(5396) + StringTable.Get(5431) + StringTable.Get(5498) + StringTable.Get(5561) + StringTable.Get(2199383)
                    + StringTable.Get(2199442) + StringTable.Get(2199574) + StringTable.Get(2199669) + StringTable.Get(2199778) + StringTable.Get(2199873)
                    + StringTable.Get(636906) + StringTable.Get(2199966) + StringTable.Get(2200023) + StringTable.Get(2200112) + StringTable.Get(2200221)
                    + StringTable.Get(2200304) + StringTable.Get(2200395) + StringTable.Get(2200500) + StringTable.Get(2200638) + StringTable.Get(2200721)
                    + StringTable.Get(2200808) + StringTable.Get(2200901) + StringTable.Get(2201002) + StringTable.Get(2201158) + StringTable.Get(2201251)
                    + StringTable.Get(2201348) + StringTable.Get(2201441) + StringTable.Get(2201550) + StringTable.Get(2201659) + StringTable.Get(2201764)
                    + StringTable.Get(2201889);
                // The first of many tnEnableclearcorp switches. Value 0 picks 1041585 and any
                // other value picks 156893, and the same pair recurs at each later switch of this
                // shape.
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2202014) + StringTable.Get(1088907) + StringTable.Get(2202296) + StringTable.Get(2202546) + StringTable.Get(2202688)
                    + StringTable.Get(2202803) + StringTable.Get(2203051) + StringTable.Get(2203191) + StringTable.Get(155792) + StringTable.Get(350160)
                    + StringTable.Get(2203308) + StringTable.Get(296340) + StringTable.Get(2203450) + StringTable.Get(2203678) + StringTable.Get(2203898)
                    + StringTable.Get(296786) + StringTable.Get(2204130) + StringTable.Get(296861) + StringTable.Get(3608) + StringTable.Get(2204356)
                    + StringTable.Get(3730) + StringTable.Get(155890) + StringTable.Get(439206) + StringTable.Get(446970) + StringTable.Get(2204566);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2204623) + StringTable.Get(148872) + StringTable.Get(2204738) + StringTable.Get(339245) + StringTable.Get(2204970)
                    + StringTable.Get(2205242) + StringTable.Get(2205408) + StringTable.Get(2205550) + StringTable.Get(2205822) + StringTable.Get(2205988)
                    + StringTable.Get(149322) + StringTable.Get(405032) + StringTable.Get(2206130) + StringTable.Get(343164) + StringTable.Get(2206300)
                    + StringTable.Get(2206556) + StringTable.Get(2206804) + StringTable.Get(344673) + StringTable.Get(2207064) + StringTable.Get(2207318)
                    + StringTable.Get(40193) + StringTable.Get(2207417) + StringTable.Get(41157) + StringTable.Get(149468) + StringTable.Get(2207657)
                    + StringTable.Get(339245) + StringTable.Get(2207797) + StringTable.Get(2208081) + StringTable.Get(2208253) + StringTable.Get(2208401)
                    + StringTable.Get(2208685) + StringTable.Get(2208857) + StringTable.Get(149322) + StringTable.Get(405032) + StringTable.Get(2206130)
                    + StringTable.Get(343164) + StringTable.Get(2209005) + StringTable.Get(2209267) + StringTable.Get(2209521) + StringTable.Get(344673)
                    + StringTable.Get(2209787) + StringTable.Get(2207318) + StringTable.Get(40193) + StringTable.Get(2210047) + StringTable.Get(41157)
                    + StringTable.Get(149468) + StringTable.Get(149531) + StringTable.Get(339245) + StringTable.Get(2210293) + StringTable.Get(2210573)
                    + StringTable.Get(2210743) + StringTable.Get(2210889) + StringTable.Get(2211169) + StringTable.Get(2211339) + StringTable.Get(149322)
                    + StringTable.Get(405032) + StringTable.Get(2206130) + StringTable.Get(343164) + StringTable.Get(2211485) + StringTable.Get(2211745)
                    + StringTable.Get(2211997) + StringTable.Get(344673) + StringTable.Get(2212261) + StringTable.Get(2212519) + StringTable.Get(345713)
                    + StringTable.Get(2212616) + StringTable.Get(41157) + StringTable.Get(149468) + StringTable.Get(2212858) + StringTable.Get(157281)
                    + StringTable.Get(157320) + StringTable.Get(2212905);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2212968) + StringTable.Get(148872) + StringTable.Get(2213081) + StringTable.Get(2213337) + StringTable.Get(2213485)
                    + StringTable.Get(2213608) + StringTable.Get(2213864) + StringTable.Get(2214014) + StringTable.Get(149531) + StringTable.Get(339245)
                    + StringTable.Get(2214137) + StringTable.Get(405032) + StringTable.Get(2214293) + StringTable.Get(2214531) + StringTable.Get(2214761)
                    + StringTable.Get(345713) + StringTable.Get(2215003) + StringTable.Get(41157) + StringTable.Get(149322) + StringTable.Get(2215239)
                    + StringTable.Get(149468) + StringTable.Get(2212858) + StringTable.Get(157281) + StringTable.Get(157320) + StringTable.Get(2215459)
                    + StringTable.Get(2215520) + StringTable.Get(2215575) + StringTable.Get(2215630) + StringTable.Get(2215683) + StringTable.Get(2215744)
                    + StringTable.Get(2215801) + StringTable.Get(2215858) + StringTable.Get(2215913) + StringTable.Get(2215964) + StringTable.Get(2216015)
                    + StringTable.Get(2216062) + StringTable.Get(2216115) + StringTable.Get(1312079) + StringTable.Get(1312152) + StringTable.Get(1027589)
                    + StringTable.Get(1673731) + StringTable.Get(1312231) + StringTable.Get(1312306) + StringTable.Get(2216130);
                // The financial year here comes from the number gnFinancialyear, not the text used
                // earlier. For example, 2023 gives "23" and 2024 gives "24", so "2324". A value
                // with fewer than four digits makes Substring throw.
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1028648) + StringTable.Get(965774) + StringTable.Get(155426) + StringTable.Get(2216221);
                    loSql += StringTable.Get(2216365) + loLdcommon.gnFinancialyear.ToString().Trim().Substring(2, 2) + (loLdcommon.gnFinancialyear + 1).ToString().Trim().Substring(2, 2) + StringTable.Get(1349008);
                    loSql += StringTable.Get(439206) + StringTable.Get(2216418) + StringTable.Get(2216475);
                }
                else
                {
                    loSql += StringTable.Get(2216520) + StringTable.Get(2216603) + StringTable.Get(155426) + StringTable.Get(2216704);
                    loSql += StringTable.Get(2216365) + loLdcommon.gnFinancialyear.ToString().Trim().Substring(2, 2) + (loLdcommon.gnFinancialyear + 1).ToString().Trim().Substring(2, 2) + StringTable.Get(2216860);
                    loSql += StringTable.Get(439206) + StringTable.Get(2216931) + StringTable.Get(2216475);
                }
                loSql += StringTable.Get(2217000) + StringTable.Get(1092686) + StringTable.Get(1029153) + StringTable.Get(2217081) + StringTable.Get(2217215)
                    + StringTable.Get(1312762) + StringTable.Get(2217351) + StringTable.Get(2217464) + StringTable.Get(2217630);
                // With tnIgnoreinstitution at 1 a single piece is added. Any other value adds a
                // block keyed on firm number and the full financial year text.
                if (tnIgnoreinstitution == 1)
                {
                    loSql += StringTable.Get(2217798);
                }
                else
                {
                    loSql += StringTable.Get(155426) + StringTable.Get(2217893) + StringTable.Get(2218173) + StringTable.Get(160757);
                    loSql += StringTable.Get(2218264) + loLdcommon.gcFirmnumber + StringTable.Get(263131);
                    // Unlike the earlier use, the whole gcFinancialyear text is inserted here, not
                    // two-digit slices of it.
                    loSql += StringTable.Get(2218371) + loLdcommon.gcFinancialyear + StringTable.Get(263131);
                    if (tnEnableclearcorp == 0)
                    {
                        loSql += StringTable.Get(2218424) + StringTable.Get(2218507) + StringTable.Get(2218586);
                    }
                    else
                    {
                        loSql += StringTable.Get(2218665) + StringTable.Get(2218760) + StringTable.Get(2218863);
                    }
                    loSql += StringTable.Get(2218954) + StringTable.Get(46821) + StringTable.Get(2219037) + StringTable.Get(2219171) + StringTable.Get(49499)
                        + StringTable.Get(2219246) + StringTable.Get(2219343) + StringTable.Get(2219404) + StringTable.Get(2219511) + StringTable.Get(2219602)
                        + StringTable.Get(2219681) + StringTable.Get(2219776) + StringTable.Get(2219867) + StringTable.Get(2219956) + StringTable.Get(46821)
                        + StringTable.Get(2219037) + StringTable.Get(2219171) + StringTable.Get(49499) + StringTable.Get(2220043) + StringTable.Get(2220170)
                        + StringTable.Get(2220231) + StringTable.Get(2220324) + StringTable.Get(2220407);
                }
                // Shared piece 155426, followed by a clear-corp choice between two longer pieces.
                loSql += StringTable.Get(155426);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(2220526) : StringTable.Get(2220832);
                loSql += StringTable.Get(1088907);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(2221162) + StringTable.Get(2221352);
                }
                else
                {
                    loSql += StringTable.Get(2221459) + StringTable.Get(2221721);
                }
                // Long fixed run with no caller values in it. Several table strings repeat inside
                // it (773747, 45814, 1287776), so it cannot be shortened by joining the repeated
                // parts.
                loSql += StringTable.Get(97086) + StringTable.Get(2221853) + StringTable.Get(773747) + StringTable.Get(2222087) + StringTable.Get(43485)
                    + StringTable.Get(2222287) + StringTable.Get(2222451) + StringTable.Get(2222695) + StringTable.Get(2222909) + StringTable.Get(112997)
                    + StringTable.Get(2223109) + StringTable.Get(2223351) + StringTable.Get(2223563) + StringTable.Get(44782) + StringTable.Get(45814)
                    + StringTable.Get(45893) + StringTable.Get(1287776) + StringTable.Get(137134) + StringTable.Get(773747) + StringTable.Get(2223769)
                    + StringTable.Get(2223955) + StringTable.Get(43485) + StringTable.Get(2222287) + StringTable.Get(2224155) + StringTable.Get(2224393)
                    + StringTable.Get(2224595) + StringTable.Get(112997) + StringTable.Get(2224797) + StringTable.Get(2224393) + StringTable.Get(2225035)
                    + StringTable.Get(44782) + StringTable.Get(45814) + StringTable.Get(45893) + StringTable.Get(1287776) + StringTable.Get(1315379)
                    + StringTable.Get(109103) + StringTable.Get(97086) + StringTable.Get(1313799) + StringTable.Get(773747) + StringTable.Get(1313983)
                    + StringTable.Get(1315788) + StringTable.Get(2225235) + StringTable.Get(45814) + StringTable.Get(1316382) + StringTable.Get(2225235)
                    + StringTable.Get(1287776) + StringTable.Get(137134) + StringTable.Get(108967) + StringTable.Get(1315379) + StringTable.Get(1276027)
                    + StringTable.Get(2225421) + StringTable.Get(1768184) + StringTable.Get(1317496) + StringTable.Get(155426);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1317555) + StringTable.Get(1313490);
                }
                else
                {
                    loSql += StringTable.Get(2225446) + StringTable.Get(2225692);
                }
                loSql += StringTable.Get(1088907) + StringTable.Get(1313581) + StringTable.Get(97086) + StringTable.Get(1317729) + StringTable.Get(773747)
                    + StringTable.Get(1313983) + StringTable.Get(1317913) + StringTable.Get(1318141) + StringTable.Get(1318351) + StringTable.Get(45814)
                    + StringTable.Get(1318547) + StringTable.Get(1318771) + StringTable.Get(1318977) + StringTable.Get(1287776) + StringTable.Get(137134)
                    + StringTable.Get(108967) + StringTable.Get(1315379) + StringTable.Get(109103) + StringTable.Get(97086) + StringTable.Get(1319173)
                    + StringTable.Get(1319343) + StringTable.Get(773747) + StringTable.Get(1313983) + StringTable.Get(1315788) + StringTable.Get(1319527)
                    + StringTable.Get(1319725) + StringTable.Get(45814) + StringTable.Get(1316382) + StringTable.Get(1319923) + StringTable.Get(1319725)
                    + StringTable.Get(1287776) + StringTable.Get(137134) + StringTable.Get(108967) + StringTable.Get(1315379) + StringTable.Get(1276027)
                    + StringTable.Get(1276066) + StringTable.Get(1088907) + StringTable.Get(1320123) + StringTable.Get(97086) + StringTable.Get(1316772)
                    + StringTable.Get(1316904) + StringTable.Get(1320291) + StringTable.Get(137134) + StringTable.Get(1317290) + StringTable.Get(1320291)
                    + StringTable.Get(1315379) + StringTable.Get(109103) + StringTable.Get(109150) + StringTable.Get(1276027) + StringTable.Get(1320471)
                    + StringTable.Get(155426);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1320530) + StringTable.Get(1320764);
                }
                else
                {
                    loSql += StringTable.Get(2225807) + StringTable.Get(1320764);
                }
                loSql += StringTable.Get(1088907) + StringTable.Get(1320966) + StringTable.Get(1321081) + StringTable.Get(38428) + StringTable.Get(1321271)
                    + StringTable.Get(1321463) + StringTable.Get(1321661) + StringTable.Get(268909) + StringTable.Get(1321849) + StringTable.Get(1278883)
                    + StringTable.Get(109103) + StringTable.Get(1322037) + StringTable.Get(38428) + StringTable.Get(1321271) + StringTable.Get(1321463)
                    + StringTable.Get(1321661) + StringTable.Get(268909) + StringTable.Get(1321849) + StringTable.Get(1278883) + StringTable.Get(1276027)
                    + StringTable.Get(1276066) + StringTable.Get(446970) + StringTable.Get(1322227) + StringTable.Get(1322282) + StringTable.Get(1322319)
                    + StringTable.Get(1322364) + StringTable.Get(1322445) + StringTable.Get(2226137) + StringTable.Get(2226234) + StringTable.Get(2226283);
                // Second angle 3 piece, paired with the one at 217.
                loSql += (tnAngleselection == 3) ? StringTable.Get(2226388) : "";
                // Firm number for the cash part, followed by the cash settlement filter.
                loSql += StringTable.Get(1322565) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                if (tnEnableclearcorp == 0)
                {
                    // Without clear corp the cash settlement filter is appended exactly as the
                    // caller passed it.
                    loSql += tcCashsettlementfilter;
                }
                else
                {
                    // With clear corp the filter is upper-cased first, then three table-string
                    // substitutions run in order. String.Replace is ordinal and case-sensitive, so
                    // only upper-case occurrences are replaced, and each substitution sees the
                    // output of the previous one.
                    loSql += tcCashsettlementfilter.ToUpper().Replace(StringTable.Get(2226447), StringTable.Get(2226464)).Replace(StringTable.Get(2226493), StringTable.Get(2226506)).Replace(StringTable.Get(2226543), StringTable.Get(491807));
                }
                // Cash client, scrip and buy/sell fragments are joined here. Fragments left empty
                // by the selection logic add nothing, so the query then has no such restriction.
                loSql += StringTable.Get(5273) + lcClientselection + lcScripselection + lcBuySellIndicatorSelection + StringTable.Get(2226556);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(2226641) : StringTable.Get(2226718);
                // QR-code-only wins over GST exclusion: with both flags at 1, only the QR piece
                // 1710434 is added.
                if (tnOnlyQrcodeclients == 1) { loSql += StringTable.Get(1710434); }
                else if (tnExcludeGstclients == 1) { loSql += StringTable.Get(1710541); }
                // Institution exclusion pieces are added only for angle 1 or 53 with
                // tnIgnoreinstitution at 1. The same test is repeated for the FO part at 556.
                if ((tnAngleselection == 1 && tnIgnoreinstitution == 1) || (tnAngleselection == 53 && tnIgnoreinstitution == 1))
                {
                    loSql += StringTable.Get(1347992) + StringTable.Get(1348162);
                }
                loSql += StringTable.Get(2226807);
                // Cash sub-branch restriction goes here, empty for non-"R" branches and for "Rxx".
                loSql += StringTable.Get(2226870) + lcSubbroset;
                loSql += StringTable.Get(1323998) + StringTable.Get(1322942) + StringTable.Get(1323033) + StringTable.Get(2226925) + StringTable.Get(2227026)
                    + StringTable.Get(2227131) + StringTable.Get(2227232);
                // Third angle 3 addition in the cash part. The FO part has the same pair 1347652
                // and 1347735 at 551.
                if (tnAngleselection == 3)
                {
                    loSql += StringTable.Get(2227337) + StringTable.Get(2227418) + StringTable.Get(1347652) + StringTable.Get(1347735);
                }
                loSql += StringTable.Get(1323116);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1323183) + StringTable.Get(1323240) + StringTable.Get(1323297) + StringTable.Get(1323354)
                        + StringTable.Get(1323411) + StringTable.Get(1323468) + StringTable.Get(1323525) + StringTable.Get(1323582);
                }
                else
                {
                    loSql += StringTable.Get(2227491) + StringTable.Get(2227572) + StringTable.Get(2227653) + StringTable.Get(2227734)
                        + StringTable.Get(2227815) + StringTable.Get(2227896) + StringTable.Get(2227977) + StringTable.Get(2228058);
                }
                loSql += StringTable.Get(1323756) + StringTable.Get(1323873) + StringTable.Get(2228139) + StringTable.Get(2228256) + StringTable.Get(2228365)
                    + StringTable.Get(2228476);
                // tnIgnoreeconfirm of 1 or 2 picks one of two pieces, and any other value adds
                // none. The FO part repeats the same choice at 554.
                if (tnIgnoreeconfirm == 1) { loSql += StringTable.Get(1348225); }
                else if (tnIgnoreeconfirm == 2) { loSql += StringTable.Get(1348294); }
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(2228571) : StringTable.Get(2228674);
                loSql += StringTable.Get(2228789) + StringTable.Get(2228892) + StringTable.Get(2228985) + StringTable.Get(2229070) + StringTable.Get(1324592)
                    + StringTable.Get(1324643) + StringTable.Get(1031490) + StringTable.Get(2229133) + StringTable.Get(1324694) + StringTable.Get(2229192)
                    + StringTable.Get(1324763);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1324812) + StringTable.Get(1324863) + StringTable.Get(1324910);
                }
                else
                {
                    loSql += StringTable.Get(2229255) + StringTable.Get(2229318) + StringTable.Get(2229377);
                }
                loSql += StringTable.Get(1325008) + StringTable.Get(1325067) + StringTable.Get(1325142) + StringTable.Get(1325189) + StringTable.Get(1325248)
                    + StringTable.Get(2229448) + StringTable.Get(2229547) + StringTable.Get(2229630) + StringTable.Get(2229729) + StringTable.Get(2229828)
                    + StringTable.Get(1564853);
                // Fixed date from 211, written as dd/MM/yyyy between two table strings.
                loSql += StringTable.Get(2229943) + transrate.ToString("dd/MM/yyyy") + StringTable.Get(2230048);
                loSql += StringTable.Get(2230093) + StringTable.Get(155929) + StringTable.Get(2230178) + StringTable.Get(2230271) + StringTable.Get(2230326);
                // First of twelve lines of the same shape: 121230, one of four group strings
                // (1325572, 1326262, 1326643, 2230522), one of three inner strings (1325722,
                // 1325906, 1326090), 262465, 281241, and a closing string unique to the line. The
                // FO part repeats this grid at 582 with its own four group strings.
                loSql += StringTable.Get(121230) + StringTable.Get(1325572) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1325827);
                loSql += StringTable.Get(121230) + StringTable.Get(1325572) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326011);
                loSql += StringTable.Get(121230) + StringTable.Get(1325572) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326189);
                loSql += StringTable.Get(121230) + StringTable.Get(1326262) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326412);
                loSql += StringTable.Get(121230) + StringTable.Get(1326262) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326491);
                loSql += StringTable.Get(121230) + StringTable.Get(1326262) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326570);
                loSql += StringTable.Get(121230) + StringTable.Get(1326643) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326793);
                loSql += StringTable.Get(121230) + StringTable.Get(1326643) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(1326876);
                loSql += StringTable.Get(121230) + StringTable.Get(1326643) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2230445);
                loSql += StringTable.Get(121230) + StringTable.Get(2230522) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2230672);
                loSql += StringTable.Get(121230) + StringTable.Get(2230522) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2230757);
                loSql += StringTable.Get(121230) + StringTable.Get(2230522) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2230842);
                // Closes the grid, then the next append inserts the firm number again for the
                // following sub-select of the cash part.
                loSql += StringTable.Get(1327034) + StringTable.Get(1327047) + StringTable.Get(2230919) + StringTable.Get(2231022) + StringTable.Get(1327134)
                    + StringTable.Get(1327237) + StringTable.Get(2231125) + StringTable.Get(1328010) + StringTable.Get(1328127);
                loSql += StringTable.Get(1328142) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                if (tnEnableclearcorp == 0)
                {
                    // Second insertion of the cash settlement filter. It gets the same clear-corp
                    // treatment as at 374, so both places always receive the same text.
                    loSql += tcCashsettlementfilter;
                }
                else
                {
                    loSql += tcCashsettlementfilter.ToUpper().Replace(StringTable.Get(2226447), StringTable.Get(2226464)).Replace(StringTable.Get(2226493), StringTable.Get(2226506)).Replace(StringTable.Get(2226543), StringTable.Get(491807));
                }
                loSql += StringTable.Get(2231234) + StringTable.Get(2231321) + StringTable.Get(2231400);
                // Second use of the cash sub-branch restriction.
                loSql += StringTable.Get(2231499) + lcSubbroset;
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(2231574) + StringTable.Get(2231663);
                }
                else
                {
                    loSql += StringTable.Get(2231748) + StringTable.Get(2231849);
                }
                // tnGlobalcontract of 0 limits this part to tdTransactiondate and the cash client
                // fragment. Any other value keeps only the client fragment and drops the date
                // bound.
                if (tnGlobalcontract == 0)
                {
                    loSql += StringTable.Get(2231958) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(259489) + lcClientselection + StringTable.Get(1027034);
                }
                else
                {
                    loSql += StringTable.Get(5273) + lcClientselection + StringTable.Get(1027034);
                }
                loSql += StringTable.Get(2232041) + StringTable.Get(2232152);
                // Firm number again, closed by 700007 rather than 556.
                loSql += StringTable.Get(1330701) + loLdcommon.gcFirmnumber + StringTable.Get(700007);
                loSql += StringTable.Get(2232294);
                if (tnGlobalcontract == 0)
                {
                    // The transaction date goes in twice, with different surrounding strings. In
                    // global runs both are replaced by the single piece 2232676.
                    loSql += StringTable.Get(2232502) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(1329480);
                    loSql += StringTable.Get(2232595) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(259489);
                }
                else
                {
                    loSql += StringTable.Get(2232676);
                }
                loSql += StringTable.Get(2232687) + StringTable.Get(2232762) + StringTable.Get(2232845) + StringTable.Get(2232928) + StringTable.Get(2233015)
                    + StringTable.Get(2233106) + StringTable.Get(2233185) + StringTable.Get(2233312) + StringTable.Get(2233435) + StringTable.Get(2233571)
                    + StringTable.Get(2233690) + StringTable.Get(2233820) + StringTable.Get(2233968) + StringTable.Get(2234035) + StringTable.Get(2234058)
                    + StringTable.Get(2234125) + StringTable.Get(2234202) + StringTable.Get(2234269) + StringTable.Get(2234334) + StringTable.Get(2234399)
                    + StringTable.Get(2234474) + StringTable.Get(2234537) + StringTable.Get(2234602) + StringTable.Get(2234677) + StringTable.Get(2234768)
                    + StringTable.Get(2234831) + StringTable.Get(2234896) + StringTable.Get(2234965) + StringTable.Get(2235038) + StringTable.Get(2235107)
                    + StringTable.Get(2235176) + StringTable.Get(2235243) + StringTable.Get(2235318) + StringTable.Get(2235393) + StringTable.Get(485226)
                    + StringTable.Get(2235466) + StringTable.Get(2235666) + StringTable.Get(2235771) + StringTable.Get(2235862) + StringTable.Get(2235951)
                    + StringTable.Get(2236052) + StringTable.Get(2236149) + StringTable.Get(2236234) + StringTable.Get(2236339) + StringTable.Get(2236418)
                    + StringTable.Get(2236505) + StringTable.Get(2236606) + StringTable.Get(2236740) + StringTable.Get(2236819) + StringTable.Get(2236902)
                    + StringTable.Get(2236991) + StringTable.Get(2237088) + StringTable.Get(2237236) + StringTable.Get(2237325) + StringTable.Get(2237418)
                    + StringTable.Get(2237507) + StringTable.Get(2237568) + StringTable.Get(2237629) + StringTable.Get(2237688) + StringTable.Get(2237751)
                    + StringTable.Get(2237814) + StringTable.Get(2237869) + StringTable.Get(2237924) + StringTable.Get(2237977) + StringTable.Get(2238082)
                    + StringTable.Get(2238187) + StringTable.Get(2238288) + StringTable.Get(2238405) + StringTable.Get(2238526) + StringTable.Get(2238647);
                // Four blocks follow, each opening with the usual clear-corp choice and sharing
                // the middle pieces 1088907, 155792, 155890, 439206 and 446970 around
                // block-specific strings.
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2238764) + StringTable.Get(1088907) + StringTable.Get(2238867) + StringTable.Get(2239105) + StringTable.Get(2239251)
                    + StringTable.Get(2239364) + StringTable.Get(2239600) + StringTable.Get(2239744) + StringTable.Get(155792) + StringTable.Get(2239857)
                    + StringTable.Get(155890) + StringTable.Get(439206) + StringTable.Get(446970) + StringTable.Get(2240049);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2240106) + StringTable.Get(1088907) + StringTable.Get(2240209) + StringTable.Get(2240447) + StringTable.Get(2240593)
                    + StringTable.Get(2240706) + StringTable.Get(2240942) + StringTable.Get(2241086) + StringTable.Get(155792) + StringTable.Get(2241199)
                    + StringTable.Get(155890) + StringTable.Get(439206) + StringTable.Get(446970) + StringTable.Get(2241391);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2241448) + StringTable.Get(1088907) + StringTable.Get(2241549) + StringTable.Get(2241781) + StringTable.Get(2241925)
                    + StringTable.Get(2242036) + StringTable.Get(2242266) + StringTable.Get(2242408) + StringTable.Get(155792) + StringTable.Get(2242519)
                    + StringTable.Get(155890) + StringTable.Get(439206) + StringTable.Get(446970) + StringTable.Get(2242707);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(1041585) : StringTable.Get(156893);
                loSql += StringTable.Get(2242760) + StringTable.Get(1088907) + StringTable.Get(2242869) + StringTable.Get(2243117) + StringTable.Get(2243261)
                    + StringTable.Get(2243372) + StringTable.Get(2243618) + StringTable.Get(2243760) + StringTable.Get(155792) + StringTable.Get(2243871)
                    + StringTable.Get(155890) + StringTable.Get(439206) + StringTable.Get(446970) + StringTable.Get(2244075) + StringTable.Get(2244134)
                    + StringTable.Get(2244145) + StringTable.Get(2244222) + StringTable.Get(2244303) + StringTable.Get(2244380) + StringTable.Get(2244471)
                    + StringTable.Get(2244558);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(2244635) + StringTable.Get(2244712) + StringTable.Get(2244795);
                }
                else
                {
                    loSql += StringTable.Get(2244864) + StringTable.Get(2244953) + StringTable.Get(2245060);
                }
                loSql += StringTable.Get(2245141) + StringTable.Get(2245228) + StringTable.Get(2245321) + StringTable.Get(2245446) + StringTable.Get(2245590)
                    + StringTable.Get(2245736) + StringTable.Get(2245825) + StringTable.Get(2245948) + StringTable.Get(2246128);
                // Second institution block, built the same way as the one at 288. It uses
                // different firm and year prefixes (2246310, 2246419) and its own clear-corp
                // pieces.
                if (tnIgnoreinstitution == 1)
                {
                    loSql += StringTable.Get(2217798);
                }
                else
                {
                    loSql += StringTable.Get(155426) + StringTable.Get(2217893) + StringTable.Get(2218173) + StringTable.Get(160757);
                    loSql += StringTable.Get(2246310) + loLdcommon.gcFirmnumber + StringTable.Get(263131);
                    loSql += StringTable.Get(2246419) + loLdcommon.gcFinancialyear + StringTable.Get(263131);
                    if (tnEnableclearcorp == 0)
                    {
                        loSql += StringTable.Get(2246482) + StringTable.Get(2246579) + StringTable.Get(2246672);
                    }
                    else
                    {
                        loSql += StringTable.Get(2246765) + StringTable.Get(2246874) + StringTable.Get(2246991);
                    }
                    loSql += StringTable.Get(2247096) + StringTable.Get(2247096) + StringTable.Get(2247193) + StringTable.Get(2247314) + StringTable.Get(2247415)
                        + StringTable.Get(2247504) + StringTable.Get(2247609) + StringTable.Get(2247714) + StringTable.Get(2248012) + StringTable.Get(2248314)
                        + StringTable.Get(2248433) + StringTable.Get(2248536) + StringTable.Get(2220407);
                }
                loSql += StringTable.Get(2248633) + StringTable.Get(2248718) + StringTable.Get(2248633) + StringTable.Get(2248932) + StringTable.Get(2249025)
                    + StringTable.Get(2249269) + StringTable.Get(2249461) + StringTable.Get(2249709) + StringTable.Get(1322319) + StringTable.Get(2249754)
                    + StringTable.Get(1322445) + StringTable.Get(2226137) + StringTable.Get(2226234) + StringTable.Get(2249827);
                // Angle 3 piece for the FO part, the same string as at 366.
                loSql += (tnAngleselection == 3) ? StringTable.Get(2226388) : "";
                // FO settlement filter appended as given after the firm number. Unlike the cash
                // filter, it is not upper-cased or rewritten when clear corp is on.
                loSql += StringTable.Get(2249894) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcFosettlementfilter;
                // FO client fragment with the "1" scrip and buy/sell fragments, wrapped in 5273
                // strings.
                loSql += StringTable.Get(5273) + lcFoclientselection + lcScripselection1 + lcBuySellIndicatorSelection1 + StringTable.Get(5273);
                loSql += StringTable.Get(2249951);
                // FO sub-branch restriction, the 561-prefixed list or its alternative.
                loSql += StringTable.Get(2250018) + lcSubbroset1;
                loSql += StringTable.Get(2250069) + StringTable.Get(2250128);
                if (tnAngleselection == 3)
                {
                    loSql += StringTable.Get(2250229) + StringTable.Get(2250314) + StringTable.Get(1347652) + StringTable.Get(1347735);
                }
                loSql += StringTable.Get(2250391) + StringTable.Get(2250486) + StringTable.Get(1323116);
                if (tnIgnoreeconfirm == 1) { loSql += StringTable.Get(1348225); }
                else if (tnIgnoreeconfirm == 2) { loSql += StringTable.Get(1348294); }
                if ((tnAngleselection == 1 && tnIgnoreinstitution == 1) || (tnAngleselection == 53 && tnIgnoreinstitution == 1))
                {
                    loSql += StringTable.Get(1347992) + StringTable.Get(1348162);
                }
                loSql += StringTable.Get(2229070) + StringTable.Get(2250573) + StringTable.Get(2250634) + StringTable.Get(2250695) + StringTable.Get(2250812)
                    + StringTable.Get(2250937) + StringTable.Get(2251058) + StringTable.Get(2251171) + StringTable.Get(2251276) + StringTable.Get(2251385)
                    + StringTable.Get(2251490);
                // The same QR-code / GST precedence as in the cash part: QR-only first, GST
                // exclusion only when QR-only is not 1.
                if (tnOnlyQrcodeclients == 1) { loSql += StringTable.Get(1710434); }
                else if (tnExcludeGstclients == 1) { loSql += StringTable.Get(1710541); }
                loSql += StringTable.Get(2251599);
                loSql += (tnEnableclearcorp == 0) ? StringTable.Get(2251714) : StringTable.Get(2251821);
                loSql += StringTable.Get(2251940) + StringTable.Get(2228476) + StringTable.Get(2252047) + StringTable.Get(2252144) + StringTable.Get(2252233)
                    + StringTable.Get(1677059) + StringTable.Get(1677440) + StringTable.Get(1677501) + StringTable.Get(1031490) + StringTable.Get(1324763);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(1677173) + StringTable.Get(1677334) + StringTable.Get(1677283);
                }
                else
                {
                    loSql += StringTable.Get(2252288) + StringTable.Get(2252355) + StringTable.Get(2252418);
                }
                loSql += StringTable.Get(1676996) + StringTable.Get(2252493) + StringTable.Get(1325142) + StringTable.Get(1325189) + StringTable.Get(1325248)
                    + StringTable.Get(2252572) + StringTable.Get(2252667) + StringTable.Get(2252746) + StringTable.Get(2252841) + StringTable.Get(2252936)
                    + StringTable.Get(1564853);
                // Same fixed date as in the cash part.
                loSql += StringTable.Get(2229943) + transrate.ToString("dd/MM/yyyy") + StringTable.Get(2230048);
                loSql += StringTable.Get(2230093) + StringTable.Get(155929) + StringTable.Get(2253047) + StringTable.Get(2230271) + StringTable.Get(2230326);
                // FO copy of the twelve-line grid: group strings 2253136, 2253517, 2253898 and
                // 2254273 with the same three inner strings and line-specific closings.
                loSql += StringTable.Get(121230) + StringTable.Get(2253136) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253286);
                loSql += StringTable.Get(121230) + StringTable.Get(2253136) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253365);
                loSql += StringTable.Get(121230) + StringTable.Get(2253136) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253444);
                loSql += StringTable.Get(121230) + StringTable.Get(2253517) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253667);
                loSql += StringTable.Get(121230) + StringTable.Get(2253517) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253746);
                loSql += StringTable.Get(121230) + StringTable.Get(2253517) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2253825);
                loSql += StringTable.Get(121230) + StringTable.Get(2253898) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254048);
                loSql += StringTable.Get(121230) + StringTable.Get(2253898) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254125);
                loSql += StringTable.Get(121230) + StringTable.Get(2253898) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254202);
                loSql += StringTable.Get(121230) + StringTable.Get(2254273) + StringTable.Get(1325722) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254425);
                loSql += StringTable.Get(121230) + StringTable.Get(2254273) + StringTable.Get(1325906) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254502);
                loSql += StringTable.Get(121230) + StringTable.Get(2254273) + StringTable.Get(1326090) + StringTable.Get(262465) + StringTable.Get(281241) + StringTable.Get(2254579);
                loSql += StringTable.Get(1327034) + StringTable.Get(1327047) + StringTable.Get(2230919) + StringTable.Get(2231022) + StringTable.Get(1327134)
                    + StringTable.Get(1327237) + StringTable.Get(2231125) + StringTable.Get(2254656) + StringTable.Get(2254792);
                // Second insertion of the FO settlement filter, again as given.
                loSql += StringTable.Get(2254805) + loLdcommon.gcFirmnumber + StringTable.Get(556) + tcFosettlementfilter;
                loSql += StringTable.Get(2254854) + StringTable.Get(2254923) + StringTable.Get(2255014);
                loSql += StringTable.Get(5273) + lcSubbroset1;
                loSql += StringTable.Get(2231400) + StringTable.Get(2231499);
                if (tnEnableclearcorp == 0)
                {
                    loSql += StringTable.Get(2255097) + StringTable.Get(2255190);
                }
                else
                {
                    loSql += StringTable.Get(2255279) + StringTable.Get(2255384);
                }
                // The same global contract rule as at 457, applied with the FO client fragment.
                if (tnGlobalcontract == 0)
                {
                    loSql += StringTable.Get(2231958) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(259489) + lcFoclientselection + StringTable.Get(1027034);
                }
                else
                {
                    loSql += StringTable.Get(5273) + lcFoclientselection + StringTable.Get(1027034);
                }
                loSql += StringTable.Get(2255497) + StringTable.Get(2255604);
                loSql += StringTable.Get(1330701) + loLdcommon.gcFirmnumber + StringTable.Get(700007);
                loSql += StringTable.Get(2255742);
                // The two transaction-date insertions of the FO part, or 2232676 in global runs,
                // mirroring 468.
                if (tnGlobalcontract == 0)
                {
                    loSql += StringTable.Get(2255952) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(1329480);
                    loSql += StringTable.Get(2256037) + tdTransactiondate.ToString("dd/MM/yyyy") + StringTable.Get(259489);
                }
                else
                {
                    loSql += StringTable.Get(2232676);
                }
                // Fixed tail of the query. No caller value is inserted after this point.
                loSql += StringTable.Get(1676916) + StringTable.Get(2256110) + StringTable.Get(2256175) + StringTable.Get(2256248) + StringTable.Get(2256321)
                    + StringTable.Get(2256402) + StringTable.Get(2256479) + StringTable.Get(2256564) + StringTable.Get(2256635) + StringTable.Get(2256672)
                    + StringTable.Get(2256787) + StringTable.Get(2256914) + StringTable.Get(2257025) + StringTable.Get(2257146) + StringTable.Get(2257286)
                    + StringTable.Get(2257349) + StringTable.Get(2257368) + StringTable.Get(2257427) + StringTable.Get(2257496) + StringTable.Get(2257557)
                    + StringTable.Get(2257618) + StringTable.Get(2257685) + StringTable.Get(2257752) + StringTable.Get(2257811) + StringTable.Get(2257882)
                    + StringTable.Get(2257937) + StringTable.Get(2257996) + StringTable.Get(2258065) + StringTable.Get(2258150) + StringTable.Get(2258207)
                    + StringTable.Get(2258266) + StringTable.Get(2258327) + StringTable.Get(2258392) + StringTable.Get(2258455) + StringTable.Get(2258518)
                    + StringTable.Get(2258581) + StringTable.Get(2258650) + StringTable.Get(2258719) + StringTable.Get(2258786);
                // The adapter gets a connection string built from gcConn's string plus "/" and
                // gcPassword, not the gcConn object. The query therefore runs on a connection the
                // adapter manages, and gcConn is left unchanged. The adapter replaces any previous
                // one held in moDataadapter.
                loLdcommon.moDataadapter = new OracleDataAdapter(loSql, loLdcommon.gcConn.ConnectionString + "/" + loLdcommon.gcPassword);
                // Fill opens the adapter's connection if needed, adds the result columns and rows
                // to the fresh table, and throws on any database or SQL text error. In that case
                // the catch block runs and dataTable is not updated.
                loLdcommon.moDataadapter.Fill(loDTab);
                // dataTable changes only on success. Every early return or exception leaves the
                // previous result in place.
                dataTable = loDTab;
                // Set even when no rows match, e.g. "... Count is = 0", so a caller must check the
                // count, not just the message.
                loLdcommon.gcErrormessage = "Records Selected & Contract Generation is Completed. Count is = " + loDTab.Rows.Count;
            }
            catch (Exception ex)
            {
                // Extra trace text for the message stays empty unless the stack trace contains a
                // run of four or more digits that does not start at index 0.
                string stackTrace = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "\\d{4,}"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "\\d{4,}").Index > 0)
                    {
                        // Keeps the stack trace from six characters after the start of the first
                        // occurrence of table string 222393 to the end.
                        stackTrace = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.Get(222393), 0) + 6));
                    }
                }
                // For example, a failure reads "DB Error <exception message>", a new line, "in
                // function: Mergecontractstt()", and any extracted trace text. It replaces any
                // message set earlier in the call.
                loLdcommon.gcErrormessage = "DB Error " + ex.Message + System.Environment.NewLine + "in function: " + MethodBase.GetCurrentMethod().Name + "()" + stackTrace;
                // Logs the method name, full stack trace, message and firm number, plus loSql.
                // When the error happens while the query is being built, loSql holds only the
                // pieces appended before it.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", loSql);
                // gcConn is closed after any failure. The next call to this method then stops at
                // the connection check unless the caller reopens the connection.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
            }
        }
    }
}
