/*
 * Loads, as a DataTable, the cancelled contracts paid with pay method '9' for one firm and a date
 * range, using the Oracle connection held on the shared ldclasslibrary object. The method first
 * checks the connection and the process bitness. It then builds optional branch and family filters
 * as OR groups of bind parameters from that object's arrays and appends them to one large query.
 * Failures and empty results return null with a message in gcErrormessage. The finally block
 * always disposes the adapter and the connection and clears both fields, so the object needs a new
 * open connection before the next call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;
using Ldcommon;
using System.Diagnostics;
using System.Reflection;

namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the filled table on success. It returns null with gcErrormessage set when the
        /// connection is not open, when the process is 32-bit on a 64-bit OS, when no row matches,
        /// or when any exception is raised. Only the date part of both arguments is used.
        /// </summary>
        public DataTable Contractcancellation(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate)
        {
            // Declared outside the try block so the catch block can pass the SQL text built so far
            // to the error log.
            string lcSqlstr = string.Empty;
            try
            {
                // An unopened connection returns null here without closing, but the finally block
                // still disposes it and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "데이터베이스가 오픈되지 않았습니다";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is rejected before any query runs.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "64비트용 프로그램을 사용하셔야 됩니다.";

                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }

                }
                string lcBranchstr = string.Empty;
                string lcFamilystr = string.Empty;
                List<OracleParameter> loParameters = new List<OracleParameter>();

                // Filters apply only to branch ids that start with "O" and are not "O001". Any
                // other id, "O001" included, gets no branch or family restriction. An empty
                // gcBranchid makes Substring throw and ends in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "O")
                {
                    if (loLdcommon.gcBranchid != "O001")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i = 1;
                            lcBranchstr = " And (";

                            for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                            {
                                lcBranchstr += "A.Branchcode in(:pBranchho" + i + ")";
                                // Each element gets its own numbered bind name, and parameters are
                                // added in the order their placeholders appear in the text. That
                                // order matters because ODP.NET binds by position unless
                                // BindByName is set.
                                loParameters.Add(new OracleParameter("pBranchho" + i, (object)loLdcommon.gaSubbranchho[i] ?? DBNull.Value));
                                // The group is closed at the first blank entry, or after the loop
                                // when the array is full. A null element at i + 1 throws on Trim
                                // and ends in the catch block.
                                if ((i + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                {
                                    if (loLdcommon.gaSubbranchho[i + 1].Trim() != String.Empty)
                                    {
                                        lcBranchstr += " OR ";
                                    }
                                    else
                                    {
                                        lcBranchstr += " )";
                                        break;
                                    }
                                }
                            }
                            // This is true only when the loop ran to the end without meeting a
                            // blank entry; after a break, i is smaller than Length.
                            if (i == loLdcommon.gaSubbranchho.Length) lcBranchstr += " )";
                            // The family group is built only under gnSubho 1, and only when at
                            // least one of these flags is 1.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                i = 0;
                                lcFamilystr += " And (";
                                for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                {
                                    // The first flag that is 1, checked in this order, picks the
                                    // one column every entry is compared with. For the dealer and
                                    // introducer filters, a telephone column replaces the code
                                    // when Introducetype is '7'.
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcFamilystr += " Y.Upperfamilycode in(:pFamily" + i + ")";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcFamilystr += " Y.Subfamilycode in(:pFamily" + i + ")";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcFamilystr += " decode(Y.Introducetype,'7',Y.Femaletel,Y.Dealercode) in(:pFamily" + i + ")";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcFamilystr += " Y.CurrentDealer in(:pFamily" + i + ")";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcFamilystr += " Y.Teamleader in(:pFamily" + i + ")";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcFamilystr += " decode(Y.Introducetype,'7',Y.Mobileidtel,Y.Introducer) in(:pFamily" + i + ")";
                                    }
                                    else
                                    {
                                        lcFamilystr += " Y.Branchcode in(:pFamily" + i + ")";
                                    }
                                    // Bound as pFamily0, pFamily1 and so on, after all branch
                                    // parameters, which matches their position in the text after
                                    // lcBranchstr.
                                    loParameters.Add(new OracleParameter("pFamily" + i, (object)loLdcommon.gaSubbranchcode[i] ?? DBNull.Value));

                                    if ((i + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchcode[i + 1].Trim() != String.Empty)
                                        {
                                            lcFamilystr += " OR ";
                                        }
                                        else
                                        {
                                            lcFamilystr += " )";
                                            break;
                                        }
                                    }
                                }
                                if (i == loLdcommon.gaSubbranchcode.Length) lcFamilystr += " )";

                            }
                        }
                        else
                        {
                            // This string has no leading space, but the text it follows ends in a
                            // space, so the joined SQL still reads correctly.
                            lcBranchstr = "And (A.Branchcode in(:pBranchcode" + "))";
                            loParameters.Add(new OracleParameter("pBranchcode", (object)loLdcommon.gcBranchcode ?? DBNull.Value));
                        }
                    }
                }

                lcSqlstr = string.Empty;
                lcSqlstr += " Select Distinct a.Contractnumber, a.Branchcode,Cfopme(A.Branchcode) as Branchname, a.Customername,  Cfcustomeraddress(A.Contractnumber) as caddr,  " ;
                lcSqlstr += "       A.Productname,  A.Productnumber,  g.Productgroupname,  Q.Dealername,";
                lcSqlstr += "       A.Contractdate,  A.Cancellationdate,  b.Ccname,  e.Chargegroup,";
                lcSqlstr += "       d.Cflname,  f.Paymethodname,  decode(nvl(K.Cancelwon,0),0, A.Nowon,nvl(K.Cancelwon,0)) as wonpricesale, Decode(A.Paymethod,'9',decode(nvl(K.Canceldani,0),0,0,nvl(K.Canceldani,0)-nvl(M.Refundwon,0)),decode(nvl(K.Cancelwon,0),0, A.Nowon-M.Refundwon,nvl(K.Cancelwon,0)-nvl(M.Refundwon,0))) as wonprice   ";

                lcSqlstr += "      ,h.Distwon,h.Distplussum,h.Distminussum,  ";
                lcSqlstr += "    Nvl((SELECT Round(Sum(Ssvalue),2) ";
                lcSqlstr += " FROM Tscontract Z, Tsserial Y, Tsbom X, Tsproduct X1, Tsservicemutong X2 ";
                lcSqlstr += " WHERE Z.Contractnumber = Y.Contractnumber AND Y.Productnumber = X.Productnumber and X.Productnumber=X1.Productnumber ";
                lcSqlstr += " and X1.Mutonggrade = X2.Mutonggrade ";
                // Filmotongprice sums Ssvalue to two decimals over the contract's serials whose
                // product has a mutong grade. It counts only rows where Nonsalesdate is null and
                // Brokerincludeyn is 'Y', and becomes 0 when there are no such rows.
                lcSqlstr += " and Z.Nonsalesdate is null and Z.Brokerincludeyn = 'Y' AND Z.Contractnumber = A.Contractnumber ), 0) Filmotongprice,";
                lcSqlstr += "  H.Brokerratio B,  ";
                // Branchvalue is chosen by I.Mankind: 'B' uses the family function with 'F', and
                // 'S' uses Supportamt. Anything else goes by Supporttruck: 0 sums the contract's
                // Tsbomdist rows of kind 'B', '99' gives 0, and other values call the service
                // function with 1 mapped to '1', 4 to '2' and the rest to 'K'. Each result is
                // scaled by the Brokerratio percent and rounded, so Supportamt 200000 at ratio 30
                // gives 60000. Null becomes 0.
                lcSqlstr += "    Nvl(Decode(I.Mankind, 'B', Round(Cfmanfamilygubun(Z.Agreementnumber, A.Branchcode, 'F') * (H.Brokerratio / 100)), 'S', Round(H.Supportamt * (H.Brokerratio / 100)),  Round((Decode(H.Supporttruck, 0,  (Select sum(P.Distwon) from Tsbomdist P  where P.Contractnumber=A.Contractnumber and p.distmankind = 'B') ,'99',0,Cfvalueservicefamilygubun(Z.Agreementnumber, A.Branchcode, 'F', Decode(H.Supporttruck,1,'1',2,'K',Decode(H.Supporttruck,3,'K',Decode(H.Supporttruck,4,'2','K')))))) * (H.Brokerratio / 100))),  0) AS Branchvalue, ";
                // Submanvalue follows the same rules with the 'FS' code, with two differences.
                // Supporttruck 99 forces 0 before anything is computed, and there is no Tsbomdist
                // sum case.
                lcSqlstr += "    Decode(H.Supporttruck, 99,0,Nvl(Decode(I.Mankind, 'B', Round(Cfmanfamilygubun(Z.Agreementnumber, A.Branchcode, 'FS') * (H.Brokerratio / 100)),'S', Round(H.Supportamt * (H.Brokerratio / 100)), Round(Cfvalueservicefamilygubun(Z.Agreementnumber, A.Branchcode, 'FS', Decode(H.Supporttruck,1,'1',2,'K',Decode(H.Supporttruck,3,'K',Decode(H.Supporttruck,4,'2','K')))) * (H.Brokerratio / 100))), 0)) AS Submanvalue, ";

                // DECODE(COUNT(*), 0, 1, COUNT(*)) keeps the divisor from being zero. The outer
                // zero check covers the case where the sum is zero or there are no rows.
                lcSqlstr += "    (SELECT DECODE(NVL(SUM(DECODE(L.Disttrl,'1',L.Distwon,'2',L.Distwon,0)), 0),0,0,ROUND((SUM(DECODE(L.Disttrl,'1',L.Distwon,'2',L.Distwon,0)) / DECODE(COUNT(*), 0, 1, COUNT(*))) * (H.REF / 100)))  " ;
                // Only the '1' and '2' amounts are summed, but rows of every Disttrl count in the
                // divisor. Distwon 1000 ('1'), 3000 ('2') and 500 ('3') give 4000 / 3 * REF 50 /
                // 100, which rounds to 667. Distmankind comes from Supporttruck: 0 and 1 give 'B',
                // 2 to 4 give 'K', 5 gives 'D' and 8 gives 'H'.
                lcSqlstr += "     FROM TSBOMDISTABC L  WHERE  L.Distmankind=DECODE(H.SUPPORTTRUCK, 0,'B',1,'B',2,'K',3,'K',4,'K',5,'D',8,'H','') " ;
                lcSqlstr += "     AND L.Contractnumber=A.Contractnumber) As Stamp, ";

                // UCASHVALUE takes the contract's '1' and '2' amounts under distribution code
                // '0131', scaled by the UNIVRATE percent and rounded. A zero or missing sum gives
                // 0.
                lcSqlstr += "    (SELECT Decode(Nvl(Sum(Decode(L.Disttrl,'1',L.Distwon,'2',L.Distwon,0)),0),0,0,Round(Sum(Decode(L.Disttrl,'1',L.Distwon,'2',L.Distwon,0)) * (H.UNIVRATE / 100))) ";
                lcSqlstr += "    FROM TSBOMDISTABC L ";
                lcSqlstr += "    WHERE L.Distcode = '0131' ";
                lcSqlstr += "    AND L.Contractnumber = A.Contractnumber) AS UCASHVALUE, ";


                // Joins the sales firm name and number with '/', and the dong and ho numbers with
                // the '호' suffix.
                lcSqlstr += "       G.TEMPFLAG, A.salesfirmname || '/'|| A.salesfirmnumber as salesfirmnumber,  i.bbdongno||''||i.bbhosu||'호' as bbdongno, g.productgroupcode, a.productcode   ";

                // A merges both contract tables into one column list. Rows from tstongcontract
                // keep gubun only when it is '1' or '2', and always have a null productclass.
                lcSqlstr += " from (select gubun, contractnumber, branchcode, customername, mclcode, custdrivenumber, familycode, salesfirmname, salesfirmnumber, postcode, customeraddress1, customeraddress2, customertelnumber1, customertelnumber2, customertelnumber3, customertelnumber4, customerjuminno, productname, productnumber, productcode, dealerpostcode, dealeraddress1, dealeraddress2, dealertelnumber1,    dealertelnumber2, dealertelnumber3, dealercode, introducepostcode, introduceaddress1, introduceaddress2, introducetelphone1, introducetelphone2, introducetelphone3, contractdate, cancellationdate, carownergubun, custstayuninnumber, contractdeletedate,courtname, preparation, carownername, facilcode, carkindfactorycode, carkindcode, exhaluseratio, usekindcode, contractordegree,contractornumber, deliveralloccode, departuredate, agreementnumber, nowon, paymethod, checkamt, checkdate, checkbankcode, checkbankname, cardclass, cardjoinname, carddocnumber, carddanal, cardfinalterm, cardfinaltermmm, assynchrohigh, assynchrolow, channelmethod,movingname, movingpostcode, movingaddress1, movingaddress2, movingtel, newcarname, usercode, usedate, usetime, chargegroup, inductiongroup, saleprodnamecode, salefirmname, productclass, businessflag,introducetype, introducecode, mobileid, firmnumber, compdrivenumber from tscontract union all select case when a.gubun = '1' then '1'  when a.gubun = '2' then '2'  else '' end as gubun, contractnumber, branchcode, customername, mclcode, custdrivenumber, familycode, salesfirmname, salesfirmnumber, postcode, customeraddress1, customeraddress2, customertelnumber1, customertelnumber2, customertelnumber3, customertelnumber4, customerjuminno, productname, productnumber, productcode, dealerpostcode, dealeraddress1, dealeraddress2, dealertelnumber1,    dealertelnumber2, dealertelnumber3, dealercode, introducepostcode, introduceaddress1, introduceaddress2, introducetelphone1, introducetelphone2, introducetelphone3, contractdate, cancellationdate, carownergubun, custstayuninnumber, contractdeletedate, courtname, preparation, carownername, facilcode, carkindfactorycode, carkindcode, exhaluseratio, usekindcode, contractordegree,contractornumber, deliveralloccode, departuredate, agreementnumber, nowon, paymethod, checkamt, checkdate, checkbankcode, checkbankname, cardclass, cardjoinname, carddocnumber, carddanal, cardfinalterm, cardfinaltermmm, assynchrohigh, assynchrolow, channelmethod,movingname, movingpostcode, movingaddress1, movingaddress2, movingtel, newcarname, usercode, usedate, usetime, chargegroup, inductiongroup, saleprodnamecode, salefirmname, null productclass, businessflag,introducetype, introducecode, mobileid, firmnumber, compdrivenumber from tstongcontract) A, ";

                lcSqlstr += "       tsproduct g, tsbrokerate h, (select * from tscompmember    where dealerdate = (select max(dealerdate) from tscompmember where dealercode = '0000')   and dealercode = '0000')  i, tsbillmethod e, ccode b, cflive d, tspaymethod f , tsbank j , TSDEALBROKER Q";

                // The optional filter text is appended right after the fixed outer joins, so its
                // parameters come before pFirmnumber in both the text and the list.
                lcSqlstr += " where A.dealercode = i.dealercode(+) and g.productgroupcode = e.Billmethodcode (+)  and a.Contractnumber=K.Contractnumber(+) " + lcBranchstr + lcFamilystr;
                lcSqlstr += "   and A.firmnumber in(:pFirmnumber" + ")";
                loParameters.Add(new OracleParameter("pFirmnumber", (object)loLdcommon.gcFirmnumber ?? DBNull.Value));
                // The dates are written into the SQL text as yyyyMMdd and read back with the same
                // mask. Only the date part of tdStartdate is used, so the range begins at
                // midnight of that day.
                lcSqlstr += "   and A.cancellationdate between to_date('" + tdStartdate.ToString("yyyyMMdd") + "','yyyymmdd')";
                lcSqlstr += " and to_date('" + tdEnddate.ToString("yyyyMMdd") + "','yyyymmdd')";
                // Adding one day less one minute sets the upper bound at 23:59 of the end day, so
                // cancellations made during that day are included.
                lcSqlstr += "+1-1/1440 ";
                lcSqlstr += "   and A.mclcode = '1'   and A.mclcode=b.mclcode and A.productclass=b.productclass " ;
                lcSqlstr += "   and A.contractordegree = h.contractordegree and A.channelmethod = h.channelmethod " ;
                lcSqlstr += "   and A.carownergubun=d.cflcode(+) and A.paymethod=f.pmcode(+) " ;
                lcSqlstr += "   and A.productgroupcode=g.productgroupcode and substr(i.dealerdate||i.firmnumber||i.dealertelphone,-9,9)=a.firmnumber    " ;
                // Keeps a row only when its cancellation day is the latest one recorded in
                // tscontract for the same customer, contract code and product. Earlier
                // cancellations of the same item drop out.
                lcSqlstr += "    And to_char(A.Cancellationdate,'yyyymmdd')= (SELECT max(to_char(Y.Cancellationdate,'yyyymmdd')) FROM Tscontract Y WHERE Y.Customercode=A.Customercode AND Y.Contractcode=A.Contractcode and Y.Productnumber=A.Productnumber) " ;
                lcSqlstr += "   and substr(i.proarmydate||i.firmnumber||i.dealertelphone,-9,9)=a.firmnumber ";
                lcSqlstr += "   and decode(A.introducetype,'7',decode(A.mobileid,'O2O',A.mobileid,'CHANNELTALK','CHANNELTALK'),'')=j.bankcode(+) " ;
                // The broker row must belong to the same dealer and stay destination, and its
                // validity range must contain the cancellation date.
                lcSqlstr += "   and A.paymethod = '9'  and A.Dealercode=Q.Dealercode  AND A.Staydest=Q.Staydest and A.Cancellationdate between Q.Fromdate and Q.Todate ";

                lcSqlstr += " Order by a.Cancellationdate, a.Settledate, a.Contractdate, a.Contractnumber";

                // The adapter is kept on the shared object so the finally block can dispose of it
                // whichever way the method exits.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.Parameters.AddRange(loParameters.ToArray());

                DataTable loCancellations = new DataTable();
                // Fill runs on the connection the caller has already opened.
                loLdcommon.moDataadapter.Fill(loCancellations);

                // No matching rows is reported as null with a message, the same as an error, so
                // callers must read gcErrormessage to tell the two cases apart.
                if (loCancellations.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "해당조건에 맞는 데이터가 없습니다.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loCancellations?.Dispose();
                    loCancellations = null;
                    lcSqlstr = null;
                    return null;
                }


                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lcSqlstr = null;
                // The table is not disposed here; the caller owns it.
                return loCancellations;

            }
            catch (Exception loException)
            {
                string lcMessage = string.Empty;

                // When the stack trace mentions line numbers, in English or Korean, the text after
                // "Row" is cut out and appended to the message. If "Row" is absent, IndexOf
                // returns -1 and the cut starts at the sixth character.
                if (Regex.IsMatch(loException.StackTrace, @"lines|줄"))
                {
                    if (Regex.Match(loException.StackTrace, @"lines|줄").Index > 0)
                        lcMessage = Convert.ToString(loException.StackTrace.Substring(loException.StackTrace.IndexOf("Row", 0) + 6));
                }

                loLdcommon.gcErrormessage =
                    "An error has occurred.(오류가 발생했습니다.) : " + loException.Message + Environment.NewLine
                    + "Exception Source(오류발생) : " + MethodBase.GetCurrentMethod().Name + " 프로그램의 "
                    + lcMessage;

                // The log receives the SQL text built up to the point of failure, which is the
                // full query when Fill threw.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, loException.StackTrace,
                loLdcommon.gcErrormessage, "", "contract", lcSqlstr);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // Runs on every exit, the early returns included, so gcConn is always null
                // afterwards. The caller must assign and open a new connection before calling
                // again on this object.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }
}
