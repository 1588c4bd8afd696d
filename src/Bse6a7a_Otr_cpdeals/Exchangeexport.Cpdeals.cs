/*
 * Reads one day's deals for one exchange from PCM_DEALS_LOG, covering a regular book and an
 * odd-lot book, and writes them to a pipe-delimited text file. It then records file statistics and
 * returns the fetched rows. Entry checks come first: process bitness, an already open connection
 * and an operation code of "I" or "O". Next, the exchange row and two settlement-master rows are
 * looked up through loLdAddon, each reporting success in loLdcommon.gcErrormessage. Branch filter
 * text is then built from loLdcommon's session arrays and spliced into one SQL query, filled
 * through loLdcommon.moDataadapter. Once the try block is entered, every exit runs the finally
 * block, which disposes loLdcommon.gcConn and sets it to null.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;
namespace Bse6a7a_Otr_cpdeals
{
	public partial class Exchangeexport : BLL.BllDisposable
	{
		/// <summary>
		/// Returns the fetched deal rows and sets tcClientcodeFiletoimport to the written file's
		/// path, or returns null with the reason in loLdcommon.gcErrormessage. The regular book is
		/// read for settlements tnT1Settlement through tnSettlement. The odd-lot book is read for
		/// settlements tnT1OddlotSettlement through tnOddlotSettlement.
		/// </summary>
		public DataTable Cpdeals(int tnDatasessionid, string tcExchangecode, string tcBooktypecode, int tnSettlement, Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcBooktype, string tcExchangeOperation, string tcOddlotbooktypecode, string tcOddlotBooktype, int tnOddlotSettlement, LdAddon.ldclasslibrary loLdAddon, Ldmasters.ldclasslibrary loLdmasters, string tcFilepath, out string tcClientcodeFiletoimport , string tcT1booktypecode , int tnT1Settlement, string tcOddlotT1booktypecode , int tnT1OddlotSettlement , int tnClearingmethod)
		{
			// The out parameter must be assigned before any return, so null is set first and stays
			// null on every failure path.
			tcClientcodeFiletoimport = null;

			// Only a 32-bit process on a 64-bit OS is refused; on a 32-bit OS this check is
			// skipped. This return is before the try block, so the connection is closed here but
			// not disposed.
			if (System.Environment.Is64BitOperatingSystem == true)
			{
				if (System.Environment.Is64BitProcess == false)
				{
					loLdcommon.gcErrormessage = "This Operation Not Allowed in 32 Bit Mode. Plz Check.";
					
					if ( loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					return null;
				}
			}

			// The caller must open the connection beforehand; this method never opens it.
			if (loLdcommon.gcConn.State != ConnectionState.Open)
			{
				loLdcommon.gcErrormessage = "Failed in Connecting Database ";
				return null;
			}

			
			// Declared outside the try block so the catch handler can close a file that was only
			// partly written.
			StreamWriter loStreamwriter = null;
			string lcCommandText=string.Empty;
			
			try
			{ 
				

//*****************Entry Checks*********************************************************
				if (tcExchangeOperation.Trim() != "O")
				{
					if (tcExchangeOperation.Trim() != "I")
					{ 
                        loLdcommon.gcErrormessage = "Expecting 'Import' or 'Export' as Exchange Operation to Function...Input Not Given for Exchange Operation? Plz Check...";
						if ( loLdcommon.gcConn.State ==ConnectionState.Open)
						{
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
//*************************************************************************************

//*****Exchangemaster  Checks*****************

               int lnQueryoption=5;
                // The exchange row is kept to the end because the export file name reads
                // exchange_operation from its first row.
                DataTable loExchangetable = loLdAddon.getExchangeparameter(1, 1, "", "", "*", "O", tcExchangecode, "", loLdcommon);
               // The called routine reports success through gcErrormessage, which starts with
               // "OK". Any other prefix means failure, and its message is kept for the caller.
               if (loLdcommon.gcErrormessage.Substring(0,2)!="OK")
               {

                    if ( loLdcommon.gcConn.State ==ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
                    loExchangetable?.Dispose();
                    loExchangetable = null;
					return null;
				}
               // A successful call that found no row is a separate failure, and the message then
               // holds only the exchange code.
               if (loExchangetable.Rows.Count == 0)
               {
                   loLdcommon.gcErrormessage = "Exchange Code " + tcExchangecode;
                   
                   if ( loLdcommon.gcConn.State ==ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
                   loExchangetable?.Dispose();
                   loExchangetable = null;
                   return null;
               }
                
//***********************************
			
   //*****Settlementmaster(T1) Checks*****************          
                DataTable loSettlementmaster = new DataTable();
              // The regular book's T1 settlement must exist; the empty table created above is
              // replaced by this call's result. The lookup passes DateTime.Now, not
              // tdTransactiondate.
              loSettlementmaster = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode,tcT1booktypecode, tnT1Settlement, DateTime.Now, loLdcommon);
             if (loLdcommon.gcErrormessage.Substring(0,2)!="OK")
               {

                    if ( loLdcommon.gcConn.State ==ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
                    loExchangetable?.Dispose();
                    loExchangetable = null;
                    loSettlementmaster?.Rows?.Clear();
                    loSettlementmaster?.Dispose();
					return null;
				}
            if (loSettlementmaster.Rows.Count == 0)
            {
                loLdcommon.gcErrormessage = "Exchange Code :" + tcExchangecode.Trim() + " Booktype :" + tcT1booktypecode.Trim() + " Settlement No : " + tnT1Settlement.ToString() + " Not Found in Settlement_Master...Data Not Setup...plz check...";
                
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loExchangetable?.Dispose();
                loExchangetable = null;
                loSettlementmaster?.Rows?.Clear();
                loSettlementmaster?.Dispose();
                return null;
            }
            // Only the existence of the T1 row matters, as none of its values are read later.
            loSettlementmaster?.Clear();

             //*****Settlementmaster(Oddlot T1) Checks*****************          
            
              lnQueryoption=5;
              // The odd-lot book's T1 settlement is checked the same way, and this table is the
              // one disposed on the later exit paths.
              loSettlementmaster = loLdAddon.getSettlementmaster(tnDatasessionid, lnQueryoption, tcExchangecode, tcOddlotT1booktypecode, tnT1OddlotSettlement, DateTime.Now, loLdcommon);
             if (loLdcommon.gcErrormessage.Substring(0,2)!="OK")
               {

                    if ( loLdcommon.gcConn.State ==ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
                    loExchangetable?.Dispose();
                    loExchangetable = null;
                    loSettlementmaster?.Rows?.Clear();
                    loSettlementmaster?.Dispose();
					return null;
				}
            if (loSettlementmaster.Rows.Count == 0)
            {
                loLdcommon.gcErrormessage = "Exchange Code :" + tcExchangecode.Trim() + " Booktype :" + tcOddlotT1booktypecode.Trim() + " Settlement No : " + tnT1OddlotSettlement.ToString() + " Not Found in Settlement_Master...Data Not Setup...plz check...";
                
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loExchangetable?.Dispose();
                loExchangetable = null;
                loSettlementmaster?.Rows?.Clear();
                loSettlementmaster?.Dispose();
                return null;
            }
            
//***********************************			
			string lcBranchcode = string.Empty;
            string lcSubbranchcode = string.Empty;
            

			// A restriction is built only when the branch id starts with "0"; any other id leaves
			// both fragments empty.
			if (loLdcommon.gcBranchid.Substring(0,1)=="0")
			{
				if (loLdcommon.gcBranchid != "ALL")
				{
					// With gnSubho set to 1, an OR list is built from the gaSubbranchho array.
					// Otherwise one equality on send_branch_code with gcBranchcode is used.
					if (loLdcommon.gnSubho == 1) 
					{ 
						int x = 1;
						
						// The inline OR list is used when the array has at most 75 entries or the
						// login is individual; other cases take the else branch below.
						if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin==1) )
						{
							lcBranchcode = " And (";	
							
							x = 0;
							// The loop stops at the first empty entry after the current one and
							// closes the parenthesis there; a full array is closed after the loop.
							for (x = 0; x <= loLdcommon.gaSubbranchho.Length - 1; x++) 
							{ 
								// For {"A","B",""}, x=0 appends the A term and " OR ", and x=1
								// appends the B term. At x=1 it sees the empty next entry, appends
								// ")" and breaks. The result is " And
								// (Ltrim(rtrim(send_branch_code)) ='A' OR
								// Ltrim(rtrim(send_branch_code)) ='B')".
								lcBranchcode = lcBranchcode + "Ltrim(rtrim(send_branch_code)) ='" + SqlText(loLdcommon.gaSubbranchho[x]) + "'"; 
								if (x + 1 <= loLdcommon.gaSubbranchho.Length - 1)
								{ 
									if (loLdcommon.gaSubbranchho[x + 1].Trim() != string.Empty)
									{ 
										lcBranchcode = lcBranchcode + " OR "; 
									}
									else
									{
										lcBranchcode = lcBranchcode + ")";
										break;
									}
								}
							}
							// After a break, x is less than Length, so nothing is added here; only
							// a loop that ran to the end is closed. An empty array gives " And
							// (1=0)", which excludes every row.
							if (x == loLdcommon.gaSubbranchho.Length) lcBranchcode = lcBranchcode + (x == 0 ? "1=0" : "") + ")";
							
							// A second OR list from gaSubbranchcode is built when any of the seven
							// filter flags is 1.
							if ( (loLdcommon.gnFamilyfilter==1) || 
								 (loLdcommon.gnSubFamilyfilter==1) || 
								(loLdcommon.gnDealerfilter ==1) || 
								(loLdcommon.gnTeamleaderfilter ==1 ) || 
								(loLdcommon.gnIntroducerfilter ==1)|| 
								(loLdcommon.gnRelationshipfilter==1) ||
								(loLdcommon.gnCurDealerfilter==1))
							{
								x = 0;
							
							
								lcSubbranchcode = lcSubbranchcode + " And (";
								x = 0;
								// The column is picked by the first set flag in this order:
								// family, subfamily, dealer, current dealer, team leader,
								// introducer. If none of these is set, Branch_code is used, which
								// includes the case where only gnRelationshipfilter is set. The
								// flags do not change inside the loop, so every term uses the same
								// column.
								for (x = 0; x <= loLdcommon.gaSubbranchcode.Length - 1; x++) 
								{ 
									if (loLdcommon.gnFamilyfilter == 1) 
									{ 
										lcSubbranchcode = lcSubbranchcode + "family_code= '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
										else if (loLdcommon.gnSubFamilyfilter == 1) 
									{ 
										lcSubbranchcode = lcSubbranchcode + "subfamily_code = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
										else if (loLdcommon.gnDealerfilter == 1) 
									{ 
										lcSubbranchcode = lcSubbranchcode + "Dealer_code = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcSubbranchcode = lcSubbranchcode + "cur_Dealer_code = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'";
                                    }
									else if (loLdcommon.gnTeamleaderfilter == 1) 
									{ 
										lcSubbranchcode = lcSubbranchcode + "teamleader_code = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
										else if (loLdcommon.gnIntroducerfilter == 1) 
									{ 
										lcSubbranchcode = lcSubbranchcode + "introducer = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
									else
									{
										lcSubbranchcode = lcSubbranchcode + "Branch_code = '" + SqlText(loLdcommon.gaSubbranchcode[x]) + "'"; 
									}
						
									// The OR list is joined and closed by the same rules as the
									// branch list: a break at the first empty next entry, or a
									// close after a full loop.
									if (x + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
									{ 
										if (loLdcommon.gaSubbranchcode[x + 1].Trim() != string.Empty)
										{ 
											lcSubbranchcode = lcSubbranchcode + " OR "; 
										}
										else
										{
											lcSubbranchcode = lcSubbranchcode + ")";
											break;
										}
									}
								}
								// As with the branch list, an empty gaSubbranchcode yields " And
								// (1=0)".
								if (x == loLdcommon.gaSubbranchcode.Length) lcSubbranchcode = lcSubbranchcode + (x == 0 ? "1=0" : "") + ")";
							}
						}
						else
						{
							// With more than 75 entries and no individual login, lcBranchcode is
							// set to select text on userinfo for this firm and user. Its SUBSTR
							// end is Oracle's instr position of the 75th "),". lcSubbranchcode
							// stays empty on this path.
							lcBranchcode = "select allowed_branches from ";	
							lcBranchcode = lcBranchcode + " userinfo 	where  Dataset_id=" + loLdcommon.gcFirmnumber  + " And psswd='" + SqlText(loLdcommon.gcUserid) +"'" ;
							lcBranchcode = lcBranchcode + " And ( SUBSTR(allowed_branches,1,"  + "instr(allowed_branches,'),',1,75)" + ")";
						}

						
					}
						else
					{
                        // Without sub-HO, deals are limited to the user's own branch code.
                        lcBranchcode = lcBranchcode + " And send_branch_code ='" + SqlText(loLdcommon.gcBranchcode) + "'";
						
					}
				}
			}

			// The filled table is the method's return value on success.
			DataTable loDt = new DataTable();

            StringBuilder loStr = new StringBuilder();

                // The constant 's1.0' column and the many null placeholder columns give the result
                // a fixed set of column names. The file writer below reads only client_code,
                // deal_type, DealT_QTY, UCC_CODE, Dealt_Rate, seq_No and ACC_NO.
                loStr.AppendFormat("select  's1.0' ol3, B1.*, B2.* ,B3.* , B4.*,B5.*,B6.*,B7.* from ");
                loStr.AppendFormat("( ");
                loStr.AppendFormat("SELECT  ");
                loStr.AppendFormat("B.Dataset_Id, B.Client_Code2, B.Exchange_code, B.Booktype,B.settno, 'DPCM' pos_code, ");
                // A negative trade_no marks a sale: for example, -5 gives 'S', while 5 or 0 gives
                // 'B'.
                loStr.AppendFormat("B.Client_Code, B.Order_no Seq_No, B.UCC_CODE,  B.Contract_No, B.Dealt_Qty, B.Dealt_Rate,  ( CASE WHEN trade_no < 0 THEN 'S' ELSE 'B' End ) DEAL_TYPE, "); 
                // ACC_NO repeats the client code, and Seq_No above carries the order number.
                loStr.AppendFormat("B.Client_Code ACC_NO , Sd.Match_No nscclearingno, ");
                // Hh and Mi hold the hour (HH24) and minute of ordertime as text.
                loStr.AppendFormat("null UserCode, to_char(B.ordertime, 'HH24') Hh, null ProOrCli, null sebiNo, ");
                loStr.AppendFormat("null ORDERNO, null HANDICAP1, null HANDICAP2, null REFERENCE, null INITUSER, to_char(B.ordertime, 'MI') Mi,  ");
                loStr.AppendFormat("null ORDERDATE, null ORDERTIME, null REPORTTIME, null ORDERTYPE, null EXPIRYDATE1, null DAYORDERFLAG, null PENDINGQUANTITY, ");
                loStr.AppendFormat("null CANCELLED, null MEMBERTRID, null USERAPPRCODE, null CLIENTAPPRCODE1, null SETTLEMENTTYPE, null SETTLEMENTNO1, null BROKERAGEPERUNIT, null BROKERAGEAMOUNT, null BROKERAGETYPE,  ");
                loStr.AppendFormat("null MARKETRATE, null SCRIPCOND, null DISCLOSEDQUANTITY, null VOLUMEFREEZEQTY, null VOLUMEFREEZEREFQTY, 'REGL' DEALCATEGORY, null TRADINGSESSIONDATE, null REMAININGVOLUMEFREEZEQTY, null STOPLOSSTRIGGERPRTBAND, null STOPLOSSTRIGGERPRICE, null LASTMODIFIEDDATE, null LASTMODIFIEDTIME, null LASTMODIFIEDORDERTIME, null ACTIVATIONNO,  ");
                loStr.AppendFormat("null ORD_TYPE, null ORD_ENTRY_OPERATOR, null ADDED_OPERATOR, null MODIFIED_OPERATOR, null CONFIRMED, null PRO_CLI_STATUS, null FOREIGNSTATUS1, null NNF_REMARKS, null SAUDAFLAG, null SETTFLAG, null FAMILY_CODE1, null DEALER_CODE1,  ");
                loStr.AppendFormat("null MGT_CODE1, null PUNCHBY1, null CUR_OPER1, null MERGED, null ORIG_CLI_CODE1, null ORIG_TIME1, null UPLOADFORMARGIN, null POSTINGMARGINFLAG, null ORDERPROCESSFLAG, null ORIGINALQUANTITY, null SECONDCALLPOSTED, null REMOTE_CLIENT_CODE, null HITSOURCE, null ORDERPROCESSFLAGMCDXSX,  ");
                loStr.AppendFormat("null ORDERPROCESSFLAGMCX ,null pbroker_code , null sub_order_number , null IOC , null routingsor1 , null ORDER_INTERNAL , null ORDERTIMELTT ,null ORDER_REMARKS, null RMS_DECRYPT_FLAG, null RMS_WAIVE_ID, null RMSREASONCODE1, null RMSSOURCECODE1,  ");
                loStr.AppendFormat("Nrms.ots_code  uCC_Code1 , null REQUESTID,null UPLOADFORNSCCDS ");
                loStr.AppendFormat("    ,NVL(B.branch_code, sb.BRANCH_CODE) BRANCH_CODE, NVL(B.subbranch_code, SB.subbranch_code) SUBBRANCH_CODE, B.Send_Branch_Code CBRANCH_ID , null rce_code,   ");
                
                // Every branch, family, dealer and broker column below is filled from
                // Send_Branch_Code.
                loStr.AppendFormat("   B.Send_Branch_Code PBRANCH_ID,  ");
                loStr.AppendFormat("   B.Send_Branch_Code DBRANCH_ID,  ");
                loStr.AppendFormat("   B.Send_Branch_Code BRANCH,  ");
                loStr.AppendFormat("   B.Send_Branch_Code SEND_BRANCH,  ");
                loStr.AppendFormat("   B.Send_Branch_Code ENTRY_BRANCH_ID, ");
                loStr.AppendFormat("   B.Send_Branch_Code FAMILY_CODE, B.Send_Branch_Code SENDFAMILY, ");
                loStr.AppendFormat("   B.Send_Branch_Code RECEIVEFAMILY, ");
                loStr.AppendFormat("   B.Send_Branch_Code DEALER_CODE, ");
                loStr.AppendFormat("   B.Send_Branch_Code RECEIVEDEALER, ");
                loStr.AppendFormat("   B.Send_Branch_Code MAINBROKER ,  ");
                loStr.AppendFormat("   B.Send_Branch_Code MANAGED_BY_APPROVED_BY ,  ");


                loStr.AppendFormat("null FAMILY_CODE2, null CURRENT_DEALER_CODE1, null TELEPHONE_NO,  null HANDLING_CODE1, null PARTICIPANT_CODE1, null REP_COUNTER1  FROM PCM_DEALS_LOG B ");
                
                // The left join keeps deals that have no RMS code row; uCC_Code1 is then null.
                loStr.AppendFormat("  Left Join mimic1.NSE_RMS_CODE_MASTER  nrms on B.Dataset_Id = nrms.dataset_id and B.uCC_code = nrms.Nse_OTS_Code ");
                
                loStr.AppendFormat(" where ");
                // gcFirmnumber is inserted without quotes, so it is compared as a number.
                loStr.AppendFormat(" B.Dataset_Id ={0} ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat(" AND B.Exchange_Code ='{0}' ", SqlText(tcExchangecode));
                // The date's time part is dropped by the format, so to_date yields midnight and
                // only rows stored at that exact day value match.
                loStr.AppendFormat(" AND B.transaction_date = to_date('{0}', 'DD-MON-YYYY') ", tdTransactiondate.ToString("dd-MMM-yyyy"));
                // Regular book: non-zero quantity and settno from tnT1Settlement to tnSettlement
                // inclusive. For example, 101 and 102 select settlements 101 and 102, while a
                // lower bound above the upper bound matches nothing. The bracket opened here
                // closes after the odd-lot part.
                loStr.AppendFormat(" AND ((B.DEALT_QTY <>0 and (( B.settno between {0} And {1}) ) and B.booktype = '{2}' ) ", tnT1Settlement, tnSettlement, SqlText(tcT1booktypecode));

                // The odd-lot book is joined to the regular book with OR inside one bracket, so one
                // result set holds trades from both books and the firm, exchange, date and branch
                // conditions hold for both.
                loStr.AppendFormat(" OR ");
                loStr.AppendFormat(" (B.DEALT_QTY <>0 and  ((B.settno between {0} And {1}) ) and B.booktype = '{2}'))", tnT1OddlotSettlement, tnOddlotSettlement, SqlText(tcOddlotT1booktypecode));

                // The branch and family/dealer restrictions are appended last, before the closing
                // parenthesis of B1. They are empty when the user has no restriction.
                loStr.AppendFormat(lcBranchcode);
                loStr.Append(lcSubbranchcode);
                loStr.AppendFormat(") B1, ");
                loStr.AppendFormat("(  Select Client_Name FAMILY_NAME,INTRODUCER ,print_type from hhclient_master where Dataset_Id={0} AND  Client_Code2 =Client_Code and Client_Type='Z' ) B2, ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat("(  Select Client_Name CBRANCH_NAME,CLIENT_CODE CBRANCH_CODE from hhclient_master where Dataset_Id={0} AND  Client_Code2 =Client_Code and Client_Type='Z' ) B3, ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat("(  Select Client_Name PBRANCH_NAME,CLIENT_CODE PBRANCH_CODE from hhclient_master where Dataset_Id={0} AND  Client_Code2 =Client_Code and Client_Type='Z' ) B4, ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat("(  Select Client_Name DBRANCH_NAME,CLIENT_CODE DBRANCH_CODE from hhclient_master where Dataset_Id={0} AND   Client_Code2 =Client_Code and Client_Type='Z' ) B5, ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat("(  Select Client_Name PAN_NO, Networth from hhclient_master where Dataset_Id={0} AND  Client_Code2 =Client_Code ) B6, ", loLdcommon.gcFirmnumber);
                loStr.AppendFormat("(  Select Client_Name MEMBER_NAME, Client_Code MEMBER_CODE from hhclient_master where Dataset_Id={0} AND   Client_Code2 =Client_Code and Client_Type='Z') B7 ", loLdcommon.gcFirmnumber);

                

                // The adapter is stored on loLdcommon and is disposed in the finally block.
                loLdcommon.moDataadapter = new OracleDataAdapter(loStr.ToString(), loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDt);
                
                // No matching deals counts as failure, so no file is written and null is returned.
                if (loDt.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Trade available for Exchange Code " + tcExchangecode.Trim() + " Booktype :" + tcBooktype.Trim() + " Settlement No : " + tnSettlement.ToString() + " Not Found in Settlement_Master...Data Not Setup...plz check...";
                    
                    
                    if ( loLdcommon.gcConn.State ==ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    
                    loDt?.Dispose();
                    loExchangetable?.Dispose();
                    loSettlementmaster?.Dispose();
                    
                    loDt=null;
                    loExchangetable=null;
                    loSettlementmaster=null;
                    
                    return null;
                }

        //*******************************************             
                      
               string lcDirectory = string.Empty;
               
               // A blank path sends the file to the user's temp directory.
               if (tcFilepath.Trim() == "")
               {
                   lcDirectory = System.IO.Path.GetTempPath();
                
               }
               else
               {
                   lcDirectory = tcFilepath.Trim();
               }

               if (!System.IO.Directory.Exists(lcDirectory))
               {
                   // If the directory cannot be created, null is returned; the finally block still
                   // disposes the connection.
                   if (!loLdcommon.Createdirectory(lcDirectory))
                   {
                       return null;
                   }
               }

               string lcFilename = string.Empty;
               int lnPosted;
               // lnTotal and lnPosted are equal after a full write, because every fetched row is
               // written once.
               int lnTotal = loDt.Rows.Count;
               lnPosted =0;

               if (tcExchangeOperation.Trim() == "I")
               {
                   // The import file name is "CP", the transaction date as six yyMMdd digits, and
                   // "_IMPORT.txt".
                   lcFilename = lcDirectory + @"\CP" + tdTransactiondate.ToString("yyMMdd") + @"_IMPORT.txt";
                   // The StreamWriter(string) constructor creates the file or overwrites an
                   // existing one of the same name.
                   loStreamwriter = new StreamWriter(lcFilename);
                   for (int x = 0; x <= loDt.Rows.Count - 1; x++)
                   {
                       // Each import line has eight fields and no header: date, client code, B or
                       // S, quantity, UCC code, rate, sequence number and account number.
                       loStreamwriter.WriteLine(tdTransactiondate.ToString("dd/MM/yyyy") + "|" + Convert.ToString(loDt.Rows[x]["client_code"]).Trim() + "|"
                           + Convert.ToString(loDt.Rows[x]["deal_type"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["DealT_QTY"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["UCC_CODE"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["Dealt_Rate"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["seq_No"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["ACC_NO"]).Trim());
                       lnPosted++;
                 }
                   if (loStreamwriter != null)
                   {
                       loStreamwriter.Close();
                   }
 

               }
               else
               {
                   // The export file name ends with the exchange's exchange_operation value, so it
                   // depends on the exchange row checked earlier.
                   lcFilename = lcDirectory + @"\CP" + tdTransactiondate.ToString("yyMMdd") + @"_" + Convert.ToString(loExchangetable.Rows[0]["exchange_operation"]).Trim() + ".txt";
                   loStreamwriter = new StreamWriter(lcFilename);
                   // The header names the seven fields written on each line below; unlike the
                   // import layout, the UCC code is left out.
                   loStreamwriter.WriteLine("Trade_Date|Account_No|Buy_Sell|Trade_Qty|Trade_Rate|Seq_No|BP_ID");
                   for (int x = 0; x <= loDt.Rows.Count - 1; x++)
                   {
                       loStreamwriter.WriteLine(tdTransactiondate.ToString("dd/MM/yyyy") + "|" + Convert.ToString(loDt.Rows[x]["client_code"]).Trim() + "|"
                           + Convert.ToString(loDt.Rows[x]["deal_type"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["DealT_QTY"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["Dealt_Rate"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["seq_No"]).Trim() + "|" + Convert.ToString(loDt.Rows[x]["ACC_NO"]).Trim());
                       lnPosted++;
                   }
                   if (loStreamwriter != null)
                   {
                       loStreamwriter.Close();
                   }
 

               }


               // Statistics are recorded twice with the same file, counts, size and write time:
               // once for the regular book and settlement, once for the odd-lot book. The writer
               // is already closed, so the file size read here is final.
               loLdcommon.setUserImportFilesstat(tdTransactiondate, "CLN", lcFilename, tcExchangecode, tcBooktypecode, tnSettlement, lnTotal, lnPosted, new FileInfo(lcFilename).Length, System.IO.File.GetLastWriteTime(lcFilename), 0, 0);
               loLdcommon.setUserImportFilesstat(tdTransactiondate, "CLN", lcFilename, tcExchangecode, tcOddlotbooktypecode, tnOddlotSettlement, lnTotal, lnPosted, new FileInfo(lcFilename).Length, System.IO.File.GetLastWriteTime(lcFilename), 0, 0);
               tcClientcodeFiletoimport = lcFilename;

               // The success message does not start with "OK"; callers tell success by the
               // non-null return value.
               loLdcommon.gcErrormessage = "Records Picked up : " + loDt.Rows.Count.ToString();


               
				if ( loLdcommon.gcConn.State ==ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				
                // Both branches already closed the writer, and closing a StreamWriter again has no
                // effect.
                if (loStreamwriter != null) { loStreamwriter.Close(); }  
                
				loStreamwriter = null;
    
				loStr?.Clear();
				loStr = null;

                loExchangetable?.Dispose();
                loExchangetable=null;
				
				
                loSettlementmaster?.Dispose();
                loSettlementmaster=null;
                
                // The table is returned undisposed, so the caller owns it.
                return loDt;
			

			}
				
			catch(Exception loException)
			{
				int lnLineno=0;
                

                if (Regex.IsMatch(loException.StackTrace, @":line \d+"))
                {
                    if (Regex.Match(loException.StackTrace, @":line \d+").Index > 0)
                    {
                        lnLineno = Convert.ToInt32(Regex.Match(loException.StackTrace, @":line \d+").Value.Substring(6));
                    }
                }
            

				loLdcommon.gcErrormessage = "Failed in Function Execution  : " + loException.Message + System.Environment.NewLine + "Function " + MethodInfo.GetCurrentMethod().Name + " Error at Line No :" + lnLineno.ToString();	
                loLdcommon.WriteToErrorLog(MethodInfo.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcCommandText);    
				
				
				
				if ( loLdcommon.gcConn.State ==ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				
				 if (loStreamwriter != null)
				{
					loStreamwriter.Close();
				}
				
				
				// Even if a file was written before the exception, the caller gets no path.
				tcClientcodeFiletoimport =null;
				
				
				return null;


			}
            finally
            {
                // The finally block runs after success and after failure, so loLdcommon.gcConn is
                // null when the call returns from the try block. The caller must supply a new
                // connection before calling again.
                loLdcommon.moDataadapter?.Dispose();  loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose(); loLdcommon.gcConn = null; 

            }
					
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a '...' SQL literal, so AB'C
		/// becomes AB''C. Convert.ToString turns a null object into an empty string.
		/// </summary>
		private static string SqlText(object tvValue)
		{
			return Convert.ToString(tvValue).Replace("'", "''");
		}
		
	}
}
