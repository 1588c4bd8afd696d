/*
 * Writes a CSV of client-code change lines from the rows of an XML file and returns those rows as
 * a DataTable. It first checks the process bitness, the open connection, the operation name, the
 * exchange row and two settlement lookups, in that order. Status travels through
 * loLdcommon.gcErrormessage, which the lookups set and which must begin with "OK" before the next
 * step runs. Whatever the outcome, the finally block disposes the caller's data adapter and
 * connection.
 */
using System;

using System.Data;


using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;

using BLL;


namespace contract
{
    public partial class exchangecontract: BllDisposable
    {
        /// <summary>
        /// Returns the XML-loaded table on success and null on every failure, with the reason left
        /// in gcErrormessage; the settlement lookups only prove that matching rows exist, and none
        /// of their data reaches the CSV.
        /// </summary>
        public DataTable Clientcodechangeexport(Int32 tnDatasessionid, string tcExchangecode, string tcBooktypecode, Int32 tnSettlement, 
            Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcFilepath, string tcBooktype,
            string tcExchangeOperation, out string tcClientcodeFiletoimport, string tcOddlotbooktypecode, string tcOddlotBooktype,
            Int32 tnOddlotSettlement, LdAddon.ldclasslibrary loLdAddon, 
            Ldmasters.ldclasslibrary loLdmasters, Int32 tnIgnoreInstitution, Int32 tnFamilyinstmovement, string tcClichnXmlfile)
        {
            // An out parameter must be assigned on every path, and null here tells the caller that
            // no file is ready to import.
            tcClientcodeFiletoimport = null;
            // A 64-bit operating system running this as a 32-bit process is rejected; a 32-bit
            // operating system skips the check entirely.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "In this Exchange,You cannot import due to Excel OLE(Runtime) 32 Bit is not permitted in 64 bit Operating system with 32 bit Application.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
            }

            // An open connection is a precondition because the lookups below run on it.
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection failed.";
                return null;
            }

            // Declared outside the try so the catch block can close a file that was only partly
            // written.
            System.IO.StreamWriter loFilewriter = null;
            // Passed to WriteToErrorLog in the catch block; no step below gives it another value
            // before that.
            string lcLogSystem = string.Empty;
            try
            {

                // The comparison is trimmed but case-sensitive, so " EXPORT " passes and "export"
                // is rejected.
                if (!(tcExchangeOperation.Trim() == "EXPORT" || tcExchangeOperation.Trim() == "MOVEMENT"))
                {
                    loLdcommon.gcErrormessage = "Please specify the exchange operation between export/movement";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // Get the exchange details.
                DataTable ldbExchange = loLdAddon.getExchangeparameter(1, 1, "", "", "Parametervalue", "EXCHANGE", tcExchangecode, "", loLdcommon);
                // Substring(0, 2) assumes the lookup left a message of at least two characters;
                // anything not starting with "OK" ends the call and keeps the lookup's own
                // message.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ldbExchange != null)
                    {
                        ldbExchange.Dispose();
                        ldbExchange = null;
                    }
                    return null;
                }
                else
                {
                    // A successful lookup that returns no rows still counts as a failure, and the
                    // message names the exchange code.
                    if (ldbExchange.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = "Failed to get exchange details for " + tcExchangecode;
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (ldbExchange != null)
                        {
                            ldbExchange.Dispose();
                            ldbExchange = null;
                        }
                        return null;
                    }
                }


                DataTable ldbSettlementtemp = new DataTable();
                // The value 5 and DateTime.Now are passed as they stand, so this lookup uses the
                // current time, not tdTransactiondate.
                Int32 lnIgnoreinst = 5;
                ldbSettlementtemp = loLdAddon.getSettlementmaster(tnDatasessionid, lnIgnoreinst, tcExchangecode, tcBooktypecode, tnSettlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ldbExchange != null)
                    {
                        ldbExchange.Dispose();
                        ldbExchange = null;
                    }

                    if (ldbSettlementtemp != null)
                    {
                        ldbSettlementtemp.Dispose();
                        ldbSettlementtemp = null;
                    }
                    return null;
                }
                else
                {
                    // The failure message uses the readable booktype name and the trimmed
                    // settlement number, e.g. settlement 12 appears as "for trade no 12.".
                    if (ldbSettlementtemp.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = "Failed to get settlement details for " + tcExchangecode.Trim() + " and booktype " +
                                                    tcBooktype.Trim() + " for trade no " + Convert.ToString(tnSettlement).Trim() + ".";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (ldbExchange != null)
                        {
                            ldbExchange.Dispose();
                            ldbExchange = null;
                        }

                        if (ldbSettlementtemp != null)
                        {
                            ldbSettlementtemp.Dispose();
                            ldbSettlementtemp = null;
                        }
                        return null;
                    }
                }

