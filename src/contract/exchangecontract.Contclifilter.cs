/*
 * Builds and runs an Oracle query that returns client rows (code, type, SEBI_NO, name, trading
 * limit and trade mode), chosen by angle, branch scope, print mode, contract range and SQL
 * fragments passed in by the caller. Contclifilter first checks the connection, the process
 * bitness and the filters the chosen angle and range require. It then builds branch fragments from
 * loLdcommon's sub-branch arrays, a mode filter with bound client and digital values, and one of
 * three SELECT statements. The query runs through an adapter held on loLdcommon, and each outcome
 * is reported in gcErrormessage. The finally block disposes and clears both the adapter and the
 * connection, so the caller must supply a fresh connection before each call.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;

namespace contract
{
    #region "Class exchangecontract"
    public partial class exchangecontract : BLL.BllDisposable
    {
        #region "Contclifilter"
        /// <summary>
        /// Flags are compared with 1, or with 0 for tnEntirecontract. tcCashclientfilter,
        /// tcfoclientfilter, tcContractselfilter and tcNameFilter are spliced into the SQL as raw
        /// text, so each must be empty or start with its own connective, such as " AND ...".
        /// tnAngleselection 3 and 4 pick their own queries, and any other value uses the general
        /// query. Returns the filled table, or null with the reason in gcErrormessage.
        /// </summary>
        public DataTable Contclifilter(Ldcommon.ldclasslibrary loLdcommon ,string tcClientfilter , DateTime tdTransactiondate ,int tnPrintbouncedcontract , int tnOnlyfailures ,int tnAngleselection  ,int tnEntirecontract ,double tnStartcontractno , double tnEndcontractno  ,string tcContractselfilter ,int tnIgnoresubbroker  ,int tnIgnoreeconfirm  ,int tnIgnoreFamily ,string tcCashclientfilter,string tcfoclientfilter , string tcDigitalfilter, string tcNameFilter)
        {
            // Declared outside the try so the catch can log whatever SQL was built; it is still
            // empty if the failure comes before assembly.
            string lcsqlcommand=string.Empty;
            try 
            {
                // Returns null before any work, but the finally block still runs and disposes the
                // connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage="Connection not open";
                    return null;
                }
                
                // A 32-bit process on a 64-bit OS is refused, while on a 32-bit OS the check is
                // skipped.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Environment.Is64BitProcess==false)
                    {
                        loLdcommon.gcErrormessage="Please use 64 Bit Exe Only ";
                        if (loLdcommon.gcConn.State == ConnectionState.Open )
                        { 
						    loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                
                }
                // Angle 1 needs both the cash and FO fragments, which the default mode filter
                // splices in; every other angle needs the digital filter instead.
                if (tnAngleselection == 1) 
                {
                    if (tcCashclientfilter == string.Empty || tcfoclientfilter == string.Empty) 
                    {
                        loLdcommon.gcErrormessage = "both cash client filter and f0 client filter must not be empty";
                        if (loLdcommon.gcConn.State == ConnectionState.Open )
                        { 
						    loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                } 
                else 
                {
                    if (tcDigitalfilter == string.Empty) 
                    {
                        loLdcommon.gcErrormessage = "Digital client filter must not be empty";
                        if (loLdcommon.gcConn.State == ConnectionState.Open )
                        { 
						    loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // A range is checked only when tnEntirecontract is 0. For example, start 10 and
                // end 5 is rejected here, while 10 to 10 passes and selects one serial, because
                // BETWEEN includes both ends.
                if (tnEntirecontract == 0) 
                {
                    if (tnEndcontractno < tnStartcontractno) 
                    {
                        loLdcommon.gcErrormessage = "Start contract no should be less than End Contract no";
                        if (loLdcommon.gcConn.State == ConnectionState.Open )
                        { 
						    loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                    if (tcContractselfilter == string.Empty) 
                    {
                        loLdcommon.gcErrormessage = "Contract is p in non printed Contract.Contract select filter should not be empty";
                        if (loLdcommon.gcConn.State == ConnectionState.Open )
                        { 
						    loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // lcsubbrquery (alias S) goes into the main WHERE of every query. lcCliclicquery
                // (alias CLICLIC) and lcCurSubbrquery (alias S) are used only by the default mode
                // filter, and lcCurCliclicquery holds the family or dealer style restriction. All
                // stay empty, which means no branch restriction, unless gcBranchid starts with H
                // and is not HO.
                string lcsubbrquery = string.Empty;
                string lcCliclicquery = string.Empty;
                string lcCurSubbrquery = string.Empty;
                string lcCurCliclicquery = string.Empty;
                // An empty gcBranchid makes Substring throw, so the call ends in the catch with a
                // logged error and null.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO")
                    {

                        // gnSubho 1 builds OR groups from gaSubbranchho; any other value restricts
                        // all three fragments to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnIndex = 1;
                            lcsubbrquery = " AND (";
                            lcCliclicquery = " AND (";
                            lcCurSubbrquery = " AND (";
                            lnIndex = 0;
                            // The first entry is always appended, and each later entry is joined
                            // with OR only if it is not blank; the first blank entry closes the
                            // group and ends the loop. For example, {"B1","B2",""} gives " AND
                            // (S.BRANCH_CD IN ('B1') OR S.BRANCH_CD IN ('B2'))" and breaks with
                            // lnIndex 1, so the check after the loop adds no second parenthesis.
                            while (lnIndex <= loLdcommon.gaSubbranchho.Length - 1)
                            {
                                lcsubbrquery = lcsubbrquery + "S.BRANCH_CD IN (" + "'" + loLdcommon.gaSubbranchho[lnIndex] + "'" + ")";
                                lcCliclicquery = lcCliclicquery + "CLICLIC.BRANCH_CD IN (" + "'" + loLdcommon.gaSubbranchho[lnIndex] + "'" + ")";
                                lcCurSubbrquery = lcCurSubbrquery + "S.BRANCH_CD IN (" + "'" + loLdcommon.gaSubbranchho[lnIndex] + "'" + ")";
                                // Looking one entry ahead decides between OR and the closing
                                // parenthesis, so the group never ends with a dangling OR.
                                if ((lnIndex + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                                    {
                                        lcsubbrquery =lcsubbrquery + " OR ";
                                        lcCliclicquery =lcCliclicquery + " OR ";
                                        lcCurSubbrquery =lcCurSubbrquery + " OR ";
                                    }
                                    else
                                    {
                                        lcsubbrquery =lcsubbrquery + ")";
                                        lcCliclicquery =lcCliclicquery + ")";
                                        lcCurSubbrquery =lcCurSubbrquery + ")";
                                        break;
                                    }

                                }
                                lnIndex += 1;
                            }
                            // A list with no blank entry is closed here.
                            if (lnIndex == loLdcommon.gaSubbranchho.Length) { lcsubbrquery += ")"; lcCliclicquery += ")"; lcCurSubbrquery += ")"; }
                            // Inside the loop the flags are tested in a fixed order: family,
                            // sub-family, dealer, current dealer, team leader, then introducer. If
                            // gnRelationshipfilter is the only flag set, the else branch filters
                            // on BROKER_ID. One column is used for every code in gaSubbranchcode,
                            // and the same stop-at-first-blank rule applies.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lnIndex = 0;
                                lcCurCliclicquery =lcCurCliclicquery + " AND (";
                                lnIndex = 0;
                                while (lnIndex <= loLdcommon.gaSubbranchcode.Length - 1)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "FAMILY IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "SUB_FAMILY IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "DEALER_ID IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "O.SBDCODE IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "TEAM_LEADER IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "INTRODUCER_ID IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }
                                    else
                                    {
                                        lcCurCliclicquery = lcCurCliclicquery + "BROKER_ID IN" + "(" + "'" + loLdcommon.gaSubbranchcode[lnIndex] + "'" + ")";
                                    }

                                    if ((lnIndex + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != string.Empty)
                                        {
                                            lcCurCliclicquery = lcCurCliclicquery + " OR ";
                                        }
                                        else
                                        {
                                            lcCurCliclicquery = lcCurCliclicquery + ")";
                                            break;
                                        }

                                    }
                                    lnIndex += 1;
                                }
                                if (lnIndex == loLdcommon.gaSubbranchcode.Length) lcCurCliclicquery += ")";
                            }
                            // The family, dealer or introducer restriction goes with the branch restriction.
                            lcsubbrquery = lcsubbrquery + lcCurCliclicquery;

                        }
                        else
                        {
                            // With a single branch, no family or dealer restriction is added, and
                            // lcCurCliclicquery stays empty.
                            lcsubbrquery = " AND S.BRANCH_CD IN (" + "'" + loLdcommon.gcBranchcode + "'" + ") ";
                            lcCliclicquery = lcCliclicquery + " AND CLICLIC.BRANCH_CD IN (" + "'" + loLdcommon.gcBranchcode + "'" + ") ";
                            lcCurSubbrquery = lcCurSubbrquery + " AND S.BRANCH_CD IN (" + "'" + loLdcommon.gcBranchcode + "'" + ") ";
                        }

                    }

                }
                lcsqlcommand = string.Empty;
                string lcPrintbouncedfilter = string.Empty;
                // The client codes (given as 'C1,C2') and the digital filter are bound, not put into the text.
                OracleCommand loCommand = new OracleCommand(string.Empty, loLdcommon.gcConn) { BindByName = true };
                string lcClientbinds = string.Empty;
                // Only the bounced and failure modes put :clientN and :digital into the text, so
                // the parameters are added only in those modes. That keeps the parameter set
                // matching the placeholders when binding by name.
                if (tnPrintbouncedcontract == 1 || tnOnlyfailures == 1)
                {
                    // Outer spaces and single quotes are stripped before the split. For example,
                    // "'C1,C2'" yields ":client0,:client1" bound to C1 and C2. Entries are not
                    // trimmed one by one, so "C1, C2" binds " C2" with its space, and an empty
                    // filter binds one empty value.
                    string[] laClients = tcClientfilter.Trim().Trim('\'').Split(',');
                    for (int lnClient = 0; lnClient < laClients.Length; lnClient++)
                    {
                        lcClientbinds += (lnClient == 0 ? ":client" : ",:client") + lnClient;
                        loCommand.Parameters.Add("client" + lnClient, laClients[lnClient]);
                    }
                    loCommand.Parameters.Add("digital", tcDigitalfilter);
                }
                // When both flags are 1, the print-bounced mode is used. This filter mixes SEBI_NO
                // and DP_ID tests with a nested group that matches C rows by digital address and
                // bound client codes, or non-C rows by ECN or by family.
                if (tnPrintbouncedcontract == 1)
                {
                    string lcclientfilter = " AND P.CD IN (" + lcClientbinds + ") " + "  AND P.TRAMODE='OL'" ;
                    lcPrintbouncedfilter += " (P.SEBI_NO <> 'B'" ;
                    // SUBSTR takes the second character of DP_ID and REPLACE turns '-' into '0'
                    // before to_number. For example, "X3" gives 3 and "X-" gives 0, and the result
                    // is compared with gcFirmnumber as a number.
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " OR (P.SEBI_NO = 'B' AND to_number(REPLACE(SUBSTR(P.DP_ID, 2, 1), '-', '0')) = " + loLdcommon.gcFirmnumber + ")";
                    lcPrintbouncedfilter += " OR (P.SEBI_NO = 'B' AND P.DP_ID='T')";
                    lcPrintbouncedfilter += " AND (P.SEBI_NO = 'C' AND P.L_Address1=";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + ":digital" + lcclientfilter;
                    lcPrintbouncedfilter += " OR (P.SEBI_NO <> 'C' AND NVL(C.ECN, 'B') <> 'E')";
                    lcPrintbouncedfilter += " OR (P.SEBI_NO <> 'C' and C.FAMILY is not null " ;
                    // LIKE '%H_O' matches SBUDHI ids ending in H, any single character, then O,
                    // limited to the caller's firm.
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " and C.BRANCH_CD in (select code from sbudhi where firmnumber='" + loLdcommon.gcFirmnumber + "'  and id like '%H_O'))";
                    lcPrintbouncedfilter += "))";
                }
                else if (tnOnlyfailures == 1)
                {
                    // The failures mode keeps non-B rows, B rows of this firm whose L_ADDRESS1
                    // equals the digital value, and non-C rows whose code is among the bound
                    // clients in online mode.
                    string lcclientfilter = " AND P.CD IN (" + lcClientbinds + ") " + "  AND P.TRAMODE='OL'" ;
                    lcPrintbouncedfilter += " (P.SEBI_NO <> 'B'" ;
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " OR (P.SEBI_NO = 'B' AND to_number(REPLACE(SUBSTR(P.DP_ID, 2, 1), '-', '0')) = " + loLdcommon.gcFirmnumber + " AND P.L_ADDRESS1 = ";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + ":digital" + ")";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " OR (P.SEBI_NO <> 'C' " + lcclientfilter + "))";
                }
                else
                {
                    // The default mode keeps non-B rows whose P.DP_ID and FO.DP_ID both map to the
                    // firm number. It then appends, in order: the cash fragment, the CLICLIC
                    // branch list, the FINANCE currency test from SYSMAST, the online trade mode,
                    // the S branch list and the FO fragment. Because the FO test sits in WHERE,
                    // rows with no FO_CLIENT_CLIENTS match drop out.
                    lcPrintbouncedfilter += " P.SEBI_NO <> 'B'";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " AND to_number(REPLACE(SUBSTR(P.DP_ID, 2, 1), '-', '0')) = " + loLdcommon.gcFirmnumber + "";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + "" + tcCashclientfilter + "" + lcCliclicquery + "" ;
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " and CURRENCY = (SELECT CURRENCYCODE FROM SYSMAST WHERE PRONAME = 'FINANCE')";
                    lcPrintbouncedfilter += " AND P.TRAMODE='OL'";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + " and to_number(REPLACE(SUBSTR(FO.DP_ID, 2, 1), '-', '0')) = " + loLdcommon.gcFirmnumber + "";
                    lcPrintbouncedfilter = lcPrintbouncedfilter + "" + lcCurSubbrquery;
                    lcPrintbouncedfilter = lcPrintbouncedfilter + "" + tcfoclientfilter + "" + "";
                }
                // Angle 3 ignores the contract range, the ignore flags and L_ADDRESS2. It requires
                // CDLOGINNO to be unset and LINKCD to start with F, D or C.
                if (tnAngleselection == 3) 
                {
                    lcsqlcommand = "SELECT P.CD,P.CL_TYPE CLTYPE,P.SEBI_NO,P.L_NAME NAME,P.TRADING_LIMIT,P.TRAMODE FROM PARTY P";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT_MASTER C ON P.FORACID =  C.PARTY_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT1 CLICLIC ON P.LINKCD=CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT2 CLIENT2 ON CLIENT2.CL_CODE =CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN SBUDHI S ON CLIENT2.SBDCD_SRL_NO= S.CODE ";
						lcsqlcommand = lcsqlcommand + " LEFT JOIN FO_CLIENT_CLIENTS FO ON P.LINKCD = FO.CLIENT_ID";
						lcsqlcommand = lcsqlcommand + " WHERE  CLIENT2.FIRMNUMBER = S.FIRMNUMBER";
						lcsqlcommand = lcsqlcommand + " AND CLIENT_GROUP NOT IN ('H', 'O') ";
						lcsqlcommand +=" AND (C.CDLOGINNO IS NULL OR C.CDLOGINNO ='')";
						lcsqlcommand += " and (P.LINKCD LIKE 'F%' OR P.LINKCD LIKE 'D%' OR P.LINKCD LIKE 'C%') ";
						// The firm number is quoted as text here, while the DP_ID tests in the
						// mode filter compare it as a number.
						lcsqlcommand = lcsqlcommand + " AND C.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'" + lcsubbrquery;
						lcsqlcommand = lcsqlcommand + " and C.EFFECT_FROM <= SYSDATE ";
						lcsqlcommand = lcsqlcommand + " AND p.seg_fg <> 'A' ";
						lcsqlcommand = lcsqlcommand + " AND P.TRAMODE='OL' ";
						// The mode filter and tcNameFilter share one parenthesised group. A name
						// fragment that starts with OR therefore widens only that group, not the
						// joins or the fixed conditions before it.
						lcsqlcommand = lcsqlcommand + " AND (" + lcPrintbouncedfilter + "" + tcNameFilter;
						lcsqlcommand += ")";
						// ORDER BY 1 sorts by P.CD, the first column selected.
						lcsqlcommand +=" ORDER BY 1 ";

                }
                else if (tnAngleselection == 4) 
                {
                    lcsqlcommand = "SELECT  P.CD,P.CL_TYPE CLTYPE,P.SEBI_NO,P.L_NAME NAME,P.TRADING_LIMIT,P.TRAMODE FROM PARTY P" ;
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT_MASTER C ON P.FORACID =  C.PARTY_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT1 CLICLIC ON P.LINKCD=CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT2 CLIENT2 ON CLIENT2.CL_CODE =CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN SBUDHI S ON CLIENT2.SBDCD_SRL_NO= S.CODE  LEFT JOIN FO_CLIENT_CLIENTS FO ON P.LINKCD = FO.CLIENT_ID WHERE  CLIENT_GROUP NOT IN ('H', 'O') ";
						// With a range chosen, a matching FO row with a contract number is
						// required, and the contract selection fragment follows the FO firm test.
						if (tnEntirecontract ==0) 
                        {
						
						lcsqlcommand += " AND FO.CONTRACT_NO IS NOT NULL";
						lcsqlcommand =lcsqlcommand+ " AND FO.FIRMNUMBER = '"+loLdcommon.gcFirmnumber+"'" + tcContractselfilter;
						// The doubles are written with ToString, so 100 and 250 give "BETWEEN 100
						// AND 250" on C.PRINTF_SRL_NUM.
						lcsqlcommand = lcsqlcommand + " AND C.PRINTF_SRL_NUM BETWEEN " + tnStartcontractno.ToString() + " AND " + tnEndcontractno.ToString() + "";
						}
						lcsqlcommand = lcsqlcommand + " AND C.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
						lcsqlcommand = lcsqlcommand + " and C.EFFECT_FROM <= SYSDATE ";
						lcsqlcommand = lcsqlcommand + " AND p.seg_fg <> 'A' ";
						// The two ECN tests exclude each other: flag 1 leaves out clients with ECN
						// 'E', and any other value keeps only them.
						if (tnIgnoreeconfirm != 1) lcsqlcommand = lcsqlcommand + " AND CLICLIC .ECN ='E' ";
						lcsqlcommand =lcsqlcommand+ " AND P.TRAMODE='OL' " + lcsubbrquery;
						if (tnIgnoresubbroker == 1) 
                        {
						// NVL turns a missing BROKER_ID into '¿', which the comparison then
						// rejects, and a null LINKCD makes the CASE null. Either way the row
						// drops, so only rows with an FO BROKER_ID remain.
						lcsqlcommand =lcsqlcommand+ "and case when P.LINKCD is not null then NVL(FO.BROKER_ID,'¿') end <>'¿'";
						}
						if (tnIgnoreeconfirm == 1) 
                        {
						lcsqlcommand =lcsqlcommand+ " and nvl(cliclic.ECN,'') <>'E'";
						}
						lcsqlcommand =lcsqlcommand+ " and P.L_ADDRESS2 <> '2'";
						if (tnEntirecontract ==0) 
                        {
						// When a range is selected, contracts whose PRINT_STATUS is 'P' are left
						// out.
						lcsqlcommand =lcsqlcommand+ " AND FO.PRINT_STATUS <> 'P'";
						}
						lcsqlcommand = lcsqlcommand + " AND (" + lcPrintbouncedfilter + "" + tcNameFilter;
						lcsqlcommand += ")";
						lcsqlcommand =lcsqlcommand+ " ORDER BY 1 ";

                }
                else 
                {

                    // Used for angles 1, 2 and every value other than 3 or 4. Unlike angle 3, it
                    // applies the contract range, the print status test and the subbroker, family
                    // and e-confirm flags.
                    lcsqlcommand = "SELECT P.CD,P.CL_TYPE CLTYPE,P.SEBI_NO,P.L_NAME NAME,P.TRADING_LIMIT,P.TRAMODE FROM PARTY P";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT_MASTER C ON P.FORACID =  C.PARTY_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT1 CLICLIC ON P.LINKCD=CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN CLIENT2 CLIENT2 ON CLIENT2.CL_CODE =CLICLIC.CL_CODE";
						lcsqlcommand = lcsqlcommand + " INNER JOIN SBUDHI S ON CLIENT2.SBDCD_SRL_NO= S.CODE ";
						lcsqlcommand = lcsqlcommand + " LEFT JOIN FO_CLIENT_CLIENTS FO ON P.LINKCD = FO.CLIENT_ID";
						lcsqlcommand = lcsqlcommand + " WHERE  CLIENT2.FIRMNUMBER = S.FIRMNUMBER";
						lcsqlcommand = lcsqlcommand + " AND CLIENT_GROUP NOT IN ('H', 'O') ";
						lcsqlcommand += " AND P.TRAMODE='OL'";
						lcsqlcommand += " AND P.CD IS NOT NULL";
						lcsqlcommand += " AND P.LINKCD IS NOT NULL";
						lcsqlcommand += " AND C.PARTY_CODE IS NOT NULL";
						lcsqlcommand += " AND CLICLIC.CL_CODE IS NOT NULL";
						lcsqlcommand += " AND CLIENT2.CL_CODE IS NOT NULL";
						lcsqlcommand += " AND S.CODE IS NOT NULL";
						lcsqlcommand += " AND S.FIRMNUMBER IS NOT NULL";
						if (tnEntirecontract ==0) 
                        {
						
						lcsqlcommand += " AND FO.CONTRACT_NO IS NOT NULL";
						lcsqlcommand =lcsqlcommand+ " AND FO.FIRMNUMBER = '"+loLdcommon.gcFirmnumber+"'" + tcContractselfilter;
						lcsqlcommand = lcsqlcommand + " AND C.PRINTF_SRL_NUM BETWEEN " + tnStartcontractno.ToString() + " AND " + tnEndcontractno.ToString() + "";
						}
						lcsqlcommand = lcsqlcommand + " AND C.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'" + lcsubbrquery;
						lcsqlcommand = lcsqlcommand + " and C.EFFECT_FROM <= SYSDATE ";
						lcsqlcommand = lcsqlcommand + " AND p.seg_fg <> 'A' ";
						lcsqlcommand += " AND CLIENT2.FIRMNUMBER IS NOT NULL";
						lcsqlcommand += " AND P.FORACID IS NOT NULL";
						if (tnIgnoresubbroker == 1) 
                        {
						lcsqlcommand =lcsqlcommand+ " and case when P.LINKCD is not null then NVL(FO.BROKER_ID,'¿') end <>'¿'";
						}
						// Only this query reads tnIgnoreFamily; angles 3 and 4 ignore it.
						if (tnIgnoreFamily == 1) 
						{
						lcsqlcommand +=" AND FAMILY IS NULL";
						}
						if (tnIgnoreeconfirm == 1) 
                        {
						lcsqlcommand =lcsqlcommand+ " and nvl(cliclic.ECN,'') <>'E'";
						}
                        lcsqlcommand = lcsqlcommand + " and P.L_ADDRESS2 <> '2'";
						if (tnEntirecontract ==0) 
                        {
						lcsqlcommand =lcsqlcommand+ " AND FO.PRINT_STATUS <> 'P'";
						}
						lcsqlcommand = lcsqlcommand + " AND (" + lcPrintbouncedfilter + "" + tcNameFilter;
						lcsqlcommand += ")";
						lcsqlcommand =lcsqlcommand+ " ORDER BY 1 ";

                }
                // The parameters bound earlier are already on the command, so only its text is set
                // here.
                loCommand.CommandText = lcsqlcommand;
                // The adapter is stored on loLdcommon as shared state, and the finally block
                // disposes and clears it.
                loLdcommon.moDataadapter=new OracleDataAdapter(loCommand);

                DataTable lodatatable=new DataTable();
                
                // An Oracle error raised here, including one from a badly formed spliced fragment,
                // goes to the catch, which logs the full SQL text.
                loLdcommon.moDataadapter.Fill(lodatatable);

                // No rows is treated as a failure: the table is disposed and null is returned,
                // with the reason in gcErrormessage.
                if (lodatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Record found For This Selection";
                    if (loLdcommon.gcConn.State == ConnectionState.Open )
                    { 
						loLdcommon.gcConn.Close();
            		}
                    lodatatable.Dispose();
                    lodatatable=null;
                    return null;
                }

                // Success also writes gcErrormessage, with the row count, so callers must tell
                // outcomes apart by the null return, not by whether the message is empty.
                loLdcommon.gcErrormessage = "No of Record Found " + lodatatable.Rows.Count.ToString() + "";
                if (loLdcommon.gcConn.State == ConnectionState.Open )
                { 
					loLdcommon.gcConn.Close();
            	} 
                lcsqlcommand = null;
                return lodatatable;

            }
            catch(Exception loException)
            {
                string lcfunctionname=string.Empty;
                // When the stack trace carries line information, the text after the first "line"
                // is kept as location text; otherwise it stays empty.
                if (Regex.IsMatch(loException.StackTrace, "line ([0-9]+)"))
                {
                    if (Regex.Match(loException.StackTrace, "line ([0-9]+)").Index > 0)
                    {
                        lcfunctionname= Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf("line", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Error Msg "+loException.Message + System.Environment.NewLine + "," + "MethodName "+ System.Reflection.MethodBase.GetCurrentMethod().Name + "," + "Line Number " + lcfunctionname ;
                // The log entry gets the stack trace, the composed message, the firm number and
                // the SQL built so far.
                loLdcommon.WriteToErrorLog("execQuery", loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber ,"",lcsqlcommand);
                if (loLdcommon.gcConn.State == ConnectionState.Open )
                { 
					loLdcommon.gcConn.Close();
            	}

                return null;

            }
            finally
            {

                // Runs after every return, including the early validation exits. After this call
                // loLdcommon holds no adapter and no connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The connection belongs to loLdcommon but is disposed here, so a new gcConn must
                // be assigned and opened before the next call.
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
                

            }


        }
        #endregion



    }
    #endregion



}
