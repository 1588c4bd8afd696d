/*
 * Builds a client file for the exchange import. It first checks the process bitness and the open
 * connection. It then confirms that the exchange has a closed status and that settlements exist.
 * Next it runs one Oracle query for clients with matching 'B' type delivery trades in the
 * settlement, and writes each returned row as one line of a .cex text file. The file path goes
 * back through the out parameter and is recorded with setUserImportFilesstat. Status travels
 * through loLdcommon: callees signal success with a gcErrormessage starting "OK", and the failures
 * found here leave their message there.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Oracle.ManagedDataAccess.Client;

namespace Bse6a7a_Otr_cpdeals
{
    public partial class Exchangeexport : BLL.BllDisposable
    {
        public DataTable FoCpdeals_mismatch(int tnDatasessionid, string tcExchangecode, string tcBooktypecode, int tnSettlement, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcBooktype, string tcExchangeOperation, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, string tcFilepath, out string tcClientcodeFiletoimport)
        {
            // The out parameter must be assigned before any return. It stays null on every failure
            // path and is set to the file path only after the file is written and recorded.
            tcClientcodeFiletoimport = null;

            // A 32-bit process on a 64-bit OS is rejected. On a 32-bit OS this check is skipped
            // entirely and the method carries on.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Environment.Is64BitProcess == false)
                {
                    // These two early returns come before the try block, so the finally never runs
                    // for them. gcConn is only closed here, not disposed or set to null.
                    loLdcommon.gcErrormessage = "Kindly execute this report in Exchange server or in client 64bit OS with 64 bit driver installed";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }
            // The method never opens the connection itself; the caller must hand it over already
            // open.
            if ((loLdcommon.gcConn.State != System.Data.ConnectionState.Open))
            {
                loLdcommon.gcErrormessage = "Connection Was Closed. Contact Your System Administrator.";
                return null;
            }

            StreamWriter loStreamwriter = null;
            string lcTempMsg = string.Empty;

            try
            {
                // Only operation "1" gets past this point. Because of this, the later test for "2"
                // when building the trade filter never selects the 'S' branch in this method.
                if (tcExchangeOperation.Trim() != "1")
                {
                    loLdcommon.gcErrormessage = "Currently only peaking for continue normal business";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Passed unchanged as the query option to getSettlementmaster.
                int lnQueryoption = 5;

                // The returned table is only checked for having rows; no column of it is read.
                // Success or failure is read from gcErrormessage, not from the table.
                DataTable loExchangetable = loLdAddon.getExchangeparameter(1, 1, "", "", "eod_before_trans", "close", tcExchangecode, "", loLdcommon);

                // Callees report success with a message beginning "OK". Any other prefix is
                // treated as failure, and the callee's message is left in place for the caller. A
                // message shorter than two characters makes Substring throw, which lands in the
                // catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangetable?.Dispose(); loExchangetable = null;
                    return null;
                }
                if (loExchangetable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Could not find closed status of the exchange - " + tcExchangecode;
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangetable?.Dispose(); loExchangetable = null;
                    return null;
                }

                DataTable loSettlementmaster = new DataTable();

                // Called with the current clock time, not tdTransactiondate. Only the existence of
                // rows matters here.
                loSettlementmaster = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcBooktypecode, tnSettlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangetable?.Dispose(); loExchangetable = null;
                    loSettlementmaster?.Dispose(); loSettlementmaster = null;
                    return null;
                }

                // The error text joins tcBooktype and the settlement number with no separator. For
                // example, book type "R" and settlement 12 read "Booktype -R12".
                if (loSettlementmaster.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Settlement details not found.Kindly setup settlements for Exchange - " + tcExchangecode.Trim() + " Booktype -" + tcBooktype.Trim() + "" + tnSettlement.ToString() + " via exchange settings form.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loExchangetable?.Dispose(); loExchangetable = null;
                    loSettlementmaster?.Dispose(); loSettlementmaster = null;
                    return null;
                }

                // The settlement table is released as soon as its rows are confirmed. Later
                // null-conditional disposals of it therefore see null and do nothing.
                loSettlementmaster?.Dispose(); loSettlementmaster = null;

                string lcSubbranchhos = string.Empty;
                string lcSubbranchcodes = string.Empty;

                //-----Branchho restricrion
                if (loLdcommon.gcBranchid.Substring(0, 1) == "A")
                {
                    // Branch ids starting with "A", other than "AO", are restricted; every other
                    // id leaves lcSubbranchhos empty, which means no branch filter in the query. A
                    // gcBranchid of zero length would make Substring throw into the catch block.
                    if (loLdcommon.gcBranchid != "AO")
                    {
                        // With gnSubho set, the user may see several sub-branch heads. Otherwise
                        // only the user's own gcBranchcode is allowed.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnInt = 1;

                            //-----Subbranchho restricrion

                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                // The literal list is used when there are at most 75 sub-branch
                                // heads, or for an individual login. Longer lists for other users
                                // are replaced by the menus subquery below.
                                lcSubbranchhos = "(";
                                lnInt = 0;

                                // The list closes with ")" when the next entry is blank, or after the
                                // loop when there is none. For example, {"B1","B2",""} gives ('B1','B2').
                                for (lnInt = 0; lnInt <= loLdcommon.gaSubbranchho.Length - 1; lnInt++)
                                {
                                    lcSubbranchhos = lcSubbranchhos + "'" + loLdcommon.gaSubbranchho[lnInt] + "'";
                                    if ((lnInt + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnInt + 1].Trim() != string.Empty)
                                        {
                                            lcSubbranchhos += ",";
                                        }
                                        else
                                        {
                                            lcSubbranchhos += ")";
                                            break;
                                        }
                                    }
                                }
                                // This closes the list when the loop ran to the end without
                                // meeting a blank entry. For example, {"B1"} becomes ('B1'). An
                                // empty array becomes (NULL); since "In (NULL)" matches no branch,
                                // every client is then filtered out.
                                if (!lcSubbranchhos.EndsWith(")")) lcSubbranchhos += (loLdcommon.gaSubbranchho.Length == 0 ? "NULL" : "") + ")";

                                //-----Subbranchcodes restricrion
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1
                                                || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                                {
                                    lnInt = 0;

                                    // Runs only when at least one of the seven filter flags is 1.
                                    // Every branch of the chain below appends the same quoted
                                    // code. A ")" is added only when a blank entry follows the
                                    // current one.
                                    lcSubbranchcodes += "(";
                                    lnInt = 0;
                                    for (lnInt = 0; lnInt <= loLdcommon.gaSubbranchcode.Length - 1; lnInt++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        else
                                        {
                                            lcSubbranchcodes = lcSubbranchcodes + "'" + loLdcommon.gaSubbranchcode[lnInt] + "'";
                                        }
                                        if ((lnInt + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnInt + 1].Trim() != string.Empty)
                                            {
                                                lcSubbranchcodes += ",";
                                            }
                                            else
                                            {
                                                lcSubbranchcodes += ")";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The list is produced by the database from the menus rows for
                                // this firm and user. The surrounding parentheses let it serve as
                                // an "In (subquery)" filter.
                                lcSubbranchhos = "(";
                                lcSubbranchhos = lcSubbranchhos + "SELECT ctgroup FROM menus WHERE nprogid = " + loLdcommon.gcFirmnumber + " AND cUserId = '" + loLdcommon.gcUserid + "'";
                                lcSubbranchhos += ")";
                            }
                        }
                        else
                        {
                            // A single branch, wrapped in parentheses so it fits the same "In"
                            // clause as the multi-branch lists.
                            lcSubbranchhos = lcSubbranchhos + "('" + loLdcommon.gcBranchcode + "')";
                        }
                    }
                }

                // Filled by the adapter below and returned to the caller on success, so the caller
                // owns and must dispose it.
                DataTable loDt = new DataTable();

                StringBuilder loSql = new StringBuilder();

                // The select list also carries cExchid, cClname, nLvl4code, cClstatus and
                // CActStatus, which the file-writing loop reads by name. Renaming these aliases
                // would break that loop.
                loSql.AppendFormat("{0}", "Select Distinct cl.cCpCode, Cl.CClCode,Cl.CClied,Cl.cApType,Cl.CDele,Cl.CIntro,Cl.CClLevel ,Spm.CStproc ,Spm.NSFlag ,");
                loSql.AppendFormat("{0}", "Dpm.CDetCat||' - '||Dt1.CDescript CSih,");
                loSql.AppendFormat("{0}", "Tridk1.CCoCode,To_Char(Tridk1.DTrdate,'Dd/Mm/yyyy') as dTrdate,TriDk1.NtRate,TriDk1.NtAmount,TriDk1.CRemarks as dkremarks,");
                // When no tr1 row matches, Ctrantype falls back to 'D' instead of null.
                loSql.AppendFormat("{0}", "tr1.CCoCode Tri1Cocode,(Case When tr1.Ctrantype Is Null Then 'D' Else tr1.Ctrantype End) Ctrantype,tr1.Crefno,Tr1.Ntrate Tri1nTran, tr1.Ntrdstt NtrdStt,Tr1.NtAmount,");
                loSql.AppendFormat("{0}", " ");
                loSql.AppendFormat("{0}", "tr1.DTrdate tr1dTrdate,To_Char(tr1.DSeldate,'DD/MM/YYYY') DSeldate,To_Char(tr1.DPaydate,'DD/MM/YYYY') DPaydate ,");
                // Nreveresed is 1 when tr1.Mother is positive and 0 otherwise, including when
                // Mother is null.
                loSql.AppendFormat("{0}", "(Case When tr1.Mother > 0 Then 1 Else 0 End) Nreveresed,");
                loSql.AppendFormat("{0}", "da.CCoCode Danumber ,");
                // The two transfer flags choose a fixed label. For example, nTrfromda=1 with
                // ntrtoda=0 gives 'Debit adjustment'; any other pair falls back to the row's own
                // Cdescript.
                loSql.AppendFormat("{0}", "(Case When da.nTrfromda=1 And da.ntrtoda=0 Then 'Debit adjustment'");
                loSql.AppendFormat("{0}", " When da.nTrfromda=0 And da.ntrtoda=1 Then 'Credit adjustment'");
                // Only 'B' maps to 'Buy'. Every other value, including null from an unmatched
                // join, reads as 'Sell'.
                loSql.AppendFormat("{0}", " Else da.Cdescript End) Dadescript,try.CCoCode ontrcocode,Case When try.Ctrantype='B' Then 'Buy' Else 'Sell'  END  trantype,");
                loSql.AppendFormat("{0}", "Sp.Cproduct,Spm.Cirstatus,");
                loSql.AppendFormat("{0}", "Dat.CDatype P2contcode,SPM.NMFLAG Spmnmflag,Cl.cArea, Ct.cCtcode, Ctm.cTrmcode, Cl.cRepby, Cl.CBank1, Cl.CBank2, Cl.CBank3, Cl.CBank4, Cl.cBroker, ");
                loSql.AppendFormat("{0}", "Cl.cAgentcd,Sr.Cscheme, Cl.Cacctype, Cl.Ssicai, Cl.cExchid, Cl.cClname, Cl.nLvl4code, Cl.cClstatus, Cl.CActStatus");
                loSql.AppendFormat("{0}", " From Climaster Cl");
                // TriDk1 holds 'DK' coded delivery or receipt transactions with status 1 or 13,
                // matched to the client through its counterparty code.
                loSql.AppendFormat("{0}", " Left Outer Join ( Select Tr.CCpCode,Tr.CCoCode,Tr.DtRDate,Tr.CTranMode,Tr.CTranType,Tr.NtRate,Tr.Ntamount,Tr.CRemarks From Trantable Tr");
                loSql.AppendFormat("{0}", " Where Tr.Adt_Srno > 0 And TR.NTRDSTT IN (1,13) And Tr.CCoCode Like 'DK%' And Tr.CTranMode In('DVP1','DVP2','RVP1','RVP2','RIO','DLVR','RECD')");
                loSql.AppendFormat("{0}", ") TriDk1 On TriDk1.Ccpcode = Cl.CCpCode");
                // A tr1 row must belong to the client and point back, through Ccoba, to the TriDk1
                // transaction. With no TriDk1 match, tr1 finds nothing either.
                loSql.AppendFormat("{0}", " Left Outer JOIN  Trantable tr1 On tr1.CCpCode = Cl.CclCode And tr1.Ccoba= TriDk1.ccocode ");
                loSql.AppendFormat("{0}", " Left Outer Join ( Select Tr.*,Ss1.Ctrantypedes,Spr.Cprounit From V_Stplatandsplplatp  Tr");
                loSql.AppendFormat("{0}", " Left Outer Join Subproducttype Spr On Spr.Cproduct = Tr.Cproduct");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cdelorec||(Case When Ctrantype='D' THEN 'Delivery' END ||Case When  Ctrantype='R' THEN 'Receipt' END ) Ctrantypedes from slipmaster) SS1 On Ss1.Ctrantypedes =tr.Ctrantype");
                loSql.AppendFormat("{0}", ") Da On DA.Cproduct = tr1.CProduct");
                loSql.AppendFormat("{0}", " Left Outer Join producttype pt on pt.cproduct =tr1.cproduct");
                loSql.AppendFormat("{0}", " ");
                loSql.AppendFormat("{0}", " Left Outer Join Sectormaster Sec On Cl.Csector = Sec.Csector");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Tr.* From v_trinstable Tr ) TTry On TTry.CCpCode = Cl.CCpCode And TTry.Ctrantype = Tr1.Ctrantype And TTry.Cireflet = Tr1.Crefno");
                loSql.AppendFormat("{0}", " Left Outer Join ( Select Tr.*  from V_Stplatandsplplatp Tr) Try On Try.CCoCode = Tr1.CCoCode And Try.Cproduct = da.CProduct");
                loSql.AppendFormat("{0}", " Left Outer Join Subproducttype Sp On Sp.Cproduct = Tr1.Cproduct");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cclcode,Cdeacode,Ccocode,Crg");
                // Null, zero or negative values default to 1. For example, Nmtfmflf of 0 gives 1,
                // 3 stays 3, and -2 gives 1. The same rule holds for the other three columns.
                loSql.AppendFormat("{0}", ",Case when Nvl(Nmtfmflf,0) > 0 Then Nmtfmflf Else 1 END AS Nmtfmflf");
                loSql.AppendFormat("{0}", ",Case when Nvl(Ststax,0) > 0 Then Ststax Else 1 END AS Ststax");
                loSql.AppendFormat("{0}", ",Case when Nvl(Ssscgst,0) > 0 Then Ssscgst Else 1 END AS Ssscgst");
                loSql.AppendFormat("{0}", ",Case when Nvl(Ssssgst,0) > 0 Then Ssssgst Else 1 END AS Ssssgst");
                loSql.AppendFormat("{0}", " From  Climaster");
                loSql.AppendFormat("{0}", ")  Clb On Clb.Cclcode = tr1.Cpro");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cproduct,Cscheme,Cclcode,Cdeacode");
                loSql.AppendFormat("{0}", " From Climaster");
                loSql.AppendFormat("{0}", " Where nFirmnumber = :pFirmnumber");
                loSql.AppendFormat("{0}", ")  Clp On Clp.Cclcode = Cl.Ccpcode");
                // Prm rows are limited to the session's financial year.
                loSql.AppendFormat("{0}", " Left Outer Join (Select CCpCode,CDatype,Cfather From Prm010t Where cFinancialyear = :pFinancialyear");
                loSql.AppendFormat("{0}", ") Prm On Prm.CCpCode = Cl.CCpCode");
                // Although this is an outer join, the Where clause tests SPM.SUBSTATUS='A'.
                // Clients with no matching Data010t row are therefore dropped.
                loSql.AppendFormat("{0}", " Left Outer Join Data010t Spm On Spm.Cinstype = '01' And Spm.Cinsid = Cl.Ssicai");
                loSql.AppendFormat("{0}", " Left Outer Join Defmast Dpm On Dpm.Ncdsl_Code = CL.SCDSLSTAT");
                loSql.AppendFormat("{0}", " Left Outer Join Internalcodemaster Dt1 On Dt1.Cintcode = Dpm.CDetCat And Dt1.CMaster = '59'");
                loSql.AppendFormat("{0}", " Left Outer Join Ctmaster Ct On Ct.Cctcode = Cl.Cctcode");
                loSql.AppendFormat("{0}", " Left Outer Join Trmaster Ctm On Ctm.Ctrm = Cl.Ctrmlev");
                // V lists this settlement's 'CL' coded delivery-mode trades with status 1 or 13,
                // excluding pro codes starting with 'PT'. The Where clause keeps only clients
                // found here, so a client without such a trade never reaches the file.
                loSql.AppendFormat("{0}", " Left Outer Join (Select Tr.CCpCode,Tr.CCoCode,Tr.CTranType From Trantable Tr");
                loSql.AppendFormat("{0}", " Where Tr.Adt_Srno > 0");
                loSql.AppendFormat("{0}", " And TR.NTRDSTT IN (1,13)");
                loSql.AppendFormat("{0}", " And Tr.nFirmnumber = :pFirmnumber");
                loSql.AppendFormat("{0}", " And Tr.cExchangecode = :pExchangecode");
                loSql.AppendFormat("{0}", " And Tr.cBooktypecode = :pBooktypecode");
                // The settlement number is an int and is written into the text as a literal. The
                // firm, exchange and book type values are bound as named parameters.
                loSql.AppendFormat("{0}", " And Tr.nSettlement = " + tnSettlement.ToString().Trim() + " ");
                loSql.AppendFormat("{0}", " And Tr.CTranMode In('DVP1','DVP2','RVP1','RVP2','RIO','DLVR','RECD')");
                loSql.AppendFormat("{0}", " And Tr.Cpro Not Like 'PT%'");
                loSql.AppendFormat("{0}", " And Tr.CCoCode Like 'CL%'");
                if (tcExchangeOperation.Trim() == "2")
                {
                    loSql.AppendFormat("{0}", " And Tr.CTranType='S'");
                }
                else
                {
                    loSql.AppendFormat("{0}", " And Tr.CTranType='B'");
                }
                loSql.AppendFormat("{0}", ") V On V.CCpCode = Cl.CCpCode");
                loSql.AppendFormat("{0}", " Left Outer Join Subproducttype Spv On Spv.Cproduct = Clp.Cproduct");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cclcode From Climaster");
                // This join limits the rows to clients in the allowed branches; a user with no
                // branch restriction gets every client. The Where clause below requires
                // Clr.Cclcode to be not null, so clients outside the list are dropped.
                loSql.AppendFormat("{0}", (lcSubbranchhos == "" ? "" : " Where Cclbranid In " + lcSubbranchhos) + " ");
                loSql.AppendFormat("{0}", ") Clr On Clr.Cclcode = Cl.Cclcode");
                loSql.AppendFormat("{0}", " Left Outer Join (");
                loSql.AppendFormat("{0}", "Select Scheme1.CScheme,");
                // Each scheme flag reads as 0 when null, so callers see 0 or the stored value,
                // never null.
                loSql.AppendFormat("{0}", "Nvl(Bse_Purdp_Enable,0) Bse_Purdp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Purdp_Disable,0) Bse_Purdp_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Pur_Enable,0) Bse_Pur_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Pur_Disable,0) Bse_Pur_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Add_Enable,0) Bse_Add_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Add_Disable,0) Bse_Add_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Rdmp_Enable,0) Bse_Rdmp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Rdmp_Disable,0) Bse_Rdmp_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Redpr_Enable,0) Bse_Redpr_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Redpr_Disable,0) Bse_Redpr_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Reddp_Enable,0) Bse_Reddp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Reddp_Disable,0) Bse_Reddp_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Sdp_Enable,0) Bse_Sdp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Sdp_Disable,0) Bse_Sdp_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Sip_Enable,0) Bse_Sip_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Sip_Disable,0) Bse_Sip_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Swp_Enable,0) Bse_Swp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Swp_Disable,0) Bse_Swp_Disable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Stp_Enable,0) Bse_Stp_Enable,");
                loSql.AppendFormat("{0}", "Nvl(Bse_Stp_Disable,0) Bse_Stp_Disable");
                loSql.AppendFormat("{0}", " From Scheme Scheme1");
                loSql.AppendFormat("{0}", " Where nFirmnumber = :pFirmnumber");
                loSql.AppendFormat("{0}", ") Sr On Sr.Cscheme = Clp.Cproduct");
                // Dat takes, per product, the last day of the month of the latest Dpsetdate. p1
                // then joins on that date and product.
                loSql.AppendFormat("{0}", " Left Outer Join (SELECT ps.Cproduct,p2.Cdatype");
                loSql.AppendFormat("{0}", " ,Last_Day(Max(ps.Dpsetdate)) Dpsetdate ");
                loSql.AppendFormat("{0}", "  from Data010t ps ");
                loSql.AppendFormat("{0}", " Left Outer Join");
                loSql.AppendFormat("{0}", "(Select Cproduct,Cdatype from Data010t Where Cinstype = 7");
                loSql.AppendFormat("{0}", " Group BY Cproduct,Cdatype");
                loSql.AppendFormat("{0}", "  ) p2 On p2.Cproduct=ps.Cproduct");
                loSql.AppendFormat("{0}", " Group BY ps.Cproduct,p2.Cdatype)  Dat On Dat.Cproduct = Sp.Cproduct");
                loSql.AppendFormat("{0}", " Left Outer Join Data010t p1 On p1.Cproduct=dat.Cproduct And Dat.DPsetdate=p1.DPsetdate");
                // Only account status ids up to 5 are joined, converted to text.
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cci_Cdeacode,To_Char(Ctrid) C");
                loSql.AppendFormat("{0}", " From Accountstatus");
                loSql.AppendFormat("{0}", " Where Ctrid <= 5 ) Tridk On Tridk.Cci_Cdeacode = Tr1.Ccocode");
                loSql.AppendFormat("{0}", " Left Outer Join (Select Cclcode");
                // As above, each null, zero or negative value becomes 1.
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfmflf,0) > 0 Then Tmtfmflf Else 1 END AS tTmtfmflf ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfgpf,0) > 0 Then Tmtfgpf Else 1 END AS tTmtfgpf ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfgswt,0) > 0 Then Tmtfgswt Else 1 END AS tTmtfgswt ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfgtcm,0) > 0 Then Tmtfgtcm Else 1 END AS tTmtfgtcm ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfgfm,0) > 0 Then Tmtfgfm Else 1 END AS tTmtfgfm ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfcml,0) > 0 Then Tmtfcml Else 1 END AS tTmtfcml ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfc22,0) > 0 Then Tmtfc22 Else 1 END AS tTmtfc22 ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfgcmop,0) > 0 Then Tmtfgcmop Else 1 END AS tTmtfgcmop ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtftmp3,0) > 0 Then Tmtftmp3 Else 1 END AS tTmtftmp3 ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfglc4,0) > 0 Then Tmtfglc4 Else 1 END AS tTmtfglc4 ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfglc5,0) > 0 Then Tmtfglc5 Else 1 END AS tTmtfglc5 ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfglc6,0) > 0 Then Tmtfglc6 Else 1 END AS tTmtfglc6 ");
                loSql.AppendFormat("{0}", ",Case when Nvl(Tmtfswtrf,0) > 0 Then Tmtfswtrf Else 1 END AS tTmtfswtrf ");
                loSql.AppendFormat("{0}", " From  Climaster) Clm On Clm.Cclcode = To_Char(Prm.Cfather)");
                // All conditions must hold: active subscription, client status 'I', a matching
                // settlement trade in V, and membership in the allowed branches. A TriDk1 row must
                // be missing or typed 'DEBIT', and any da rate must be positive when present.
                loSql.AppendFormat("{0}", " Where SPM.SUBSTATUS='A'");
                loSql.AppendFormat("{0}", " And Cl.Cirstatus ='I'");
                loSql.AppendFormat("{0}", " And V.CCpCode Is Not Null");
                loSql.AppendFormat("{0}", " And Clr.Cclcode Is Not Null");
                loSql.AppendFormat("{0}", " And (Case When TriDk1.cTrantype Is Null THEN 'DEBIT' Else TriDk1.cTrantype End) = 'DEBIT'");
                loSql.AppendFormat("{0}", " And Nvl(da.ntrate,1) > 0");
                // Distinct runs over every selected column. A client with several matching
                // transactions therefore gives several rows, each of which later becomes its own
                // file line.
                loSql.AppendFormat("{0}", " Order By  Cl.cClCode,Tri1Cocode Desc,DaNumber,Ontrcocode Desc");

                // The adapter is stored on loLdcommon and is disposed and cleared in the finally
                // block on every path through the try.
                loLdcommon.moDataadapter = new OracleDataAdapter(loSql.ToString(), loLdcommon.gcConn);
                // :pFirmnumber appears three times in the text. Binding by name lets this single
                // parameter fill every occurrence; positional binding would need one parameter per
                // placeholder.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pFirmnumber", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pFinancialyear", loLdcommon.gcFinancialyear);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pExchangecode", tcExchangecode);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pBooktypecode", tcBooktypecode);

                loLdcommon.moDataadapter.Fill(loDt);
                // An empty result is treated as failure. No file is written and the out parameter
                // stays null.
                if ((loDt.Rows.Count == 0))
                {
                    loLdcommon.gcErrormessage = "Could not find transaction in system for exchange - " + tcExchangecode.Trim() + " Booktype -" + tcBooktype.Trim() + "" + tnSettlement.ToString() + " via exchange settings form.";
                    if ((loLdcommon.gcConn.State == System.Data.ConnectionState.Open))
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSettlementmaster?.Dispose(); loSettlementmaster = null;
                    loExchangetable?.Dispose(); loExchangetable = null;
                    loDt?.Dispose(); loDt = null;
                    return null;
                }

                string lcDirectory = string.Empty;

                // A blank path sends the file to the user's temp folder.
                if (tcFilepath.Trim() == "")
                {
                    lcDirectory = Path.GetTempPath();
                }
                else
                {
                    lcDirectory = tcFilepath.Trim();
                }

                if (!Directory.Exists(lcDirectory))
                {
                    // When the directory cannot be created, the method returns null without
                    // setting gcErrormessage itself.
                    if (!loLdcommon.Createdirectory(lcDirectory))
                    {
                        return null;
                    }
                }

                string fileFullPath = string.Empty;
                // Both counts are row counts. nClientGened counts lines written, so after a
                // complete loop it equals nTotClient.
                int nTotClient = loDt.Rows.Count;
                int nClientGened = 0;
                if (tcExchangeOperation.Trim() == "1")
                {
                    // The name uses cExchid from the first row only, plus the transaction date as
                    // yyyyMMdd. A rerun for the same exchange and date overwrites the earlier
                    // file.
                    fileFullPath = lcDirectory + @"\dkclient_" + Convert.ToString(loDt.Rows[0]["cExchid"]).Trim() + "_" + tdTransactiondate.ToString("yyyyMMdd") + ".cex";
                    loStreamwriter = new StreamWriter(fileFullPath);
                    // The header ends with the total row count, so the reader can check it against
                    // the number of C3 lines that follow.
                    loStreamwriter.WriteLine("EXTERNAL CLIENT BROWSING -D-" + Convert.ToString(loDt.Rows[0]["cExchid"]).Trim() + "-" + tdTransactiondate.ToString("dd/MM/yyyy") + "-" + Convert.ToString(loDt.Rows.Count));

                    for (int lnCtr = 0; lnCtr <= loDt.Rows.Count - 1; lnCtr++)
                    {
                        // Fields are joined with "-". CActStatus "1" becomes Active, "2" becomes
                        // InActive, and any other value becomes an empty field. For example,
                        // values A01, X, 7, N, 1 give "C3_DKA01-X-7-N-Active".
                        loStreamwriter.WriteLine("C3_DK" + Convert.ToString(loDt.Rows[lnCtr]["cClcode"]).Trim() + "-" + Convert.ToString(loDt.Rows[lnCtr]["cClname"]).Trim() + "-" + Convert.ToString(loDt.Rows[lnCtr]["nLvl4code"]).Trim() + "-" + Convert.ToString(loDt.Rows[lnCtr]["cClstatus"]).Trim() + "-" + (Convert.ToString(loDt.Rows[lnCtr]["CActStatus"]).Trim() == "1" ? "Active" : Convert.ToString(loDt.Rows[lnCtr]["CActStatus"]).Trim() == "2" ? "InActive" : ""));
                        nClientGened = nClientGened + 1;
                    }

                    if (loStreamwriter != null)
                    {
                        // The writer is closed before the file statistics are read, so the size
                        // recorded below includes all buffered output.
                        loStreamwriter.Close();
                    }
                }

                // Records the import file's statistics: its size and last write time taken from
                // disk, with the total and written counts and the exchange, book type and
                // settlement. The two trailing zeros are passed as they stand.
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "dkclients", fileFullPath, tcExchangecode, tcBooktypecode, tnSettlement, nTotClient, nClientGened, (new FileInfo(fileFullPath)).Length, File.GetLastWriteTime(fileFullPath), 0, 0);

                // Set only after the file exists and its statistics have been recorded.
                tcClientcodeFiletoimport = fileFullPath;

                loLdcommon.gcErrormessage = "Report generated for" + loDt.Rows.Count.ToString();
                // Destroy objects.

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    // The connection is closed here on success. The finally block then disposes it
                    // and clears gcConn, so any later use needs a new connection assigned by the
                    // caller.
                    loLdcommon.gcConn.Close();
                }
                loStreamwriter?.Dispose(); loStreamwriter = null;
                loSql?.Clear(); loSql = null;
                loExchangetable?.Dispose(); loExchangetable = null;
                return loDt;
            }
            catch (Exception lo_Err)
            {
                // Stays 0 unless the stack trace ends in a file line reference. The value appears
                // in the error message as the line number.
                int lnLine = 0;

                if (Regex.IsMatch(lo_Err.StackTrace, ".cs: line (\\ |[0-9])*$"))
                {
                    if (Regex.Match(lo_Err.StackTrace, ".cs: line (\\ |[0-9])*$").Index > 0)
                    {
                        lnLine = Convert.ToInt32(lo_Err.StackTrace.Substring(((lo_Err.StackTrace.IndexOf(".cs: line ", 0)) + 6)));
                    }
                }

                // The method name comes from reflection, so the message keeps naming the right
                // method if the code moves elsewhere.
                loLdcommon.gcErrormessage = "An Error Has Been Raised in the Program : " + lo_Err.Message + Environment.NewLine + "Program : " + MethodBase.GetCurrentMethod().Name + " at Line No :" + lnLine.ToString();
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, lo_Err.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcTempMsg);

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Releases the output file handle if the exception came while writing, leaving the
                // partial file on disk.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }
                // Clears the out parameter, since an error may come after it was assigned.
                tcClientcodeFiletoimport = null;
                return null;
            }
            finally
            {
                // Runs after every path that entered the try block, including early returns, and
                // leaves moDataadapter null.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // After this, gcConn is null on loLdcommon, so the caller must assign a new
                // connection before anything else uses it.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
