/*
 * Builds and runs an Oracle query that returns a per-client instruction summary for one collection
 * date. The rows are filtered by a semicolon-separated list of exchange/valan/group entries and,
 * for one angle selection, by client family. The method checks the connection held on the shared
 * ldclasslibrary object and builds a WHERE clause with a matching list of named bind parameters.
 * It then picks one of three SELECT texts by angle selection and fills a DataTable through an
 * adapter stored back on that object. Status and failures are reported through its gcErrormessage
 * field, and null means failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Microsoft.VisualBasic;
using Ldcommon;
using BLL;
namespace Institutionsummary
{
    public partial class CashderInstsummary : BLL.BllDisposable
    {
        /// <summary>
        /// tnAngleselection picks the query: 1 and 3 differ only in join layout, and 2 also honours
        /// tcFamily. tnClearingmethod only changes how the exchange column is written in the
        /// filter. tdTransactiondate is matched against clr.COLLDATE. The caller must open
        /// loLdcommon.gcConn first. This method closes it before returning on the 32-bit, success
        /// and exception paths.
        /// </summary>
        public System.Data.DataTable getInstsumfilter(ldclasslibrary loLdcommon, string tcExchgroupvallan, DateTime tdTransactiondate, int tnAngleselection, string tcFamily, int tnClearingmethod)
        {
            string lcGroupValanBuild = String.Empty;
            string lcFamilyQuery = String.Empty;
            // Declared outside the try block so the catch handler can write the query text that
            // failed to the error log.
            string lcGetInstsumSQl = string.Empty;
            List<OracleParameter> loParameters = new List<OracleParameter>();
            // Numbers the bind names per accepted entry: exchange0/valan0, exchange1/valan1, and
            // so on.
            int lnKeyIndex = 0;

            try

            {
                // A closed connection is a precondition failure: the message is set and null
                // returned without touching the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection Required";
                    return null;
                }
                // On a 64-bit OS a 32-bit process is rejected and the connection closed. On a
                // 32-bit OS this check is skipped entirely.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)// IF 64Bit OS
                    {
                        loLdcommon.gcErrormessage = "Current Instance is 32-bit application.Please use install 64-bit EOD Process installer to resolve";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                if (!string.IsNullOrWhiteSpace(tcExchgroupvallan))
                {
                    // Clearing method 0 qualifies the exchange column with the exc alias. Any
                    // other value builds the same conditions with the column written unqualified.
                    if (tnClearingmethod == 0)
                    {
                        // Each entry separated by ';' is read as exchange-valan-group split on
                        // '-'. For example "NSE-12-3" adds ( exc.exchange=:exchange0 and
                        // exc.valan=:valan0 and exc.groupval=3 ), the next entry " or ( ... )" with index 1.
                        String[] lcKeys = tcExchgroupvallan.Split(';');
                        if (lcKeys.Length > 0)
                        {
                            foreach (string lcValues in lcKeys)
                            {
                                String[] lcKeyval = lcValues.Split('-');
                                // Parts beyond the third are ignored. A non-numeric group part
                                // makes Convert.ToInt32 throw, which lands in the catch block and
                                // returns null.
                                if (lcKeyval.Length > 2)
                                {
                                    // The first accepted entry opens the clause. Later ones are
                                    // joined with " or ", so a row matches if it fits any one
                                    // entry.
                                    if (lcGroupValanBuild == "")
                                        lcGroupValanBuild = " ( exc.exchange=:exchange" + lnKeyIndex + " and  exc.valan=:valan" + lnKeyIndex + " and exc.groupval=" + Convert.ToInt32(lcKeyval[2].Trim()).ToString() + " )";
                                    else
                                        lcGroupValanBuild = lcGroupValanBuild + " or ( exc.exchange=:exchange" + lnKeyIndex + " and  exc.valan=:valan" + lnKeyIndex + " and exc.groupval=" + Convert.ToInt32(lcKeyval[2].Trim()).ToString() + " )";
                                    // The exchange part is bound exactly as split, while the valan
                                    // part is trimmed. So for "NSE-12-3; BSE-4-1", exchange1 is
                                    // bound as " BSE" with its leading space.
                                    loParameters.Add(new OracleParameter("exchange" + lnKeyIndex, lcKeyval[0]));
                                    loParameters.Add(new OracleParameter("valan" + lnKeyIndex, lcKeyval[1].Trim()));
                                    // The index is advanced only after both parameters are added,
                                    // so every exchange/valan name pair in the SQL has its own
                                    // bound value. Entries with fewer than three parts are skipped
                                    // and do not use up an index.
                                    lnKeyIndex++;

                                }
                            }
                        }
                    }
                    else
                    {
                        // Same parsing as above, sharing lnKeyIndex and loParameters, so the bind
                        // names and values stay paired in the same way.
                        String[] lcKeys = tcExchgroupvallan.Split(';');
                        if (lcKeys.Length > 0)
                        {
                            foreach (string lcValues in lcKeys)
                            {
                                String[] lcKeyval = lcValues.Split('-');
                                if (lcKeyval.Length > 2)
                                {
                                    if (lcGroupValanBuild == "")
                                        lcGroupValanBuild = " ( exchange=:exchange" + lnKeyIndex + " and  exc.valan=:valan" + lnKeyIndex + " and exc.groupval=" + Convert.ToInt32(lcKeyval[2].Trim()).ToString() + " )";
                                    else
                                        lcGroupValanBuild = lcGroupValanBuild + " or ( exchange=:exchange" + lnKeyIndex + " and  exc.valan=:valan" + lnKeyIndex + " and exc.groupval=" + Convert.ToInt32(lcKeyval[2].Trim()).ToString() + " )";
                                    loParameters.Add(new OracleParameter("exchange" + lnKeyIndex, lcKeyval[0]));
                                    loParameters.Add(new OracleParameter("valan" + lnKeyIndex, lcKeyval[1].Trim()));
                                    lnKeyIndex++;

                                }
                            }
                        }
                    }
                }

                // The family filter is built only for angle 2 with a non-blank family. Every space
                // is removed from the bound value, e.g. "AB C" binds "ABC".
                if (tnAngleselection == 2)
                {
                    if (tcFamily.Trim() != string.Empty)
                    {
                        lcFamilyQuery = " and client_family=:family";
                        loParameters.Add(new OracleParameter("family", tcFamily.Replace(" ", String.Empty)));
                    }
                }

                // An empty exchange/valan/group filter sets no exchange condition.
                if (string.IsNullOrWhiteSpace(tcExchgroupvallan)) lcGroupValanBuild = "1=1";
                // Values other than 1, 2 or 3 fall to the default case and leave the query text
                // empty.
                switch (tnAngleselection)
                {
                    case 1:
                        // The computed columns are chosen per row: eod comes from exc.eof when
                        // clr.coflatteningoption100 is 1, otherwise from exc.eod. iif_client is
                        // blank unless iif is 1. unsettlementaffected becomes 0 for 'N' and 1 for
                        // anything else, including null.
                        lcGetInstsumSQl = "Select  clr.client, clr.cltype, clr.normalclienttype || ' - ' || acm.description normalclienttype,coalesce(pkg_global.f_get_fxdesc('D_CLOB',sal.DERIVED_BUSINESSGROUP100),'') CFIBG,coalesce(pkg_clb_angle_revamp.f_get_name(branch_operational_number),'') branch, client_family, coalesce(pkg_global.f_get_fxdesc('E_FLTN',clr.e_coflattening100),'') e_co_flattening,coalesce(pkg_global.f_get_fxdesc('D_CDTN',clr.d_client_condition100),'') d_client_condition, coalesce(pkg_global.f_get_fxdesc('R_CTFD',clr.r_client_level_is_cfd100),'') r_client_level_is_cfd, coalesce(pkg_global.f_get_fxdesc('R_CTSB',clr.r_client_level_is_subscription100),'') r_client_level_is_subscription, coalesce(pkg_global.f_get_fxdesc('B_CNCN',clr.b_client_concentration100),'') b_client_concentration,clr.e_baci, clr.b_clr cash_clearer, clr.s_branch_ma sales_branch,clr.cash_cre credit_authorizer, clr.corpact, clr.beneficiary,clr.brokid,clr.eblintnoala eblintno,clr.intacct,clr.intacctmet,clr.paying_agent_ma_client,clr.asstmgmt,clr.glacct,clr.msacct_master,clr.RISK,clr.escrow,clr.customer,clr.bank,clr.CORRESPONDENT,clr.PAYING,clr.INTERMEDIARY,clr.OTHERS,coalesce(pkg_global.f_get_fxdesc('N_NOTT',clr.n_notice),'') n_notice, (case when ( clr.coflatteningoption100=1) then exc.eof else exc.eod END ) as eod,CASE WHEN iif =1 THEN clr.iif_client ELSE '' END iif_client, total_commission, total_commission_percent, total_admin_fees,case when (unsettlementaffected='N') then 0 else 1 end as unsettlementaffected from cblh_cashe_clr_instr_angle clr inner join excgvala exc on clr.group_key1=exc.exchgrp and clr.valan=exc.valan and clr.groupval=exc.groupval  inner join tcsalic sal on clr.client=sal.client left Join ACNORMAL acm ON clr.normalclienttype=acm.acctnoclass ";
                        lcGetInstsumSQl = lcGetInstsumSQl + " left Join FCADMIN fcl ON fcl.FIRMNUMBER = :firmnumber and fcl.TBLNAME='CLTYPE' and  fcl.KEYVALUE= clr.cltype";
                        // Each of the three cases adds its own firmnumber parameter, so it is
                        // bound once per call whichever case runs.
                        loParameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                        // The date is embedded as text in the dd/MM/yyyy pattern and read back by
                        // TO_DATE with the matching DD/MM/YYYY mask.
                        lcGetInstsumSQl = lcGetInstsumSQl  + " where ( " + lcGroupValanBuild + " ) and clr.COLLDATE=" + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ", 'DD/MM/YYYY')";
                        // Rows are grouped by the derived eod value first, then by exchange group,
                        // valan and group, then ordered by intacctmet.
                        lcGetInstsumSQl = lcGetInstsumSQl + " order by eod,exc.exchgrp,exc.valan,exc.groupval,clr.intacctmet asc";
                        break;
                    case 2:
                        // Same column list and joins as case 1. The only difference in result is
                        // the family condition appended after the date filter.
                        lcGetInstsumSQl = "Select clr.client, clr.cltype, clr.normalclienttype || ' - ' || acm.description normalclienttype,coalesce(pkg_global.f_get_fxdesc('D_CLOB',sal.DERIVED_BUSINESSGROUP100),'') CFIBG,coalesce(pkg_clb_angle_revamp.f_get_name(branch_operational_number),'') branch, client_family, coalesce(pkg_global.f_get_fxdesc('E_FLTN',clr.e_coflattening100),'') e_co_flattening,coalesce(pkg_global.f_get_fxdesc('D_CDTN',clr.d_client_condition100),'') d_client_condition, coalesce(pkg_global.f_get_fxdesc('R_CTFD',clr.r_client_level_is_cfd100),'') r_client_level_is_cfd, coalesce(pkg_global.f_get_fxdesc('R_CTSB',clr.r_client_level_is_subscription100),'') r_client_level_is_subscription, coalesce(pkg_global.f_get_fxdesc('B_CNCN',clr.b_client_concentration100),'') b_client_concentration,clr.e_baci, clr.b_clr cash_clearer, clr.s_branch_ma sales_branch,clr.cash_cre credit_authorizer, clr.corpact, clr.beneficiary,clr.brokid,clr.eblintnoala eblintno,clr.intacct,clr.intacctmet,clr.paying_agent_ma_client,clr.asstmgmt,clr.glacct,clr.msacct_master,clr.RISK,clr.escrow,clr.customer,clr.bank,clr.CORRESPONDENT,clr.PAYING,clr.INTERMEDIARY,clr.OTHERS,coalesce(pkg_global.f_get_fxdesc('N_NOTT',clr.n_notice),'') n_notice, (case when ( clr.coflatteningoption100=1) then exc.eof else exc.eod END ) as eod,CASE WHEN iif =1 THEN clr.iif_client ELSE '' END iif_client, total_commission, total_commission_percent, total_admin_fees,case when (unsettlementaffected='N') then 0 else 1 end as unsettlementaffected from cblh_cashe_clr_instr_angle clr inner join excgvala exc on clr.group_key1=exc.exchgrp and clr.valan=exc.valan and clr.groupval=exc.groupval  inner join tcsalic sal on clr.client=sal.client   ";
                        lcGetInstsumSQl = lcGetInstsumSQl + " left Join ACNORMAL acm ON clr.normalclienttype=acm.acctnoclass ";
                        lcGetInstsumSQl = lcGetInstsumSQl + " left Join FCADMIN fcl ON fcl.FIRMNUMBER = :firmnumber and fcl.TBLNAME='CLTYPE' and  fcl.KEYVALUE= clr.cltype";
                        loParameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                        lcGetInstsumSQl = lcGetInstsumSQl + " where ( " + lcGroupValanBuild + " ) and clr.COLLDATE=" + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ", 'DD/MM/YYYY')";
                        // lcFamilyQuery starts with " and", so it extends the WHERE clause. When
                        // no family was given it is empty and adds nothing.
                        lcGetInstsumSQl = lcGetInstsumSQl + lcFamilyQuery;
                        lcGetInstsumSQl = lcGetInstsumSQl + " order by eod,exc.exchgrp,exc.valan,exc.groupval,clr.intacctmet asc";
                        break;
                    case 3:
                        // Produces the same query as case 1, with no family condition even if
                        // tcFamily was passed.
                        lcGetInstsumSQl = "Select clr.client, clr.cltype, clr.normalclienttype || ' - ' || acm.description normalclienttype,coalesce(pkg_global.f_get_fxdesc('D_CLOB',sal.DERIVED_BUSINESSGROUP100),'') CFIBG,coalesce(pkg_clb_angle_revamp.f_get_name(branch_operational_number),'') branch, client_family, coalesce(pkg_global.f_get_fxdesc('E_FLTN',clr.e_coflattening100),'') e_co_flattening,coalesce(pkg_global.f_get_fxdesc('D_CDTN',clr.d_client_condition100),'') d_client_condition, coalesce(pkg_global.f_get_fxdesc('R_CTFD',clr.r_client_level_is_cfd100),'') r_client_level_is_cfd, coalesce(pkg_global.f_get_fxdesc('R_CTSB',clr.r_client_level_is_subscription100),'') r_client_level_is_subscription, coalesce(pkg_global.f_get_fxdesc('B_CNCN',clr.b_client_concentration100),'') b_client_concentration,clr.e_baci, clr.b_clr cash_clearer, clr.s_branch_ma sales_branch,clr.cash_cre credit_authorizer, clr.corpact, clr.beneficiary,clr.brokid,clr.eblintnoala eblintno,clr.intacct,clr.intacctmet,clr.paying_agent_ma_client,clr.asstmgmt,clr.glacct,clr.msacct_master,clr.RISK,clr.escrow,clr.customer,clr.bank,clr.CORRESPONDENT,clr.PAYING,clr.INTERMEDIARY,clr.OTHERS,coalesce(pkg_global.f_get_fxdesc('N_NOTT',clr.n_notice),'') n_notice, (case when ( clr.coflatteningoption100=1) then exc.eof else exc.eod END ) as eod,CASE WHEN iif =1 THEN clr.iif_client ELSE '' END iif_client, total_commission, total_commission_percent, total_admin_fees,case when (unsettlementaffected='N') then 0 else 1 end as unsettlementaffected from cblh_cashe_clr_instr_angle clr inner join excgvala exc on clr.group_key1=exc.exchgrp and clr.valan=exc.valan and clr.groupval=exc.groupval  inner join tcsalic sal on clr.client=sal.client   ";
                        lcGetInstsumSQl = lcGetInstsumSQl + " left Join ACNORMAL acm ON clr.normalclienttype=acm.acctnoclass ";
                        lcGetInstsumSQl = lcGetInstsumSQl + " left Join FCADMIN fcl ON fcl.FIRMNUMBER = :firmnumber and fcl.TBLNAME='CLTYPE' and  fcl.KEYVALUE= clr.cltype";
                        loParameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                        lcGetInstsumSQl = lcGetInstsumSQl + " where ( " + lcGroupValanBuild + " ) and clr.COLLDATE=" + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy") + "'" + ", 'DD/MM/YYYY')";
                        lcGetInstsumSQl = lcGetInstsumSQl + " order by eod,exc.exchgrp,exc.valan,exc.groupval,clr.intacctmet asc";
                        break;
                    // Parameters gathered for the filter are still bound below, against an empty
                    // command text.
                    default:
                        break;
                }

                OracleCommand loCommand = new OracleCommand(lcGetInstsumSQl, loLdcommon.gcConn);
                // Binding by name is required because loParameters is in build order, not
                // placeholder order. For example, :firmnumber appears in the join before
                // :exchange0 in the text, yet it is added after it, and :family is added before
                // :firmnumber but appears after it.
                loCommand.BindByName = true;
                foreach (OracleParameter loParameter in loParameters)
                    loCommand.Parameters.Add(loParameter);
                // The adapter is kept on the shared object rather than in a local, so it outlives
                // this call.
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                DataTable loInstsum = new DataTable();
                loLdcommon.moDataadapter.Fill(loInstsum);
                loInstsum.TableName = "CashInst_GetInstsumfilter";
                // On success the message field carries the row count, e.g. "No.of Rows Fetched:
                // 12", instead of an error.
                loLdcommon.gcErrormessage = "No.of Rows Fetched: " + loInstsum.Rows.Count;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // DefaultView.ToTable returns a new DataTable built from the view's rows, not the
                // filled table itself.
                return loInstsum.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcErrorLineNumber = string.Empty;
                // The line text is taken only when the stack trace contains "line" followed by
                // digits somewhere past its first character. It is read from a fixed offset after
                // the first "line" to the end of the trace.
                if (Regex.IsMatch(ex.StackTrace, @"line [0-9]+"))
                {
                    if (Regex.Match(ex.StackTrace, @"line [0-9]+").Index > 0)
                    {
                        lcErrorLineNumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Exception Cashder getInstsumexport: " + ex.Message + Environment.NewLine + "Error Module/Error Field = " + MethodBase.GetCurrentMethod().Name + ", Line No = " + lcErrorLineNumber;
                // The SQL built so far is passed to the log, so a failure during parsing logs
                // partial or empty query text.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", EODErrorCodes.Otherlogic, lcGetInstsumSQl);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // Null is the failure signal. Details are in gcErrormessage and in the error log
                // written above.
                return null;
            }
        }
    }

}
