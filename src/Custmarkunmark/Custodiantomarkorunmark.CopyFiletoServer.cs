/*
 * Uploads a local stock file to the server under a random name ending in ".NSE" and, if the upload
 * reports success, calls the SaveMarkingDetails stored procedure with the firm, year, exchange,
 * book, settlement, server file name and dump directory. The result reaches the caller as the bool
 * return and as text in loLdcommon.gcErrormessage. That field is read after the upload and is
 * overwritten on success and on failure. Either failure path closes the shared connection and
 * writes an error log entry.
 */
using System; 
using System.Data; 
using Oracle.ManagedDataAccess.Client;
using System.IO;
using Ldcommon;
using OracleErrortrap;
using ftpservertransfer;

namespace Custmarkunmark
{
   
     public partial class Custodiantomarkorunmark : BLL.BllDisposable
     {

        /// <summary>
        /// Returns true only after the procedure has run. ExecuteNonQuery needs loLdcommon.gcConn
        /// to be open when this is called.
        /// </summary>
        public bool CopyFiletoServer(string tcStkfilename, ldclasslibrary loLdcommon, string tcExchangecode, string tcBooktype, string tcBooktypecode, Int32 tnSettlement)
        {

            OracleTransaction loOratran = null;
            try
            {
                // GetRandomFileName gives 12 characters (8, a dot, 3), so with ".NSE" the name is
                // 16 characters, within the 100-character filename parameter.
                string lcServerfilename = System.IO.Path.GetRandomFileName() + ".NSE";//NSE file name for the Server
                WebRequestput.Serverfileupload("", tcStkfilename, lcServerfilename, loLdcommon);//To Upload local file to server

                // The upload reports through gcErrormessage, and only a message starting with "OK"
                // lets the insert go ahead. A message shorter than two characters makes Substring
                // throw, which lands in the general catch and returns false.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    // gcErrormessage keeps the upload's own message for the caller.
                    return false;
                }
                else
                {
                    //Call the procedure for the insert process.
                    OracleCommand loOracmd = new OracleCommand();
                    loOracmd.CommandText = "SaveMarkingDetails";
                    loOracmd.CommandType = CommandType.StoredProcedure;
                    loOracmd.Connection = loLdcommon.gcConn;
                    loOracmd.Transaction = loOratran;
                    // ODP.NET binds parameters by position unless BindByName is set, so the order
                    // of these Add calls must match the procedure's argument order.
                    OracleParameter loOraParafirm = new OracleParameter("firmnumber", OracleDbType.Char, 10);
                    loOraParafirm.Value = loLdcommon.gcFirmnumber;
                    loOracmd.Parameters.Add(loOraParafirm);
                    OracleParameter loOraParafyear = new OracleParameter("finyear", OracleDbType.Char, 9);
                    loOraParafyear.Value = loLdcommon.gcFinancialyear;
                    loOracmd.Parameters.Add(loOraParafyear);

                    OracleParameter loOraParaexchangecode = new OracleParameter("exchangecode", OracleDbType.Char, 4);
                    loOraParaexchangecode.Value = tcExchangecode;
                    loOracmd.Parameters.Add(loOraParaexchangecode);

                    OracleParameter loOraParabooktype = new OracleParameter("booktype", OracleDbType.Char, 15);
                    loOraParabooktype.Value = tcBooktype;
                    loOracmd.Parameters.Add(loOraParabooktype);

                    OracleParameter loOraParabooktypecode = new OracleParameter("booktypecode", OracleDbType.Char, 2);
                    loOraParabooktypecode.Value = tcBooktypecode;
                    loOracmd.Parameters.Add(loOraParabooktypecode);

                    OracleParameter loOraParasettlement = new OracleParameter("settlement", OracleDbType.Int32);
                    loOraParasettlement.Value = tnSettlement;
                    loOracmd.Parameters.Add(loOraParasettlement);

                    OracleParameter loOraParafilename = new OracleParameter("filename", OracleDbType.Char, 100);
                    loOraParafilename.Value = lcServerfilename;
                    loOracmd.Parameters.Add(loOraParafilename);

                    // This parameter takes gcOracledmpdir, the configured dump directory value.
                    OracleParameter loOraParadmpname = new OracleParameter("serverdumpfilename", OracleDbType.Char, 100);
                    loOraParadmpname.Value = loLdcommon.gcOracledmpdir;
                    loOracmd.Parameters.Add(loOraParadmpname);
                    loOracmd.ExecuteNonQuery();
                    loOraParafirm.Dispose();
                    loOraParafyear.Dispose();
                    loOraParaexchangecode.Dispose();
                    loOraParabooktype.Dispose();
                    loOraParabooktypecode.Dispose();
                    loOraParasettlement.Dispose();
                    loOraParafilename.Dispose();
                    loOraParadmpname.Dispose();

                    // Replaces the upload's "OK" text so the caller sees "Success".
                    loLdcommon.gcErrormessage = "Success";
                    return true;
                }
                
            }
            catch (OracleException oExp)
            {
                // This text is used only as the last argument of the error log entry.
                string lcErrormess = "OracleException with ErrorCode =" + oExp.ErrorCode.ToString() + " & Inner Message is " + oExp.Message;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log call below reads gcErrormessage after loLdcommon has been passed to
                // Oraclegenericerror.
                oraerror.Oraclegenericerror(oExp.Message, loLdcommon);
                loLdcommon.WriteToErrorLog("Unexpected Error Occured ", oExp.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcErrormess);
                return false;
            }
            catch (Exception ex)
            {
                string strLinenumber = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @":line \d+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @":line \d+").Index > 0)
                    {
                        strLinenumber = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line ", 0) + 6));
                    }
                }
                // The "Cs-Filename" label holds the method name, CopyFiletoServer, not a file
                // name.
                loLdcommon.gcErrormessage = "Technical Problem :" + ex.Message + Environment.NewLine + "Cs-Filename :" + System.Reflection.MethodBase.GetCurrentMethod().Name + "| Line number :" + strLinenumber;
                // A rollback is tried only when a transaction exists and is still tied to a
                // connection.
                if (loOratran != null)
                {
                    if (loOratran.Connection != null)
                    {
                        loOratran.Rollback();
                    }
                }
                // Both catch paths close the shared connection so that a failed call does not
                // leave it open.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loLdcommon.WriteToErrorLog("Unexpected Error Occured ", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                return false;
            }

        }
     }
}
