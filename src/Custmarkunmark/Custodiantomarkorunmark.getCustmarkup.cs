/*
 * Builds one long Oracle query from numbered StringTable texts, the caller's dates, settlement,
 * client and scrip filters, and the session's firm and branch settings, then runs it on the
 * session connection and returns the rows. getCustmarkup works in a fixed order: connection and
 * process checks, settlement filter defaults, branch and dealer strings, client and scrip filters,
 * and then the query text. The query has a part built with tcCashsettlementFilter and
 * lcBranchcodes, a part built with tcFoSettlementFilter and lcBranchcodesho, and a tail, each
 * assembled with gfAppendText runs. State is shared through loLdcommon: gcConn gives the
 * connection, moDataadapter holds the adapter, and gcErrormessage carries the outcome text. On
 * every exit, including the null returns, the finally block disposes the connection and sets
 * gcConn to null, so each call needs a newly assigned connection.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using Ldcommon;
using Loader;
using System.Text.RegularExpressions;

namespace Custmarkunmark
{
    public partial class Custodiantomarkorunmark:BLL.BllDisposable
    {
   
       
        /// <summary>
        /// Returns the filled table, or null with the reason in gcErrormessage when the connection
        /// is not open, a 32-bit process runs on a 64-bit OS, both settlement filters are empty,
        /// the query returns no rows, or any exception is thrown. Only tnAngleselection == 2 adds
        /// the extra fragments; any other value leaves them out.
        /// </summary>
        public DataTable getCustmarkup(ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, string tcCashsettlementFilter, string tcFoSettlementFilter, string tcTrantype,string tcClientfilter,string tcScripfilter,int tnAngleselection)
        {
            // Declared outside the try so the catch block can pass the query, as far as it has
            // been built, to the error log; it is still empty if the failure comes before the
            // query is started.
            string lcSql = string.Empty;

            try
            {
                DataTable loDatatable = new DataTable();

                // When the connection is not open, the method returns without closing it, but the
                // finally block still disposes it and clears gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.gfGetValueFromOLEDBConnection(222524);
                    return null;
                }
                else if(Environment.Is64BitOperatingSystem)
                {
                    if(Environment.Is64BitProcess==false)
                    {
                        loLdcommon.gcErrormessage = StringTable.gfGetValueFromOLEDBConnection(153);
                        if(loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();    
                        }
                        return null;
                    }
                }
                // Null is returned only when both settlement filters are empty; if just one is
                // empty, it gets a default text below so that both query parts always have a
                // settlement filter.
                if (string.IsNullOrEmpty(tcCashsettlementFilter))
                {
                    if (string.IsNullOrEmpty(tcFoSettlementFilter))
                    {
                        loLdcommon.gcErrormessage = StringTable.gfGetValueFromOLEDBConnection(973067);
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                if (string.IsNullOrEmpty(tcCashsettlementFilter))
                {
                    tcCashsettlementFilter = StringTable.gfGetValueFromOLEDBConnection(973152);
                }
                if (string.IsNullOrEmpty(tcFoSettlementFilter))
                {
                    tcFoSettlementFilter = StringTable.gfGetValueFromOLEDBConnection(973292);
                }
                string lcBranchcodes = string.Empty;
                string lcBranchcodesho = string.Empty;
                string lcSubbranchcodeDealer = string.Empty;
                // Branch strings are built only when the first character of gcBranchid equals text
                // 498 and gcBranchid differs from text 501; otherwise lcBranchcodes and
                // lcBranchcodesho stay empty and the query gets no branch text. An empty
                // gcBranchid makes Substring throw, which sends control to the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == StringTable.gfGetValueFromOLEDBConnection(498)) //to give filter branch wise
                {

                    if (loLdcommon.gcBranchid != StringTable.gfGetValueFromOLEDBConnection(501))
                    {
                        // With gnSubho == 1 the strings list every entry of gaSubbranchho; any
                        // other value uses the single gcBranchcode with its own prefix texts (2033
                        // and 2072).
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnIndex = 1;
                            lcBranchcodes = StringTable.gfGetValueFromOLEDBConnection(512);
                            lcBranchcodesho = StringTable.gfGetValueFromOLEDBConnection(512);
                            // Each code is wrapped as text 525 (or 561) + code + text 556. Text
                            // 700 goes between codes while the next entry is non-blank. A blank
                            // next entry adds text 709 and stops the loop. The last entry adds
                            // neither. Example: codes A, B, C give 512, 525 A 556, 700, 525 B 556,
                            // 700, 525 C 556. Codes A, blank, C give 512, 525 A 556, 709, and C is
                            // never read.
                            for (lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchho.Length - 1; lnIndex++)
                            {
                                lcBranchcodes = lcBranchcodes + StringTable.gfGetValueFromOLEDBConnection(525) + loLdcommon.gaSubbranchho[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                lcBranchcodesho = lcBranchcodesho + StringTable.gfGetValueFromOLEDBConnection(561) + loLdcommon.gaSubbranchho[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);

                                if (lnIndex + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                {
                                    if (loLdcommon.gaSubbranchho[lnIndex + 1].Trim() != string.Empty)
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.gfGetValueFromOLEDBConnection(700);
                                        lcBranchcodesho = lcBranchcodesho + StringTable.gfGetValueFromOLEDBConnection(700);
                                    }
                                    else
                                    {
                                        lcBranchcodes = lcBranchcodes + StringTable.gfGetValueFromOLEDBConnection(709);
                                        lcBranchcodesho = lcBranchcodesho + StringTable.gfGetValueFromOLEDBConnection(709);
                                        break;
                                    }
                                }
                            }

                            // The outer test makes sure at least one of the seven flags is 1.
                            // Inside the loop, the first flag set in the order Family, SubFamily,
                            // Dealer, CurDealer, Teamleader, Introducer picks the prefix text. The
                            // final else (text 1025) is reached only when none of those six is
                            // set, so it covers the case where gnRelationshipfilter alone is 1.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1)
                            {
                                lnIndex = 0;
                                lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(512);
                                for (lnIndex = 0; lnIndex <= loLdcommon.gaSubbranchcode.Length - 1; lnIndex++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(712) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(745) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(784) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(589252) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(931) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(974) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }
                                    else
                                    {
                                        lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(1025) + loLdcommon.gaSubbranchcode[lnIndex] + StringTable.gfGetValueFromOLEDBConnection(556);
                                    }

                                    // Uses the same joining rule as the branch loop: text 700
                                    // before a non-blank next code, text 709 and a stop before a
                                    // blank one, and nothing after the last code.
                                    if (lnIndex + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnIndex + 1].Trim() != string.Empty)
                                        {
                                            lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(700);
                                        }
                                        else
                                        {
                                            lcSubbranchcodeDealer = lcSubbranchcodeDealer + StringTable.gfGetValueFromOLEDBConnection(709);
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            lcBranchcodes = lcBranchcodes + StringTable.gfGetValueFromOLEDBConnection(2033) + loLdcommon.gcBranchcode + StringTable.gfGetValueFromOLEDBConnection(556);
                            lcBranchcodesho = lcBranchcodesho + StringTable.gfGetValueFromOLEDBConnection(2072) + loLdcommon.gcBranchcode + StringTable.gfGetValueFromOLEDBConnection(556);
                        }

                    }

                }

                string lcTrantypeNames = string.Empty;
                // Only an exact match with text 973444 selects 973477; any other value, including
                // null, selects 477412.
                if (tcTrantype == StringTable.gfGetValueFromOLEDBConnection(973444))
                {
                    lcTrantypeNames = StringTable.gfGetValueFromOLEDBConnection(973477);
                }
                else
                {
                    lcTrantypeNames = StringTable.gfGetValueFromOLEDBConnection(477412);
                }
                string lcClientfilter = string.Empty;
                string lcClientfilterSett = string.Empty;
                string lcScripfilter = string.Empty;
                string lcScripfilterSett = string.Empty;
                // A null, empty or whitespace-only filter leaves both client strings empty, so the
                // query gets no client condition; the same rule applies to the scrip filter below.
                if(!string.IsNullOrWhiteSpace(tcClientfilter))
                {
                    // Single quotes are doubled before text 488719 is replaced. This keeps any
                    // quotes inside the replacement text from being doubled as well. Swapping the
                    // two Replace calls would change the result whenever the replacement text
                    // contains a quote.
                    lcClientfilter = StringTable.gfGetValueFromOLEDBConnection(588748) + tcClientfilter.Replace("'", "''").Replace(StringTable.gfGetValueFromOLEDBConnection(488719), StringTable.gfGetValueFromOLEDBConnection(588793)) + StringTable.gfGetValueFromOLEDBConnection(588836);
                    // The Sett variant uses the same input but a different prefix and replacement
                    // text; it goes into the second query part, where lcClientfilter goes into the
                    // first.
                    lcClientfilterSett = StringTable.gfGetValueFromOLEDBConnection(973482) + tcClientfilter.Replace("'", "''").Replace(StringTable.gfGetValueFromOLEDBConnection(488719), StringTable.gfGetValueFromOLEDBConnection(973531)) + StringTable.gfGetValueFromOLEDBConnection(588836);
                }
                if (!string.IsNullOrWhiteSpace(tcScripfilter))
                {
                    lcScripfilter = StringTable.gfGetValueFromOLEDBConnection(588843) + tcScripfilter.Replace("'", "''").Replace(StringTable.gfGetValueFromOLEDBConnection(488719), StringTable.gfGetValueFromOLEDBConnection(588888)) + StringTable.gfGetValueFromOLEDBConnection(588836);
                    lcScripfilterSett = StringTable.gfGetValueFromOLEDBConnection(973578) + tcScripfilter.Replace("'", "''").Replace(StringTable.gfGetValueFromOLEDBConnection(488719), StringTable.gfGetValueFromOLEDBConnection(973627)) + StringTable.gfGetValueFromOLEDBConnection(588836);
                }

                // This single format is applied to both dates in both query parts, so the start
                // and end dates are always written the same way.
                string lcDateformat = StringTable.gfGetValueFromOLEDBConnection(220200);

                lcSql = StringTable.gfGetValueFromOLEDBConnection(973674);
                lcSql = gfAppendText(lcSql,
                    973699, 973780, 973887, 973998, 974109, 974194, 974275, 974366, 974447, 974534,
                    974714, 974797, 974870, 974959, 975052, 975129, 975192, 975273, 975346, 975419,
                    975500, 975585, 975658, 975769, 975899, 975988, 976099, 976204, 976325, 976422,
                    976483, 976556, 976633);
                // For angle 2, text 976708 is placed before 976779; the same check adds fragments
                // at four more points further on.
                if(tnAngleselection==2)
                {
                    lcSql += StringTable.gfGetValueFromOLEDBConnection(976708);
                }
                lcSql += StringTable.gfGetValueFromOLEDBConnection(976779);
                // The firm number is inserted three times in this part (204, 208, 210), three
                // times in the second part (228, 232, 234) and three times in the tail (245, 247,
                // 249), always as gcFirmnumber with no escaping.
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(976872) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(976935) + tdStartdate.ToString(lcDateformat) + StringTable.gfGetValueFromOLEDBConnection(977020);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977053) + tdEnddate.ToString(lcDateformat) + StringTable.gfGetValueFromOLEDBConnection(977020);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977140) + lcTrantypeNames + StringTable.gfGetValueFromOLEDBConnection(556);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977211) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823);
                lcSql += StringTable.gfGetValueFromOLEDBConnection(977284);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977383) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823);
                // The settlement, client and scrip filters are appended back to back with nothing
                // between them, so each non-empty filter string has to carry its own leading text.
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977458) + tcCashsettlementFilter + lcClientfilter + lcScripfilter;
                lcSql += StringTable.gfGetValueFromOLEDBConnection(977559);
                // lcBranchcodes is empty when no branch filtering applies, so this step then adds
                // only text 977695.
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(977695) + lcBranchcodes;
                if (tnAngleselection == 2)
                {
                    lcSql = gfAppendText(lcSql, 977839, 977942, 978037);
                }
                lcSql = gfAppendText(lcSql,
                    978106, 978139, 978226, 978331, 978440, 978549, 978640, 978727, 978820, 978907,
                    978996, 979190, 979279, 979358, 979453, 979552, 979635, 979700, 979787, 979866,
                    979945, 980032, 980123, 980202, 980319, 980400, 980495, 980606, 980717, 980844,
                    980947, 981048, 981131, 981210);
                if (tnAngleselection == 2)
                {
                    lcSql += StringTable.gfGetValueFromOLEDBConnection(981287);
                }
                lcSql += StringTable.gfGetValueFromOLEDBConnection(981360);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981447) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981516) + tdStartdate.ToString(lcDateformat) + StringTable.gfGetValueFromOLEDBConnection(977020);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981599) + tdEnddate.ToString(lcDateformat) + StringTable.gfGetValueFromOLEDBConnection(977020);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981684) + lcTrantypeNames + StringTable.gfGetValueFromOLEDBConnection(556);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981753) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823);
                lcSql += StringTable.gfGetValueFromOLEDBConnection(981820);
                // This part uses lcBranchcodesho rather than lcBranchcodes, placed right after the
                // firm number.
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981917) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(494823) + lcBranchcodesho;
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(981986) + tcFoSettlementFilter + lcClientfilterSett + lcScripfilterSett;
                if (tnAngleselection == 2)
                {
                    lcSql = gfAppendText(lcSql, 982085, 671751, 982186);
                }
                // The tail has no caller filters. It inserts only the firm number between fixed
                // texts, at 245, 247 and 249.
                lcSql = gfAppendText(lcSql,
                    982249, 982379, 982519, 982586, 982645, 982712, 982787, 982858, 982925, 983004,
                    983071, 983146, 983213, 983284, 983343, 983420, 983499, 983562, 983637, 983704,
                    983763, 983822, 983889, 983960, 984019, 984118, 984233, 984308, 984383, 984476,
                    984555, 984646, 984753, 984860, 984943, 985062, 985143, 985313);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(985394) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(556);
                lcSql = gfAppendText(lcSql, 985465, 985572, 985659);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(985744) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(556);
                lcSql = gfAppendText(lcSql, 985835, 985944);
                lcSql = lcSql + StringTable.gfGetValueFromOLEDBConnection(986071) + loLdcommon.gcFirmnumber + StringTable.gfGetValueFromOLEDBConnection(556);
                lcSql = gfAppendText(lcSql, 986158, 986271, 986322, 986379, 986432);

                // The adapter is stored on loLdcommon so that the finally block can dispose it,
                // whether Fill succeeds or throws.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result counts as a failure: the table is disposed and null is returned
                // with message 986485, instead of returning an empty table.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.gfGetValueFromOLEDBConnection(986485);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loDatatable.Dispose();
                    return null;
                }
                // On success the message is text 495448 followed by the row count; for example, 42
                // rows give text 495448 then "42".
                loLdcommon.gcErrormessage = StringTable.gfGetValueFromOLEDBConnection(495448) + loDatatable.Rows.Count.ToString();
                lcSql = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return loDatatable;
            }
            catch (Exception ex)
            {
                string lcLineNo = string.Empty;

                // Text 222382 is matched against the stack trace. Only a match at index above 0
                // leads to lcLineNo being set to everything starting six characters past the first
                // occurrence of text 222393. Otherwise lcLineNo stays empty.
                if ((Regex.IsMatch(ex.StackTrace, StringTable.gfGetValueFromOLEDBConnection(222382))))
                {
                    if (Regex.Match(ex.StackTrace, StringTable.gfGetValueFromOLEDBConnection(222382)).Index > 0)
                    {
                        lcLineNo = Convert.ToString(ex.StackTrace.Substring(ex.StackTrace.IndexOf(StringTable.gfGetValueFromOLEDBConnection(222393), 0) + 6));
                    }
                }

                // MethodBase.GetCurrentMethod().Name gives "getCustmarkup" here, so the message
                // names this method, followed by the line text when one was found.
                loLdcommon.gcErrormessage = (StringTable.gfGetValueFromOLEDBConnection(222406) + ex.Message + Environment.NewLine + StringTable.gfGetValueFromOLEDBConnection(222453) + MethodBase.GetCurrentMethod().Name + StringTable.gfGetValueFromOLEDBConnection(495541) + lcLineNo);

                // The partial or complete lcSql is logged together with the stack trace, firm
                // number and text 5273, so the failing query can be seen in the log.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.gfGetValueFromOLEDBConnection(5273), lcSql);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return above. The adapter is disposed only if one was created,
                // and then both it and gcConn are cleared on the shared session object.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Appends the text for each id in the given order. For example, gfAppendText(s, 985835,
        /// 985944) returns s + text 985835 + text 985944. With no ids, tcText is returned
        /// unchanged.
        /// </summary>
        private static string gfAppendText(string tcText, params int[] taTextids)
        {
            foreach (int lnTextid in taTextids)
            {
                tcText += StringTable.gfGetValueFromOLEDBConnection(lnTextid);
            }
            return tcText;
        }
       
    }
}