                // The table is emptied before the variable is pointed at the odd-lot lookup
                // result, so only the second result is disposed later.
                ldbSettlementtemp?.Clear();
                // Get trade settlement
                lnIgnoreinst = 5;
                // The odd-lot booktype and settlement number go through the same status and
                // row-count checks as the main settlement.
                ldbSettlementtemp = loLdAddon.getSettlementmaster(tnDatasessionid, lnIgnoreinst, tcExchangecode,
                                                tcOddlotbooktypecode, tnOddlotSettlement, DateTime.Now, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK")
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    if (ldbExchange != null)
                    {
                        ldbExchange.Dispose();
                        ldbExchange = null;
                    }
                    if (ldbSettlementtemp != null)
                    {
                        ldbSettlementtemp.Dispose();
                        ldbSettlementtemp = null;
                    }
                    return null;
                }
                else
                {
                    if (ldbSettlementtemp.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = "Failed to get settlement details for " + tcExchangecode.Trim() + " and booktype " +
                                                    tcOddlotBooktype.Trim() + " for trade no " + Convert.ToString(tnOddlotSettlement).Trim() + ".";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        if (ldbExchange != null)
                        {
                            ldbExchange.Dispose();
                            ldbExchange = null;
                        }

                        if (ldbSettlementtemp != null)
                        {
                            ldbSettlementtemp.Dispose();
                            ldbSettlementtemp = null;
                        }
                        return null;
                    }
                }

                

                string lcTempdirectory = string.Empty;

                // A blank or whitespace-only path falls back to the system temp directory.
                if (tcFilepath.Trim() == "") {
                    lcTempdirectory = System.IO.Path.GetTempPath();
                } else {
                    lcTempdirectory = tcFilepath.Trim();
                }


                if (!Directory.Exists(lcTempdirectory))
                {
                    // If the directory cannot be created, the method returns null and leaves
                    // gcErrormessage as it is.
                    if (!loLdcommon.Createdirectory(lcTempdirectory))
                    {
                        return null;
                    }
                }


                #region "Save has CSV file"
                DataTable xmldata_dt = new DataTable();
                // Column names such as Clientcode, Suffixcode and Branch must exist in the loaded
                // table, otherwise the row loop throws and control goes to the catch block.
                xmldata_dt.ReadXml(tcClichnXmlfile);


                // The name is built from the exchange code in the looked-up row, not from
                // tcExchangecode; exchange "KL" gives
                // "clichnclientcode_KL_<yyyyMMdd>_from_SOS.csv" under the chosen directory.
                string lcCSVFile = lcTempdirectory + "\\clichnclientcode_" + Convert.ToString(ldbExchange.Rows[0]["Exchangecode"]).Trim() + "_" +
                                            tdTransactiondate.ToString("yyyyMMdd") + "_from_SOS.csv";

                // StreamWriter overwrites any earlier file of the same name for that exchange and
                // date.
                loFilewriter = new StreamWriter(lcCSVFile);
                // Only EXPORT writes a header line, and its last field is the row count padded to
                // six digits, so 42 rows give "000042"; MOVEMENT files start straight with data
                // lines.
                if (tcExchangeOperation.Trim() == "EXPORT") {
                    loFilewriter.WriteLine("EXPORT," + Convert.ToString(ldbExchange.Rows[0]["Exchangecode"]).Trim() +
                                            "," + tdTransactiondate.ToString("yyyyMMdd") + ",SOStoCLICHN,I," +
                                            xmldata_dt.Rows.Count.ToString().Trim().PadLeft(6, '0') + "");
                }

