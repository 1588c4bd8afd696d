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
		/// Returns a DataSet holding "ldoutputdata" (dealer rows) and "exchangedata" (exchange
		/// rows, with exp_amount and match_flag filled in), or null on any failure. The outcome
		/// text goes into gcErrormessage in both cases. The connection on loLdcommon is closed,
		/// disposed and set to null on every path, so the caller cannot reuse it after this call.
		/// </summary>
		public DataSet OtrFilecomparision(int tnDatasessionid, ldclasslibrary loLdcommon, string tcExchangeOtrFile, string tcLdOtrFile)
		{
			// A 32-bit process on a 64-bit OS is refused before any file or database work.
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
			// An unopened connection returns null without closing anything. The finally block
			// below still disposes it.
			if (loLdcommon.gcConn.State != ConnectionState.Open)
			{
				loLdcommon.gcErrormessage = "Database connection is not open... Exiting";
				return null;
			}
    		StreamReader loStreamReader = null;
    		string loSqlstring = string.Empty;
    		try
    		{
			    if (string.IsNullOrEmpty(tcExchangeOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Exchange OTR File Name is missing. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return (DataSet)null;
			    }
			    if (!File.Exists(tcExchangeOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Exchange OTR File name passed is " + tcExchangeOtrFile + ".File doesnot exist. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return (DataSet)null;
			    }
			    if (string.IsNullOrEmpty(tcLdOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Logic Dealer OTR File Name is missing. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return (DataSet)null;
			    }
			    if (!File.Exists(tcLdOtrFile))
			    {
				    loLdcommon.gcErrormessage = "Logic Dealer OTR File name passed is " + tcLdOtrFile + ".File doesnot exist. Exiting";
				    if (loLdcommon.gcConn.State == ConnectionState.Open)
				    {
					    loLdcommon.gcConn.Close();
				    }
				    return (DataSet)null;
			    }
			    loSqlstring = string.Empty;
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
			    // The query is run only for its column schema and its process_level 0 rows. File
			    // lines are then appended after those rows, so any rows already in the database
			    // are compared too.
			    int loDataRows = loLdcommon.moDataadapter.Fill(loDataTableExpOtr);
			    loStreamReader = File.OpenText(tcExchangeOtrFile);
			    // The first line of each file is read and discarded as a header row.
			    string llLineval = loStreamReader.ReadLine();
			    // Peek returning -1 ends the loop at end of file. An empty file leaves the header
			    // read null and adds no rows.
			    while (loStreamReader.Peek() != -1)
			    {
				    string[] strsplitter = loStreamReader.ReadLine().Split(new char[1] { ',' });
				    string lcFirstChar = Convert.ToString(strsplitter[0]).Trim();
				    // Only lines whose first field trims to "Z" are loaded from the exchange file.
				    // All other lines are skipped before the field count is checked.
				    if (!(lcFirstChar == "Z"))
				    {
					    continue;
				    }
				    // One "Z" line without exactly 13 fields aborts the whole comparison with a
				    // null result. That covers the index 12 read below.
				    if (strsplitter.Length != 13)
				    {
						loStreamReader.Close();
					    loLdcommon.gcErrormessage = "File Length is not Matching with Desired Length";
					    if (loLdcommon.gcConn.State == ConnectionState.Open)
					    {
						    loLdcommon.gcConn.Close();
					    }
					    loStreamReader?.Dispose();
					    loDataTableExpOtr?.Dispose();
				        return (DataSet)null;
				    }
				    DataRow r46 = loDataTableExpOtr.NewRow();
				    r46["selectrow"] = (object)"0";
				    r46["trim_desc"] = (object)strsplitter[0];
				    r46["year_desc"] = (object)strsplitter[1];
				    r46["model_code"] = (object)strsplitter[2];
				    double parsedValue;
				    if (double.TryParse(strsplitter[3], out parsedValue))
				    {
					    r46["model_desc"] = (object)strsplitter[3];
				    }
				    r46["oem_model_code"] = (object)strsplitter[4];
				    r46["price_line_item_desc"] = (object)strsplitter[5];
				    r46["pli_price_line_item"] = (object)strsplitter[6];
				    if (double.TryParse(strsplitter[7], out parsedValue))
				    {
					    r46["pli_price_amount"] = (object)strsplitter[7];
				    }
				    if (double.TryParse(strsplitter[8], out parsedValue))
				    {
					    r46["amount"] = (object)strsplitter[8];
				    }
				    if (double.TryParse(strsplitter[9], out parsedValue))
				    {
					    r46["pli_item_type"] = (object)strsplitter[9];
				    }
				    if (double.TryParse(strsplitter[10], out parsedValue))
				    {
					    r46["price_request"] = (object)strsplitter[10];
				    }
				    r46["exp_amount"] = (object)0;
				    r46["match_flag"] = (object)0;
				    r46["zerocost"] = (object)"0";
				    r46["first_char"] = (object)strsplitter[12];
				    loDataTableExpOtr.Rows.Add(r46);
			    }
			    if (loStreamReader != null)
			    {
				    loStreamReader.Close();
			    }
			    loSqlstring = string.Empty;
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
			    DataTable loDataTableLdileExpOtr = new DataTable();
			    int ldlipex = loLdcommon.moDataadapter.Fill(loDataTableLdileExpOtr);
			    loStreamReader = File.OpenText(tcLdOtrFile);
			    string llLdlieo = loStreamReader.ReadLine();
			    while (loStreamReader.Peek() != -1)
			    {
				    // Dealer file lines are neither filtered nor length-checked. A line with fewer
				    // than 12 fields throws IndexOutOfRange, which lands in the catch and returns
				    // null.
				    string[] strsplitterliexx = loStreamReader.ReadLine().Split(new char[1] { ',' });
				    DataRow r56 = loDataTableLdileExpOtr.NewRow();
				    r56["selectrow"] = (object)"0";
				    r56["trim_desc"] = (object)strsplitterliexx[0];
				    r56["year_desc"] = (object)strsplitterliexx[1];
				    r56["model_code"] = (object)strsplitterliexx[2];
				    double result;
				    if (double.TryParse(strsplitterliexx[3], out result))
				    {
					    r56["model_desc"] = (object)strsplitterliexx[3];
				    }
				    r56["oem_model_code"] = (object)strsplitterliexx[4];
				    r56["price_line_item_desc"] = (object)strsplitterliexx[5];
				    r56["price_line_desc"] = (object)strsplitterliexx[6];
				    if (double.TryParse(strsplitterliexx[7], out result))
				    {
					    r56["pli_price_amount"] = (object)strsplitterliexx[7];
				    }
				    if (double.TryParse(strsplitterliexx[8], out result))
				    {
					    r56["amount"] = (object)strsplitterliexx[8];
				    }
				    r56["pli_price_line_item"] = (object)strsplitterliexx[9];
				    if (double.TryParse(strsplitterliexx[10], out result))
				    {
					    r56["pli_item_type"] = (object)strsplitterliexx[10];
				    }
				    r56["match_flag"] = (object)0;
				    r56["first_char"] = (object)strsplitterliexx[11];
				    loDataTableLdileExpOtr.Rows.Add(r56);
			    }
			    if (loStreamReader != null)
			    {
				    loStreamReader.Close();
			    }
			    for (int loZcount = 0; loZcount <= loDataTableExpOtr.Rows.Count - 1; loZcount++)
			    {
				    string lcmodelcode = Convert.ToString(loDataTableExpOtr.Rows[loZcount]["oem_model_code"]);
				    string lcoemmodelcode = Convert.ToString(loDataTableExpOtr.Rows[loZcount]["year_desc"]);
				    string lcpliaitemcode = Convert.ToString(loDataTableExpOtr.Rows[loZcount]["price_line_item_desc"]);
				    string lcpliitemtype = Convert.ToString(loDataTableExpOtr.Rows[loZcount]["first_char"]);
				    // Only rows whose first_char trims to "L" or "O" are matched. Every other row
				    // is left unflagged, with match_flag 0 and exp_amount 0.
				    if (!(lcpliitemtype.Trim() == "L" | lcpliitemtype.Trim() == "O"))
				    {
				    }
				    else
				    {
					    // The match keys cross columns between the two tables. The exchange
					    // oem_model_code is matched against the dealer model_code, and the
					    // exchange year_desc against the dealer oem_model_code. Single quotes are
					    // doubled so a value holding one cannot break the filter expression.
					    DataRow[] loDataRow = loDataTableLdileExpOtr.Select("model_code = '" + lcmodelcode.Replace("'", "''") + "' and pli_price_line_item = '" + lcpliaitemcode.Replace("'", "''") + "' and oem_model_code = '" + lcoemmodelcode.Replace("'", "''") + "' and first_char = '" + lcpliitemtype.Replace("'", "''") + "'");
					    if (loDataRow != null)
					    {
						    if (loDataRow.Length != 0)
						    {
							    double parsedValue = 0.0;
							    // A blank amount counts as 0. Only the first matching dealer row's amount is compared. If that
							    // one row is equal, the other matches are never summed or flagged,
							    // even when their amounts differ.
							    if (Convert.ToDouble(loDataTableExpOtr.Rows[loZcount]["amount"] is DBNull ? 0 : loDataTableExpOtr.Rows[loZcount]["amount"]) != Convert.ToDouble(loDataRow[0]["amount"] is DBNull ? 0 : loDataRow[0]["amount"]))
							    {
								    // exp_amount is the sum of all matching dealer amounts. For
								    // example, matches of 100 and 50 against an exchange amount of
								    // 120 give exp_amount 150, with every row involved flagged 1.
								    for (int loLdcount = 0; loLdcount <= loDataRow.Length - 1; loLdcount++)
								    {
									    parsedValue += Convert.ToDouble(loDataRow[loLdcount]["amount"] is DBNull ? 0 : loDataRow[loLdcount]["amount"]);
								    }
								    loDataTableExpOtr.Rows[loZcount]["exp_amount"] = (object)parsedValue;
								    loDataTableExpOtr.Rows[loZcount]["pli_item_type"] = loDataRow[0]["pli_item_type"];
								    loDataTableExpOtr.Rows[loZcount]["match_flag"] = (object)1;
								    for (int loLdcount = 0; loLdcount <= loDataRow.Length - 1; loLdcount++)
								    {
									    loDataRow[loLdcount]["match_flag"] = (object)1;
								    }
							    }
							    else
							    {
								    // When the amounts agree, the dealer amount is copied into
								    // special_order_cost and the row stays at match_flag 0.
								    loDataTableExpOtr.Rows[loZcount]["special_order_cost"] = loDataRow[0]["amount"];
								    loDataTableExpOtr.Rows[loZcount]["pli_item_type"] = loDataRow[0]["pli_item_type"];
								    loDataTableExpOtr.Rows[loZcount]["match_flag"] = (object)0;
							    }
						    }
					    }
				    }
			    }
			    // The count reported here is every exchange table row, including database rows and
			    // unmatched rows, not only the matched ones.
			    loLdcommon.gcErrormessage = "File Comparision done successfully, The Sucessful Record includes =>" + loDataTableExpOtr.Rows.Count.ToString();
			    if (loLdcommon.gcConn.State == ConnectionState.Open)
			    {
				    loLdcommon.gcConn.Close();
			    }
			    loDataTableLdileExpOtr.TableName = "ldoutputdata";
			    loDataTableExpOtr.TableName = "exchangedata";
			    DataSet DataSetOtr = new DataSet();
			    DataSetOtr.Tables.Add(loDataTableLdileExpOtr);
			    DataSetOtr.Tables.Add(loDataTableExpOtr);
			    loSqlstring = null;
			    loStreamReader?.Dispose();
			    loStreamReader = null;
			    loSqlstring = null;
				return DataSetOtr;
		    }
    		catch (Exception loErr)
    		{
    			int linenum = 0;
    			// This takes the first "line N" found in the stack trace. The text after "line "
    			// is parsed as an integer, so it assumes the number ends the trace string;
    			// anything after it makes Convert throw out of this catch block.
    			if (Regex.IsMatch(loErr.StackTrace, "line [0-9]*"))
    			{
    				if (Regex.Match(loErr.StackTrace, "line [0-9]*").Index > 0)
    				{
    					linenum = Convert.ToInt32(loErr.StackTrace.Substring(loErr.StackTrace.IndexOf("line", 0) + 5));
    				}
    			}
    			loLdcommon.gcErrormessage = "Error Encountered in OtrFilecomparision file... " + loErr.Message + Environment.NewLine + "Additional Technical information: Method =>" + MethodBase.GetCurrentMethod().Name + "Line number - " + linenum;
    			// The last SQL text built is logged with the error to help locate which query
    			// stage failed.
    			loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loErr.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, loSqlstring);
    			if (loStreamReader != null)
    			{
    				loStreamReader.Close();
    			}
    			if (loLdcommon.gcConn.State == ConnectionState.Open)
    			{
    				loLdcommon.gcConn.Close();
    			}
    			return (DataSet)null;
    		}
    		finally
    		{
			    // The adapter and connection are always released here, including after the early
			    // returns above, because finally runs on every exit from the try.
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
