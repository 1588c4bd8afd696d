/*
 * Loads two comma-separated OTR files into DataTables whose columns come from queries on
 * vehicle_otr_proposal_export, matches rows between them and returns both tables in one DataSet.
 * OtrFilecomparision first checks the process bitness, the open connection and both file paths. It
 * then fills each table with the process_level 0 rows, appends the parsed file lines, and flags
 * exchange rows whose amount differs from their dealer matches. Status and errors go back through
 * loLdcommon.gcErrormessage, and every failure returns null. Once the try block is entered, the
 * shared adapter and connection on loLdcommon are disposed and set to null, so each call needs a
 * fresh open connection.
 */
using BLL;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Bse6a7a_Otr_cpdeals
{
	public partial class Exchangeexport : BllDisposable
	{
		/// <summary>
		/// Returns a DataSet holding ldoutputdata (dealer rows) and exchangedata, or null with
		/// gcErrormessage set. The caller must pass an open gcConn.
		/// </summary>
		public DataSet OtrFilecomparision(int tnDatasessionid, ldclasslibrary loLdcommon, string tcExchangeOtrFile, string tcLdOtrFile)
		{
			// Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS the check passes.
			// This return comes before the try, so finally does not run and the connection is
			// closed but not disposed.
			if (Environment.Is64BitOperatingSystem)
			{
				if (!Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = "Operation System is 64 Bit, please run this process  as a 64 Bit process";
					if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					return null;
				}
			}
			// This return also comes before the try, so the connection and adapter are left as
			// they are.
			if (loLdcommon.gcConn.State != ConnectionState.Open)
			{
				loLdcommon.gcErrormessage = "Database connection is not open... Exiting";
				return null;
			}
    		StreamReader loStreamReader = null;
    		string loSqlstring = string.Empty;
    		try
    		{
			    // Returns from here on still pass through finally, which disposes the connection.
			    if (string.IsNullOrEmpty(tcExchangeOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Exchange OTR File Name is missing. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return null;
			    }
			    if (!File.Exists(tcExchangeOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Exchange OTR File name passed is " + tcExchangeOtrFile + ".File doesnot exist. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return null;
			    }
			    if (string.IsNullOrEmpty(tcLdOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Logic Dealer OTR File Name is missing. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return null;
			    }
			    if (!File.Exists(tcLdOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Logic Dealer OTR File name passed is " + tcLdOtrFile + ".File doesnot exist. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return null;
			    }
			    // The query fixes the table's columns and also loads the process_level 0 rows, so
			    // the table holds those database rows ahead of the file rows. The constant
			    // exp_amount, match_flag and zerocost create columns that the comparison fills
			    // later.
			    loSqlstring = "select   ";
			    loSqlstring += "'' selectrow,   ";
			    loSqlstring += "vehicle.trim_desc,   ";
			    loSqlstring += "vehicle.year_desc,";
			    loSqlstring += "vehicle.model_code,";
			    loSqlstring += "vehicle.model_desc,";
			    loSqlstring += "vehicle.pli_item_type,";
			    loSqlstring += "vehicle.oem_model_code,";
			    loSqlstring += "vehicle.price_line_item_desc,";
			    loSqlstring += "vehicle.pli_price_line_item,";
			    loSqlstring += "nvl(vehicle.amount,0) amount,";
			    loSqlstring += "nvl(vehicle.price_request,0) price_request,";
			    loSqlstring += "nvl(vehicle.pli_price_amount,0) pli_price_amount,";
			    loSqlstring += "nvl(vehicle.special_order_cost,0) special_order_cost,0 exp_amount,";
			    loSqlstring += "0 match_flag,'0' zerocost,vehicle.first_char ";
			    loSqlstring += "from vehicle_otr_proposal_export vehicle where vehicle.process_level = 0 order by vehicle.oem_model_code,";
			    loSqlstring += "vehicle.price_line_desc,";
			    loSqlstring += "vehicle.first_char";
			    loLdcommon.moDataadapter = new OracleDataAdapter(loSqlstring, loLdcommon.gcConn);
			    DataTable loDataTableExpOtr = new DataTable();
			    loLdcommon.moDataadapter.Fill(loDataTableExpOtr);
			    loStreamReader = File.OpenText(tcExchangeOtrFile);
			    // The first line is read as a header and never parsed.
			    string lcExchangeheader = loStreamReader.ReadLine();
			    while (loStreamReader.Peek() != -1)
			    {
				    string[] laFields = loStreamReader.ReadLine().Split(',');
				    string lcRecordtype = laFields[0].Trim();
				    // Only lines whose first field trims to Z are used; other lines are skipped
				    // whatever their field count.
				    if (lcRecordtype != "Z")
				    {
					    continue;
				    }
				    // A Z line must split into exactly 13 fields, or the whole comparison stops
				    // and returns null.
				    if (laFields.Length != 13)
				    {
						loStreamReader.Close();
					    loLdcommon.gcErrormessage = "File Length is not Matching with Desired Length";
					    if (loLdcommon.gcConn.State == ConnectionState.Open)
					    {
						    loLdcommon.gcConn.Close();
					    }
					    loStreamReader?.Dispose();
					    loDataTableExpOtr?.Dispose();
				        return null;
				    }
				    DataRow loExchangerow = loDataTableExpOtr.NewRow();
				    loExchangerow["selectrow"] = "0";
				    // trim_desc receives the record-type field itself, so it is Z here, possibly
				    // with spaces. Field 11 is never mapped.
				    loExchangerow["trim_desc"] = laFields[0];
				    loExchangerow["year_desc"] = laFields[1];
				    loExchangerow["model_code"] = laFields[2];
				    double parsedValue;
				    // Numeric columns are set only when the text parses as a double; otherwise
				    // they stay DBNull. An empty amount, for example, stays DBNull and the
				    // comparison later counts it as 0.
				    if (double.TryParse(laFields[3], out parsedValue))
				    {
					    loExchangerow["model_desc"] = laFields[3];
				    }
				    loExchangerow["oem_model_code"] = laFields[4];
				    loExchangerow["price_line_item_desc"] = laFields[5];
				    loExchangerow["pli_price_line_item"] = laFields[6];
				    if (double.TryParse(laFields[7], out parsedValue))
				    {
					    loExchangerow["pli_price_amount"] = laFields[7];
				    }
				    if (double.TryParse(laFields[8], out parsedValue))
				    {
					    loExchangerow["amount"] = laFields[8];
				    }
				    if (double.TryParse(laFields[9], out parsedValue))
				    {
					    loExchangerow["pli_item_type"] = laFields[9];
				    }
				    if (double.TryParse(laFields[10], out parsedValue))
				    {
					    loExchangerow["price_request"] = laFields[10];
				    }
				    loExchangerow["exp_amount"] = 0;
				    loExchangerow["match_flag"] = 0;
				    loExchangerow["zerocost"] = "0";
				    loExchangerow["first_char"] = laFields[12];
				    loDataTableExpOtr.Rows.Add(loExchangerow);
			    }
			    if (loStreamReader != null)
			    {
				    loStreamReader.Close();
			    }
			    // Same source table but a different column set: price_line_desc is added, while
			    // price_request, special_order_cost, exp_amount and zerocost are absent.
			    loSqlstring = "select   ";
			    loSqlstring += "'' selectrow,   ";
			    loSqlstring += "vehicle.trim_desc,   ";
			    loSqlstring += "vehicle.year_desc,";
			    loSqlstring += "vehicle.model_code,";
			    loSqlstring += "vehicle.model_desc,";
			    loSqlstring += "vehicle.price_line_desc,";
			    loSqlstring += "vehicle.oem_model_code,";
			    loSqlstring += "vehicle.price_line_item_desc,";
			    loSqlstring += "vehicle.pli_price_line_item,";
			    loSqlstring += "vehicle.pli_item_type,";
			    loSqlstring += "nvl(vehicle.pli_price_amount,0) pli_price_amount,";
			    loSqlstring += "nvl(vehicle.amount,0) amount,";
			    loSqlstring += "0 match_flag,vehicle.first_char ";
			    loSqlstring += "from vehicle_otr_proposal_export vehicle where vehicle.process_level = 0 order by vehicle.oem_model_code,";
			    loSqlstring += "vehicle.price_line_desc,";
			    loSqlstring += "vehicle.first_char";
			    loLdcommon.moDataadapter = new OracleDataAdapter(loSqlstring, loLdcommon.gcConn);
			    DataTable loDataTableLdExpOtr = new DataTable();
			    loLdcommon.moDataadapter.Fill(loDataTableLdExpOtr);
			    loStreamReader = File.OpenText(tcLdOtrFile);
			    string lcDealerheader = loStreamReader.ReadLine();
			    // Dealer lines get no record-type filter and no field-count check. A line with
			    // fewer than 12 fields throws an index exception, which the catch reports.
			    while (loStreamReader.Peek() != -1)
			    {
				    string[] laDealerfields = loStreamReader.ReadLine().Split(',');
				    DataRow loDealerrow = loDataTableLdExpOtr.NewRow();
				    loDealerrow["selectrow"] = "0";
				    loDealerrow["trim_desc"] = laDealerfields[0];
				    loDealerrow["year_desc"] = laDealerfields[1];
				    loDealerrow["model_code"] = laDealerfields[2];
				    double result;
				    if (double.TryParse(laDealerfields[3], out result))
				    {
					    loDealerrow["model_desc"] = laDealerfields[3];
				    }
				    loDealerrow["oem_model_code"] = laDealerfields[4];
				    loDealerrow["price_line_item_desc"] = laDealerfields[5];
				    // The dealer field order differs from the exchange file: field 6 is
				    // price_line_desc and field 9 is pli_price_line_item.
				    loDealerrow["price_line_desc"] = laDealerfields[6];
				    if (double.TryParse(laDealerfields[7], out result))
				    {
					    loDealerrow["pli_price_amount"] = laDealerfields[7];
				    }
				    if (double.TryParse(laDealerfields[8], out result))
				    {
					    loDealerrow["amount"] = laDealerfields[8];
				    }
				    loDealerrow["pli_price_line_item"] = laDealerfields[9];
				    if (double.TryParse(laDealerfields[10], out result))
				    {
					    loDealerrow["pli_item_type"] = laDealerfields[10];
				    }
				    loDealerrow["match_flag"] = 0;
				    loDealerrow["first_char"] = laDealerfields[11];
				    loDataTableLdExpOtr.Rows.Add(loDealerrow);
			    }
			    if (loStreamReader != null)
			    {
				    loStreamReader.Close();
			    }
			    // Loops over every exchange-table row, including those loaded from the database,
			    // not only the file rows.
			    for (int lnExchangerow = 0; lnExchangerow <= loDataTableExpOtr.Rows.Count - 1; lnExchangerow++)
			    {
				    string lcOemmodelcode = Convert.ToString(loDataTableExpOtr.Rows[lnExchangerow]["oem_model_code"]);
				    string lcYeardesc = Convert.ToString(loDataTableExpOtr.Rows[lnExchangerow]["year_desc"]);
				    string lcPricelineitemdesc = Convert.ToString(loDataTableExpOtr.Rows[lnExchangerow]["price_line_item_desc"]);
				    string lcFirstchar = Convert.ToString(loDataTableExpOtr.Rows[lnExchangerow]["first_char"]);
				    // Only rows whose first_char is L or O take part. The value is trimmed here
				    // but not in the filter below, so a value of "L " matches only a dealer
				    // first_char of "L ".
				    if (lcFirstchar.Trim() == "L" | lcFirstchar.Trim() == "O")
				    {
					    // The key crosses columns: dealer model_code equals exchange
					    // oem_model_code, dealer pli_price_line_item equals exchange
					    // price_line_item_desc, and dealer oem_model_code equals exchange
					    // year_desc. Single quotes are doubled so the filter expression stays
					    // valid.
					    DataRow[] loMatchedrows = loDataTableLdExpOtr.Select("model_code = '" + lcOemmodelcode.Replace("'", "''") + "' and pli_price_line_item = '" + lcPricelineitemdesc.Replace("'", "''") + "' and oem_model_code = '" + lcYeardesc.Replace("'", "''") + "' and first_char = '" + lcFirstchar.Replace("'", "''") + "'");
					    if (loMatchedrows != null)
					    {
						    if (loMatchedrows.Length != 0)
						    {
							    double lnExpamount = 0.0;
							    // A blank amount counts as 0. Only the first matching dealer row's amount is compared. If that
							    // one row is equal, the other matches are never summed or flagged,
							    // even when their amounts differ.
							    if (Convert.ToDouble(loDataTableExpOtr.Rows[lnExchangerow]["amount"] is DBNull ? 0 : loDataTableExpOtr.Rows[lnExchangerow]["amount"]) != Convert.ToDouble(loMatchedrows[0]["amount"] is DBNull ? 0 : loMatchedrows[0]["amount"]))
							    {
								    // Example: an exchange amount of 100 with dealer matches of 90
								    // and 20 gives exp_amount 110. match_flag is then set to 1 on
								    // the exchange row and on both dealer rows.
								    for (int lnMatch = 0; lnMatch <= loMatchedrows.Length - 1; lnMatch++)
								    {
									    lnExpamount += Convert.ToDouble(loMatchedrows[lnMatch]["amount"] is DBNull ? 0 : loMatchedrows[lnMatch]["amount"]);
								    }
								    loDataTableExpOtr.Rows[lnExchangerow]["exp_amount"] = lnExpamount;
								    loDataTableExpOtr.Rows[lnExchangerow]["pli_item_type"] = loMatchedrows[0]["pli_item_type"];
								    loDataTableExpOtr.Rows[lnExchangerow]["match_flag"] = 1;
								    for (int lnMatch = 0; lnMatch <= loMatchedrows.Length - 1; lnMatch++)
								    {
									    loMatchedrows[lnMatch]["match_flag"] = 1;
								    }
							    }
							    else
							    {
								    // When the amounts are equal, special_order_cost takes the
								    // first dealer amount and match_flag is set to 0; the dealer
								    // rows keep their flag.
								    loDataTableExpOtr.Rows[lnExchangerow]["special_order_cost"] = loMatchedrows[0]["amount"];
								    loDataTableExpOtr.Rows[lnExchangerow]["pli_item_type"] = loMatchedrows[0]["pli_item_type"];
								    loDataTableExpOtr.Rows[lnExchangerow]["match_flag"] = 0;
							    }
						    }
					    }
				    }
			    }
			    // The reported count covers the database rows plus the appended Z rows.
			    loLdcommon.gcErrormessage = "File Comparision done successfully, The Sucessful Record includes =>" + loDataTableExpOtr.Rows.Count.ToString();
			    if (loLdcommon.gcConn.State == ConnectionState.Open)
			    {
				    loLdcommon.gcConn.Close();
			    }
			    // The caller tells the tables apart by these names; the dealer table is added
			    // first, at index 0.
			    loDataTableLdExpOtr.TableName = "ldoutputdata";
			    loDataTableExpOtr.TableName = "exchangedata";
			    DataSet loDataSetOtr = new DataSet();
			    loDataSetOtr.Tables.Add(loDataTableLdExpOtr);
			    loDataSetOtr.Tables.Add(loDataTableExpOtr);
			    loStreamReader?.Dispose();
			    loStreamReader = null;
			    loSqlstring = null;
				return loDataSetOtr;
		    }
    		catch (Exception loErr)
    		{
    			// Stays 0 unless the stack trace contains "line" at a position after its start. In
    			// that case, the text after the first "line " is converted to an integer.
    			int lnLinenumber = 0;
    			if (Regex.IsMatch(loErr.StackTrace, "line [0-9]*"))
    			{
    				if (Regex.Match(loErr.StackTrace, "line [0-9]*").Index > 0)
    				{
    					lnLinenumber = Convert.ToInt32(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf("line", 0) + 5));
    				}
    			}
    			loLdcommon.gcErrormessage = "Error Encountered in OtrFilecomparision file... " + loErr.Message + Environment.NewLine + "Additional Technical information: Method =>" + MethodBase.GetCurrentMethod().Name + "Line number - " + lnLinenumber;
    			// The log receives the method name, stack trace, message, firm, user and the last
    			// SQL text built, so the query in use at the failure is recorded.
    			loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, loSqlstring);
    			if (loStreamReader != null)
    			{
    				loStreamReader.Close();
    			}
    			if (loLdcommon.gcConn.State == ConnectionState.Open)
    			{
    				loLdcommon.gcConn.Close();
    			}
    			return null;
    		}
    		finally
    		{
			    // Runs after every return inside the try, including success. gcConn is disposed
			    // and set to null, so later use of loLdcommon needs a new connection.
			    if (loLdcommon.moDataadapter != null)
    	        {
                    loLdcommon.moDataadapter.Dispose();
                    loLdcommon.moDataadapter = null;
                }
			    loLdcommon.gcConn.Dispose();
			    loLdcommon.gcConn = null;
			} 
		}
	}
}
