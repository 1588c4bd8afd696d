/*
 * Validates the run environment, the shared Oracle connection and the input trade file, then hands
 * the file to CopyTradeFiletoServer and checks that the staging table Foparfile_Old received rows.
 * Next it confirms that the exchange and settlement masters return data through loLdAddon, with
 * each step reporting through loLdcommon.gcErrormessage. It then builds optional branch and broker
 * SQL filters from session arrays held on loLdcommon, and returns the settlement's trade rows from
 * that table. Every failure sets a message and returns null. The connection and adapter shared
 * through loLdcommon are closed and released on the way out. A private helper maps characters of a
 * string through a pair of lookup tables and proper-cases the result.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;

namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the selected trade rows, or null on any failure, with the reason in
        /// loLdcommon.gcErrormessage. gcConn must already be open. Once execution enters the try
        /// block, the finally block disposes gcConn and sets it to null on every path, so the
        /// caller must supply a new connection before the next database call.
        /// </summary>
        public DataTable FoTradeconfirmation(int tnDatasessionid, string tcExchangecode, string tcBooktypecode, 
            int tnSettlement, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcTradefile, 
            string tcBooktype, string tcExchangeOperation, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters)
        {
            // A 32-bit process on a 64-bit OS is rejected. On a 32-bit OS this check is skipped
            // entirely.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Cannot run 32 bit client in 64 bit machine.....Aborting operation";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }
            // This return and the one above happen before the try block, so the finally block does
            // not run and gcConn keeps its object: it is closed above and untouched here.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Database Connection could not be established.....Aborting operation";
                return null;
            }


            OracleTransaction loTrans = null;
            string lcSql = String.Empty;

            try
            {
                // The value is trimmed first, so "FO " passes. The comparison is case-sensitive,
                // so "fo" fails.
                if (tcBooktypecode.Trim() != "FO")
                {
                    loLdcommon.gcErrormessage = "Fo Book Type required required for TWS Trading Account";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcTradefile))
                {
                    loLdcommon.gcErrormessage = "Trade file check failed.....Unable to proceed.....";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The existence check uses the path as seen by this process, before the copy step
                // runs.
                if (!File.Exists(tcTradefile))
                {
                    loLdcommon.gcErrormessage = "Ideal tradefile :" + tcTradefile.Trim() + " to the server.....Cannot proceed!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The copy must succeed before Foparfile_Old is read. On failure, null is returned
                // and no message is set here.
                if (this.CopyTradeFiletoServer(tcTradefile, loLdcommon, tcExchangecode, tdTransactiondate, 0, 2) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open && loTrans != null && loTrans.Connection != null)
                    {
                        loTrans.Rollback();
                    }
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                DataTable loTransaction = new DataTable();
                lcSql = string.Empty;
                // Count(*) always yields exactly one row, so Rows[0] exists. A zero count means
                // the staging table holds nothing to confirm.
                lcSql = "Select Count(*) reccount From Foparfile_Old";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loTransaction);
                if (Convert.ToDouble(loTransaction.Rows[0]["reccount"]) == 0)
                {
                    loLdcommon.gcErrormessage = "Unable to read data by broker software........Aborting....";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    // loTransaction was just set to null, so this returns null like the other
                    // failure paths.
                    return loTransaction;
                }
                DataTable loExchmaster = loLdAddon.getExchangeparameter(1, 1, "", "", "B", "Y", tcExchangecode, "", loLdcommon);
                // The helper calls share a convention: gcErrormessage must begin with "OK" after
                // success. Substring(0, 2) throws if the message is shorter than two characters,
                // and the exception then lands in the catch block.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loExchmaster != null)
                    {
                        loExchmaster.Dispose();
                        loExchmaster = null;
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    return null;
                }
                if (loExchmaster.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records found in Exchangemaster table for " + tcExchangecode;
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loExchmaster != null)
                    {
                        loExchmaster.Dispose();
                        loExchmaster = null;
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    return null;
                }
                DataTable loSettlement = new DataTable();
                int lnGrouptocheckto = 5;
                loSettlement = loLdAddon.getSettlementmaster(tnDatasessionid, lnGrouptocheckto, tcExchangecode, tcBooktypecode, tnSettlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loExchmaster != null)
                    {
                        loExchmaster.Dispose();
                        loExchmaster = null;
                    }
                    if (loSettlement != null)
                    {
                        loSettlement.Dispose();
                        loSettlement = null;
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    return null;
                }
                if (loSettlement.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records found in Exchangemaster table for " + tcExchangecode.Trim() + " " + tcBooktype.Trim() + " " + tnSettlement.ToString() + "......Could not get any data for this settlement.Cannot Proceed!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loExchmaster != null)
                    {
                        loExchmaster.Dispose();
                        loExchmaster = null;
                    }
                    if (loSettlement != null)
                    {
                        loSettlement.Dispose();
                        loSettlement = null;
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    return null;
                }
                // Extra filters are built only for branch ids that start with "H" and are not
                // exactly "HO". Every fragment ends with " and " so it can sit directly before the
                // fixed op.Exchangecode condition.
                string lcBranchcondition = string.Empty;
                string lcBrokercondition = string.Empty;
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            // Entries are OR-ed until the first blank entry after the current one.
                            // For example, {"A","B",""} gives "(c.branchcode='A' or
                            // c.branchcode='B') and ": at lnI=1 the next entry is blank, so the
                            // group is closed and the loop breaks.
                            int lnI = 1;
                            lcBranchcondition = "(";
                            for (lnI = 0; lnI <= loLdcommon.gaSubbranchho.Length - 1; lnI++)
                            {
                                lcBranchcondition = lcBranchcondition + "c.branchcode='" + loLdcommon.gaSubbranchho[lnI] + "'";
                                // On the last element no separator is added. The loop then ends
                                // with lnI equal to Length, and the check after the loop closes
                                // the group; for {"A","B"} that yields the same text as the
                                // example above.
                                if (lnI + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnI + 1].Trim() != string.Empty)
                                    {
                                        lcBranchcondition = lcBranchcondition + " or ";
                                    }
                                    else
                                    {
                                        lcBranchcondition = lcBranchcondition + ") and ";
                                        break;
                                    }
                                }
                            }
                            // A list with no blank entry is closed here.
                            if (lnI == loLdcommon.gaSubbranchho.Length) lcBranchcondition = lcBranchcondition + ") and ";
                            // The column comes from the first flag set in this order: family,
                            // subfamily, dealer, current dealer, team leader, introducer. When
                            // only gnRelationshipfilter is 1, the final else uses d.brokercode.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lnI = 0;
                                lcBrokercondition = lcBrokercondition + "(";
                                // Same joining and closing rule as the branch list, applied to
                                // gaSubbranchcode.
                                for (lnI = 0; lnI <= loLdcommon.gaSubbranchcode.Length - 1; lnI++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.familycode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.subfamilycode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.dealercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.curdealercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.teamleadercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.Introducercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }
                                    else
                                    {
                                        lcBrokercondition = lcBrokercondition + "d.brokercode='" + loLdcommon.gaSubbranchcode[lnI] + "'";
                                    }

                                    if (lnI + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnI + 1].Trim() != string.Empty)
                                        {
                                            lcBrokercondition = lcBrokercondition + " or ";
                                        }
                                        else
                                        {
                                            lcBrokercondition = lcBrokercondition + ") and ";
                                            break;
                                        }
                                    }
                                }
                                if (lnI == loLdcommon.gaSubbranchcode.Length) lcBrokercondition = lcBrokercondition + ") and ";
                            }
                        }
                        else
                        {
                            // Without sub-HO mode, a single branch equality on gcBranchcode is
                            // used.
                            lcBranchcondition = lcBranchcondition + "c.branchcode='" + loLdcommon.gcBranchcode + "' and ";
                        }
                    }
                }

                lcSql = string.Empty;
                // The branchcode column is built in SQL as firm_client_broker. For example, firm
                // "F1", client "C9" and broker "B2" give "F1_C9_B2". Settno is concatenated into
                // the text from the int, while exchange and book type are bound. Only rows whose
                // Error_description begins with a space are selected.
                lcSql = "Select op.ltp,op.Trade_no as Contractno,op.BuySell," +
                    " op.Conclusiondate,op.OrderNo,op.exchangecode,op.booktypecode,op.settno,op.securityid,op.symbol,op.expirydate,op.OrderType," +
                    "op.PARTY,:pFirmnumber||'_'||op.client||'_'||op.brokerID as branchcode,op.quantity as qty,op.dp_trans_end_date,op.dp_cm_credit_date  from FoparFile_old op" +
                    " Where " + lcBranchcondition + lcBrokercondition + "op.Exchangecode=:pExchangecode And BOOKTYPECODE=:pBooktypecode  and Settno=" + tnSettlement.ToString() +
                    " and substr(nvl(Error_description,''),0,1) =' '";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                // ODP.NET binds parameters by position unless BindByName is true. With it set,
                // each OracleParameter matches its :name placeholder regardless of the order of
                // the Add calls.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pFirmnumber", loLdcommon.gcFirmnumber));
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pExchangecode", tcExchangecode));
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("pBooktypecode", tcBooktypecode));
                DataTable loDatatable = new DataTable();
                loLdcommon.moDataadapter.Fill(loDatatable);
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No data found in FOTEMPFILE for exchange " + tcExchangecode.Trim() + " booktype " + tcBooktype.Trim() + " settlement " +   tnSettlement.ToString() + " .... cannot proceed!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (loExchmaster != null)
                    {
                        loExchmaster.Dispose();
                        loExchmaster = null;
                    }
                    if (loSettlement != null)
                    {
                        loSettlement.Dispose();
                        loSettlement = null;
                    }
                    if (loTransaction != null)
                    {
                        loTransaction.Dispose();
                        loTransaction = null;
                    }
                    if (loDatatable != null)
                    {
                        loDatatable.Dispose();
                        loDatatable = null;
                    }
                    return null;
                }
                // The row count is appended with no separator, so 25 rows give "Trade data
                // ready25".
                loLdcommon.gcErrormessage = "Trade data ready" + loDatatable.Rows.Count.ToString();
                // The DataTable is filled and disconnected at this point, so closing the
                // connection before returning it leaves the rows usable.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loExchmaster != null)
                {
                    loExchmaster.Dispose();
                    loExchmaster = null;
                }
                if (loSettlement != null)
                {
                    loSettlement.Dispose();
                    loSettlement = null;
                }
                if (loTransaction != null)
                {
                    loTransaction.Dispose();
                    loTransaction = null;
                }
                return loDatatable;
            }
            catch (Exception oErr)
            {
                int lnLinenumber = 0;
                if (Regex.IsMatch(oErr.StackTrace, @":line [0-9]+"))
                {
                    if (Regex.Match(oErr.StackTrace, @":line [0-9]+").Index > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Regex.Match(oErr.StackTrace, @":line [0-9]+").Value.Substring(6));
                    }
                }
                loLdcommon.gcErrormessage = "Problem Cripping data. Error Message:" + oErr.Message + Environment.NewLine + "Method:" + MethodBase.GetCurrentMethod().Name + "Line No " + lnLinenumber.ToString();
                // lcSql is passed to the log so the statement being built or run at the time of
                // failure is recorded. On the early failures it may still be empty.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, oErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return inside the try and after the catch. It releases the
                // adapter and connection stored on the shared loLdcommon object and nulls them, so
                // no later call can reuse them by accident.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }

        }

        /// <summary>
        /// Given a string, this function returns a propercase string,ie initcapital and rest lower case.
        /// </summary>
        private string SubstituteByKeyTable(string lcString, int lnClientcode, Ldcommon.ldclasslibrary oLdCommon)
        {
            // Each character after the first is upper-cased, and its 1-based position is looked up
            // in lcReplacebyNormalised. The character at the same position in a rotated copy of
            // lcNormalise replaces it, and unmatched characters pass through unchanged. The joined
            // result is then proper-cased. Any exception, including one on an empty input, returns
            // null with the message in oLdCommon.gcErrormessage.
            try
            {
                string lcPropercase = null;
                //First normalise this string
                string lcNormalise = null;
                string lcReplacebyNormalised = null;
                int lnPointer = 0;
                int lnpos = 0;
                int lnI = 0;
                string lcChr = null;
                string lcRepl = null;

                lcNormalise = "yyyyyyyyyyabcdefghijklmnopqrstuvwxyzsssssssssssssssssssssssssuuuuuuuuuuuuuutttttttttttrrrrrrrr";
                lcReplacebyNormalised = " !\"#$%&'()*+,-./012345678Of1:3<O91?:ABCDEFGHIJKLMNOPQRSTUVWXYZEVNUUY^_'3*'~YZaIEVNJDOOUZ3?YZaI*I";
                // The 1-based position of the first input character in lcNormalise sets the
                // rotation, or is 0 if it is absent. Substring(0, 1) throws on an empty string.
                lnPointer = Strings.InStr(lcNormalise, lcString.Substring(0, 1), CompareMethod.Binary);
                // Doubling the table lets the window taken below wrap past the end. For example, a
                // pointer of 3 takes 59 characters starting at index 2 of the doubled text. With a
                // pointer of 0 the doubled table is used unrotated.
                lcNormalise = lcNormalise + lcNormalise;
                if (lnPointer > 0)
                {
                    lcNormalise = lcNormalise.Substring(lnPointer - 1, 59);
                }
                lcPropercase = "";
                lnpos = Strings.Len(lcString) - 1;
                // The loop starts at index 1, so the first character only chooses the rotation and
                // is not copied into the result.
                for (lnI = 1; lnI <= lnpos; lnI++)
                {
                    lcChr = Strings.UCase(lcString.Substring(lnI, 1));
                    // The incoming lnClientcode value is overwritten here and reused as the lookup
                    // position. InStr with CompareMethod.Binary is case-sensitive, which is why
                    // the character is upper-cased first.
                    lnClientcode = Strings.InStr(lcReplacebyNormalised, lcChr, CompareMethod.Binary);
                    if (lnClientcode != 0)
                    {
                        lcRepl = lcNormalise.Substring(lnClientcode - 1, 1);
                    }
                    else
                    {
                        lcRepl = lcChr;
                    }

                    lcPropercase = lcPropercase + lcRepl;
                }
                //Finally propercase
                lcPropercase = Strings.StrConv(lcPropercase, VbStrConv.ProperCase, 0);
                return lcPropercase;
            }
            catch (Exception oErr)
            {
                int lnLinenumber = 0;
                if (Regex.IsMatch(oErr.StackTrace, @":line [0-9]+"))
                {
                    // Conversion.Val turns the match index into a number, and the same index > 0
                    // rule as in FoTradeconfirmation applies.
                    if (Conversion.Val(Regex.Match(oErr.StackTrace, @":line [0-9]+").Index) > 0)
                    {
                        lnLinenumber = Convert.ToInt32(Regex.Match(oErr.StackTrace, @":line [0-9]+").Value.Substring(6));
                    }
                }
                oLdCommon.gcErrormessage = "Problem Cripping data. Error Message:" + oErr.Message + Environment.NewLine + "Method:" + MethodBase.GetCurrentMethod().Name + "Line No " + lnLinenumber.ToString();
                if (oLdCommon.gcConn.State == ConnectionState.Open)
                {
                    oLdCommon.gcConn.Close();
                }
                // The user id and login IP address are joined into one log argument. No SQL text
                // is logged from this helper.
                oLdCommon.WriteToErrorLog("" + MethodBase.GetCurrentMethod().Name, oErr.StackTrace, oLdCommon.gcErrormessage, oLdCommon.gcFirmnumber, oLdCommon.gcUserid + oLdCommon.gcLoginipaddress, "");
                return null;
            }
        }
    }
}
