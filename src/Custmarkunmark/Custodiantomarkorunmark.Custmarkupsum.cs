/*
 * Builds and runs one Oracle query that pairs a cash client's net position movements for one
 * depository book with closing balances and pending-release quantities, and returns the rows as a
 * DataTable. The connection, firm number, branch identity and filter flags come from the shared
 * ldclasslibrary object, and outcome text goes back through its gcErrormessage field. Branch and
 * customer restrictions are appended as IN lists whose values are bound, built from arrays on that
 * object. The finally block disposes the connection and adapter held on that object and sets them
 * to null, so every call uses them up and the caller must supply a fresh open connection before
 * the next call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
using Ldcommon;
using System.Data;
using System.Dynamic;
using BLL;
using Oracle.ManagedDataAccess.Client;

namespace Custmarkunmark
{
	public partial class Custodiantomarkorunmark : BllDisposable
	{
		/// <summary>
		/// Returns the filled table, or null with gcErrormessage set, when the connection is not
		/// open, a 32-bit process runs on a 64-bit OS, tcCashclientfilter is null or empty, no rows
		/// match, or an exception is thrown.
		/// </summary>
		public DataTable Custmarkupsum(Ldcommon.ldclasslibrary loLdcommon, string tcClientfilter, DateTime tdTransactiondate, string tcCashclientfilter, string tcTrantype)
		{
			String lcSql = String.Empty;
			// Parameters are gathered here from the branch filters and the main binds, then
			// attached together in one AddRange just before execution.
			List<OracleParameter> loParameters = new List<OracleParameter>();

			try
			{
				// On this early return the connection is not closed here, but the finally block
				// still disposes it.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = "DB Connection Not Found..";
					return null;
				}

				if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = "Switch To 64Bit App Pool !";
					if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
					return null;
				}

				if (string.IsNullOrEmpty(tcCashclientfilter))
				{
					loLdcommon.gcErrormessage = "Client Code Not Supplied..";
					if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
					return null;
				}
				String lcTypeComparator = String.Empty;
				// Any value other than exactly "CDSL", including null or a lowercase form, selects
				// NSDL, so only one of two fixed strings can reach the SQL text built below.
				if (tcTrantype != "CDSL")
					lcTypeComparator = "NSDL";
				else
					lcTypeComparator = "CDSL";


				// Left-padded with spaces to 12 characters for the text comparison against
				// TO_CHAR(pos.cust_bo_id); for example "1234" becomes eight spaces followed by
				// "1234", and values of 12 or more characters are unchanged.
				string lcClientboid = tcClientfilter.PadLeft(12, ' ');
				string lcBranchfilter = String.Empty;
				string lcSubBranchFilter = String.Empty;

				// Branch filtering is considered only when gcBranchid starts with "B"; otherwise
				// both filter strings stay empty and no branch restriction is added. An empty
				// gcBranchid makes Substring throw, which lands in the catch.
				if (loLdcommon.gcBranchid.Substring(0, 1) == "B")
				{
					if (loLdcommon.gcBranchid != "b0000000001")
					{
						// gnSubho == 1 builds a list of sub-branch head-office codes; any other
						// value falls to a single equality on gcBranchcode.
						if (loLdcommon.gnSubho == 1)
						{
							int i = 1;
							lcBranchfilter = "AND pos.feed_b_code IN (";
							// The IN list is closed at the first blank slot, or after the loop
							// when every entry is filled; an empty array gives "IN (NULL)".
							for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
							{
								// Each slot gets its own named bind, :subho0, :subho1 and so on,
								// so the values never enter the SQL text.
								lcBranchfilter = lcBranchfilter + ":subho" + i;
								loParameters.Add(new OracleParameter("subho" + i, loLdcommon.gaSubbranchho[i]));
								// Looks one slot ahead. For {"X","Y",""}, step 0 adds " , " and
								// step 1 sees the blank and closes, giving IN (:subho0 , :subho1 )
								// with the blank slot left out.
								if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
								{
									if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
									{
										lcBranchfilter = lcBranchfilter + " , ";
									}
									else
									{
										lcBranchfilter = lcBranchfilter + " ) ";
										break;
									}
								}
							}
							if (!lcBranchfilter.EndsWith(" ) ")) lcBranchfilter += (loLdcommon.gaSubbranchho.Length == 0 ? "NULL" : "") + " ) ";
							// The cust_code list is added only when at least one of these seven
							// flags is 1. Every arm of the chain below appends the same :subcode
							// bind, so which flag is set does not change the SQL.
							if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
							{
								i = 0;
								lcSubBranchFilter += " AND pos.cust_code IN (";
								for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
								{
									if (loLdcommon.gnFamilyfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else if (loLdcommon.gnSubFamilyfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else if (loLdcommon.gnDealerfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else if (loLdcommon.gnCurDealerfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else if (loLdcommon.gnTeamleaderfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else if (loLdcommon.gnIntroducerfilter == 1)
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									else
										lcSubBranchFilter = lcSubBranchFilter + ":subcode" + i;
									loParameters.Add(new OracleParameter("subcode" + i, loLdcommon.gaSubbranchcode[i]));



									// Same look-ahead rule as the sub-branch list: a blank next
									// entry closes the list early and ends the loop.
									if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
									{
										if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
										{
											lcSubBranchFilter = lcSubBranchFilter + " , ";
										}
										else
										{
											lcSubBranchFilter = lcSubBranchFilter + " ) ";
											break;
										}
									}
								}
								// Closes a list that ran to its last element. For an empty array
								// it emits IN (NULL), which matches no cust_code.
								if (!lcSubBranchFilter.EndsWith(" ) ")) lcSubBranchFilter += (loLdcommon.gaSubbranchcode.Length == 0 ? "NULL" : "") + " ) ";
							}
						}

						else
						{
							lcBranchfilter += "AND pos.feed_b_code = :branchcode ";
							loParameters.Add(new OracleParameter("branchcode", loLdcommon.gcBranchcode));
						}
					}
				}


				lcSql = string.Empty;

				lcSql = "SELECT range_max,";
				lcSql += "range_min, ";
				lcSql += "cp.trans_code, ";
				lcSql += "NVL(cp.cmp_isin_no,'') AS cmp_isin_no, ";
				lcSql += "NVL(cp.trans_book_type || ' ' || pos.hld_bk_code  || ' ' || TO_CHAR(calc.closing_date,'dd-MM-yyyy') || ' ' || NVL(cp.cmp_isin_no,'') || ' - ' || NVL(cp.cmp_name,''),'') AS isin_desc,";
				lcSql += "calc.scheme, ";
				lcSql += "cp.cmp_name, ";
				lcSql += "pos.*,";
				lcSql += "calc.closing_balance AS tot_balance, ";
				lcSql += "calc.free_qty AS tot_free_qty, ";
				lcSql += "calc.closing_balance AS max_rel_bal ";
				// The inner query POS nets quantities per group: '+' rows add and any other sign
				// subtracts, so +100, +50 and -30 give 120. range_max and range_min carry the same
				// sum, and NVL turns an all-null sum into 0.
				lcSql += "FROM ( SELECT NVL(SUM(DECODE(pos.trans_sign,'+',1,-1) * pos.qty ),0) AS range_max,";
				lcSql += "NVL(SUM(DECODE(pos.trans_sign,'+',1,-1) * pos.qty ),0) AS range_min,hldr.cli_code, ";
				lcSql += "pos.trans_code, ";
				lcSql += "pos.isin_code, ";
				lcSql += "pos.feed_b_code AS sub_broker_code_0, ";
				lcSql += "pos.cust_code AS grp_code, ";
				lcSql += "pos.trans_book_type, ";
				lcSql += "pos.cust_bo_id, ";
				lcSql += "pos.hld_bk_code, ";
				lcSql += "pos.ben_status ";
				lcSql += "FROM position_view pos ";
				// Keeps only ISINs that the cash client holds in scheme_surv_hldr_position for the
				// same firm.
				lcSql += "INNER JOIN minvestor.scheme_surv_hldr_position hldr ON pos.isin_code = hldr.isin_code And hldr.firm_code = :firmno And hldr.cli_code = :cashclient ";
				lcSql += "WHERE pos.firm_code = :firmno ";

				lcSql += "AND pos.trans_book_type = '" + lcTypeComparator + "' ";
				lcSql += "AND pos.ben_status <> '16' ";
				lcSql += "AND TO_CHAR(pos.cust_bo_id) = :clientboid ";
				lcSql += "" + lcBranchfilter + "";
				lcSql += "" + lcSubBranchFilter + "";
				lcSql = lcSql + "GROUP BY  hldr.cli_code,pos.trans_code,pos.isin_code,pos.feed_b_code,pos.cust_code,pos.trans_book_type,pos.cust_bo_id,pos.hld_bk_code, pos.ben_status";
				// With gnAnnulled at 0, groups whose net quantity is negative are dropped; any
				// other value keeps them.
				if (loLdcommon.gnAnnulled == 0)
					lcSql = lcSql + " HAVING SUM(DECODE(pos.trans_sign,'+',1,-1) * pos.qty) >= 0 ";
				lcSql += ") POS ";

				// Inner join, so a position with no comp_prfl row of instr_type 'SH' for the firm
				// does not appear in the result.
				lcSql += "INNER JOIN comp_prfl cp ON cp.isin_code = pos.isin_code AND cp.firm_code = :firmno and cp.instr_type='SH' ";

				// calc unions settled balances with pending-release rows. Both branches must keep
				// the same column count and order for the UNION ALL.
				lcSql += "INNER JOIN ( ";

				lcSql += "SELECT bal.trans_date AS opening_date, ";
				lcSql += "bal.closing_date AS closing_date, ";
				lcSql += "bal.isin_code, ";
				lcSql += "bal.object_code1 AS cust_code, ";
				lcSql += "bal.object_code2 AS cust_bo_id, ";
				lcSql += "bal.object_code3 AS hld_bk_code, ";
				// Signs the closing quantity the same way as the POS sums, so a null closing_qty
				// counts as 0.
				lcSql += "DECODE(bal.trans_sign,'+',1,-1) * NVL(bal.closing_qty,0) AS closing_balance, ";
				lcSql += "NVL(scm.free_bal_flag,'N') AS free_bal_flag, ";
				lcSql += "bal.object_code6 AS sub_broker_code_0, ";
				lcSql += "bal.object_code4 AS sub_code3, ";
				lcSql += "bsm.free_qty AS free_qty, ";
				lcSql += "bal.object_code7 AS trans_book_type, ";
				lcSql += "bal.scheme_code AS scheme ";
				lcSql += "FROM sett_receivable_gtt bal ";
				// LEFT JOIN keeps balances that have no scheme_mast row; for those free_bal_flag
				// defaults to 'N'.
				lcSql += "LEFT JOIN scheme_mast scm ON scm.sett_no_upto = 999999999 ";
				lcSql += "AND scm.settlement_type_upto IN ('N', 'W') ";
				lcSql += "AND bal.firm_code = scm.firm_code ";
				lcSql += "AND bal.sub_code1 = scm.branch_code ";
				lcSql += "LEFT JOIN ( ";
				// bsm sums the free quantity per client and scheme at ledger level 2, and is
				// joined back on client, firm, level and scheme.
				lcSql += "SELECT DECODE(ledger_lvl,2,cl_code,'') AS cli_code, ";
				lcSql += "firm_code, ";
				lcSql += "ledger_lvl, ";
				lcSql += "scheme_code, ";
				lcSql += "SUM(NVL(closing_qty,0)) AS free_qty ";
				lcSql += "FROM deliverable ";
				lcSql += "WHERE nvl2(scheme_code, display_seg_type, 'F') = 'F' ";
				lcSql += "AND firm_code = :firmno ";
				lcSql += "AND ledger_lvl = 2 ";
				lcSql += "GROUP BY cl_code, scheme_code, firm_code, ledger_lvl ";
				lcSql += ") bsm ON bsm.cli_code = bal.object_code1 ";
				lcSql += "AND bsm.firm_code = bal.firm_code ";
				lcSql += "AND bsm.ledger_lvl = bal.account_level ";
				lcSql += "AND bsm.scheme_code = bal.scheme_code ";
				lcSql += "WHERE bal.firm_code = :firmno ";
				lcSql += "AND bal.closing_qty <> 0 ";
				lcSql += "AND bal.scheme_code = '000'  ";
				lcSql += "AND hld_bk_code IN('00001311','00006466') ";
				lcSql += "AND account_level = 2 ";
				// Rows flagged 'M' are excluded unless gnMutualFund is 1.
				if (loLdcommon.gnMutualFund != 1)
					lcSql += "AND NVL(scm.free_bal_flag,'N') <> 'M' ";

				// When the bound value is not a single space, each CASE compares object_code1 with
				// the cash client; a single-space value makes the test match every row.
				lcSql += "AND (CASE WHEN :cashclient <> ' ' THEN bal.object_code1 ELSE ' ' END) = :cashclient ";
				lcSql += "AND CASE WHEN '0000100' = 1 THEN DECODE(account_level,2,object_code1,object_code1) ELSE object_code1 END = :cashclient ";
				lcSql += "AND   (CASE WHEN :cashclient <> ' ' THEN bal.object_code1 ELSE ' ' END) = :cashclient ";
				lcSql += "AND   (CASE WHEN :clientboid <> ' ' THEN object_code2 ELSE ' ' END) = :clientboid ";
				lcSql += "UNION ALL ";

				// The pending-release branch reports summed cust_peni_rel_qty as the closing
				// balance, with zero free quantity. RETURNED and REJECTED requests are skipped.
				lcSql += "SELECT penrel.cust_pos_date as opening_date,";
				lcSql += "penrel.cust_pos_date closing_date,";
				lcSql += "penrel.isin_code,";
				lcSql += "penrel.cust_code,";
				lcSql += "penrel.cust_bo_id,";
				lcSql += "penrel.hld_bk_code, ";
				lcSql += "sum(cust_peni_rel_qty)  closing_balance,";
				lcSql += "'' free_bal_flag,";
				lcSql += "grp_code as sub_broker_code_0,";
				lcSql += "'' as sub_code3 ,";
				lcSql += "0 free_qty  ,";
				lcSql += "penrel.rel_trans_book_type trans_book_type,";
				lcSql += "penrel.rel_scheme as scheme ";
				lcSql += "FROM cust_peni_rel_stat_os penrel ";
				lcSql += "WHERE  firm_code = :firmno ";
				lcSql += "AND  rel_status not in ('RETURNED','REJECTED') ";
				lcSql += "AND (CASE WHEN :cashclient <> ' ' THEN cust_code ELSE ' ' END) = :cashclient ";
				lcSql += "AND (CASE WHEN :cashclient <> ' ' THEN cust_code ELSE ' ' END) = :cashclient ";
				lcSql += "GROUP BY penrel.cust_pos_date, penrel.cust_pos_date, penrel.isin_code, penrel.cust_code, penrel.cust_bo_id, penrel.hld_bk_code,";
				lcSql += "'0', ";
				lcSql += "penrel.grp_code, null, '0', '0', penrel.rel_trans_book_type, penrel.rel_scheme ";

				// A calc row must agree with POS on customer, holding book, BO id, book type, ISIN
				// and sub-broker.
				lcSql += ") calc ON ";
				lcSql += "calc.cust_code = pos.grp_code ";
				lcSql += "AND calc.hld_bk_code = pos.hld_bk_code ";
				lcSql += "AND calc.cust_bo_id = pos.cust_bo_id ";
				lcSql += "AND calc.trans_book_type = pos.trans_book_type ";
				lcSql += "AND calc.isin_code = pos.isin_code ";
				lcSql += "AND calc.sub_broker_code_0 = pos.sub_broker_code_0 ";
				// Taken together, these two tests require calc.scheme to be '000'. In the second
				// one NVL never returns null, so NVL2 always yields '000'.
				lcSql += "AND calc.scheme = NVL2(TRIM(pos.trans_code),  '000', calc.scheme) ";
				lcSql += "AND calc.scheme = NVL2(NVL(TRIM(pos.trans_code), '000'), '000', calc.scheme) ";

				// Largest net quantity comes first, then the grouping columns, with ben_status
				// descending within a group.
				lcSql = lcSql + "ORDER BY range_max DESC,pos.trans_code,pos.isin_code,pos.sub_broker_code_0,pos.grp_code,pos.trans_book_type,pos.cust_bo_id,pos.hld_bk_code,pos.ben_status DESC, isin_desc ";

				loParameters.Add(new OracleParameter("firmno", loLdcommon.gcFirmnumber));
				loParameters.Add(new OracleParameter("cashclient", tcCashclientfilter));
				loParameters.Add(new OracleParameter("clientboid", lcClientboid));
				var loCommand = new OracleCommand(lcSql, loLdcommon.gcConn);
				// Binding by name lets :firmno, :cashclient and :clientboid appear many times in
				// the SQL with one parameter each, in any order relative to the branch binds.
				loCommand.BindByName = true;
				loCommand.Parameters.AddRange(loParameters.ToArray());
				// The adapter is stored on the shared object so that the finally block can dispose
				// it.
				loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
				var loDatatable = new DataTable();
				loLdcommon.moDataadapter.Fill(loDatatable);
				// An empty result returns null rather than an empty table, and the table is
				// disposed first.
				if (loDatatable.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = "No Records found For the specificed criteria";
					if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
					loDatatable?.Dispose();
					return null;
				}
				lcSql = null;
				// On success gcErrormessage carries the row count, for example "Total Rows Fetched
				// - 5".
				loLdcommon.gcErrormessage = "Total Rows Fetched - " + loDatatable.Rows.Count.ToString();
				return loDatatable;
			}
			catch (Exception loEx)
			{
				string lcOutput = string.Empty;
				// If "STUFF" occurs in the stack trace after its first character, the text from
				// six characters past the marker onward is appended to the message.
				if (Regex.IsMatch(loEx.StackTrace, "STUFF"))
				{
					if (Regex.Match(loEx.StackTrace, "STUFF").Index > 0)
					{
						lcOutput = Convert.ToString(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("STUFF", 0) + 6));
					}
				}
				loLdcommon.gcErrormessage = "There is a Problem at Stage 2: " + loEx.Message + Environment.NewLine + "Please Inform Application Support 555-0100 x 1 - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + "-" + lcOutput;
				// lcSql still holds whatever query text was built before the failure, so the log
				// records it.
				loLdcommon.WriteToErrorLog("Custmarkupsum", loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSql);
				if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
				return null;
			}
			finally
			{
				// This runs on every path, including the early guard returns, and leaves gcConn
				// null, so the shared object needs a new connection before any later call.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn?.Dispose();
				loLdcommon.gcConn = null;
			}
		}
	}
}
