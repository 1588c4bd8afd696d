/*
 * Exports the deals of one transaction date to tab-separated text files and returns the deal rows.
 * Dvpdeals first checks the process mode, the open connection and the operation code, then
 * confirms that an exchange file format and both T+1 settlement masters exist. It then builds an
 * optional branch filter and runs one query whose two unioned parts select T+1 and odd-lot deals
 * and F&O deals. Rows are written to one file per run of equal RECORD_TYPE, the totals are
 * recorded twice through setUserImportFilesstat, and the list of file names goes back through an
 * out table. Status and errors travel in loLdcommon.gcErrormessage, and the connection and adapter
 * held in loLdcommon are disposed when the try block ends.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Text.RegularExpressions;
namespace Bse6a7a_Otr_cpdeals {
    public partial class Exchangeexport : BLL.BllDisposable {


        /// <summary>
        /// Returns the filled deals table, or null on any failure with the reason in
        /// loLdcommon.gcErrormessage. On success tblFileexport holds the file names: those already
        /// in exchangerecordposting, then one row for each file written here. The caller owns both
        /// returned tables. Unless the method stops at one of the two checks before the try block,
        /// loLdcommon.gcConn is disposed and set to null when it ends, so a new connection must be
        /// set before loLdcommon is used again.
        /// </summary>
        public DataTable Dvpdeals(int tnDatasessionid, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcExchangeOperation, string tcExchangecode, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, string tcFilepath, out DataTable tblFileexport, string tcT1booktypecode, int tnT1Settlement, string tcOddlotT1booktypecode, int tnT1OddlotSettlement, string tcFoExchangecode, string tcFobooktypecode, int tnFosettlement) {
            // An out parameter must be assigned before any return, including the early ones below.
            tblFileexport = null;

            // On a 64-bit OS, a process that is not running as 64-bit stops here and never reaches
            // the try block, so the finally below does not run for it.
            if (Environment.Is64BitOperatingSystem) {
                if (!Environment.Is64BitProcess) {
                    loLdcommon.gcErrormessage = "This Program will run only as 32bit Mode";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }
            }

            // The connection must already be open on entry. This exit happens before the try
            // block, so the connection is left as it was and is not disposed.
            if (loLdcommon.gcConn.State != ConnectionState.Open) {
                loLdcommon.gcErrormessage = "Problem in connecting with database";
                return null;
            }

            StreamWriter loStreamwriter = null;
            string lcQuery = string.Empty;

            try {


                //if parameter is not good, than exit from the process

                if (tcExchangeOperation.Trim() != "i") {
                    // The code is trimmed and compared case-sensitively, so " e " is accepted and
                    // "E" is rejected. A null value throws inside the try block and is reported by
                    // the catch.
                    if (tcExchangeOperation.Trim() != "e") {
                        loLdcommon.gcErrormessage = "Exchange operation not correct, must be i or e";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }


                // get the file format

                int lnQueryoption = 5;

                // Only the error status and the row count of this lookup are checked, to make sure
                // a file format exists for the exchange code. Its columns are not read in this
                // method.
                DataTable tblexchparameter = loLdAddon.getExchangeparameter(1, 1, "", "", "n", "n", tcExchangecode, "", loLdcommon);

                // Callees report success by leaving a message that starts with "OK". A message
                // shorter than two characters makes Substring throw, and the catch handles that.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK") {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    // tblFileexport is still null at this point, so these disposals only clear the
                    // local and out references.
                    tblFileexport?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;

                    return null;
                }

                if (tblexchparameter.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = "Exchange file format not created, please contact technical team " + tcExchangecode;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;

                    return null;
                }

                // This empty table is replaced at once by the table that getSettlementmaster
                // returns.
                DataTable tblsettlementmasterT1 = new DataTable();

                // lnQueryoption 5 is passed unchanged to both settlement lookups.
                tblsettlementmasterT1 = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcT1booktypecode, tnT1Settlement, System.DateTime.Now, loLdcommon);


                // Same "OK" status check as above, now for the normal T+1 settlement master.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK") {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();
                    tblsettlementmasterT1?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;
                    tblsettlementmasterT1 = null;

                    return null;
                }


                // No row means no settlement master exists for this exchange, book type and
                // settlement number, and the export stops before any deals are read.
                if (tblsettlementmasterT1.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = "Wrong T+1 settlement " + tcExchangecode.Trim() + " - " + tcT1booktypecode.Trim() + " - " + tnT1Settlement.ToString() + " Please create settlement master!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();
                    tblsettlementmasterT1?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;
                    tblsettlementmasterT1 = null;

                    return null;

                }

                // Clearing the rows is enough because the variable is reassigned at once with the
                // odd-lot lookup, which is checked the same way.
                tblsettlementmasterT1?.Clear();


                // odd lot settlement
                lnQueryoption = 5;

                tblsettlementmasterT1 = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcOddlotT1booktypecode, tnT1OddlotSettlement, System.DateTime.Now, loLdcommon);


                // Failure of the odd-lot lookup takes the same exit path as the normal T+1 lookup.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "OK") {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();
                    tblsettlementmasterT1?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;
                    tblsettlementmasterT1 = null;


                    return null;
                }


                // The message uses the odd-lot book type and settlement number, so both lookups
                // can be told apart in the text.
                if (tblsettlementmasterT1.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = "Wrong T+1 settlement " + tcExchangecode.Trim() + " - " + tcOddlotT1booktypecode.Trim() + " - " + tnT1OddlotSettlement.ToString() + " Please create settlement master!";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }

                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();
                    tblsettlementmasterT1?.Dispose();

                    tblexchparameter = null;
                    tblFileexport = null;
                    tblsettlementmasterT1 = null;

                    return null;

                }




                //***************************
                // access control by branch.

                string lcSubbrancheslist = string.Empty;
                // Each entry here becomes a bind parameter whose name matches a placeholder in
                // lcSubbrancheslist. The list stays empty when no branch filter applies, so no
                // unused parameter is bound.
                List<KeyValuePair<string, object>> loBranchparameters = new List<KeyValuePair<string, object>>();


                // The branch filter applies only when gcBranchid starts with "8" and is not
                // exactly "880000". In every other case lcSubbrancheslist stays empty and the
                // deals are not limited by branch. An empty gcBranchid makes Substring throw.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "8") {
                    // k60 family not use for this filter

                    if (loLdcommon.gcBranchid != "880000") // for new server, branch not added to 880000
                    {

                        // subbranch head

                        if (loLdcommon.gnSubho == 1) {

                            // For a sub-branch head, short lists (75 entries or fewer) and
                            // individual logins bind each sub-branch separately. Longer lists use
                            // a subquery instead.
                            int lnLoop = 1;

                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1) {

                                lcSubbrancheslist = "(";

                                // This builds "(:tcsubbranch0,:tcsubbranch1,...)" and stops at the
                                // first blank entry after the current one. Example: {"A","B",""}
                                // gives "(:tcsubbranch0,:tcsubbranch1)" and binds two parameters.
                                // {"A","B"} leaves the parenthesis open, and the step after the
                                // loop closes it. An empty array gives "(NULL)".
                                for (lnLoop = 0; lnLoop <= loLdcommon.gaSubbranchho.Length - 1; lnLoop++) {
                                    lcSubbrancheslist = lcSubbrancheslist + ":tcsubbranch" + lnLoop.ToString();
                                    loBranchparameters.Add(new KeyValuePair<string, object>("tcsubbranch" + lnLoop.ToString(), loLdcommon.gaSubbranchho[lnLoop]));

                                    if (lnLoop + 1 <= loLdcommon.gaSubbranchho.Length - 1) {
                                        if (loLdcommon.gaSubbranchho[lnLoop + 1].Trim() != string.Empty) {
                                            lcSubbrancheslist += ",";
                                        } else {
                                            lcSubbrancheslist += ")";
                                            break;
                                        }
                                    }
                                }
                                // A list with no blank entry is closed here; an empty one matches nothing.
                                if (!lcSubbrancheslist.EndsWith(")")) lcSubbrancheslist += (loLdcommon.gaSubbranchho.Length == 0 ? "NULL" : "") + ")";

                            } else {
                                // For more than 75 sub-branches, when the login is not individual,
                                // the allowed codes come from a subquery filtered by firm and
                                // user. That subquery uses bind parameters too.
                                lcSubbrancheslist = "(select HOLDINGS.BRANCHCODE||HOLDINGS.SUBBROKERCODE||holdings.dealerCode||HOLDINGS.TEAMLEADERCODE||HOLDINGS.INTRODUCERCODE from holdings, contractmast";
                                lcSubbrancheslist = lcSubbrancheslist + " where (trim(holdings.firmid) = :tcsubfirmnumber) AND (trim(holdings.userid) = :tcsubuserid)";
                                loBranchparameters.Add(new KeyValuePair<string, object>("tcsubfirmnumber", loLdcommon.gcFirmnumber));
                                loBranchparameters.Add(new KeyValuePair<string, object>("tcsubuserid", loLdcommon.gcUserid));
                                lcSubbrancheslist = lcSubbrancheslist + ")";
                            }

                        } else {

                            // A user who is not a sub-branch head is limited to a single bound
                            // branch code.
                            lcSubbrancheslist = lcSubbrancheslist + "(:tcsubbranchcode)";
                            loBranchparameters.Add(new KeyValuePair<string, object>("tcsubbranchcode", loLdcommon.gcBranchcode));

                        }

                    }

                }


                //________________________________________________________________

                DataTable tblDeals = new DataTable();
                // Both unioned selects use the same financial year, firm, branch list and
                // transaction date placeholders. With binding by name, each of those values is
                // added only once below.
                StringBuilder loSql;
                loSql = new StringBuilder();

                // T+1 and odd lot deals
                loSql.AppendFormat("select distinct (...) from (...) where (...)");
                loSql.AppendFormat(" and (...) = :tcfinancialyear");
                loSql.AppendFormat(" and (...)");
                loSql.AppendFormat(" and (...) = :tcfirmnumber");
                // The branch list is spliced into the SQL as text. The branch values themselves
                // travel only as bind parameters. A user with no branch restriction has no list.
                loSql.AppendFormat(lcSubbrancheslist == "" ? "" : " and (...) IN " + lcSubbrancheslist);
                loSql.AppendFormat(" and (...)");
                // A T+1 row matches either the normal book type and settlement pair or the odd-lot
                // pair, both under the same exchange code.
                loSql.AppendFormat(" and (((...) = :tcexchangecode");
                loSql.AppendFormat(" and (...) = :tct1booktypecode");
                loSql.AppendFormat(" and (...) = :tnt1settlement)");
                loSql.AppendFormat(" or ((...) = :tcexchangecode");
                loSql.AppendFormat(" and (...) = :tcoddlotbooktypecode");
                loSql.AppendFormat(" and (...) = :tnoddlotsettlement))");
                loSql.AppendFormat(" and (...)");
                loSql.AppendFormat(" and (...) = :tdtransactiondate");

                // F&O deals
                loSql.AppendFormat(" union all select distinct (...) from (...) where (...)");
                loSql.AppendFormat(" and (...) = :tcfinancialyear");
                loSql.AppendFormat(" and (...)");
                loSql.AppendFormat(" and (...) = :tcfirmnumber");
                loSql.AppendFormat(lcSubbrancheslist == "" ? "" : " and (...) IN " + lcSubbrancheslist.Replace("(...)", "(...)"));
                loSql.AppendFormat(" and (...) = :tcfoexchangecode");
                loSql.AppendFormat(" and (...) = :tcfobooktypecode");
                loSql.AppendFormat(" and (...) = :tnfosettlement");
                loSql.AppendFormat(" and (...) = :tdtransactiondate");
                // This order by sorts the whole union. The writing loop below needs rows of the
                // same RECORD_TYPE to come next to each other.
                loSql.AppendFormat(" and (...) order by (...)");


                loLdcommon.moDataadapter = new OracleDataAdapter(loSql.ToString(), loLdcommon.gcConn);
                // BindByName is needed because the parameters below are added in a different order
                // from the placeholders, and some names occur more than once in the SQL. The
                // Oracle provider binds by position by default.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;

                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcfinancialyear", loLdcommon.gcFinancialyear);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcfirmnumber", loLdcommon.gcFirmnumber);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcexchangecode", tcExchangecode);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tct1booktypecode", tcT1booktypecode);
                // Settlement numbers are bound as text, for example 123 becomes "123".
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tnt1settlement", tnT1Settlement.ToString().Trim());
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcoddlotbooktypecode", tcOddlotT1booktypecode);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tnoddlotsettlement", tnT1OddlotSettlement.ToString().Trim());
                // Only the date part is bound, so a time of day on tdTransactiondate does not
                // affect the match.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tdtransactiondate", tdTransactiondate.Date);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcfoexchangecode", tcFoExchangecode);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tcfobooktypecode", tcFobooktypecode);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("tnfosettlement", tnFosettlement.ToString().Trim());

                // These names, such as tcsubbranch0 or tcsubfirmnumber, match the placeholders
                // spliced in through lcSubbrancheslist.
                foreach (KeyValuePair<string, object> loBranchparameter in loBranchparameters) {
                    loLdcommon.moDataadapter.SelectCommand.Parameters.Add(loBranchparameter.Key, loBranchparameter.Value);
                }

                loLdcommon.moDataadapter.Fill(tblDeals);

                // An empty result is treated as an error, and no file or statistics row is
                // written.
                if (tblDeals.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = "No Any Data Available For the given Date " + tdTransactiondate.ToString("dd/MM/yyyy");
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    // dispose all table and dataset
                    tblexchparameter?.Dispose();
                    tblFileexport?.Dispose();
                    tblsettlementmasterT1?.Dispose();
                    tblDeals?.Dispose();


                    tblexchparameter = null;
                    tblFileexport = null;
                    tblsettlementmasterT1 = null;
                    tblDeals = null;

                    return null;
                }


                //get file path
                string lcFilepath = string.Empty;

                // A blank path makes the files go to the user's temp directory. A null path throws
                // and is reported by the catch.
                if (tcFilepath.Trim() == "") {
                    lcFilepath = Path.GetTempPath();
                } else {
                    lcFilepath = tcFilepath.Trim();
                }

                if (!Directory.Exists(lcFilepath)) {
                    // On failure this returns null, and the finally block still disposes the
                    // connection.
                    if (loLdcommon.Createdirectory(lcFilepath) == false) {
                        return null;
                    }
                }

                DataTable tblfilename = new DataTable();

                // Existing posting file names start the list that is returned through
                // tblFileexport, and each new file name is added after them. This is the only text
                // ever stored in lcQuery, so the error log shows it only when the failure happens
                // after this point.
                lcQuery = "select filename  from exchangerecordposting  where holderaccounttype = '1' and depositoryid like '%' and segmentcode like '%' and (recordtype = 'e' or recordtype in ('b')) and historyyn = '0' and posting_feature = 'k60' order by filename";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcQuery, loLdcommon.gcConn);

                loLdcommon.moDataadapter.Fill(tblfilename);

                string lcFilename = string.Empty;

                int lnRecords = tblDeals.Rows.Count;

                int lnCount = 0;

                // The "i" and "e" branches differ only in the record layout. Import lines have 16
                // fields and start with MARKET, which is not trimmed. Export lines have the other
                // 15 fields.
                if (tcExchangeOperation.Trim() == "i") {


                    // The name has the form
                    // <path>\<POSTING_FILENAME>_<RECORD_TYPE>_<ddMMyyyy>_c1.txt. For example,
                    // posting name "DVP" and record type "E" give "<path>\DVP_E_<date>_c1.txt".
                    lcFilename = lcFilepath + @"\" + Convert.ToString(tblDeals.Rows[0]["POSTING_FILENAME"]).Trim() + "_" + Convert.ToString(tblDeals.Rows[0]["RECORD_TYPE"]).Trim() + "_" + tdTransactiondate.ToString("ddMMyyyy") + "_c1" + ".txt";

                    DataRow lrFilename = tblfilename.NewRow();
                    lrFilename["filename"] = lcFilename;
                    tblfilename.Rows.Add(lrFilename);

                    string lcRecordtype = Convert.ToString(tblDeals.Rows[0]["RECORD_TYPE"]);

                    // StreamWriter(path) overwrites an existing file of the same name. Rerunning
                    // the export for the same date therefore replaces earlier output.
                    loStreamwriter = new StreamWriter(lcFilename);

                    for (int lnLoop = 0; lnLoop <= tblDeals.Rows.Count - 1; lnLoop++) {
                        //if file name changed, create new file
                        if (Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]) != lcRecordtype) {
                            if (loStreamwriter != null) {
                                loStreamwriter.Close();
                            }


                            // Every file takes POSTING_FILENAME from the first row, so files
                            // differ only by record type.
                            lcFilename = lcFilepath + @"\" + Convert.ToString(tblDeals.Rows[0]["POSTING_FILENAME"]).Trim() + "_" + Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]).Trim() + "_" + tdTransactiondate.ToString("ddMMyyyy") + "_c1" + ".txt";
                            lrFilename = tblfilename.NewRow();
                            lrFilename["filename"] = lcFilename;
                            tblfilename.Rows.Add(lrFilename);

                            lcRecordtype = Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]);

                            loStreamwriter = new StreamWriter(lcFilename);
                        }


                        // Convert.ToString turns a DBNull value into an empty string, so null
                        // columns give empty tab-separated fields rather than errors.
                        loStreamwriter.WriteLine(Convert.ToString(tblDeals.Rows[lnLoop]["MARKET"]) + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRANSFERTYPE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRANSFEROPTION"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRADE_DATE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["POSTING_FILENAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["NOTIFICATION_SERIAL"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["DP_ID"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["DP_NAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["PARTICIPANT_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["UCC_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["CLIENT_BO_ID"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["CLIENT_NAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["ISIN"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRANSACTION_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["BILLABLE_QUANTITY"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["SETTLEMENT_NUMBER"]).Trim());
                        // lnCount counts the lines written across all files. When the loop
                        // finishes it equals lnRecords.
                        lnCount += 1;

                    }


                    // Closing the writer flushes the last file before its length and write time
                    // are read for the statistics.
                    if (loStreamwriter != null) {
                        loStreamwriter.Close();
                    }


                } else {

                    // Same naming rule as the "i" branch.
                    lcFilename = lcFilepath + @"\" + Convert.ToString(tblDeals.Rows[0]["POSTING_FILENAME"]).Trim() + "_" + Convert.ToString(tblDeals.Rows[0]["RECORD_TYPE"]).Trim() + "_" + tdTransactiondate.ToString("ddMMyyyy") + "_c1" + ".txt";

                    DataRow lrFilename = tblfilename.NewRow();
                    lrFilename["filename"] = lcFilename;
                    tblfilename.Rows.Add(lrFilename);

                    string lcRecordtype = Convert.ToString(tblDeals.Rows[0]["RECORD_TYPE"]);

                    loStreamwriter = new StreamWriter(lcFilename);

                    for (int lnLoop = 0; lnLoop <= tblDeals.Rows.Count - 1; lnLoop++) {
                        //if file name changed, create new file
                        if (Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]) != lcRecordtype) {
                            if (loStreamwriter != null) {
                                loStreamwriter.Close();
                            }


                            lcFilename = lcFilepath + @"\" + Convert.ToString(tblDeals.Rows[0]["POSTING_FILENAME"]).Trim() + "_" + Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]).Trim() + "_" + tdTransactiondate.ToString("ddMMyyyy") + "_c1" + ".txt";
                            lrFilename = tblfilename.NewRow();
                            lrFilename["filename"] = lcFilename;
                            tblfilename.Rows.Add(lrFilename);


                            lcRecordtype = Convert.ToString(tblDeals.Rows[lnLoop]["RECORD_TYPE"]);

                            loStreamwriter = new StreamWriter(lcFilename);
                        }


                        // Export lines have the same fields as import lines, minus the leading
                        // MARKET column.
                        loStreamwriter.WriteLine(Convert.ToString(tblDeals.Rows[lnLoop]["TRANSFERTYPE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRANSFEROPTION"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRADE_DATE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["POSTING_FILENAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["NOTIFICATION_SERIAL"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["DP_ID"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["DP_NAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["PARTICIPANT_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["UCC_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["CLIENT_BO_ID"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["CLIENT_NAME"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["ISIN"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["TRANSACTION_CODE"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["BILLABLE_QUANTITY"]).Trim() + "\t" + Convert.ToString(tblDeals.Rows[lnLoop]["SETTLEMENT_NUMBER"]).Trim());
                        lnCount += 1;

                    }


                    // Closing the writer flushes the last file before the statistics step below
                    // reads its size.
                    if (loStreamwriter != null) {
                        loStreamwriter.Close();
                    }


                }

                //for T1 details, to update the exchange files stats


                loLdcommon.setUserImportFilesstat(tdTransactiondate, "DEALS", lcFilename, tcExchangecode, tcT1booktypecode, tnT1Settlement, lnRecords, lnCount, new FileInfo(lcFilename).Length, File.GetLastWriteTime(lcFilename), 0, 0.0);


                //odd lot normal file stat
                loLdcommon.setUserImportFilesstat(tdTransactiondate, "DEALS", lcFilename, tcExchangecode, tcOddlotT1booktypecode, tnT1OddlotSettlement, lnRecords, lnCount, new FileInfo(lcFilename).Length, File.GetLastWriteTime(lcFilename), 0, 0.0);


                // A copy is handed out so that tblfilename can be disposed below without affecting
                // the caller's table.
                tblFileexport = tblfilename.Copy();

                // On success the message holds the row count, for example "Records Found : 42".
                loLdcommon.gcErrormessage = "Records Found : " + tblDeals.Rows.Count.ToString();

                if (loLdcommon.gcConn.State == ConnectionState.Open) {
                    loLdcommon.gcConn.Close();
                }

                loStreamwriter?.Dispose();
                loStreamwriter = null;

                loSql?.Clear();

                loSql = null;

                tblexchparameter?.Dispose();
                tblexchparameter = null;

                tblsettlementmasterT1?.Dispose();
                tblsettlementmasterT1 = null;

                tblfilename?.Dispose();

                tblfilename = null;
                // tblDeals is not disposed here because the caller receives it.
                return tblDeals;

            } catch (Exception ex) {
                // Stays 0 when the stack trace has no line information, for example when no debug
                // symbols are present.
                int lnLinenumber = 0;

                //this section to get the error line number
                if (Regex.IsMatch(ex.StackTrace, "line \\d+")) {
                    if (Regex.Match(ex.StackTrace, "line \\d+").Index > 0) {
                        lnLinenumber = Convert.ToInt32(Regex.Match(ex.StackTrace, "line \\d+").Value.Substring(5));
                    }
                }

                loLdcommon.gcErrormessage = "Exception Error is " + ex.Message + Environment.NewLine + " Method Name: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line No. : " + lnLinenumber.ToString();
                // The error log gets the method name, stack trace, message, firm, user and
                // lcQuery.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcQuery);

                if (loLdcommon.gcConn.State == ConnectionState.Open) {
                    loLdcommon.gcConn.Close();
                }
                // Closing the writer here releases a file that was still open when the exception
                // happened.
                if (loStreamwriter != null) {
                    loStreamwriter.Close();
                }

                return null;
            } finally {
                // This runs on every path through the try block, success included, so the adapter
                // and connection held in loLdcommon are always released and set to null here.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
