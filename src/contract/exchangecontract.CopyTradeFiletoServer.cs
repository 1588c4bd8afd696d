/*
 * Uploads a trade file to a server under a random name, then records that name, with firm,
 * financial year, exchange code, date and dump directory, through a stored procedure in its own
 * transaction. Status travels back through the shared session object: gcErrormessage carries the
 * text and the return value tells whether both steps succeeded. The connection in gcConn must
 * already be open, because BeginTransaction is called on it. On any exception the transaction is
 * rolled back, the shared connection is closed and the error is logged, so a caller must reopen
 * the connection before using it again.
 */
using System;
using System.IO;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Reflection; // To get the File varsion  and Linenumber              
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Ldcommon; //Generic reusable functions like writedebug info & writeerrorlog 
using System.Text.RegularExpressions;
using System.Net.Mail;
using OracleErrortrap;
using System.IO.Compression;
using System.Resources;
using System.Reflection.Emit;
using System.Net.Http;


namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {

        /// <summary>
        /// Returns true only when the upload's status check passes and the procedure commits;
        /// returns false on a failed check or on any caught exception.
        /// </summary>
        public bool CopyTradeFiletoServer(string tcTradefilename, Ldcommon.ldclasslibrary loLdcommon, string tcExchangecode, DateTime tdTransactiondate, int tnTerminalfile, int tnAngleselection)
        {
            OracleTransaction loTran = null;
            try
            {
                // Path.GetRandomFileName gives a random name, and a string from the table is
                // appended to it; this combined name is both the upload target and the value
                // stored by the procedure.
                string lcServerfilename = Path.GetRandomFileName() + Loader.StringTable.cefacc22d6b4f97f3e9b910add22e9b3f(1025836);
                ftpservertransfer.WebRequestput.Serverfileupload("", tcTradefilename, lcServerfilename, loLdcommon);
                // The first two characters of the message left by the upload decide success; a
                // null message or one shorter than two characters throws here and ends in the
                // general catch.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != Loader.StringTable.cefacc22d6b4f97f3e9b910add22e9b3f(488580))
                {
                    return false;
                }

                OracleCommand loCommand;
                loCommand = new OracleCommand();
                loCommand.CommandText = "SP_INSERT_TEMP_TABLE_TRADE_FILES";
                loCommand.CommandType = CommandType.StoredProcedure;
                loCommand.Connection = loLdcommon.gcConn;
                // The command must be given this transaction, because the connection now has a
                // transaction open.
                loTran = loLdcommon.gcConn.BeginTransaction();
                loCommand.Transaction = loTran;
                OracleParameter prmFirmnumber = new OracleParameter("prm_firmnumber", OracleDbType.Varchar2, 10);
                loCommand.Parameters.Add(prmFirmnumber).Value = loLdcommon.gcFirmnumber;
                OracleParameter prmFinancialyear = new OracleParameter("prm_fiancialyear", OracleDbType.Varchar2, 9);
                loCommand.Parameters.Add(prmFinancialyear).Value = loLdcommon.gcFinancialyear;
                OracleParameter prmExchangecode = new OracleParameter("prm_exchangecode", OracleDbType.Varchar2, 4);
                loCommand.Parameters.Add(prmExchangecode).Value = tcExchangecode;
                OracleParameter prmDate = new OracleParameter("prm_date", OracleDbType.Date, 15);
                // tdTransactiondate is already a DateTime, so Convert.ToDateTime returns it
                // unchanged.
                loCommand.Parameters.Add(prmDate).Value = Convert.ToDateTime(tdTransactiondate);
                OracleParameter prmFilename = new OracleParameter("prm_file_name", OracleDbType.Varchar2, 100);
                loCommand.Parameters.Add(prmFilename).Value = lcServerfilename;
                OracleParameter prmDirname = new OracleParameter("prm_dir_name", OracleDbType.Varchar2, 100);
                loCommand.Parameters.Add(prmDirname).Value = loLdcommon.gcOracledmpdir;


                // The record is committed here: the caller has no hold of loTran.
                loCommand.ExecuteNonQuery();
                loTran.Commit();
                // The parameters are disposed only on this success path, after the commit.
                if (prmFirmnumber != null)
                {
                    prmFirmnumber.Dispose();
                    prmFirmnumber = null;
                }
                if (prmFinancialyear != null)
                {
                    prmFinancialyear.Dispose();
                    prmFinancialyear = null;
                }
                if (prmExchangecode != null)
                {
                    prmExchangecode.Dispose();
                    prmExchangecode = null;
                }
                if (prmDate != null)
                {
                    prmDate.Dispose();
                    prmDate = null;
                }
                if (prmFilename != null)
                {
                    prmFilename.Dispose();
                    prmFilename = null;
                }
                if (prmDirname != null)
                {
                    prmDirname.Dispose();
                    prmDirname = null;
                }


                // This replaces the upload's status text, so on success the caller sees only this
                // message.
                loLdcommon.gcErrormessage = "Trade file updated on server";
                return true;
            }
            catch (OracleException oraex)
            {
                string tcErrrormsg = "Src: batchexe_mcx2.0.66.4.cs > Msg: CopyTradeFiletoServer > Code: 1008 > oraex >>>" + oraex.ErrorCode.ToString() + "-" + oraex.Message;

                // Rollback is attempted only when a transaction was begun and still reports a
                // connection.
                if (loTran != null)
                {
                    if (loTran.Connection != null)
                        loTran.Rollback();
                }

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                // This runs before WriteToErrorLog, which then logs gcErrormessage as it stands
                // after this call.
                oraerror.Oraclegenericerror(oraex.Message, loLdcommon);
                loLdcommon.WriteToErrorLog(Loader.StringTable.cefacc22d6b4f97f3e9b910add22e9b3f(2413056), oraex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, tcErrrormsg);
                return false;
            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;

                if (Regex.IsMatch(ex.StackTrace, ":line"))
                {
                    if (Regex.Match(ex.StackTrace, ":line").Index > 0)
                    {
                        lcLineno = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line", 0) + 6));
                    }
                }

                // GetCurrentMethod().Name yields "CopyTradeFiletoServer" here.
                loLdcommon.gcErrormessage = "Exception : " + ex.Message + Environment.NewLine + "Source :" + MethodBase.GetCurrentMethod().Name + "Line :" + lcLineno;

                if (loTran != null && loTran.Connection != null ) loTran.Rollback();
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                loLdcommon.WriteToErrorLog(Loader.StringTable.cefacc22d6b4f97f3e9b910add22e9b3f(2413056), ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                return false;
            }
        }


    }
}