                for (int i = 0; i <= xmldata_dt.Rows.Count - 1; i++)
                {
                    if (tcExchangeOperation.Trim() == "EXPORT")
                    {

                        // The "D" marker is joined to the client code with no comma, so client
                        // C001 gives a line starting "DC001,".
                        loFilewriter.WriteLine("D" + Convert.ToString(xmldata_dt.Rows[i]["Clientcode"]).Trim() + "," +
                                                    Convert.ToString(xmldata_dt.Rows[i]["Lastname"]).Trim() + "," +
                                                    Convert.ToString(xmldata_dt.Rows[i]["Suffixcode"]).Trim() + "," +
                                                    Convert.ToString(xmldata_dt.Rows[i]["Branch"]).Trim());




                    }
                    else
                    {

                        // MOVEMENT lines carry eleven fields; Nationality and Joinedexchange
                        // become "Y" only for the exact text "1", so "0", blank or null give "N".
                        loFilewriter.WriteLine(Convert.ToString(xmldata_dt.Rows[i]["Clientcode"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Suffixcode"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Suffixcode"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Branch"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Firstname"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Branch"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Address2"]).Trim() + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Icnumber"]).Trim() + "," +
                                                 (Convert.ToString(xmldata_dt.Rows[i]["Nationality"]).Trim() == "1" ? "Y" : "N") + "," +
                                                 Convert.ToString(xmldata_dt.Rows[i]["Clientcode"]).Trim() + "," +
                                                 (Convert.ToString(xmldata_dt.Rows[i]["Joinedexchange"]).Trim() == "1" ? "Y" : "N"));
                    }
                }

                // Closing flushes the buffered lines to disk before the path is given to the
                // caller.
                if (loFilewriter != null) {loFilewriter.Close(); };
                loFilewriter?.Dispose();

                #endregion
                #region "Save CLICHN File Layout"
                // The out path is set only after the file is fully written and closed.
                tcClientcodeFiletoimport = lcCSVFile;

                #endregion

                // The connection is closed here on success, and the finally block then disposes
                // it.
                if ((loLdcommon.gcConn != null) && (loLdcommon.gcConn.State == ConnectionState.Open)) {loLdcommon.gcConn.Close();};

                lcLogSystem = null;
                ldbExchange?.Dispose();
                ldbExchange = null; 

                ldbSettlementtemp?.Dispose();
                ldbSettlementtemp = null;

                // The success status keeps the "OK" prefix callers test for, e.g. 42 rows give
                // "OK.Total Number of Lines Generated : 42"; the returned table is not disposed
                // and belongs to the caller.
                loLdcommon.gcErrormessage = "OK" + ".Total Number of Lines Generated : " + xmldata_dt.Rows.Count;
                return xmldata_dt;
            }
            catch (Exception loErr)
            {
                // 09 Apr 2015: To get line number from stack trace
                //
                Int32 lnlinenumber;
                lnlinenumber = 0;
                // The pattern takes the digits after ":line " at the very end of the stack trace,
                // which is the outermost frame shown; without line information the number stays 0.
                if (Regex.IsMatch(loErr.StackTrace, @"(?<=:line )(\d+)$"))
                {
                    if (Regex.Match(loErr.StackTrace, @"(?<=:line )(\d+)$").Index > 0)
                    {
                        lnlinenumber = Convert.ToInt32(Regex.Match(loErr.StackTrace, @"(?<=:line )(\d+)$").Value);
                    }
                }

                // The message names this method through reflection and includes the parsed line
                // number, which gives 0 when no match was found.
                loLdcommon.gcErrormessage = "Error Description : " + loErr.Message + Environment.NewLine + "Error Source: " + MethodBase.GetCurrentMethod().Name +
                    ". Line Numner:" + lnlinenumber.ToString();
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loErr.StackTrace, loLdcommon.gcErrormessage , loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcLogSystem);


                // Closing the writer releases the file handle; any lines already written stay in
                // the partial file on disk.
                if (loFilewriter != null)
                {
                    loFilewriter.Close();
                }
                loFilewriter?.Dispose();

                
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Cleared again because the failure may come after the path was set.
                tcClientcodeFiletoimport = null;
                return null;
            }
            finally
            {
                // This runs on every return, including the early ones. If gcConn is already null,
                // it throws a NullReferenceException that replaces the null return value.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                // After this the caller's loLdcommon holds no connection, so a new open connection
                // must be assigned before this method or the lookups can be called again.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
