/*
 * Converts the rows of a trade XML file into a pipe-delimited text file and passes it to
 * CopyFiletoServer while a transaction is open on the shared connection in loLdcommon. The
 * transaction is committed only when CopyFiletoServer reports success and is rolled back on its
 * failure or on an exception. Every exit, the early returns included, runs the finally block,
 * which disposes loLdcommon.gcConn and sets it to null. Callers must therefore supply a new
 * connection before each call. Results come back as a bool, with details in
 * loLdcommon.gcErrormessage or gcWarningmessage.
 */
using BLL;
using Ldcommon;
using Microsoft.VisualBasic;
using OracleErrortrap;
using System;
using System.Data;
using System.IO;
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;


namespace Custmarkunmark
{
	public partial class Custodiantomarkorunmark : BllDisposable
	{
		public bool Tradeupload(ldclasslibrary loLdcommon, string tcExchangecode, string tcBooktypecode, int tnVallan, string tcTradesxmlfile, string tcOperation, DateTime tdTransactiondate, string tcFilepath, string tcBooktype, int tnConvertqty, string tcMembercode, bool tlClienttoclient, string tcClearoperation)
		{
			string memberCode = string.Empty;
			StreamWriter loStreamwriter = null;
			OracleTransaction transaction = null;
			DataTable tradeXmlTable;
			bool isReferencenoAvailable;
			string filePath;
			string tradesFile;
			string tmpMemberCode;
			OracleCommand command;
			try
			{
				// The connection must already be open, because the transaction is begun on it. If
				// it is not, the method fails here, and the finally block still disposes it.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = CommonLibrary.connectionOpenError;
					return false;
				}

				// A 32-bit process running on a 64-bit OS is rejected before any file work starts.
				if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = CommonLibrary.bitserror;

					if (loLdcommon.gcConn.State == ConnectionState.Open)
						loLdcommon.gcConn.Close();

					return false;
				}

				if (File.Exists(tcTradesxmlfile) == false)
				{
					loLdcommon.gcErrormessage = CommonLibrary.filenotavailable + tcTradesxmlfile.Trim() + " For Converting in to Text File.";

					if (loLdcommon.gcConn.State == ConnectionState.Open)
						loLdcommon.gcConn.Close();

					return false;
				}

				tradeXmlTable = new DataTable();
				tradeXmlTable.ReadXml(tcTradesxmlfile);
				// Whether a Referenceno column exists decides how the two P/R flag fields in each
				// output line are derived.
				isReferencenoAvailable = tradeXmlTable.Columns.Contains("Referenceno");
				filePath = string.Empty;
				// The raw path is passed to Createdirectory before the blank check. A blank path
				// then falls back to the system temp folder.
				loLdcommon.Createdirectory(tcFilepath);

				if (tcFilepath.Trim() == "")
				{
					filePath = Path.GetTempPath();
				}
				else
				{
					filePath = tcFilepath.Trim();
				}


				tradesFile = string.Empty;
				// A random name keeps concurrent uploads from writing to the same file. The path
				// is joined with a literal backslash, not Path.Combine.
				tradesFile = filePath + @"\" + Path.GetRandomFileName() + ".txt";

				// Failing to delete an existing file only records a warning and does not stop the
				// upload.
				try
				{
					if (File.Exists(tradesFile))
					{
						File.Delete(tradesFile);
					}
				}
				catch (Exception ex)
				{
					loLdcommon.gcWarningmessage = "can not delete file " + tradesFile + "...";
				}


				tmpMemberCode = string.Empty;
				// With no member code given, the code is looked up from tcClearoperation.
				if (string.IsNullOrEmpty(tcMembercode))
				{
					tmpMemberCode = loLdcommon.getStockexchangecode(tcClearoperation);
				}
				else
				{
					tmpMemberCode = tcMembercode;
				}

