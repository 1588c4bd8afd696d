/*
 * Writes unsent obligation records to pipe-delimited text files, one file per requested exchange
 * entry, and passes each file to CopyFiletoServer. The rows it exported are then stamped with a
 * generated TranscustdId in three tables, inside one Oracle transaction per file. The
 * comma-separated parameters are split into arrays that are read by the same index, so the i-th
 * exchange code, book type, vallan and reference number belong together. For each entry the method
 * queries the shared connection held in loLdcommon, writes one line per row plus an EODEND
 * trailer, runs the updates, and commits only after the copy succeeds. Failures are reported as a
 * false result plus text in loLdcommon.gcErrormessage. Every path ends by disposing loLdcommon's
 * adapter and connection and setting gcConn to null, so the caller needs a fresh connection before
 * the next call.
 */
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using System.Reflection;

namespace Custmarkunmark
{
    public partial class Custodiantomarkorunmark : BLL.BllDisposable
    {
        /// <summary>
        /// Returns true when every selected entry was written, copied and committed, and false on
        /// any early check, copy failure or exception. On success gcErrormessage is set to
        /// "EODEND". Entries committed before a later failure stay committed, because each file has
        /// its own transaction.
        /// </summary>
        public bool Bsecustmarkup(Ldcommon.ldclasslibrary loLdcommon, 
             string tcExchangecode, 
             string tcBooktypecode, 
              string tnVallan, 
             string tcTransactionfilter,
             string tcOperation,
            DateTime  tdTransactiondate,
            string tcFilepath,
            string tcBooktype,
            string tcMainoperation
            )
        {
            // Kept outside the try block so that the catch can pass the last query text to the
            // error log.
            string lcSql = string.Empty;

            // Declared before the try so that the catch block can close a half-written file and
            // roll back an open transaction.
            StreamWriter loStreamwriter = null;
            OracleTransaction loTransaction = null;

            try
            {
                // Check connection state; if not open, assign error message to gcErrormessage field.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    // The connection is not closed here, but the finally block still disposes it
                    // and nulls gcConn, as it does for every early return.
                    loLdcommon.gcErrormessage = "Error: Database not connected";
                    return false;
                }

                // The method refuses to run as a 32-bit process on a 64-bit operating system.
                if (Environment.Is64BitOperatingSystem && !(Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = "Disallowed 64-bit access";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                // The transaction filter supplies the cpd_ref_no value for each exchange entry, so
                // an empty filter leaves nothing to match.
                if (string.IsNullOrEmpty(tcTransactionfilter))
                {
                    loLdcommon.gcErrormessage = "Transaction code is required.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return false;
                }

                DataTable loDatatable = new DataTable();

                lcSql = "SELECT Customfieldslist from client_master where firmnumber = :firmnumber";
                lcSql += " union ";
                lcSql += "SELECT Customfieldslist from branch_master where firmnumber = :firmnumber ";
                lcSql = lcSql + " and branchcode= :branchcode";
                OracleCommand loSelectcommand = new OracleCommand(lcSql, loLdcommon.gcConn);
                loSelectcommand.BindByName = true;
                loSelectcommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loSelectcommand.Parameters.Add("branchcode", loLdcommon.gcBranchcode);
                loLdcommon.moDataadapter = new OracleDataAdapter(loSelectcommand);
                loLdcommon.moDataadapter.Fill(loDatatable);

                // These arrays are read in step with one shared index i. For example, exchange
                // "A,B" with filter "101,202" pairs A with reference 101 and B with reference 202.
                // A shorter list throws IndexOutOfRange when its index is read.
                string[] tcStockexchangecode = tcExchangecode.Split(',');
                string[] tcClientsettlementtypecode = tcBooktypecode.Split(',');
                // Both arrays are split from tcBooktypecode, so at any index they hold the same
                // text.
                string[] tcBooktypecodemat = tcBooktypecode.Split(',');
                string[] tnVallanmat = tnVallan.Split(',');
                string[] tcOperationmat = tcTransactionfilter.Split(',');


                DataTable loObligations =new  DataTable();
                if (tcStockexchangecode.Length > 0)
                {
                    for (int i = 0; i < tcStockexchangecode.Count() - 1; i++)
                    {
                        // A blank slot, such as the middle one in "A,,B", is skipped without any
                        // query or file.
                        if (tcStockexchangecode[i] == "") continue;

                        // The export runs only when the custom-fields setting read above equals 1.
                        // Any other value skips every entry, and the method still returns true.
                        if (Convert.ToInt16(loDatatable.Rows[0]["Customfieldslist"]) == 1)
                        {
                            // The entry goes ahead only when tcMainoperation is "C" and
                            // tcOperation is "C" or "U". Trace with tcOperation "U" and main "C":
                            // the first test is true, the inner test is false, so there is no
                            // continue. With tcOperation "D" the inner test is true and the entry
                            // is skipped.
                            if (!(tcOperation.Trim() == "C" && tcMainoperation.Trim() == "C"))
                            {
                                if (!(tcOperation.Trim() == "U" && tcMainoperation.Trim() == "C")) continue;
                            }

                            // The from and to dates are the same, so the BETWEEN in the query
                            // covers the single transaction day.
                            DateTime tdFromdate = tdTransactiondate;
                            DateTime tdTodate = tdTransactiondate;
                            
                            string tcIsin = "NA";

                            // DataAdapter.Fill appends to the rows already in a table, so the
                            // table is cleared to keep one entry's rows out of the next entry's
                            // file.
                            loObligations?.Clear();


                            // Execute a SQL query using the OracleDataAdapter.

                            lcSql = " SELECT d.custom1flag as payertypecode1,";
                            lcSql += " d.custom2flag  as payertypecode2,";
                            lcSql += " d.custom3flag as payertypecode3,";
                            lcSql += " e.custom1flag as payeetypecode1,";
                            lcSql += " e.custom2flag as payeetypecode2,";
                            lcSql += " e.custom3flag as payeetypecode3,";
                            lcSql += " f.custom1flag as taxtypecode1,";
                            lcSql += " f.custom2flag as  taxtypecode2,";
                            lcSql += " f.custom3flag as   taxtypecode3,";
                            lcSql += " g.custom1flag as income_categorycode1,";
                            lcSql += " g.custom2flag as income_categorycode2,";
                            lcSql += " g.custom3flag as income_categorycode3,";
                            lcSql += " l.Custom1flag  as incomecode1,";
                            lcSql += " l.Custom2flag as incomecode2,";
                            lcSql += " l.Custom3flag  as incomecode3,";
                            lcSql += " m.Custom1flag as sacindustrycode1,";
                            lcSql += " m.Custom2flag as  sacindustrycode2,";
                            lcSql += " m.Custom3flag as  sacindustrycode3,";
                            lcSql += " k.Custom1flag as payment_categorycode1,";
                            lcSql += " k.Custom2flag as  payment_categorycode2,";
                            lcSql += " k.Custom3flag as payment_categorycode3";

                            lcSql += ",  b.tds_percentage as ratepct";
                            lcSql += ", a.tdsable_amount as base_amount";
                            lcSql += ", a.accrued_tdsable_amount as pendingbase";
                            lcSql += ", a.other_docrefno as referenceno";
                            lcSql += ", 'B' as payindicator";

                            lcSql += ", to_char(a.Custom1date,'dd/mm/yyyy') as custom1date";
                            lcSql += ", to_char(a.Custom2date,'dd/mm/yyyy') as custom2date";
                            lcSql += ", to_char(a.Custom3date,'dd/mm/yyyy') as custom3date";

                            lcSql += ", a.Custom1Numeric ";
                            lcSql += ", a.Custom2Numeric ";
                            lcSql += ", a.Custom3Numeric ";

                            lcSql += ", b.cpd_ref_no ";
                            lcSql += ", b.outturnline_amount, b.expense_ratepct, b.outturnline_quantity, b.qty, b.outturnline_price_beforeexpense, a.payertypecode ";
                            lcSql += " FROM Obligation_parameter a inner join Obligation_details  b  on (a.Firmnumber=b.Firmnumber and a.Stockexchangecode=b.Stockexchangecode and a.Sysdocid=b.Sysdocid and a.Exchsegmentcode=b.Exchsegmentcode and a.Termnumber=b.Termnumber and a.Obl_Settno=b.Obl_Settno and a.Slipno =b.Slipno) ";
                            lcSql += " left outer join";
                            lcSql += " (Select distinct firmnumber,custcode,taxcode,Custom1flag,Custom2flag,Custom3flag from tds_custtax_map ";
                            lcSql += " where firmnumber = :firmnumber";
                            lcSql += " ) d";
                            lcSql += " on (d.custcode=a.cpd_custcode  and d.firmnumber=a.Firmnumber and d.taxcode=a.Tds_taxcode)";
                            lcSql += " left outer join tds_payindtype e on (e.firmnumber=a.Firmnumber and e.paytypecode=a.Tds_paytypecode) ";
                            lcSql += " left outer join tds_taxtype f  on (f.Firmnumber=a.Firmnumber and f.taxtypecode=a.Tds_taxcode) ";
                            lcSql += " left outer join  tds_incomecategory g  on (g.Firmnumber=a.Firmnumber and g.incomecategorycode=a.tcs_incomecatg) ";
                            lcSql += " left outer join tds_paymentcategory k on (k.Firmnumber=a.Firmnumber and k.paymentcatgcode=a.tds_paymentcatg)";
                            lcSql += " left outer join tds_incomecode l on (l.Firmnumber=a.Firmnumber and l.incomecatgcode=a.Tcs_incomecatg and l.incomecode=a.tds_incomecode) ";
                            lcSql += " left outer join tds_sacindustry m on (m.firmnumber=a.firmnumber and m.sacindustrycode=a.tds_categorycode)";

                            lcSql += " WHERE a.firmnumber = :firmnumber";
                            lcSql += " AND a.stockexchangecode = :stockexchangecode";
                            lcSql += " and a.clientsettypecode = :clientsettypecode";
                            // The date tested is the first non-null of tds_guardian_date, Obldate,
                            // Transactiondate_time and Sysdate_time, each truncated to a whole
                            // day. The bound values are "yyyy-MM-dd" strings, which match the
                            // to_date mask.
                            lcSql += " AND Nvl(trunc(a.tds_guardian_date),nvl(trunc(a.Obldate),trunc(nvl(a.Transactiondate_time,a.Sysdate_time))))  between to_date(:fromdate,'yyyy-mm-dd') and to_date(:todate,'yyyy-mm-dd') ";
                            lcSql += " and a.Cpd_mainbusinessocode = :mainoperation ";
                            // The query selects only rows whose mail has not been sent. It also
                            // matches the detail reference to this entry's filter value.
                            lcSql += " and a.mailsentflag='N' and b.cpd_ref_no = :cpd_ref_no";
                            // This keeps only rows with a remaining base above zero. For example,
                            // 1000 tdsable with 400 accrued leaves 600 and is kept, while 500 with
                            // 500 accrued is dropped.
                            lcSql += " and (nvl(a.tdsable_amount,0) - nvl(a.accrued_tdsable_amount,0) > 0)";

                            OracleCommand loObligationcommand = new OracleCommand(lcSql, loLdcommon.gcConn);
                            loObligationcommand.BindByName = true;
                            loObligationcommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                            loObligationcommand.Parameters.Add("stockexchangecode", tcStockexchangecode[i]);
                            loObligationcommand.Parameters.Add("clientsettypecode", tcClientsettlementtypecode[i]);
                            loObligationcommand.Parameters.Add("fromdate", tdFromdate.ToString("yyyy-MM-dd"));
                            loObligationcommand.Parameters.Add("todate", tdTodate.ToString("yyyy-MM-dd"));
                            loObligationcommand.Parameters.Add("mainoperation", tcMainoperation);
                            loObligationcommand.Parameters.Add("cpd_ref_no", tcOperationmat[i]);

                            loLdcommon.moDataadapter = new OracleDataAdapter(loObligationcommand);
                            loLdcommon.moDataadapter.Fill(loObligations);

                            if (loObligations.Rows.Count > 0)
                            {
                                // Setting the directory for file path and creating the directory if not exist.
                                string lcFilepath = string.Empty;
                                // When tcFilepath is blank, the file is written to the system temp
                                // folder instead.
                                loLdcommon.Createdirectory(tcFilepath);
                                if (tcFilepath.Trim() == "")
                                {
                                    lcFilepath = System.IO.Path.GetTempPath();
                                }
                                else
                                {
                                    lcFilepath = tcFilepath.Trim();
                                }

                                // Creating and validating the new file path.
                                string tcFilename = string.Empty;
                                // The random name makes a collision unlikely. Any existing file
                                // with that name is deleted first, and a failed delete only sets a
                                // warning before writing goes on.
                                tcFilename = lcFilepath + @"\" + System.IO.Path.GetRandomFileName() + ".txt";
                                try
                                {
                                    if (System.IO.File.Exists(tcFilename))
                                    {
                                        System.IO.File.Delete(tcFilename);
                                    }
                                }
                                catch (Exception)
                                {
                                    loLdcommon.gcWarningmessage = "Delete file Failed, Specified '" + tcFilename + "'" + "";
                                }

                                loLdcommon.getStockexchangecode(tcMainoperation);
                                string lcSettlementperiod = "20032";
                                
                            
                                loStreamwriter = new StreamWriter(tcFilename);

                                // Begin a transaction.
                                OracleCommand loOraclecommand = loLdcommon.gcConn.CreateCommand();
                                loOraclecommand.CommandType = CommandType.Text;
                                loOraclecommand.BindByName = true;
                                // One transaction covers the three updates for every row in this
                                // file. It is committed or rolled back only after the copy step
                                // below.
                                loTransaction = loLdcommon.gcConn.BeginTransaction();
                                loOraclecommand.Transaction = loTransaction;

                                // Writing records to the stream writer and updating the database.
                                for (int lnCount = 0; lnCount <= loObligations.Rows.Count - 1; lnCount++)
                                {
                                    string lcUniqueid = "C";
                                    string lcOtheroprn_mvin = "F";
                                    double lnExcesstdsableamt = 0;
                                    string lcBenisin = string.Empty;
                                    // The rate is written with its sign flipped, so a ratepct of
                                    // 10 appears in the line as -10.
                                    double lnAmtsign = Convert.ToDouble(loObligations.Rows[lnCount]["ratepct"]) * -1;
                                    string lcWhowillpaydividend = string.Empty;
                                    short lcIsnewissue = 0;
                                    short lcDividendAmt = 0;
                                    short lcIntersetAmt = 0;
                                    string lcSchemecode = string.Empty;

                                    loStreamwriter.WriteLine(tcClientsettlementtypecode[i] + "|" +
                               tcStockexchangecode[i].Trim() + "|" +
                               tcBooktypecodemat[i].Trim() + "|" +
                              tnVallanmat[i].ToString().Trim() + "|" +
                              Convert.ToString(loObligations.Rows[lnCount]["referenceno"]).Trim() + "|" +
                              lcSettlementperiod.Trim() + "|" +
                                                        (Convert.ToDouble(loObligations.Rows[lnCount]["outturnline_amount"]) > 0 ? "M" : "U") + "|" +
                               Convert.ToString(loObligations.Rows[lnCount]["referenceno"]) + "|" +
                               Convert.ToString(loObligations.Rows[lnCount]["custom1date"]) + "|" +
                               Convert.ToString(loObligations.Rows[lnCount]["custom2date"]) + "|" +
                               Convert.ToString(loObligations.Rows[lnCount]["custom3date"]) + "|" +
                                                        (Convert.ToDouble(loObligations.Rows[lnCount]["expense_ratepct"]) > 0 ? "M" : "F") + "|" +
                               Convert.ToString(loObligations.Rows[lnCount]["outturnline_quantity"]).Trim() + "|" +
                               lcUniqueid + "|" +
                              tcIsin.Trim() + "|" +
                              lcOtheroprn_mvin + "|" +
                              Convert.ToString(Convert.ToDouble(loObligations.Rows[lnCount]["qty"])) + "|" +

                              Convert.ToString(Convert.ToDouble(Convert.ToString(loObligations.Rows[lnCount]["outturnline_price_beforeexpense"]))) + "|" +
                              Convert.ToString(Convert.ToDouble(Convert.ToString(loObligations.Rows[lnCount]["outturnline_price_beforeexpense"]))) + "|" +
                              tcOperationmat[i] + "|" +
                              Convert.ToString(loObligations.Rows[lnCount]["payertypecode"]) + "|" +
                              tdTransactiondate.ToString("yyyy-MM-dd") + "|" +
                              lnExcesstdsableamt.ToString() + "|" +
                              lcBenisin.Trim() + "|" +
                              lnAmtsign.ToString() + "|" +
                              lcBenisin.Trim() + "|" +
                              Convert.ToString(Convert.ToDouble(loObligations.Rows[lnCount]["Custom1numeric"])) + "|" +
                              tcClientsettlementtypecode[i].Trim() + "|" +
                              lcIsnewissue + "|" +
                              lcSchemecode + "|" +
                              lcIntersetAmt + "|" +
                              tdTransactiondate.ToString("yyyy-MM-dd") + "|" +
                              lcDividendAmt + "|" +
                              lcWhowillpaydividend + "|" +
                              tdTransactiondate.ToString("yyyy-MM-dd") + "|" +
                              Convert.ToString(Convert.ToDouble(loObligations.Rows[lnCount]["base_amount"])) + "|" +
                              Convert.ToString(Convert.ToDouble(loObligations.Rows[lnCount]["pendingbase"]))

                              );



                                    // The update is limited to rows entered by TRADER that have
                                    // not been mailed. It skips rows whose TranscustdId ends in
                                    // "DELT", and coalesce turns a null id into 'XXXX' so that
                                    // unstamped rows still pass that test.
                                    loOraclecommand.CommandText = "UPDATE obligation_parameter SET TranscustdId = :TranscustdId, ";
                                    loOraclecommand.CommandText += "TranscustdDate = sysdate,";
                                    loOraclecommand.CommandText += "updatedate = to_char(sysdate,'yyyy-mm-dd-hh24:mi:ss') ";
                                    loOraclecommand.CommandText += "WHERE firmnumber = :firmnumber AND Enterby = 'TRADER' ";
                                    loOraclecommand.CommandText += "AND cpd_ref_no = :cpd_ref_no AND coalesce(mailsentflag,'N') = 'N' ";
                                    loOraclecommand.CommandText += "AND substr(coalesce(TranscustdId,'XXXX'),-4) <> 'DELT' and cpd_ref_no is not null";


                                    // The same command object is reused for all three updates, so
                                    // its parameters are cleared before each new statement is
                                    // bound.
                                    loOraclecommand.Parameters?.Clear();
                                    // GetRandomFileName is called again for each table, so
                                    // obligation_parameter, tds_details and budget_details each
                                    // get a different OMD-prefixed id for the same row.
                                    loOraclecommand.Parameters.Add("TranscustdId", "OMD" + System.IO.Path.GetRandomFileName().Trim());
                                    loOraclecommand.Parameters.Add("cpd_ref_no", Convert.ToDouble(loObligations.Rows[lnCount]["cpd_ref_no"]));
                                    loOraclecommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                                    

                                    // Execute a non-query SQL statement.
                                    loOraclecommand.ExecuteNonQuery();

                                    // This applies the same stamp and the same DELT exclusion to
                                    // the detail table. There is no Enterby or mailsent filter
                                    // here.
                                    loOraclecommand.CommandText = "UPDATE tds_details SET TranscustdId = :TranscustdId ";
                                    loOraclecommand.CommandText += "WHERE firmnumber = :firmnumber ";
                                    loOraclecommand.CommandText += "AND cpd_ref_no = :cpd_ref_no ";
                                    loOraclecommand.CommandText += "AND substr(coalesce(TranscustdId,'XXXX'),-4) <> 'DELT' and cpd_ref_no is not null";

                                    loOraclecommand.Parameters?.Clear();
                                    loOraclecommand.Parameters.Add("TranscustdId", "OMD" + System.IO.Path.GetRandomFileName().Trim());
                                    loOraclecommand.Parameters.Add("cpd_ref_no", Convert.ToDouble(loObligations.Rows[lnCount]["cpd_ref_no"]));
                                    loOraclecommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                                    loOraclecommand.ExecuteNonQuery();

                                    // This stamps budget_details for the same reference number. It
                                    // is the last of the three updates run for each row.
                                    loOraclecommand.CommandText = "UPDATE budget_details SET TranscustdId = :TranscustdId ";
                                    loOraclecommand.CommandText += "WHERE firmnumber = :firmnumber ";
                                    loOraclecommand.CommandText += "AND cpd_ref_no = :cpd_ref_no ";
                                    loOraclecommand.CommandText += "AND substr(coalesce(TranscustdId,'XXXX'),-4) <> 'DELT' and cpd_ref_no is not null";

                                    loOraclecommand.Parameters?.Clear();
                                    loOraclecommand.Parameters.Add("TranscustdId", "OMD" + System.IO.Path.GetRandomFileName().Trim());
                                    loOraclecommand.Parameters.Add("cpd_ref_no", Convert.ToDouble(loObligations.Rows[lnCount]["cpd_ref_no"]));
                                    loOraclecommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                                    loOraclecommand.ExecuteNonQuery();
                                }

                                if (loStreamwriter != null)
                                {
                                    // The trailer goes after the last row, and Close flushes the
                                    // file to disk before it is handed to the copy step.
                                    loStreamwriter.WriteLine("EODEND");
                                    loStreamwriter.Close();
                                }

                                // The copy happens before the commit. If it fails, this entry's
                                // updates are rolled back and the method returns false without
                                // touching later entries.
                                if (!CopyFiletoServer(tcFilename,
                                                        loLdcommon,
                                                     tcStockexchangecode[i],
                                                      tcBooktypecodemat[i],
                                                    tcClientsettlementtypecode[i],
                                                      Convert.ToInt32(tnVallanmat[i]) ))
                                {
                                    // The rollback runs only while the transaction is still bound
                                    // to a connection, which guards against one that has already
                                    // been completed.
                                    if (loTransaction != null) if (loTransaction.Connection != null) loTransaction.Rollback();
                                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                                    return false;
                                }
                                // The commit runs only after the copy succeeds, so stamped ids in
                                // the database always have a delivered file behind them.
                                loTransaction.Commit();

                                // The command is disposed for each entry. The next entry with rows
                                // creates its own command and transaction.
                                loOraclecommand?.Parameters.Clear();
                                loOraclecommand?.Dispose();
                                loOraclecommand = null;
                            }

                        }
                    }
                }

                // On success the caller finds "EODEND" in gcErrormessage, the same text as the
                // trailer line.
                loLdcommon.gcErrormessage = "EODEND";
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                lcSql = null;
                loObligations?.Dispose();
                loObligations = null;
                loDatatable?.Dispose();
                loDatatable = null;
                // Only the last transaction is still referenced here, and it has already been
                // committed, so disposing it releases resources only.
                loTransaction?.Dispose();
                loTransaction = null;

                loStreamwriter?.Dispose();
                loStreamwriter = null;
                

                return true;
            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, @":line"))
                {
                    if (Regex.Match(ex.StackTrace, @":line").Index > 0)
                    {
                        lcLineno = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(@":line", 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = "Error: Error During Processing. " + ex.Message + System.Environment.NewLine +
                                            "Failed on " + System.Reflection.MethodBase.GetCurrentMethod().Name + "|Line=" + lcLineno;
                // The lcSql passed here is the last query built in that variable, which is the
                // obligation select once the loop has started. The UPDATE text lives only on the
                // command object, so it is not logged.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", lcSql);
                if(loTransaction!=null) if(loTransaction.Connection != null) loTransaction.Rollback();
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // This closes a writer that may hold a partly written file, so the file handle is
                // released even though the file is not copied.
                if (loStreamwriter!=null) loStreamwriter.Close();

                return false;
            }
            finally
            {
                // This block runs after every return, including the early checks, so gcConn is
                // always left null. Any later call on loLdcommon needs a newly assigned
                // connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
