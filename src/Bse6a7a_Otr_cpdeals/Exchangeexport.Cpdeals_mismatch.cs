/*
 * Builds a clearing-corporation export for one exchange and settlement. It first checks the
 * platform, the open connection and the operation name, then confirms that the exchange and both
 * T+1 settlement masters exist. One Oracle query, made of four UNION ALL parts, then gathers
 * regular buy trades, odd-lot buy trades, corporate action inward entries and security loans. The
 * rows are written to a tilde-separated text file, the file is recorded twice in the import-file
 * statistics, and the row table is returned with the file path in the out parameter. Once the try
 * block is entered, the finally block disposes the shared connection and sets it to null, so the
 * caller must supply a new one for later calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using System.Text.RegularExpressions;
using BLL;

namespace Bse6a7a_Otr_cpdeals
{
    public partial class Exchangeexport : BllDisposable
    {
        /// <summary>
        /// Returns the exported rows on success and null on every failure, with
        /// loLdcommon.gcErrormessage carrying the outcome. The connection in loLdcommon.gcConn must
        /// already be open. tnDatasessionid picks the session tables: a value of 42 reads
        /// buysell42, Instrumenttran42 and securityloan42. The four book type and settlement pairs
        /// select the regular, T+1, odd-lot and odd-lot T+1 trades.
        /// </summary>
        public DataTable Cpdeals_mismatch(int tnDatasessionid, string tcExchangecode, string tcBooktypecode, int tnSettlement, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcBooktype, string tcExchangeOperation, string tcOddlotbooktypecode, string tcOddlotBooktype, int tnOddlotSettlement, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, string tcFilepath, out string tcClientcodeFiletoimport, string tcT1booktypecode, int tnT1Settlement , string tcOddlotT1booktypecode, int tnT1OddlotSettlement)
        {
            // The out parameter is set first so that every early return, including the ones before
            // the try block, leaves it null.
            tcClientcodeFiletoimport = null;

            // A 32-bit process on a 64-bit system stops here with an instruction message. This
            // check and the open-connection check run before the try block, so the finally block
            // does not run for them. The connection is at most closed here, not disposed.
            if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
            {
                loLdcommon.gcErrormessage = "Operating System is 64-bit operating system, but application is running in 32-bit mode. Change the Bin and Debug folders' platform setting to x64 from Project Properties->Build tab then rebuild the project.\"";

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }

            // An unopened connection is left as it is, and only the message is set.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = Ldcommon.CommonLibrary.connectionOpenError;
                return null;
            }

            StreamWriter loStreamwriter = null;
            string lcStack = string.Empty;

            try
            {
                // Only the exact trimmed text "CP & DEALS" passes. The comparison is
                // case-sensitive, so "cp & deals" gives error 004.
                if (tcExchangeOperation.Trim() != "CP & DEALS")
                {
                    loLdcommon.gcErrormessage = "004 - This procedure is only for Clearing corporation (CP & DEALS) exchange operations!";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                // Option 5 is passed to both settlement master lookups below.
                int lnQueryoption = 5;
                // Only two things are used from this lookup: whether it succeeded and whether it
                // returned any row. The row content itself is not read.
                DataTable loExchangetable = loLdAddon.getExchangeparameter(1, 1, "", "", "Active", "ALL", tcExchangecode, "", loLdcommon);
                // The lookup signals success by leaving a message that starts with "OK". Any other
                // prefix means the lookup already set the error text, so the method only cleans up
                // and returns null. A message shorter than two characters would make Substring
                // throw, and the catch block would handle it.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }
                    return null;
                }

                if (loExchangetable.Rows.Count == 0)
                {
                    // The code is appended directly after "Exchange No" with no space, so exchange
                    // code 12 gives "005 - Exchange No12".
                    loLdcommon.gcErrormessage = "005 - Exchange No" + tcExchangecode;

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    return null;
                }


                DataTable loSettlementmaster = new DataTable();
                // The first lookup checks the regular T+1 book type and settlement, and its result
                // only has to exist. Both lookups pass the current time rather than
                // tdTransactiondate.
                loSettlementmaster = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcT1booktypecode, tnT1Settlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    if (loSettlementmaster != null)
                    {
                        loSettlementmaster.Dispose();
                    }

                    return null;
                }

                if (loSettlementmaster.Rows.Count == 0)
                {
                    // Error 2307 names the exact book type code and settlement number whose master
                    // row was missing, so the caller can tell which of the two lookups failed.
                    loLdcommon.gcErrormessage = "2307 - Exchange No. " + tcExchangecode.Trim() + " Booktype code " + tcT1booktypecode.Trim() + " for T+1 and T+1 settlement no " + tnT1Settlement.ToString() + "  reset period or inactive.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    if (loSettlementmaster != null)
                    {
                        loSettlementmaster.Dispose();
                    }

                    return null;
                }


                // The first result is cleared, not disposed, before the variable is pointed at the
                // odd-lot T+1 lookup result.
                loSettlementmaster?.Clear();
                lnQueryoption = 5;
                loSettlementmaster = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcOddlotT1booktypecode, tnT1OddlotSettlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    if (loSettlementmaster != null)
                    {
                        loSettlementmaster.Dispose();
                    }

                    return null;
                }

                if (loSettlementmaster.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "2307 - Exchange No. " + tcExchangecode.Trim() + " Booktype code " + tcOddlotT1booktypecode.Trim() + " for T+1 and T+1 settlement no " + tnT1OddlotSettlement.ToString() + "  reset period or inactive.";

                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    if (loSettlementmaster != null)
                    {
                        loSettlementmaster.Dispose();
                    }

                    return null;
                }


                string lcSubhoname = string.Empty;
                string lcSubhocode = string.Empty;
                List<OracleParameter> loParams = new List<OracleParameter>();

                // An Entryby filter is built only for branch ids that start with "5" and are not
                // "50100". Every other branch gets no Entryby filter and sees all matching rows.
                // An empty gcBranchid makes Substring throw, which ends in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "5")
                {
                    if (loLdcommon.gcBranchid != "50100")
                    {
                        // When gnSubho is 1, the filter comes from the sub-branch list or from the
                        // subbrokers subquery. Otherwise the rows are limited to entries made
                        // under the user's own branch code.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int j = 1;
                            // Up to 75 sub-branch heads, or an individual login, are bound one
                            // parameter each, as "B.Entryby IN (:pSubbranchho0 , ...". The list
                            // closes at the first blank entry after the current one. Longer lists
                            // are resolved by a subquery on subbrokers for the current user
                            // instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcSubhoname = " AND B.Entryby IN (";
                                // Worked example: entries "A", "B", "" produce " AND B.Entryby IN
                                // (:pSubbranchho0 ,:pSubbranchho1 )" with two parameters bound.
                                // The blank third entry closes the list and is never bound.
                                for (j = 0; j <= loLdcommon.gaSubbranchho.Length - 1; j++)
                                {
                                    lcSubhoname = lcSubhoname + ":pSubbranchho" + j.ToString() + " ";
                                    loParams.Add(new OracleParameter("pSubbranchho" + j.ToString(), loLdcommon.gaSubbranchho[j]));
                                    // The closing ")" is added when a later entry is blank, or after
                                    // the loop when there is none.
                                    if (j + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[j + 1].Trim() != string.Empty)
                                        {
                                            lcSubhoname += ",";
                                        }
                                        else
                                        {
                                            lcSubhoname += ")";
                                            break;
                                        }
                                    }
                                }
                                // An empty array yields "IN (NULL)", which matches no row in SQL,
                                // so such a user exports nothing. A list with no blank entry gets
                                // its closing bracket here.
                                if (!lcSubhoname.EndsWith(")")) lcSubhoname += (loLdcommon.gaSubbranchho.Length == 0 ? "NULL" : "") + ")";


                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    j = 0;
                                    lcSubhocode += "('";
                                    for (j = 0; j <= loLdcommon.gaSubbranchcode.Length - 1; j++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        else
                                        {
                                            lcSubhocode = lcSubhocode + loLdcommon.gaSubbranchcode[j] + "','";
                                        }
                                        if (j + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[j + 1].Trim() != string.Empty)
                                            {
                                                lcSubhocode += ",";
                                            }
                                            else
                                            {
                                                lcSubhocode += ")";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The subquery also uses :pFirmnumber, which is added later with
                                // the common parameters. Binding is by name, so its position in
                                // the list does not matter.
                                lcSubhoname = " AND B.Entryby IN (SELECT subbranchho FROM subbrokers";
                                lcSubhoname = lcSubhoname + " WHERE Firmnumber =:pFirmnumber AND Userid =:pUserid  ";
                                lcSubhoname += " )";
                                loParams.Add(new OracleParameter("pUserid", loLdcommon.gcUserid));
                            }
                        }
                        else
                        {
                            // In these branches, a user without the sub-head flag sees only rows
                            // whose Entryby equals the user's branch code.
                            lcSubhoname = lcSubhoname + " AND B.Entryby =:pBranchcode ";
                            loParams.Add(new OracleParameter("pBranchcode", loLdcommon.gcBranchcode));
                        }
                    }
                }

                // These parameters are added on every call, whichever branch filter was chosen.
                // With BindByName set, each name is bound once, even though :pExchangecode and
                // :pFirmnumber appear several times in the query.
                loParams.Add(new OracleParameter("pFirmnumber", loLdcommon.gcFirmnumber));
                loParams.Add(new OracleParameter("pFinancialyear", loLdcommon.gcFinancialyear));
                loParams.Add(new OracleParameter("pExchangecode", tcExchangecode));
                loParams.Add(new OracleParameter("pBooktypecode", tcBooktypecode));
                loParams.Add(new OracleParameter("pT1booktypecode", tcT1booktypecode));
                loParams.Add(new OracleParameter("pOddlotbooktypecode", tcOddlotbooktypecode));
                loParams.Add(new OracleParameter("pOddlotT1booktypecode", tcOddlotT1booktypecode));


                DataTable loExpcpdealmismatch = new DataTable();

                StringBuilder loStrb = new StringBuilder();
                // First part: regular and T+1 buy trades from the session buysell table, with deal
                // type B. Most columns are constants that fill a fixed layout. The file below
                // writes only Brokernumber, Trade_Reference, Saud_Client_id and Party_BP_Name.
                // Brokernumber is the group's broker number prefixed with "00125", so broker 77
                // becomes "0012577".
                loStrb.AppendFormat("SELECT \'00A2CLT\' Recordtype, \'00125\' || G.Brokernumber Brokernumber, '' Exchange_code, '' Exchange_Member_code,");
                loStrb.AppendFormat(" 'B' Deal_Type, B.Contractnumber Trade_Reference,TO_CHAR(B.Contractdate, 'DDMMYYYY') Trade_Date,TO_CHAR(B.Settlementdate, 'DDMMYYYY') Settlement_Date, G.Groupcode Scrip_code, E.Permitteddelivery Series, D.Isin Isin,");
                loStrb.AppendFormat(" '0' Debt_Date,'0' Debt_Time,'00A2CLT' CMBP_Id,");
                loStrb.AppendFormat(" '1' Book_Type,F.Branchcode Branch_Id,A.Clientcode Saud_Client_id, A.Clientname Party_BP_Name, '' Contra_Client_id, D.Companyname Security_Name, '' Trxn_Confirmation_No, TO_CHAR(SYSDATE, 'HH24:MI:SS') Trade_Time, '' Confirm_Time,'C' Cover_Unit_Ind,");
                loStrb.AppendFormat(" '2' Participant_Type,B.Netamount Total_Amount,'' Status, '' clientcode ");
                // The session id is concatenated into the table name, so each data session reads
                // its own buysell table.
                loStrb.AppendFormat("FROM Client01 A,buysell" + tnDatasessionid + " B,Companymaster D,Client05 E,branches F,groupcompany G ");
                loStrb.AppendFormat("WHERE A.Firmnumber =:pFirmnumber AND A.Firmnumber=B.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=B.Clientcode AND B.Firmnumber=D.Firmnumber AND B.Isin=D.Isin ");
                loStrb.AppendFormat("AND D.Isin=E.Isin AND A.Firmnumber=E.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=E.Clientcode AND B.Boaccountid=E.Boaccountid ");
                loStrb.AppendFormat("AND E.Firmnumber=F.Firmnumber AND E.Branchcode=F.Branchcode ");
                loStrb.AppendFormat("AND F.Firmnumber=G.Firmnumber AND F.Groupcode=G.Groupcode ");
                loStrb.AppendFormat(" AND ((B.Exchangecode =  :pExchangecode ");
                loStrb.AppendFormat(" AND B.Booktypecode =  :pBooktypecode ");
                // The settlement numbers go into the SQL text as quoted literals, not as bound
                // parameters. Settlement 101 gives B.Settlementnumber = '101'.
                loStrb.AppendFormat(" AND B.Settlementnumber =  '" + tnSettlement.ToString().Trim() + "') ");
                loStrb.AppendFormat(" OR (B.Exchangecode =  :pExchangecode ");
                loStrb.AppendFormat(" AND B.Booktypecode =  :pT1booktypecode ");
                loStrb.AppendFormat(" AND B.Settlementnumber =  '" + tnT1Settlement.ToString().Trim() + "')) ");
                // A row is kept only when all of these hold: net amount above zero, shares done
                // above zero, the client is enabled, and the CP deals flag is set on both client
                // tables.
                loStrb.AppendFormat(" AND B.Netamount >0 ");
                if (tcExchangeOperation.Trim() == "CP & DEALS")
                {
                    loStrb.AppendFormat(" AND A.Cpdeals =1 ");
                    loStrb.AppendFormat(" AND E.Cpdeals =1 ");
                }
                else
                {
                    loStrb.AppendFormat(" AND A.Otr =1 ");
                    loStrb.AppendFormat(" AND E.Otr =1 ");
                }
                loStrb.AppendFormat(" AND A.Enabled =1 ");
                loStrb.AppendFormat(" AND B.Sharesdone > 0 ");
                // The same branch filter text is appended to each of the four parts. It always
                // refers to alias B, which every part uses for its transaction table.
                loStrb.AppendFormat(lcSubhoname);


                loStrb.AppendFormat("  UNION ALL ");


                // Second part: the same selection as the first, but for the odd-lot and odd-lot
                // T+1 book types and their settlements.
                loStrb.AppendFormat("SELECT \'00A2CLT\' Recordtype, \'00125\' || G.Brokernumber Brokernumber, '' Exchange_code, '' Exchange_Member_code,");
                loStrb.AppendFormat(" 'B' Deal_Type, B.Contractnumber Trade_Reference,TO_CHAR(B.Contractdate, 'DDMMYYYY') Trade_Date,TO_CHAR(B.Settlementdate, 'DDMMYYYY') Settlement_Date, G.Groupcode Scrip_code, E.Permitteddelivery Series, D.Isin Isin,");
                loStrb.AppendFormat(" '0' Debt_Date,'0' Debt_Time,'00A2CLT' CMBP_Id,");
                loStrb.AppendFormat(" '1' Book_Type,F.Branchcode Branch_Id,A.Clientcode Saud_Client_id, A.Clientname Party_BP_Name, '' Contra_Client_id, D.Companyname Security_Name, '' Trxn_Confirmation_No, TO_CHAR(SYSDATE, 'HH24:MI:SS') Trade_Time, '' Confirm_Time,'C' Cover_Unit_Ind,");
                loStrb.AppendFormat(" '2' Participant_Type,B.Netamount Total_Amount,'' Status, '' clientcode ");
                loStrb.AppendFormat("FROM Client01 A,buysell" + tnDatasessionid + " B,Companymaster D,Client05 E,branches F,groupcompany G ");
                loStrb.AppendFormat("WHERE A.Firmnumber =:pFirmnumber AND A.Firmnumber=B.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=B.Clientcode AND B.Firmnumber=D.Firmnumber AND B.Isin=D.Isin ");
                loStrb.AppendFormat("AND D.Isin=E.Isin AND A.Firmnumber=E.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=E.Clientcode AND B.Boaccountid=E.Boaccountid ");
                loStrb.AppendFormat("AND E.Firmnumber=F.Firmnumber AND E.Branchcode=F.Branchcode ");
                loStrb.AppendFormat("AND F.Firmnumber=G.Firmnumber AND F.Groupcode=G.Groupcode ");
                loStrb.AppendFormat(" AND ((B.Exchangecode =  :pExchangecode ");
                loStrb.AppendFormat(" AND B.Booktypecode =  :pOddlotbooktypecode ");
                loStrb.AppendFormat(" AND B.Settlementnumber =  '" + tnOddlotSettlement.ToString().Trim() + "') ");
                loStrb.AppendFormat(" OR (B.Exchangecode =  :pExchangecode ");
                loStrb.AppendFormat(" AND B.Booktypecode =  :pOddlotT1booktypecode ");
                loStrb.AppendFormat(" AND B.Settlementnumber =  '" + tnT1OddlotSettlement.ToString().Trim() + "')) ");
                loStrb.AppendFormat(" AND B.Netamount >0 ");

                if (tcExchangeOperation.Trim() == "CP & DEALS")
                {
                    loStrb.AppendFormat(" AND A.Cpdeals =1 ");
                    loStrb.AppendFormat(" AND E.Cpdeals =1 ");
                }
                else
                {
                    loStrb.AppendFormat(" AND A.Otr =1 ");
                    loStrb.AppendFormat(" AND E.Otr =1 ");
                }
                loStrb.AppendFormat(" AND A.Enabled =1 ");
                loStrb.AppendFormat(" AND B.Sharesdone > 0 ");
                loStrb.AppendFormat(lcSubhoname);


                loStrb.AppendFormat("  UNION ALL ");


                // Third part: corporate action inward entries from the session Instrumenttran
                // table, with deal type I. The trade reference is empty, the series is fixed to
                // EQ, and the transaction date serves as both trade and settlement date. Cancelled
                // entries and zero quantities are left out, and only the current financial year is
                // read.
                loStrb.AppendFormat("SELECT \'00A2CLT\' Recordtype, \'00125\' || G.Brokernumber Brokernumber, '' Exchange_code, '' Exchange_Member_code,");
                loStrb.AppendFormat(" 'I' Deal_Type, '' Trade_Reference,TO_CHAR(B.Transactiondate, 'DDMMYYYY') Trade_Date,TO_CHAR(B.Transactiondate, 'DDMMYYYY') Settlement_Date, G.Groupcode Scrip_code,'EQ' Series, D.Isin Isin,");
                loStrb.AppendFormat(" '0' Debt_Date,'0' Debt_Time,'00A2CLT' CMBP_Id,");
                loStrb.AppendFormat(" '1' Book_Type,F.Branchcode Branch_Id,A.Clientcode Saud_Client_id, A.Clientname Party_BP_Name, '' Contra_Client_id, D.Companyname Security_Name, '' Trxn_Confirmation_No, TO_CHAR(SYSDATE, 'HH24:MI:SS') Trade_Time, '' Confirm_Time,'C' Cover_Unit_Ind,");
                loStrb.AppendFormat(" '2' Participant_Type,B.Totalamount Total_Amount,'' Status, '' clientcode ");
                // This part joins branches through the client's own branch code instead of
                // Client05, so no CP deals flag is checked here.
                loStrb.AppendFormat("FROM Client01 A,Instrumenttran" + tnDatasessionid + " B,Companymaster D,branches F,groupcompany G ");
                loStrb.AppendFormat("WHERE A.Firmnumber =:pFirmnumber AND B.Firmnumber=:pFirmnumber ");
                loStrb.AppendFormat("AND B.Financialyear =:pFinancialyear AND A.Firmnumber=B.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=B.Clientcode AND B.Isin=D.Isin ");
                loStrb.AppendFormat("AND A.Firmnumber=F.Firmnumber AND A.Branchcode=F.Branchcode ");
                loStrb.AppendFormat("AND F.Firmnumber=G.Firmnumber AND F.Groupcode=G.Groupcode ");
                loStrb.AppendFormat("AND B.Firmnumber=D.Firmnumber AND B.Isin=D.Isin ");
                loStrb.AppendFormat("AND B.Fieldname ='CORPORATEACTIONINWARD' AND B.Cancel =0 ");
                loStrb.AppendFormat(" AND A.Enabled =1 ");
                loStrb.AppendFormat(" AND B.Totalquantity > 0 ");
                loStrb.AppendFormat(lcSubhoname);


                loStrb.AppendFormat("  UNION ALL ");


                // Fourth part: security loans from the session securityloan table, with deal type
                // D. The loan-to date is used as both dates and the total value as the amount.
                // Only positive quantities in the current financial year are taken.
                loStrb.AppendFormat("SELECT \'00A2CLT\' Recordtype, \'00125\' || G.Brokernumber Brokernumber, '' Exchange_code, '' Exchange_Member_code,");
                loStrb.AppendFormat(" 'D' Deal_Type, '' Trade_Reference,TO_CHAR(B.Loantodate, 'DDMMYYYY') Trade_Date,TO_CHAR(B.Loantodate, 'DDMMYYYY') Settlement_Date, G.Groupcode Scrip_code,'EQ' Series, D.Isin Isin,");
                loStrb.AppendFormat(" '0' Debt_Date,'0' Debt_Time,'00A2CLT' CMBP_Id,");
                loStrb.AppendFormat(" '1' Book_Type,F.Branchcode Branch_Id,A.Clientcode Saud_Client_id, A.Clientname Party_BP_Name, '' Contra_Client_id, D.Companyname Security_Name, '' Trxn_Confirmation_No, TO_CHAR(SYSDATE, 'HH24:MI:SS') Trade_Time, '' Confirm_Time,'C' Cover_Unit_Ind,");
                loStrb.AppendFormat(" '2' Participant_Type,B.Totalvalue Total_Amount,'' Status, '' clientcode ");
                loStrb.AppendFormat("FROM Client01 A,securityloan" + tnDatasessionid + " B,Companymaster D,branches F,groupcompany G ");
                loStrb.AppendFormat("WHERE A.Firmnumber =:pFirmnumber AND B.Firmnumber=:pFirmnumber ");
                loStrb.AppendFormat("AND B.Financialyear =:pFinancialyear AND A.Firmnumber=B.Firmnumber ");
                loStrb.AppendFormat("AND A.Clientcode=B.Clientcode AND B.Isin=D.Isin ");
                loStrb.AppendFormat("AND A.Firmnumber=F.Firmnumber AND A.Branchcode=F.Branchcode ");
                loStrb.AppendFormat("AND F.Firmnumber=G.Firmnumber AND F.Groupcode=G.Groupcode ");
                loStrb.AppendFormat("AND B.Firmnumber=D.Firmnumber AND B.Isin=D.Isin ");
                loStrb.AppendFormat(" AND A.Enabled =1 ");
                loStrb.AppendFormat(" AND B.Quantity > 0 ");
                loStrb.AppendFormat(lcSubhoname);


                // The ORDER BY sorts the whole union. The first row, whose broker number names the
                // file, is therefore the one first in Isin and client code order.
                loStrb.AppendFormat(" ORDER BY Isin,Saud_Client_id ");

                // The adapter is stored on loLdcommon so that the finally block can dispose it on
                // success and on failure alike.
                OracleDataAdapter loAdapter = new OracleDataAdapter(loStrb.ToString(), loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.AddRange(loParams.ToArray());
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(loExpcpdealmismatch);

                // With no rows, error 1234 is set, all tables are disposed and null is returned.
                // The message quotes only the regular book type name and settlement number, even
                // though odd-lot rows were searched too.
                if (loExpcpdealmismatch.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "1234 - No records to Export for Exchange No:" + tcExchangecode.Trim() + " Booktype code " + tcBooktype.Trim() + " for T+1 and T+1 settlement no " + tnSettlement.ToString() + "  reset period or inactive.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    if (loSettlementmaster != null)
                    {
                        loSettlementmaster.Dispose();
                    }

                    if (loExchangetable != null)
                    {
                        loExchangetable.Dispose();
                    }

                    if (loExpcpdealmismatch != null)
                    {
                        loExpcpdealmismatch.Dispose();
                    }

                    loSettlementmaster = null;
                    loExchangetable = null;
                    loExpcpdealmismatch = null;

                    return null;
                }


                string lcFilepath = string.Empty;
                // A blank path means the system temp folder. A supplied path is joined to the file
                // name with no separator added, so it must end with one: "out\" with broker
                // 0012577 gives "out\CC__0012577_", then the ddMMyy trade date, then ".txt".
                if (tcFilepath.Trim() == "")
                {
                    lcFilepath = Path.GetTempPath();
                }
                else
                {
                    lcFilepath = tcFilepath.Trim();
                }

                if (!Directory.Exists(lcFilepath))
                {
                    // If the folder cannot be created, the method returns null without setting a
                    // message of its own. The finally block still disposes the connection.
                    if (!loLdcommon.Createdirectory(lcFilepath))
                    {
                        return null;
                    }
                }


                string lcTextFileName = string.Empty;
                // The input and output counts both end up equal to the row count, because the loop
                // writes every row once.
                Int32 lnTotalinputrecords = loExpcpdealmismatch.Rows.Count;
                Int32 lnTotaloutputrecords = 0;

                if (tcExchangeOperation.Trim() == "CP & DEALS")
                {
                    // The name has a double underscore because "CC_" and "_" are joined.
                    lcTextFileName = lcFilepath + "CC_" + "_" + Convert.ToString(loExpcpdealmismatch.Rows[0]["Brokernumber"]).Trim() + "_" + tdTransactiondate.ToString("ddMMyy") + ".txt";

                    loStreamwriter = new StreamWriter(lcTextFileName);
                    // The header line carries the broker number and trade date from the first row,
                    // and the total row count last. With 12 rows, it ends "~Total Records~12".
                    loStreamwriter.WriteLine("H~CMBP_ID~00A2CLT~Brokernumber~" + Convert.ToString(loExpcpdealmismatch.Rows[0]["Brokernumber"]).Trim() + "~Trade_Date~" + tdTransactiondate.ToString("ddMMyy") + "~Total Records~" + Convert.ToString(loExpcpdealmismatch.Rows.Count));

                    for (int j = 0; j <= loExpcpdealmismatch.Rows.Count - 1; j++)
                    {
                        loStreamwriter.WriteLine("~" + Convert.ToString(loExpcpdealmismatch.Rows[j]["Trade_Reference"]).Trim() + "~" + Convert.ToString(loExpcpdealmismatch.Rows[j]["Saud_Client_id"]).Trim() + "~" + Convert.ToString(loExpcpdealmismatch.Rows[j]["Party_BP_Name"]).Trim());
                        lnTotaloutputrecords++;
                    }

                    // The writer is closed here and disposed again during cleanup. If a write
                    // throws, the catch block closes the writer instead.
                    if (loStreamwriter != null)
                    {
                        loStreamwriter.Close();
                    }
                }



                // The same file and counts are recorded twice under CLIENT_CODE_IMPORT: once for
                // the regular book type and settlement, and once for the odd-lot pair. File size
                // and last write time are read from disk after the writer has been closed.
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "CLIENT_CODE_IMPORT", lcTextFileName, tcExchangecode, tcBooktypecode, tnSettlement, lnTotalinputrecords, lnTotaloutputrecords, new FileInfo(lcTextFileName).Length, File.GetLastWriteTime(lcTextFileName), 0, 0);
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "CLIENT_CODE_IMPORT", lcTextFileName, tcExchangecode, tcOddlotbooktypecode, tnOddlotSettlement, lnTotalinputrecords, lnTotaloutputrecords, new FileInfo(lcTextFileName).Length, File.GetLastWriteTime(lcTextFileName), 0, 0);

                // The out parameter receives a path only here, after the file has been written and
                // recorded.
                tcClientcodeFiletoimport = lcTextFileName;

                // Success is reported by setting the message to "67" followed by the row count.
                // For example, 12 exported rows give "6712". Callers treat a "67" prefix as
                // success.
                loLdcommon.gcErrormessage = "67" + loExpcpdealmismatch.Rows.Count.ToString();

                // The returned table is not disposed; the caller owns it from here. The builder,
                // writer and lookup tables are released before returning.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                loStrb?.Clear();
                loStrb = null;

                loStreamwriter?.Dispose();
                loStreamwriter = null;

                loExchangetable?.Dispose();
                loExchangetable = null;

                loSettlementmaster?.Dispose();
                loSettlementmaster = null;

                return loExpcpdealmismatch;
            }
            catch (Exception ex)
            {
                // The line number is the number after the first ":line " in the stack trace, and
                // it is 0 when no such marker exists.
                int lnlinenumber = 0;
                if (Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    if (Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        lnlinenumber = Convert.ToInt32(Regex.Match(ex.StackTrace, @":line \d+").Value.Substring(6));
                    }
                }

                // The method name comes from reflection. The same text is written to the error
                // log, together with the firm, the user and the empty lcStack.
                loLdcommon.gcErrormessage = "Application Error: " + ex.Message + Environment.NewLine + "Error Module: " + MethodBase.GetCurrentMethod().Name + " Error Line: " + lnlinenumber.ToString();
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcStack);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }

                // The out parameter is reset so that a failure partway through never returns a
                // file path.
                tcClientcodeFiletoimport=null;
                return null;
            }
            finally
            {
                // This runs on every path inside the try block, success included. After gcConn is
                // disposed and set to null, the caller must create and open a new connection
                // before calling anything that uses it.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