				loStreamwriter = new StreamWriter(tradesFile);
				command = loLdcommon.gcConn.CreateCommand();
				command.CommandType = CommandType.Text;
				transaction = loLdcommon.gcConn.BeginTransaction();
				command.Transaction = transaction;
				// Only rows whose Tag converts to 1 are written. Every other row is skipped.
				for (int i = 0; i <= tradeXmlTable.Rows.Count - 1; i++)
				{
					if (Convert.ToInt16(tradeXmlTable.Rows[i]["Tag"]) == 1)
					{
						string type, remarks;
						double qty;
						short doBillGen = 0, doProBillGen = 0;

						// Book type code "02" marks the line as "Client", and any other code as
						// "CPBAL".
						type = (tcBooktypecode == "02") ? "Client" : "CPBAL";
						remarks = string.Empty;
						qty = Convert.ToDouble(tradeXmlTable.Rows[i]["Markqty"]);

						if (!tlClienttoclient)
						{

							// The default layout works as follows. When Selfbenind is "N", the
							// member field holds the member code if tcOperation is "P" and "OTH"
							// otherwise; for any other Selfbenind it holds the member code. With a
							// Referenceno column, the value "P" gives flags "R" then "P". Without
							// the column, the flags come from Tenderqty: 5 gives "R"/"P", and 0 or
							// a negative value gives "P"/"R". A Tenderqty of -10 is written as 10.
							// Fetchqty appears twice, once parsed as a number and once as raw
							// text. The closing part is "ref||" or "||", so the field count is the
							// same either way.
							loStreamwriter.WriteLine(type + "|" + tcExchangecode + "|" + tcBooktypecode + "|" + Convert.ToString(tnVallan) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Clicode"]).Trim() + "|" + (Convert.ToString(tradeXmlTable.Rows[i]["Selfbenind"]).Trim() == "N" ? (tcOperation.Trim() == "P" ? tmpMemberCode.Trim() : "OTH") : tmpMemberCode.Trim()) + "|" + (isReferencenoAvailable ? (Convert.ToString(tradeXmlTable.Rows[i]["Referenceno"]) == "P" ? "R" : "P") : (Convert.ToDouble(tradeXmlTable.Rows[i]["Tenderqty"]) > 0 ? "R" : "P")) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Iscin"]) + "|" + (isReferencenoAvailable ? Convert.ToString(tradeXmlTable.Rows[i]["Referenceno"]) : (Convert.ToDouble(tradeXmlTable.Rows[i]["Tenderqty"]) > 0 ? "P" : "R")) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Isin"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Paperover"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Confiscationind"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Scripcode"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Cpcode"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Selfbenind"]) + "|" + Convert.ToString(Math.Abs(Convert.ToDouble(tradeXmlTable.Rows[i]["Tenderqty"]))) + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Fetchqty"])) + "|" + Convert.ToString(Convert.ToString(tradeXmlTable.Rows[i]["Fetchqty"])) + "|" + Convert.ToString(Convert.ToString(tradeXmlTable.Rows[i]["Outturnqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Remarks"]).Trim() + "|" + remarks + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Pendingqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["MarkStatus"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Markedqty"]) + "|" + qty.ToString() + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Tradeqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["VoucherNo"]) + "|" + Convert.ToString(doBillGen) + "|" + Convert.ToString(doProBillGen) + "|" + tdTransactiondate.ToString("dd/MM/yyyy") + "|" + Convert.ToInt16(tradeXmlTable.Rows[i]["Marktype"]).ToString() + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Trdseq"]) + "|" + tdTransactiondate.ToString("dd/MM/yyyy") + "|" + (isReferencenoAvailable ? Convert.ToString(tradeXmlTable.Rows[i]["Referenceno"]) + "|" : "|") + "|" + tradeXmlTable.Rows[i]["Trdreceiptno"]?.ToString() + "|");
						}
						else
						{
							// Scripsettype is converted to a number here, so a non-numeric value
							// throws before the row is written.
							double lnScripsettype = Convert.ToDouble(tradeXmlTable.Rows[i]["Scripsettype"]);
							// The client-to-client layout replaces the member and flag fields with
							// Toclicode. It writes Outturnqty twice and puts Transferqty where the
							// default layout has Markedqty. It appends Markedqty and Scripsettype
							// before the receipt number.
							loStreamwriter.WriteLine(type + "|" + tcExchangecode + "|" + tcBooktypecode + "|" + Convert.ToString(tnVallan) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Clicode"]).Trim() + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Iscin"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Toclicode"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Isin"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Paperover"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Confiscationind"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Scripcode"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Cpcode"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Selfbenind"]) + "|" + Math.Abs((Convert.ToDouble(tradeXmlTable.Rows[i]["Tenderqty"]))).ToString() + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Fetchqty"])) + "|" + Convert.ToString(Convert.ToString(tradeXmlTable.Rows[i]["Outturnqty"])) + "|" + Convert.ToString(Convert.ToString(tradeXmlTable.Rows[i]["Outturnqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Remarks"]).Trim() + "|" + remarks + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Pendingqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["MarkStatus"]) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Transferqty"]) + "|" + qty.ToString() + "|" + Convert.ToString(Convert.ToDouble(tradeXmlTable.Rows[i]["Tradeqty"])) + "|" + Convert.ToString(tradeXmlTable.Rows[i]["VoucherNo"]) + "|" + Convert.ToString(doBillGen) + "|" + Convert.ToString(doProBillGen) + "|" + tdTransactiondate.ToString("dd/MM/yyyy") + "|" + Convert.ToInt16(tradeXmlTable.Rows[i]["Marktype"]).ToString() + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Trdseq"]) + "|" + tdTransactiondate.ToString("dd/MM/yyyy") + "|" + Convert.ToString(tradeXmlTable.Rows[i]["Markedqty"]) + "|" + lnScripsettype.ToString() + "|" + tradeXmlTable.Rows[i]["Trdreceiptno"]?.ToString() + "|");

						}
					}
				}

				if (loStreamwriter != null)
				{
					// A null-character line ends the file. Closing the writer before the copy
					// ensures the buffered lines are on disk.
					loStreamwriter.WriteLine(Constants.vbNullChar);
					loStreamwriter.Close();
				}

				// On copy failure the transaction is rolled back while the connection is still
				// open. Only then is the connection closed.
				if (CopyFiletoServer(tradesFile, loLdcommon, tcExchangecode, tcBooktype, tcBooktypecode, tnVallan) == false)
				{
					if (loLdcommon.gcConn.State == ConnectionState.Open && transaction != null && transaction.Connection != null)
					{
						transaction.Rollback();
					}

					if (loLdcommon.gcConn.State == ConnectionState.Open)
						loLdcommon.gcConn.Close();

					transaction?.Dispose();
					transaction = null;
					command?.Parameters.Clear();
					command?.Dispose();
					command = null;
					tradeXmlTable?.Dispose();
					tradeXmlTable = null;
					return false;
				}

				// The commit is reached only after a successful copy, and it happens before the
				// connection is closed.
				transaction.Commit();

				// On success gcErrormessage holds a null character, not an empty string.
				loLdcommon.gcErrormessage = Constants.vbNullChar;

				if (loLdcommon.gcConn.State == ConnectionState.Open)
					loLdcommon.gcConn.Close();

				transaction?.Dispose();
				transaction = null;
				command?.Parameters.Clear();
				command?.Dispose();
				command = null;
				tradeXmlTable?.Dispose();
				tradeXmlTable = null;
				return true;
			}
			catch (OracleException ex)
			{
				// The Oracle error code and message are kept here for the log before any cleanup
				// runs.
				string ErrorMessage = "Message=" + ex.ErrorCode.ToString() + "\r\nException Description:" + ex.Message;
				// Checking Connection avoids rolling back a transaction that has already
				// completed.
				if (transaction != null)
				{
					if (transaction.Connection != null)
					{
						transaction.Rollback();
					}
				}

				if (loLdcommon.gcConn.State == ConnectionState.Open)
					loLdcommon.gcConn.Close();

				// Oraclegenericerror runs first, so WriteToErrorLog receives gcErrormessage as it
				// stands after that call.
				oraerror.Oraclegenericerror(ex.Message, loLdcommon);
				loLdcommon.WriteToErrorLog("Tradeupload", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, ErrorMessage);
				return false;
			}
			catch (Exception ex)
			{
				string MethodParameters = string.Empty;
				// If the stack trace contains this phrase after its first character, the text
				// starting just past the phrase is recorded as the method parameters. Otherwise
				// that part of the message stays empty.
				if (Regex.IsMatch(ex.StackTrace, "to obtain the parameter values"))
				{
					if (Regex.Match(ex.StackTrace, "to obtain the parameter values").Index > 0)
					{
						MethodParameters = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf("to obtain the parameter values", 0) + 6));
					}
				}

				loLdcommon.gcErrormessage = "Message:-" + ex.Message + Environment.NewLine + "Method Name:-" + MethodBase.GetCurrentMethod().Name + ", Method Parameters:" + MethodParameters;
				loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "", memberCode);
				if (transaction != null)
				{
					if (transaction.Connection != null)
					{
						transaction.Rollback();
					}
				}

				if (loLdcommon.gcConn.State == ConnectionState.Open)
					loLdcommon.gcConn.Close();

				// The writer may still be open if the failure happened while rows were being
				// written.
				if (loStreamwriter != null)
					loStreamwriter.Close();

				return false;
			}
			finally
			{
				// This cleanup runs on every path. It leaves loLdcommon without a connection or
				// data adapter.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}

	}
}
