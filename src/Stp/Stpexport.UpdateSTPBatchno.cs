/*
 * Stamps a batch number on the onlstpp.STPORDERS_GEN rows that match a firm, exchange, book type,
 * vallan, client, scrip and contract, and returns a status string. The update runs in a
 * transaction on the connection held by loLdcommon. Once the try block starts, the finally block
 * disposes that connection and sets it to null on both the success and failure paths, so each call
 * uses up the connection. A small helper truncates doubles toward zero.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Diagnostics;
using BLL;

namespace Stp
{
    public partial class Stpexport : BllDisposable
    {
        /// <summary>
        /// Function to update batch number in stporders_gen
        /// </summary>
        /// <param name="loLdcommon">Ldclasslibrary Object</param>
        /// <param name="tcClientcode">Client Code</param>
        /// <param name="tcExchcode">Exchange</param>
        /// <param name="tcBooktypecode">Book Type</param>
        /// <param name="tnVallan">Vallan</param>
        /// <param name="tcScripcode">Scrip Name</param>
        /// <param name="tnContract">Contract Number</param>
        /// <param name="tbCashsegment">Cashsegment</param>
        /// <param name="tnbatchnumber">Batch Number</param>
        /// <param name="tdTransactionDate">Transactiondate</param>
        public string UpdateSTPBatchno(Ldcommon.ldclasslibrary loLdcommon, string tcClientcode, string tcExchcode, string tcBooktypecode, int tnVallan, string tcScripcode, long tnContract, bool tbCashsegment, int tnbatchnumber, System.DateTime tdTransactionDate)
        {
            var sqlstatmt = string.Empty;
            // The transaction begins outside the try, so an exception here reaches the caller
            // without the error logging, rollback or connection disposal below.
            var trans = loLdcommon.gcConn.BeginTransaction();
            try
            {
                var cmd = loLdcommon.gcConn.CreateCommand();
                cmd.Transaction = trans;
                // Only the firm number comes from loLdcommon. LTRANSIN takes the database server's
                // SYSDATE, not a client-side time.
                sqlstatmt = "UPDATE onlstpp.STPORDERS_GEN SET STP3EXPORTBATCHNO = :batchno, LTRANSIN = SYSDATE ";
                sqlstatmt = sqlstatmt + "WHERE member_mapid = :firmnumber ";
                sqlstatmt = sqlstatmt + "AND exch_code = :exchcode ";
                sqlstatmt = sqlstatmt + "AND Booktype = :booktype ";
                sqlstatmt = sqlstatmt + "AND VALLAN = :vallan ";
                sqlstatmt = sqlstatmt + "AND CLIENTCODE = :clientcode ";
                sqlstatmt = sqlstatmt + "AND SCRIPNAME = :scripname ";
                sqlstatmt = sqlstatmt + "AND CONTRACTNO = :contractno ";

                cmd.CommandText = sqlstatmt;
                cmd.CommandType = CommandType.Text;
                // ODP.NET binds parameters by position by default. This setting makes the names
                // below match the placeholders in any order.
                cmd.BindByName = true;
                // Numeric arguments are bound as their string forms; for example, batch 7 is sent
                // as "7".
                cmd.Parameters.Add(new OracleParameter("batchno", tnbatchnumber.ToString()));
                cmd.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                cmd.Parameters.Add(new OracleParameter("exchcode", tcExchcode));
                cmd.Parameters.Add(new OracleParameter("booktype", tcBooktypecode));
                cmd.Parameters.Add(new OracleParameter("vallan", tnVallan.ToString()));
                cmd.Parameters.Add(new OracleParameter("clientcode", tcClientcode));
                cmd.Parameters.Add(new OracleParameter("scripname", tcScripcode));
                cmd.Parameters.Add(new OracleParameter("contractno", tnContract.ToString()));
                // An ArrayBindCount of 0 means a single execution rather than array binding.
                cmd.ArrayBindCount = 0;
                // The affected-row count is not checked, so when no row matches the method still
                // returns the success text.
                cmd.ExecuteNonQuery();

                trans.Commit();

                trans?.Dispose();
                // Setting trans to null stops the catch block from rolling back a transaction that
                // has already been committed and disposed.
                trans = null;
                cmd?.Dispose();
                cmd = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                sqlstatmt = null;
                return "Updated successfully";
            }
            catch (Exception ex)
            {
                var linenum = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, @":line\s\d"))
                {
                    if (Regex.Match(ex.StackTrace, @":line\s\d").Index > 0)
                    {
                        // The offset of 6 skips the six characters of ":line ".
                        linenum = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(@":line", 0) + 6));
                    }
                }
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "at " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + linenum;
                // The log receives the SQL text built so far, which is empty if the failure came
                // before the statement was assembled.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", string.Empty, sqlstatmt);
                trans?.Rollback();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Null marks failure, and gcErrormessage carries the detail.
                return null;
            }
            finally
            {
                // The caller must assign a new gcConn before any further database call on
                // loLdcommon.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        private double TruncateDecimal(double x, int precision)
        {
            // Splits x into whole and fractional parts and truncates the scaled fraction. For
            // x=3.14159 and precision 2: 3 + Truncate(14.159)/100 = 3.14. For -2.567 and precision
            // 1 the result is -2.5, toward zero.
            return Math.Truncate(x) + Math.Truncate((x - Math.Truncate(x)) * Math.Pow(10, precision)) / Math.Pow(10, precision);
        }
    }
}
