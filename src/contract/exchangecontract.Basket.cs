/*
 * Runs one Oracle query that lists client basket rows joined to their cash settlement bill,
 * security, client, dispatch bank and company records, and returns them as a DataTable. The result
 * columns carry generic aliases such as Int1, Char1 and dNum2. Each table name is built as the
 * gcFirmnumber schema prefix plus a base name plus the gcFinancialyear suffix. Caller filter
 * fragments and optional branch restrictions are added to the WHERE clause. The ldclasslibrary
 * object carries all shared state: it supplies the open connection and branch settings, and it
 * receives the adapter and any error text. Its connection is disposed and set to null on every
 * exit, so each call needs a newly assigned, open connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using BLL;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;

namespace contract
{
    public partial class exchangecontract : BllDisposable
    {
        /// <summary>
        /// Returns the filled table, or null when a check fails, nothing matches or an exception
        /// occurs; the reason is in gcErrormessage. tcCashsettlementfilter and tcClientfilter are
        /// pasted into the SQL as they stand, directly after other conditions. Each must therefore
        /// start with a connective such as "and", or be empty in the client filter's case.
        /// tdTransactiondate sets an inclusive upper bound on clientpayindate.
        /// </summary>
        public DataTable Basket(ldclasslibrary loLdcommon, string tcCashsettlementfilter, string tcClientfilter, DateTime tdTransactiondate)
        {
            // The adapter fills this table; on an empty result it is disposed and null is returned
            // instead.
            DataTable loTable = new DataTable();
            // Declared outside the try so the catch can send the partly or fully built SQL to the
            // error log.
            string lcBasket = string.Empty;
            // Bound sub-branch IN clause; it stays empty unless the head-office sub-branch rule
            // applies, so appending it later adds nothing.
            string lcSBNumberho = string.Empty;
            // OR-joined clause of quoted code literals; it stays empty unless one of the client
            // grouping flags is set.
            string lcSBNumberclient = string.Empty;
            // Collects every bind parameter as the branches below run; it is attached to the
            // command only after the full SQL text is built.
            List<OracleParameter> loParameters = new List<OracleParameter>();

            try
            {
                // Checked before anything else; if this returns early, the finally block still
                // disposes the connection.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Error Message: " + "Connection is not open.";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused before any query is built.
                if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Error Message: " + "Runs on 64-bit operating system as 32-bit process.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();

                    return null;
                }

                // Only the cash settlement filter is required; an empty client filter simply
                // appends a blank.
                if (string.IsNullOrEmpty(tcCashsettlementfilter) == true)
                {
                    loLdcommon.gcErrormessage = "Error Message: " + "Customer Cash filter is empty";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();

                    return null;
                }

                // Branch restriction applies only to ids starting with "1", other than "1A"; every
                // other id runs with no branch clause. An empty gcBranchid makes Substring throw,
                // which ends in the catch.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "1")
                {
                    if (loLdcommon.gcBranchid != "1A")
                    {
                        // With gnSubho set, a bound list of head-office sub-branches is built,
                        // optionally followed by a code-literal clause. Otherwise only the single
                        // branch code is bound.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;

                            lcSBNumberho = " and Client_branchid in( ";

                            // Builds placeholders :sbnumber0, :sbnumber1 and so on, one per entry
                            // up to the first blank one. The first entry is always added. Example
                            // {"B1","B2",""}: i=0 adds :sbnumber0 and, since "B2" is not blank, a
                            // comma. i=1 adds :sbnumber1, sees "" next, closes with " ) " and
                            // stops, leaving two parameters.
                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcSBNumberho = lcSBNumberho + " :sbnumber" + i + " ";
                                loParameters.Add(new OracleParameter("sbnumber" + i, loLdcommon.gaSubbranchho[i]));

                                // Looks ahead only when another entry exists; after the last entry
                                // no separator is added and the loop ends.
                                if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        lcSBNumberho += ",";
                                    else
                                    {
                                        lcSBNumberho += " ) ";
                                        break;
                                    }
                                }
                            }
                            // A list with no blank entry is closed here; an empty one matches nothing.
                            if (!lcSBNumberho.EndsWith(" ) ")) lcSBNumberho += (loLdcommon.gaSubbranchho.Length == 0 ? "NULL" : "") + " ) ";

                            // The code-literal clause is added only if at least one of the seven
                            // flags is 1.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1
                                || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                i = 0;
                                // Codes are embedded as quoted literals joined by " or ", not as
                                // bind parameters.
                                lcSBNumberclient += " and ( ";

                                // The first matching flag wins, in this order: family, subfamily,
                                // dealer, current dealer, team leader, introducer. When only
                                // gnRelationshipfilter is set, the final else compares
                                // CLIENT_BRANCHID. Example {"F1","F2"} with gnFamilyfilter=1 gives
                                // " and (  family_code='F1'  or  family_code='F2'  ) ".
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " family_code='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " SUBFAMILY_CODE='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else if (loLdcommon.gnDealerfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " dealer_code='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " Current_dealer_code='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " team_code='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                        lcSBNumberclient = lcSBNumberclient + " introducer_code='" + loLdcommon.gaSubbranchcode[i] + "' ";
                                    else
                                        lcSBNumberclient = lcSBNumberclient + " CLIENT_BRANCHID = '" + loLdcommon.gaSubbranchcode[i] + "' ";

                                    // A blank next code ends the list at this point, so codes
                                    // after it are never read.
                                    if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            lcSBNumberclient += " or ";
                                        else
                                        {
                                            lcSBNumberclient += " ) ";
                                            break;
                                        }
                                    }
                                }
                                // An empty code array becomes " and ( 1 = 0 ) ", so no row passes.
                                if (!lcSBNumberclient.EndsWith(" ) ")) lcSBNumberclient += (loLdcommon.gaSubbranchcode.Length == 0 ? "1 = 0" : "") + " ) ";
                            }
                        }
                        else
                        {
                            // The non-sub-branch case binds gcBranchcode, not gcBranchid, as the
                            // single allowed client branch.
                            lcSBNumberho = lcSBNumberho + " and Client_branchid=:branchcode ";
                            loParameters.Add(new OracleParameter("branchcode", loLdcommon.gcBranchcode));
                        }
                    }
                }

                // Columns are renamed to positional-style aliases; whatever reads the table
                // depends on these alias names, not on the source column names.
                lcBasket = "select " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".clientbasket_no as Int1";
                // Contract number, dkl number and contract number are returned as absolute values,
                // so negative stored numbers come back positive.
                lcBasket = lcBasket + ",abs(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractnumber) as Int2";
                lcBasket = lcBasket + ",abs(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".dklno) as Int3";
                lcBasket = lcBasket + ",abs(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractno) as Int4";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".creditordebit as Int5";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".instrument_code as Char1";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".symbol as Char2";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".expirydate as Char3";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contrno as char4";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractdate as char5";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".custodianscrip as Char6";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".drcr as Char7";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".client_code as Char8";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".software_server_receipt as char9";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".software_server_receipt_time as dnum1";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".sb_bank_server_receipt as char10";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".various_date as Date1 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".amount as dNum2";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".amount as dNet";
                // dNum3 is the amount times the security's recommendedperc_val percentage, rounded
                // to a whole number. Example: amount 2500 with percentage "12.5" gives 312.5,
                // which rounds to 313. recommendedperc_val goes through TO_NUMBER, so non-numeric
                // text makes the query raise an error.
                lcBasket = lcBasket + ",Round((" + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".amount * TO_NUMBER(" + loLdcommon.gcFirmnumber + ".securities.recommendedperc_val)/100)) as dNum3";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".fine_value as dnum4 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".SECURITIES.ISIN as seccharA1 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".SECURITIES.FACEVALUEDENOM_VAL as seccharA2 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".SECURITIES.LOT_SIZE_VAL ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.CLIENT_NAME1 as CHAR11 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.CLIENT_PAN as CHAR7 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractsrno as Num1 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.WORKING_PARTNER as NUM2 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.GST_NO as Char12 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.CURRENT_DEALER_CODE as char13 ";
                // propchg is a constant 0 in every row.
                lcBasket = lcBasket + ",0 as propchg ";
                // MDATE1 is proclientpayindate when present, otherwise clientpayindate. Both are
                // stored as 'YYYY/MM/DD' text and converted to dates here.
                lcBasket = lcBasket + ",CASE WHEN NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, 'YYYY/MM/DD'), NULL) IS NULL THEN to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".clientpayindate, 'YYYY/MM/DD') ELSE to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, 'YYYY/MM/DD') END as MDATE1 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.COGNISEBOSYS_TRAD_QTY as dNum4  ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.INTERNETTRADING as CHAR14 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTS.COGNISEBOSYS_SETTL_BANK as CHAR15 ";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".COMPANIES.payin_day as char17,";
                lcBasket = lcBasket + "" + loLdcommon.gcFirmnumber + ".CLIENTS.client_branchid  as char19 ";
                // char20 is the effective method: method when not null, otherwise procmethod. The
                // filters below use the same rule.
                lcBasket = lcBasket + ", NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procmethod) as char20";
                lcBasket = lcBasket + "," + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".uccpaytype as num5" + loLdcommon.gcFinancialyear + ",";
                // char21 prefers proclientpaytype and falls back to clientpaytype.
                lcBasket = lcBasket + "NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpaytype, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpaytype, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".clientpaytype) as char21,";
                // Same pay-in date choice as MDATE1, returned under the alias dnum4.
                lcBasket = lcBasket + "NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, 'YYYY/MM/DD'), to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".clientpayindate, 'YYYY/MM/DD')) as dnum4, ";
                lcBasket = lcBasket + "to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractdate, 'YYYY/MM/DD') as date2, ";
                // date3 is the same fixed date in every row.
                lcBasket = lcBasket + "to_date('1990/01/01', 'YYYY/MM/DD') as date3 ";
                // The basket and the bill must match on contract number, cinno, client code and
                // ign_code.
                lcBasket = lcBasket + "from " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + " ";
                lcBasket = lcBasket + "INNER JOIN " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + " on " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".contractno = " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".contractno ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cinno = " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".cinno ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".client_code = " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".client_code ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".ign_code = " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".ign_code ";
                // Inner joins drop basket rows that lack a security, client, dispatch bank or
                // company match. No DISPATCHBANKS column is selected, so that join only filters
                // out clients whose settbankname has no bank_id match.
                lcBasket = lcBasket + "INNER JOIN " + loLdcommon.gcFirmnumber + ".SECURITIES on " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".custodianscrip = " + loLdcommon.gcFirmnumber + ".SECURITIES.custodianscrip ";
                lcBasket = lcBasket + "INNER JOIN " + loLdcommon.gcFirmnumber + ".CLIENTS ON " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".client_code = " + loLdcommon.gcFirmnumber + ".CLIENTS.client_code ";
                lcBasket = lcBasket + "INNER JOIN " + loLdcommon.gcFirmnumber + ".DISPATCHBANKS ON " + loLdcommon.gcFirmnumber + ".CLIENTS.settbankname = " + loLdcommon.gcFirmnumber + ".DISPATCHBANKS.bank_id ";
                // A company must match on both company_code and segment.
                lcBasket = lcBasket + "INNER JOIN " + loLdcommon.gcFirmnumber + ".COMPANIES on " + loLdcommon.gcFirmnumber + ".COMPANIES.company_code = " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".company_code ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".COMPANIES.segment = " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".segment ";
                // Excludes basket number 0; in SQL, NULL basket numbers also fail this comparison.
                lcBasket = lcBasket + "WHERE " + loLdcommon.gcFirmnumber + ".CLIENTBASKET" + loLdcommon.gcFinancialyear + ".clientbasket_no <> 0 ";
                // The same gcFirmnumber value used as schema prefix is bound here as the company
                // code.
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".company_code = :firmnumber ";
                loParameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                // The caller's cash settlement fragment is inserted verbatim.
                lcBasket = lcBasket + "" + tcCashsettlementfilter + " ";
                // Only the date part of tdTransactiondate is kept, inlined as a literal, so the
                // cutoff includes that whole day. The cutoff tests clientpayindate, not the pro
                // pay-in date used for MDATE1.
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".clientpayindate <= to_date('" + tdTransactiondate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD') ";
                lcBasket = lcBasket + "" + tcClientfilter + " ";
                // Both branch fragments are empty when no branch rule applied above.
                lcBasket = lcBasket + lcSBNumberho + lcSBNumberclient;
                // A bill qualifies through any of three OR-ed groups. The first group needs
                // settled_posted=1 and method B, C, D or F.
                lcBasket = lcBasket + "and (((" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".settled_posted = 1) ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method in ('B', 'C', 'D', 'F')) ";
                // The second group needs a pro pay-in date, sb_authorised=1, and the effective
                // values of several flags all equal to 1: sbpostconf, cs_posted, settlement
                // posted, client authorised and cs authorised. The effective method must also be
                // B, C or D.
                lcBasket = lcBasket + "or (NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, 'YYYY/MM/DD'),NULL) IS NOT NULL ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procsbpostconf, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procsbpostconf, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sbpostconf) = 1 ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sb_authorised = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proccs_posted) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procmethod) in ('B', 'C', 'D') ";
                // NVL2 keyed on method picks the direct column when method is not null and the
                // proc column otherwise. The choice depends on method, not on whether the flag
                // itself is null.
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".settled_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proctsettlementposted) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sb_authorised, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientauthorised) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_authorised, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proccs_authorised) = 1) ";
                // The third group matches the second, except that settlement posted prefers
                // proctsettlementposted and falls back to settled_posted. A bill passing either
                // variant qualifies.
                lcBasket = lcBasket + "or (NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, to_date(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientpayindate, 'YYYY/MM/DD'),NULL) IS NOT NULL ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proctsettlementposted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proctsettlementposted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".settled_posted) = 1 ";
                lcBasket = lcBasket + "and " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sb_authorised = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procsbpostconf, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procsbpostconf, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sbpostconf) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proccs_posted) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".procmethod) in ('B', 'C', 'D') ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".settled_posted, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proctsettlementposted) = 1 ";
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".sb_authorised, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proclientauthorised) = 1 ";
                // The last parenthesis closes all three groups together, so the caller filters
                // above still apply to each.
                lcBasket = lcBasket + "and NVL2(" + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".method, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".cs_authorised, " + loLdcommon.gcFirmnumber + ".CASHSETTLEMENTSBILL" + loLdcommon.gcFinancialyear + ".proccs_authorised) = 1)) ";

                // The adapter is stored on loLdcommon so the finally block can dispose it on every
                // path.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcBasket, loLdcommon.gcConn);
                // Parameters were added in build order: branch parameters first, then firmnumber.
                // In the SQL text, :firmnumber comes before the branch placeholders. Binding by
                // name keeps each value on its own placeholder; positional binding would swap
                // them.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.AddRange(loParameters.ToArray());
                loLdcommon.moDataadapter.Fill(loTable);

                // An empty result is reported as null. Its message lacks the "Error Message:"
                // prefix used by the failure paths.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Found.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();

                    loTable?.Dispose();
                    loTable = null;
                    lcBasket = null;
                    return null;
                }

                // Success path; the finally block still runs after this return.
                lcBasket = null;

                //'//////////////// Close Connection
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                // By the time the caller gets the table, its connection has been closed and
                // disposed, so the table is detached from the database.
                return loTable;
            }
            catch (Exception ex)
            {
                // lcLocation stays empty unless " in " occurs in the stack trace after its first
                // character. When it does, the text from six characters past the first "in " is
                // kept.
                string lcLocation = string.Empty;

                if (Regex.IsMatch(ex.StackTrace, " in "))
                    if (Regex.Match(ex.StackTrace, " in ").Index > 0)
                        lcLocation = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("in ", 0) + 6));

                // Message format: the exception message, a new line, then "Error Location:" with
                // this method's name and the extracted location.
                loLdcommon.gcErrormessage = "Error Message: " + ex.Message + Environment.NewLine + "Error Location: " + MethodInfo.GetCurrentMethod().Name + "=>" + lcLocation;

                // lcBasket holds as much SQL as was built before the exception, so the log shows
                // the failing or partial query.
                loLdcommon.WriteToErrorLog(MethodInfo.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, string.Empty, "200126.002", lcPath: lcBasket);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                return null;
            }
            finally
            {
                // Runs after every return above. Adapter and connection are disposed and both
                // fields set to null, so loLdcommon.gcConn is always null afterwards. A later call
                // needs a new connection assigned and opened first, or the first State check
                // fails.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
