/*
 * Compares slip rows read from Oracle with rows from an XML file, then records both the matched
 * and the unmatched slips inside a single Oracle transaction. UpdateCustmakupsum first checks the
 * connection, the process bitness and the file, and loads the XML into a DataTable. It then reads
 * candidate slips with a query filtered by firm, by exchange/settlement/book-type groups, by
 * optional client and scrip lists and by the transaction date. Each slip lands either in the
 * matched lists, when an XML row passes a type check and six field comparisons, or in a set of
 * parallel unmatched lists, and each set drives its own statements, whose text depends on which of
 * two mark types the transaction type selects. A commit returns a StringTable value, while every
 * failure sets loLdcommon.gcErrormessage and returns null, and the finally block disposes and
 * nulls the shared adapter and connection on every exit.
 */
namespace Custmarkunmark 
{
    using System;
    using System.Linq;
    using Loader;

    public partial class Custodiantomarkorunmark : BLL.BllDisposable
    {
        /// <summary>
        /// Checks that a settlement value is a whole number within the long range, with only
        /// surrounding spaces allowed, before it is pasted into SQL text.
        /// </summary>
        private static string NumericText(string value)
        {
            // The parsed number is thrown away, because only the check matters. long.Parse throws
            // FormatException or OverflowException on bad input, and the caller's catch turns that
            // into a null return. The original string is returned unchanged, so " 12 " stays " 12
            // ".
            long.Parse(value, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }
        /// <summary>
        /// Preconditions: loLdcommon.gcConn must be non-null and open. tcExchange, tcBooktype and
        /// tnSettlement are comma lists read position by position, so item i of each list forms one
        /// group. tcClientfilter must not be null, while tcscripfilter may be. The method returns a
        /// StringTable value on commit and null on any failure, with the reason in gcErrormessage.
        /// Whatever the result, the connection is disposed and set to null, so the next call needs
        /// a new connection.
        /// </summary>
        public string UpdateCustmakupsum(Ldcommon.ldclasslibrary loLdcommon, string tcExchange, string tcBooktype, string tnSettlement, DateTime tdTransactiondate, string tcTransactionType, string tcXmlFilename, string tcClientfilter, string tcscripfilter, int tnClearingexchange)
        {
            // Declared outside the try so that the catch can log whichever statement text was
            // built last.
            string cQuery = string.Empty;
            string cClientFilter = string.Empty;
            string cScripFilter = string.Empty;
            // Stays null until BeginTransaction and is set back to null after the commit. The
            // catch rolls back only while it holds a transaction, so a failure during the reads
            // never triggers a rollback.
            Oracle.ManagedDataAccess.Client.OracleTransaction transaction = null;
            try
            {
                // Any state other than Open ends the call here, and the finally block still
                // disposes the connection.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = StringTable.Get(222524);
                    return null;
                }
                // A 32-bit process on a 64-bit operating system is refused. The connection is
                // closed here and then disposed in finally.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = StringTable.Get(153);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // Covers a null or empty file name. The message embeds the trimmed name, which is
                // empty in this case.
                if (string.IsNullOrEmpty(tcXmlFilename))
                {
                    loLdcommon.gcErrormessage = StringTable.Get(986594) + (tcXmlFilename ?? string.Empty).Trim() + StringTable.Get(986621);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // A file name that points to no file also ends the call before any query runs.
                if (!System.IO.File.Exists(tcXmlFilename))
                {
                    loLdcommon.gcErrormessage = StringTable.Get(986594) + tcXmlFilename.Trim() + StringTable.Get(986666);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // ReadXml takes its columns from the file. The matching loop later reads seven of
                // these columns by name, so a file missing one of them throws ArgumentException
                // once there are slips to compare, and the catch handles it.
                System.Data.DataTable xmlTable = new System.Data.DataTable();
                xmlTable.ReadXml(tcXmlFilename);
                // cMarkType takes the first of two StringTable values when tcTransactionType
                // equals a given StringTable entry, compared ordinally and case-sensitively, and
                // the second value for any other input. Later branches compare against the first
                // value to choose which set of statements runs.
                string cMarkType = tcTransactionType.Equals(StringTable.Get(973444)) ? StringTable.Get(488562) : StringTable.Get(488553);
                // A fixed fragment that is spliced into one statement of each matched-slip branch.
                string cMaxPoa = StringTable.Get(477391);
                string cExchangeFilter = string.Empty;
                // Split keeps empty items, so "A,,B" yields three entries, and the loop below
                // reads the same index from all three arrays.
                string[] exchanges = tcExchange.Split(new char[] { ',' });
                string[] bookTypes = tcBooktype.Split(new char[] { ',' });
                string[] settlements = tnSettlement.Split(new char[] { ',' });
                // The matched lists get one entry for each matching pair of XML row and slip. They
                // feed the condition strings and the slip-id arrays in the matched branch.
                System.Collections.Generic.List<long> matchedSlipIds = new System.Collections.Generic.List<long>();
                // slipIds, together with every list here whose name lacks the matched prefix, is
                // appended in a single step for each unmatched slip, so the same index always
                // describes the same slip.
                System.Collections.Generic.List<long> slipIds = new System.Collections.Generic.List<long>();
                System.Collections.Generic.List<long> blockSlipIds = new System.Collections.Generic.List<long>();
                System.Collections.Generic.List<string> bookTypeValues = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> matchedBookTypes = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> exchangeValues = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> matchedExchanges = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> setNos = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> matchedSetNos = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> blockIds = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> matchedBlockIds = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> dpClientNos = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> clientIds = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> isins = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> inwardFlags = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> reverseFlags = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> poaOrderNumbers = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> tradeNumbers = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> orderNumbers = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<double> executedQtys = new System.Collections.Generic.List<double>();
                System.Collections.Generic.List<int> parentOrders = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> matchedParentOrders = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<int> settlementValues = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<string> orderMatchIds = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> blockMatchIds = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<int> fyTradeNumbers = new System.Collections.Generic.List<int>();
                System.Collections.Generic.List<string> partyCodes = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<double> filledQtys = new System.Collections.Generic.List<double>();
                System.Collections.Generic.List<double> negatedBlockQtys = new System.Collections.Generic.List<double>();
                System.Collections.Generic.List<double> blockQtys = new System.Collections.Generic.List<double>();
                // Builds one group for each exchange position. With tcExchange "A,B" the filter
                // gets two groups joined by one separator fragment, and the last group gets none.
                // bookTypes and settlements need at least as many items, or the index throws
                // IndexOutOfRangeException into the catch.
                for (int index = 0; index <= exchanges.Count() - 1; index++)
                {
                    string cSeparator = (index != exchanges.Count() - 1) ? StringTable.Get(1026751) : string.Empty;
                    // A value of zero uses one set of surrounding fragments and any other value
                    // uses the second set. Both sets wrap the same three values.
                    if (tnClearingexchange == 0)
                    {
                        // Doubling every single quote keeps the exchange text inside its SQL
                        // string literal.
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026756) + exchanges[index].Replace("'", "''") + StringTable.Get(556);
                        // Settlement is not quote-escaped. Instead, NumericText rejects anything
                        // that is not a whole number.
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026795) + NumericText(settlements[index]) + StringTable.Get(5273);
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026832) + bookTypes[index].Replace("'", "''") + StringTable.Get(588836) + cSeparator;
                    }
                    else
                    {
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026871) + exchanges[index].Replace("'", "''") + StringTable.Get(556);
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026922) + NumericText(settlements[index]) + StringTable.Get(5273);
                        cExchangeFilter = cExchangeFilter + StringTable.Get(1026971) + bookTypes[index].Replace("'", "''") + StringTable.Get(588836) + cSeparator;
                    }
                }
                // The joined groups are placed between an opening fragment and a closing fragment.
                cExchangeFilter = StringTable.Get(512) + cExchangeFilter + StringTable.Get(1027034);
                // Trim would throw on a null tcClientfilter. A blank value leaves cClientFilter
                // empty, so nothing is added to the query.
                if (tcClientfilter.Trim() != string.Empty)
                {
                    // Quotes are doubled first, then every occurrence of one StringTable fragment
                    // is replaced by another, and the result is wrapped in fixed fragments.
                    cClientFilter = StringTable.Get(588748) + tcClientfilter.Replace("'", "''").Replace(StringTable.Get(488719), StringTable.Get(588793)) + StringTable.Get(588836);
                }
                // IsNullOrWhiteSpace lets a null or blank scrip filter mean that there is no scrip
                // filter.
                if (!string.IsNullOrWhiteSpace(tcscripfilter))
                {
                    cScripFilter = StringTable.Get(588843) + tcscripfilter.Replace("'", "''").Replace(StringTable.Get(488719), StringTable.Get(588888)) + StringTable.Get(588836);
                }
                // The slip query is built from fixed fragments in this order. The firm number, the
                // filters and the date are inserted between them further down.
                cQuery = StringTable.Get(1027039);
                cQuery += StringTable.Get(1027112);
                cQuery += StringTable.Get(1027209);
                cQuery += StringTable.Get(1027312);
                cQuery += StringTable.Get(1027413);
                cQuery += StringTable.Get(1027514);
                cQuery += StringTable.Get(1027589);
                cQuery += StringTable.Get(1027660);
                cQuery += StringTable.Get(1027741);
                cQuery += StringTable.Get(1027812);
                cQuery += StringTable.Get(1027901);
                cQuery += StringTable.Get(1028022);
                cQuery += StringTable.Get(1028123);
                cQuery += StringTable.Get(1028293);
                cQuery += StringTable.Get(486025);
                cQuery += StringTable.Get(1028366);
                cQuery += StringTable.Get(1028445);
                cQuery += StringTable.Get(1028528);
                cQuery += StringTable.Get(1028595);
                cQuery += StringTable.Get(1028648);
                cQuery += StringTable.Get(1028719);
                cQuery += StringTable.Get(1028782);
                cQuery += StringTable.Get(1028845);
                cQuery += StringTable.Get(1028916);
                cQuery += StringTable.Get(1028991);
                cQuery += StringTable.Get(1029054);
                cQuery += StringTable.Get(1029153);
                cQuery += StringTable.Get(1029272);
                cQuery += StringTable.Get(1029367);
                cQuery += StringTable.Get(1029478);
                cQuery += StringTable.Get(1029565);
                cQuery += StringTable.Get(1029664);
                cQuery += StringTable.Get(1029727);
                cQuery += StringTable.Get(1029794);
                cQuery += StringTable.Get(1029859);
                cQuery += StringTable.Get(1029944);
                cQuery += StringTable.Get(1030013);
                // The filters go in as the exchange groups first, then the client list, then the
                // scrip list. An empty client or scrip filter contributes nothing.
                cQuery = cQuery + StringTable.Get(1030064) + loLdcommon.gcFirmnumber + StringTable.Get(556) + cExchangeFilter + cClientFilter + cScripFilter;
                // The date becomes text through a format string taken from StringTable and sits
                // between two fragments.
                cQuery = cQuery + StringTable.Get(1030119) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(259489);
                // The clause added here depends on the mark type chosen at the start.
                if (cMarkType.Equals(StringTable.Get(488562)))
                {
                    cQuery += StringTable.Get(1030194);
                }
                else
                {
                    cQuery += StringTable.Get(1030261);
                }
                // The firm number is inserted three more times in the rest of the query.
                cQuery = cQuery + StringTable.Get(1030328) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                cQuery += StringTable.Get(1030393);
                cQuery = cQuery + StringTable.Get(1030482) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                cQuery += StringTable.Get(1030549);
                cQuery = cQuery + StringTable.Get(1030640) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                cQuery += StringTable.Get(1030709);
                cQuery += StringTable.Get(1030802);
                cQuery += StringTable.Get(1030986);
                cQuery += StringTable.Get(1031111);
                cQuery += StringTable.Get(1031245);
                cQuery += StringTable.Get(1031340);
                cQuery += StringTable.Get(1031439);
                cQuery += StringTable.Get(1031490);
                cQuery += StringTable.Get(1031545);
                cQuery += StringTable.Get(1031598);
                // The adapter is kept on loLdcommon so that the finally block can dispose it.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cQuery, loLdcommon.gcConn);
                System.Data.DataTable slipTable = new System.Data.DataTable();
                loLdcommon.moDataadapter.Fill(slipTable);
                // With no candidate slips, the call fails with a message and returns null before
                // any transaction is opened.
                if (slipTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = StringTable.Get(1031673);
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Both tables are disposed before this early return, as they are after the
                    // commit.
                    slipTable.Dispose();
                    xmlTable.Dispose();
                    return null;
                }
                // Every XML row is compared with every slip row. A slip that matches an XML row
                // goes into the matched lists, and the continue skips the unmatched lists.
                // A slip that no XML row matches is added to the unmatched lists once, at the
                // last XML row. With 2 XML rows and 3 slips, where one pair matches, the matched
                // lists get 1 entry and the unmatched lists get 2.
                for (int xmlRow = 0; xmlRow <= xmlTable.Rows.Count - 1; xmlRow++)
                {
                    // Tests every slip against the current XML row.
                    for (int slipRow = 0; slipRow <= slipTable.Rows.Count - 1; slipRow++)
                    {
                        // The XML row is only considered when its type column equals one of three
                        // StringTable values, and otherwise it matches no slip. Convert.ToString
                        // turns DBNull into an empty string, which fails these checks.
                        if (Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(987648)]).Equals(StringTable.Get(488553)) || Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(987648)]).Equals(StringTable.Get(488556)) || Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(987648)]).Equals(StringTable.Get(222062)))
                        {
                            // Only the slip value is trimmed. The XML value is compared as read,
                            // so padding in the XML prevents a match.
                            if (Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(690287)]) == slipTable.Rows[slipRow][StringTable.Get(987759)].ToString().Trim())
                            {
                                if (Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(488026)]) == slipTable.Rows[slipRow][StringTable.Get(987793)].ToString().Trim())
                                {
                                    // Numeric fields are compared as Int32. A DBNull or
                                    // non-numeric value throws InvalidCastException or
                                    // FormatException, and the call returns null before anything
                                    // is written.
                                    if (Convert.ToInt32(xmlTable.Rows[xmlRow][StringTable.Get(1031758)]) == Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(488047)]))
                                    {
                                        if (Convert.ToInt32(xmlTable.Rows[xmlRow][StringTable.Get(690310)]) == Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(690310)]))
                                        {
                                            if (Convert.ToInt32(xmlTable.Rows[xmlRow][StringTable.Get(488969)]) == Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(488969)]))
                                            {
                                                // This is the last of the six comparisons, done as
                                                // strings on both sides.
                                                if (Convert.ToString(xmlTable.Rows[xmlRow][StringTable.Get(1031777)]) == Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(1031777)]))
                                                {
                                                    // A slip matched by two XML rows is added to these
                                                    // lists twice, once for each pair.
                                                    matchedSlipIds.Add(Convert.ToInt64(slipTable.Rows[slipRow][StringTable.Get(987719)]));
                                                    matchedExchanges.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987759)]));
                                                    matchedBlockIds.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(487983)]));
                                                    matchedSetNos.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987776)]));
                                                    matchedParentOrders.Add(Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(487996)]));
                                                    matchedBookTypes.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987793)]));
                                                    // Skips the unmatched-slip code below for this pair
                                                    // only.
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // An unmatched slip reaches the lists below only on the last XML row, and
                        // only if no earlier row matched it. Example: with two XML rows, slip 7
                        // matches row 0, then fails on row 1, and Contains finds 7, so it is
                        // skipped.
                        if (xmlRow < xmlTable.Rows.Count - 1 || matchedSlipIds.Contains(Convert.ToInt64(slipTable.Rows[slipRow][StringTable.Get(987719)]))) continue;
                        // Each list below gets exactly one append here, in the same order, so
                        // index i names the same slip everywhere. The array binds further down
                        // rely on this.
                        slipIds.Add(Convert.ToInt64(slipTable.Rows[slipRow][StringTable.Get(987719)]));
                        blockSlipIds.Add(Convert.ToInt64(slipTable.Rows[slipRow][StringTable.Get(987742)]));
                        exchangeValues.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987759)]));
                        setNos.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987776)]));
                        blockIds.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(487983)]));
                        dpClientNos.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987810)]));
                        clientIds.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(491832)]));
                        isins.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(488852)]));
                        // Stored with its sign flipped, so a quantity of 150 is kept as -150,
                        // while blockQtys keeps 150.
                        negatedBlockQtys.Add(Convert.ToDouble(slipTable.Rows[slipRow][StringTable.Get(987829)]) * -1.0);
                        blockQtys.Add(Convert.ToDouble(slipTable.Rows[slipRow][StringTable.Get(987829)]));
                        orderNumbers.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(491845)]));
                        parentOrders.Add(Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(487996)]));
                        // The inward and reverse flags always hold opposite values. A count above
                        // zero puts the first StringTable value into inwardFlags and the second
                        // into reverseFlags, and zero or less swaps them.
                        inwardFlags.Add((Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(491883)]) > 0) ? StringTable.Get(488556) : StringTable.Get(490820));
                        reverseFlags.Add((Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(491883)]) > 0) ? StringTable.Get(490820) : StringTable.Get(488556));
                        filledQtys.Add(Convert.ToDouble(slipTable.Rows[slipRow][StringTable.Get(987860)]));
                        bookTypeValues.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987793)]));
                        poaOrderNumbers.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987881)]));
                        // Convert.ToInt16 accepts only -32768 to 32767, so a larger settlement
                        // throws OverflowException before the transaction begins.
                        settlementValues.Add(Convert.ToInt16(slipTable.Rows[slipRow][StringTable.Get(488047)]));
                        tradeNumbers.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(491862)]));
                        executedQtys.Add(Convert.ToDouble(slipTable.Rows[slipRow][StringTable.Get(987894)]));
                        orderMatchIds.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(491741)]));
                        blockMatchIds.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(491770)]));
                        fyTradeNumbers.Add(Convert.ToInt32(slipTable.Rows[slipRow][StringTable.Get(491807)]));
                        partyCodes.Add(Convert.ToString(slipTable.Rows[slipRow][StringTable.Get(987677)]));
                    }
                }
                // All reads are finished, and every statement from here to Commit runs inside this
                // transaction. If the XML had no rows, all lists are empty, no statement runs, and
                // the empty transaction commits with a success result.
                transaction = loLdcommon.gcConn.BeginTransaction();
                Oracle.ManagedDataAccess.Client.OracleCommand command = loLdcommon.gcConn.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // BindByName matches parameters to placeholders by name, so the order of the
                // Parameters.Add calls need not follow the order of placeholders in the text.
                command.BindByName = true;
                // For matched slips, two statements first bind only the slip-id array. The
                // statements after them carry their conditions in the SQL text.
                if (matchedSlipIds.Count() > 0)
                {
                    // cMarkType is inlined twice and the firm number once, and slip id is the only
                    // bound value.
                    cQuery = StringTable.Get(1004163);
                    cQuery = cQuery + StringTable.Get(1004192) + cMarkType + StringTable.Get(263131);
                    cQuery = cQuery + StringTable.Get(1031798) + cMarkType + StringTable.Get(556);
                    cQuery += StringTable.Get(1004257);
                    cQuery = cQuery + StringTable.Get(1004344) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    command.CommandText = cQuery;
                    // When ArrayBindCount is n and the parameter holds an n-element array, one
                    // ExecuteNonQuery runs the statement once per element. Three matched ids
                    // therefore mean three executions in one call.
                    command.ArrayBindCount = Convert.ToInt32(matchedSlipIds.Count());
                    Oracle.ManagedDataAccess.Client.OracleParameter prmMatchedSlipId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(988215), Oracle.ManagedDataAccess.Client.OracleDbType.Int64, (object)10, System.Data.ParameterDirection.Input);
                    prmMatchedSlipId.Value = matchedSlipIds.ToArray();
                    command.Parameters.Add(prmMatchedSlipId);
                    command.ExecuteNonQuery();
                    // The second statement uses other fixed text with the same slip ids and
                    // inlined mark type.
                    cQuery = StringTable.Get(1004399);
                    cQuery = cQuery + StringTable.Get(1004454) + cMarkType + StringTable.Get(556);
                    cQuery += StringTable.Get(1004535);
                    cQuery = cQuery + StringTable.Get(1004644) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                    command.CommandText = cQuery;
                    // This count goes through Convert.ToInt16, so more than 32767 matched pairs
                    // throw OverflowException, and the catch rolls back the first statement.
                    command.ArrayBindCount = Convert.ToInt16(matchedSlipIds.Count());
                    prmMatchedSlipId.Value = matchedSlipIds.ToArray();
                    // The same parameter object is cleared and added back with a fresh array.
                    command.Parameters?.Clear();
                    command.Parameters.Add(prmMatchedSlipId);
                    command.ExecuteNonQuery();
                    string cMarkCondition = string.Empty;
                    string cUnmarkCondition = string.Empty;
                    // Builds two condition lists, one for each mark type. Each has a group for
                    // every matched pair, joined by the separator fragment, so two pairs produce
                    // group, separator, group.
                    for (int index = 0; index <= matchedSlipIds.Count() - 1; index++)
                    {
                        string cSeparator = (index != matchedSlipIds.Count() - 1) ? StringTable.Get(1026751) : string.Empty;
                        // Null values become empty strings and quotes are doubled before they go
                        // into the text. Slip id and parent order are numbers and are inserted
                        // through ToString.
                        string cSetNo = (matchedSetNos[index] ?? string.Empty).Replace("'", "''");
                        string cBlockId = (matchedBlockIds[index] ?? string.Empty).Replace("'", "''");
                        string cBookType = (matchedBookTypes[index] ?? string.Empty).Replace("'", "''");
                        cMarkCondition = cMarkCondition + StringTable.Get(1004717) + matchedSlipIds[index].ToString() + StringTable.Get(1004768) + cSetNo + StringTable.Get(1004815) + cBlockId + StringTable.Get(1004860) + matchedParentOrders[index].ToString() + StringTable.Get(1004903) + cBookType + StringTable.Get(1031865) + cSeparator;
                        cUnmarkCondition = cUnmarkCondition + StringTable.Get(1004950) + matchedSlipIds[index].ToString() + StringTable.Get(1004997) + cSetNo + StringTable.Get(1005040) + cBlockId + StringTable.Get(1005081) + matchedParentOrders[index].ToString() + StringTable.Get(1005120) + cBookType + StringTable.Get(1031865) + cSeparator;
                    }
                    // For the first mark type, both statements end with cMarkCondition.
                    if (cMarkType == StringTable.Get(488562))
                    {
                        cQuery = StringTable.Get(1005163);
                        cQuery += StringTable.Get(989125);
                        cQuery += StringTable.Get(1031874);
                        cQuery += StringTable.Get(1005454);
                        cQuery += StringTable.Get(1005543);
                        cQuery += StringTable.Get(989857);
                        cQuery += StringTable.Get(1005628);
                        cQuery += StringTable.Get(1005701);
                        cQuery += StringTable.Get(1005766);
                        cQuery += StringTable.Get(1005837);
                        cQuery += StringTable.Get(1005912);
                        // cMaxPoa and cMarkType are inlined between fixed fragments rather than
                        // bound.
                        cQuery = cQuery + StringTable.Get(990335) + cMaxPoa + StringTable.Get(990350);
                        cQuery += StringTable.Get(1005987);
                        cQuery += StringTable.Get(1006060);
                        cQuery += StringTable.Get(482429);
                        cQuery += StringTable.Get(1006129);
                        cQuery = cQuery + StringTable.Get(990335) + cMarkType + StringTable.Get(990618);
                        cQuery += StringTable.Get(1006212);
                        cQuery += StringTable.Get(1006289);
                        cQuery = cQuery + StringTable.Get(990335) + cMarkType + StringTable.Get(1032128);
                        cQuery += StringTable.Get(1006366);
                        cQuery += StringTable.Get(1006451);
                        cQuery += StringTable.Get(1006532);
                        cQuery += StringTable.Get(991109);
                        cQuery += StringTable.Get(1006599);
                        cQuery += StringTable.Get(1006696);
                        cQuery += StringTable.Get(1006809);
                        cQuery += StringTable.Get(1032163);
                        // The condition list is inlined into the SQL text, so this statement is
                        // not driven by an array of values.
                        cQuery = cQuery + StringTable.Get(1006943) + loLdcommon.gcFirmnumber + StringTable.Get(700007) + cMarkCondition;
                        command.CommandText = cQuery;
                        // The array count is reset to 1 after the array statements above.
                        command.ArrayBindCount = Convert.ToInt16(1);
                        command.ExecuteNonQuery();
                        cQuery = StringTable.Get(1007000);
                        cQuery = cQuery + StringTable.Get(1007063) + loLdcommon.gcFirmnumber + StringTable.Get(700007) + cMarkCondition;
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt16(matchedSlipIds.Count());
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        // For the other mark type, both statements place cMaxPoa before
                        // cUnmarkCondition at the end of their text.
                        cQuery = StringTable.Get(1007120);
                        cQuery += StringTable.Get(991916);
                        cQuery += StringTable.Get(1032210);
                        cQuery += StringTable.Get(1032408);
                        cQuery += StringTable.Get(1007505);
                        cQuery += StringTable.Get(1007586);
                        cQuery += StringTable.Get(989857);
                        cQuery += StringTable.Get(1007667);
                        cQuery += StringTable.Get(1007736);
                        cQuery += StringTable.Get(1007797);
                        cQuery += StringTable.Get(1007864);
                        cQuery += StringTable.Get(1007935);
                        cQuery += StringTable.Get(1008006);
                        cQuery += StringTable.Get(478321);
                        cQuery += StringTable.Get(1008144);
                        cQuery += StringTable.Get(478390);
                        cQuery += StringTable.Get(1008209);
                        cQuery = cQuery + StringTable.Get(990335) + cMarkType + StringTable.Get(993254);
                        cQuery += StringTable.Get(1008288);
                        cQuery += StringTable.Get(1008361);
                        cQuery = cQuery + StringTable.Get(990335) + cMarkType + StringTable.Get(1032128);
                        cQuery += StringTable.Get(1008434);
                        cQuery += StringTable.Get(1008515);
                        cQuery += StringTable.Get(1008592);
                        cQuery += StringTable.Get(991109);
                        cQuery += StringTable.Get(1008655);
                        cQuery += StringTable.Get(1008748);
                        cQuery += StringTable.Get(1008857);
                        cQuery += StringTable.Get(1032558);
                        cQuery += StringTable.Get(1008979);
                        cQuery += StringTable.Get(1009052);
                        cQuery += StringTable.Get(1009153);
                        // The firm number and cMaxPoa come before the condition list, which is
                        // appended last.
                        cQuery = cQuery + StringTable.Get(1032597) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery = cQuery + StringTable.Get(1032660) + cMaxPoa + StringTable.Get(700007) + cUnmarkCondition;
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt16(1);
                        command.ExecuteNonQuery();
                        cQuery = StringTable.Get(1009303);
                        cQuery = cQuery + StringTable.Get(1009356) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery = cQuery + StringTable.Get(1009409) + cMaxPoa + StringTable.Get(1032719) + cUnmarkCondition;
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt16(1);
                        command.ExecuteNonQuery();
                    }
                }
                // For unmatched slips, the parameters are created once and reused. Each statement
                // below clears the command's parameters and attaches only the ones it binds.
                if (slipIds.Count() > 0)
                {
                    Oracle.ManagedDataAccess.Client.OracleParameter prmSlipId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(986829), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, (object)10, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmBlockSlipId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(986864), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, (object)10, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmSequence = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(986905), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, (object)10, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmNextSequence = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(986940), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, (object)10, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmSetNo = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(986981), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmBlockId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987004), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmParentOrder = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987029), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmDpClientNo = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987056), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmClientId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987081), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmOrderNumber = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987100), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmTradeNumber = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987129), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmIsin = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987154), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmExchange = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987181), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmBookType = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(493804), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmExecutedQty = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987208), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmInwardFlag = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987231), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmReverseFlag = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987252), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmFilledQty = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987273), Oracle.ManagedDataAccess.Client.OracleDbType.Double, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmFilledQtyCopy = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987273), Oracle.ManagedDataAccess.Client.OracleDbType.Double, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmPoaOrderNumber = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987327), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmSettlement = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987346), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmNegatedBlockQty = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987369), Oracle.ManagedDataAccess.Client.OracleDbType.Double, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmBlockQty = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987406), Oracle.ManagedDataAccess.Client.OracleDbType.Double, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmOrderMatchId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(1032734), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmBlockMatchId = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987544), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmFyTradeNumber = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987585), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, System.Data.ParameterDirection.Input);
                    Oracle.ManagedDataAccess.Client.OracleParameter prmPartyCode = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(987468), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                    // For the first mark type, six statements run, each executed once per
                    // unmatched slip through array binding.
                    if (cMarkType == StringTable.Get(488562))
                    {
                        // Holds one pair of sequence values per unmatched slip, in slipIds order.
                        System.Collections.Generic.List<long> sequenceValues = new System.Collections.Generic.List<long>();
                        System.Collections.Generic.List<long> nextSequenceValues = new System.Collections.Generic.List<long>();
                        // One pass a slip, so the arrays match ArrayBindCount.
                        for (int counter = 0; counter < slipIds.Count(); counter++)
                        {
                            System.Data.DataTable sequenceTable = new System.Data.DataTable();
                            cQuery = StringTable.Get(1032767);
                            // Each pass replaces the shared adapter with a new one on the same
                            // connection.
                            loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cQuery, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(sequenceTable);
                            // Reads the first row of the result, and the next-sequence list gets
                            // that value plus one. A result of 500 gives 500 and 501 for this
                            // slip. An empty result throws, and the catch rolls back.
                            long sequenceValue = Convert.ToInt64(sequenceTable.Rows[0][StringTable.Get(994515)]);
                            sequenceValues.Add(sequenceValue);
                            nextSequenceValues.Add(sequenceValue + 1L);
                        }
                        // The first array statement inlines the firm number, the date and
                        // cMarkType, and binds 19 values per slip.
                        cQuery = StringTable.Get(1005163);
                        cQuery += StringTable.Get(994538);
                        cQuery += StringTable.Get(994645);
                        cQuery += StringTable.Get(1009713);
                        cQuery += StringTable.Get(1009901);
                        cQuery += StringTable.Get(995109);
                        cQuery = cQuery + StringTable.Get(995128) + loLdcommon.gcFirmnumber + StringTable.Get(995143);
                        cQuery = cQuery + StringTable.Get(995283) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(1032894);
                        cQuery = cQuery + StringTable.Get(995533) + cMarkType + StringTable.Get(1033072);
                        cQuery += StringTable.Get(1033224);
                        command.CommandText = cQuery;
                        // Every bound array has slipIds.Count elements because of the joint
                        // appends in the matching loop.
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        // Clearing removes the parameters left over from the matched-slip
                        // statements.
                        command.Parameters?.Clear();
                        // ToArray copies each list into the array that is sent with the statement.
                        prmSequence.Value = sequenceValues.ToArray();
                        prmNextSequence.Value = nextSequenceValues.ToArray();
                        prmSetNo.Value = setNos.ToArray();
                        prmParentOrder.Value = parentOrders.ToArray();
                        prmBlockId.Value = blockIds.ToArray();
                        prmBookType.Value = bookTypeValues.ToArray();
                        prmExchange.Value = exchangeValues.ToArray();
                        prmExecutedQty.Value = executedQtys.ToArray();
                        prmReverseFlag.Value = reverseFlags.ToArray();
                        prmFilledQty.Value = filledQtys.ToArray();
                        prmFilledQtyCopy.Value = filledQtys.ToArray();
                        prmDpClientNo.Value = dpClientNos.ToArray();
                        prmSlipId.Value = slipIds.ToArray();
                        prmPoaOrderNumber.Value = poaOrderNumbers.ToArray();
                        prmSettlement.Value = settlementValues.ToArray();
                        prmNegatedBlockQty.Value = negatedBlockQtys.ToArray();
                        prmOrderMatchId.Value = orderMatchIds.ToArray();
                        prmBlockMatchId.Value = blockMatchIds.ToArray();
                        prmFyTradeNumber.Value = fyTradeNumbers.ToArray();
                        command.Parameters.Add(prmSequence);
                        command.Parameters.Add(prmNextSequence);
                        command.Parameters.Add(prmSetNo);
                        command.Parameters.Add(prmParentOrder);
                        command.Parameters.Add(prmBlockId);
                        command.Parameters.Add(prmBookType);
                        command.Parameters.Add(prmExchange);
                        command.Parameters.Add(prmExecutedQty);
                        command.Parameters.Add(prmReverseFlag);
                        command.Parameters.Add(prmFilledQty);
                        command.Parameters.Add(prmFilledQtyCopy);
                        command.Parameters.Add(prmDpClientNo);
                        command.Parameters.Add(prmSlipId);
                        command.Parameters.Add(prmPoaOrderNumber);
                        command.Parameters.Add(prmSettlement);
                        command.Parameters.Add(prmNegatedBlockQty);
                        command.Parameters.Add(prmOrderMatchId);
                        command.Parameters.Add(prmBlockMatchId);
                        command.Parameters.Add(prmFyTradeNumber);
                        command.ExecuteNonQuery();
                        // The second statement binds 11 values per slip, including the sequence
                        // but not the next sequence.
                        cQuery = StringTable.Get(1010497);
                        cQuery += StringTable.Get(995940);
                        cQuery += StringTable.Get(996067);
                        cQuery += StringTable.Get(1009901);
                        cQuery += StringTable.Get(996326);
                        cQuery = cQuery + StringTable.Get(996343) + loLdcommon.gcFirmnumber + StringTable.Get(996354) + cMarkType + StringTable.Get(263131);
                        cQuery += StringTable.Get(996475);
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        command.Parameters?.Clear();
                        prmSequence.Value = sequenceValues.ToArray();
                        prmSetNo.Value = setNos.ToArray();
                        prmParentOrder.Value = parentOrders.ToArray();
                        prmBlockId.Value = blockIds.ToArray();
                        prmClientId.Value = clientIds.ToArray();
                        prmOrderNumber.Value = orderNumbers.ToArray();
                        prmTradeNumber.Value = tradeNumbers.ToArray();
                        prmIsin.Value = isins.ToArray();
                        prmOrderMatchId.Value = orderMatchIds.ToArray();
                        prmBlockMatchId.Value = blockMatchIds.ToArray();
                        prmFyTradeNumber.Value = fyTradeNumbers.ToArray();
                        command.Parameters.Add(prmSequence);
                        command.Parameters.Add(prmSetNo);
                        command.Parameters.Add(prmParentOrder);
                        command.Parameters.Add(prmBlockId);
                        command.Parameters.Add(prmClientId);
                        command.Parameters.Add(prmOrderNumber);
                        command.Parameters.Add(prmTradeNumber);
                        command.Parameters.Add(prmIsin);
                        command.Parameters.Add(prmOrderMatchId);
                        command.Parameters.Add(prmBlockMatchId);
                        command.Parameters.Add(prmFyTradeNumber);
                        command.ExecuteNonQuery();
                        // These two status values are inlined into the third statement rather than
                        // bound.
                        string cStatusFrom = StringTable.Get(996769);
                        string cStatusTo = StringTable.Get(986808);
                        // Like the first statement, but it binds the party code instead of the
                        // exchange, the inward flag instead of the reverse flag, and the block
                        // quantity instead of its negation.
                        cQuery = StringTable.Get(1007120);
                        cQuery += StringTable.Get(994538);
                        cQuery += StringTable.Get(996790);
                        cQuery += StringTable.Get(996958);
                        cQuery += StringTable.Get(996223);
                        cQuery += StringTable.Get(997274);
                        cQuery = cQuery + StringTable.Get(995128) + loLdcommon.gcFirmnumber + StringTable.Get(995143);
                        cQuery = cQuery + StringTable.Get(995283) + tdTransactiondate.ToString(StringTable.Get(220200)) + StringTable.Get(1010558);
                        cQuery = cQuery + StringTable.Get(1010623) + cStatusFrom + StringTable.Get(997441) + cStatusTo + StringTable.Get(613343);
                        cQuery = cQuery + StringTable.Get(1010718) + cMarkType + StringTable.Get(997575);
                        cQuery += StringTable.Get(1010845);
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        command.Parameters?.Clear();
                        prmSequence.Value = sequenceValues.ToArray();
                        prmNextSequence.Value = nextSequenceValues.ToArray();
                        prmSetNo.Value = setNos.ToArray();
                        prmParentOrder.Value = parentOrders.ToArray();
                        prmBlockId.Value = blockIds.ToArray();
                        prmBookType.Value = bookTypeValues.ToArray();
                        prmPartyCode.Value = partyCodes.ToArray();
                        prmExecutedQty.Value = executedQtys.ToArray();
                        prmInwardFlag.Value = inwardFlags.ToArray();
                        prmFilledQty.Value = filledQtys.ToArray();
                        prmFilledQtyCopy.Value = filledQtys.ToArray();
                        prmDpClientNo.Value = dpClientNos.ToArray();
                        prmSlipId.Value = slipIds.ToArray();
                        prmPoaOrderNumber.Value = poaOrderNumbers.ToArray();
                        prmSettlement.Value = settlementValues.ToArray();
                        prmBlockQty.Value = blockQtys.ToArray();
                        prmOrderMatchId.Value = orderMatchIds.ToArray();
                        prmBlockMatchId.Value = blockMatchIds.ToArray();
                        prmFyTradeNumber.Value = fyTradeNumbers.ToArray();
                        command.Parameters.Add(prmSequence);
                        command.Parameters.Add(prmNextSequence);
                        command.Parameters.Add(prmSetNo);
                        command.Parameters.Add(prmParentOrder);
                        command.Parameters.Add(prmBlockId);
                        command.Parameters.Add(prmBookType);
                        command.Parameters.Add(prmPartyCode);
                        command.Parameters.Add(prmExecutedQty);
                        command.Parameters.Add(prmInwardFlag);
                        command.Parameters.Add(prmFilledQty);
                        command.Parameters.Add(prmFilledQtyCopy);
                        command.Parameters.Add(prmDpClientNo);
                        command.Parameters.Add(prmSlipId);
                        command.Parameters.Add(prmPoaOrderNumber);
                        command.Parameters.Add(prmSettlement);
                        command.Parameters.Add(prmBlockQty);
                        command.Parameters.Add(prmOrderMatchId);
                        command.Parameters.Add(prmBlockMatchId);
                        command.Parameters.Add(prmFyTradeNumber);
                        command.ExecuteNonQuery();
                        // The last three statements of this branch each bind only slip id, with
                        // cMarkType and the firm number inlined.
                        cQuery = StringTable.Get(1004163);
                        cQuery = cQuery + StringTable.Get(1004192) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011105);
                        cQuery = cQuery + StringTable.Get(1004344) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.ExecuteNonQuery();
                        cQuery = StringTable.Get(1004399);
                        cQuery = cQuery + StringTable.Get(1004454) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011198);
                        cQuery = cQuery + StringTable.Get(1004644) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.ExecuteNonQuery();
                        cQuery = StringTable.Get(1011313);
                        cQuery = cQuery + StringTable.Get(1011346) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011415);
                        cQuery = cQuery + StringTable.Get(1011512) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        // The copy lists feed the second block-id and parent-order parameters.
                        // They start equal to the originals, and nothing changes the originals
                        // afterward, so both bindings carry the same values.
                        System.Collections.Generic.List<int> parentOrderCopies = new System.Collections.Generic.List<int>(parentOrders);
                        System.Collections.Generic.List<string> blockIdCopies = new System.Collections.Generic.List<string>(blockIds);
                        // These two parameters exist only in this branch, under their own
                        // StringTable names.
                        Oracle.ManagedDataAccess.Client.OracleParameter prmBlockIdCopy = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(998396), Oracle.ManagedDataAccess.Client.OracleDbType.Char, System.Data.ParameterDirection.Input);
                        Oracle.ManagedDataAccess.Client.OracleParameter prmParentOrderCopy = new Oracle.ManagedDataAccess.Client.OracleParameter(StringTable.Get(998423), Oracle.ManagedDataAccess.Client.OracleDbType.NChar, System.Data.ParameterDirection.Input);
                        // This statement binds slip id and block slip id. It is the only place
                        // blockSlipIds is used.
                        cQuery = StringTable.Get(1004163);
                        cQuery = cQuery + StringTable.Get(1004192) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011105);
                        cQuery += StringTable.Get(1011571);
                        cQuery = cQuery + StringTable.Get(1004344) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        prmBlockSlipId.Value = blockSlipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.Parameters.Add(prmBlockSlipId);
                        command.ExecuteNonQuery();
                        // The next two statements use the same text as the last two of the first
                        // mark-type branch.
                        cQuery = StringTable.Get(1004399);
                        cQuery = cQuery + StringTable.Get(1004454) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011198);
                        cQuery = cQuery + StringTable.Get(1004644) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.ExecuteNonQuery();
                        cQuery = StringTable.Get(1011313);
                        cQuery = cQuery + StringTable.Get(1011346) + cMarkType + StringTable.Get(556);
                        cQuery += StringTable.Get(1011415);
                        cQuery = cQuery + StringTable.Get(1011512) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        command.CommandText = cQuery;
                        command.Parameters?.Clear();
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        prmSlipId.Value = slipIds.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.ExecuteNonQuery();
                        // Binds ten values per slip, with the copy lists on the copy parameters.
                        cQuery = StringTable.Get(1011660);
                        cQuery += StringTable.Get(1011751);
                        cQuery = cQuery + StringTable.Get(1011874) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery += StringTable.Get(1011957);
                        cQuery += StringTable.Get(1033384);
                        cQuery += StringTable.Get(1012307);
                        cQuery = cQuery + StringTable.Get(1033540) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery += StringTable.Get(1014715);
                        cQuery += StringTable.Get(1033780);
                        cQuery += StringTable.Get(1034168);
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        command.Parameters?.Clear();
                        prmSlipId.Value = slipIds.ToArray();
                        prmSetNo.Value = setNos.ToArray();
                        prmBlockId.Value = blockIds.ToArray();
                        prmParentOrder.Value = parentOrders.ToArray();
                        prmParentOrderCopy.Value = parentOrderCopies.ToArray();
                        prmDpClientNo.Value = dpClientNos.ToArray();
                        prmClientId.Value = clientIds.ToArray();
                        prmOrderNumber.Value = orderNumbers.ToArray();
                        prmBlockIdCopy.Value = blockIdCopies.ToArray();
                        prmTradeNumber.Value = tradeNumbers.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.Parameters.Add(prmSetNo);
                        command.Parameters.Add(prmBlockId);
                        command.Parameters.Add(prmParentOrder);
                        command.Parameters.Add(prmDpClientNo);
                        command.Parameters.Add(prmBlockIdCopy);
                        command.Parameters.Add(prmParentOrderCopy);
                        command.Parameters.Add(prmClientId);
                        command.Parameters.Add(prmOrderNumber);
                        command.Parameters.Add(prmTradeNumber);
                        command.ExecuteNonQuery();
                        // The last statement binds the same ten parameters. Here the copy
                        // parameters take the original blockIds and parentOrders, which hold the
                        // same values as the copies.
                        cQuery = StringTable.Get(1013662);
                        cQuery += StringTable.Get(1013761);
                        cQuery = cQuery + StringTable.Get(1013888) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery += StringTable.Get(1013977);
                        cQuery += StringTable.Get(1014084);
                        cQuery += StringTable.Get(1014189);
                        cQuery += StringTable.Get(1034402);
                        cQuery += StringTable.Get(1014436);
                        cQuery = cQuery + StringTable.Get(1034497) + loLdcommon.gcFirmnumber + StringTable.Get(556);
                        cQuery += StringTable.Get(1034755);
                        cQuery += StringTable.Get(1035035);
                        cQuery += StringTable.Get(1035295);
                        command.CommandText = cQuery;
                        command.ArrayBindCount = Convert.ToInt32(slipIds.Count());
                        command.Parameters?.Clear();
                        prmSlipId.Value = slipIds.ToArray();
                        prmSetNo.Value = setNos.ToArray();
                        prmBlockId.Value = blockIds.ToArray();
                        prmParentOrder.Value = parentOrders.ToArray();
                        prmDpClientNo.Value = dpClientNos.ToArray();
                        prmClientId.Value = clientIds.ToArray();
                        prmOrderNumber.Value = orderNumbers.ToArray();
                        prmTradeNumber.Value = tradeNumbers.ToArray();
                        prmBlockIdCopy.Value = blockIds.ToArray();
                        prmParentOrderCopy.Value = parentOrders.ToArray();
                        command.Parameters.Add(prmSlipId);
                        command.Parameters.Add(prmSetNo);
                        command.Parameters.Add(prmBlockId);
                        command.Parameters.Add(prmParentOrder);
                        command.Parameters.Add(prmDpClientNo);
                        command.Parameters.Add(prmBlockIdCopy);
                        command.Parameters.Add(prmParentOrderCopy);
                        command.Parameters.Add(prmClientId);
                        command.Parameters.Add(prmOrderNumber);
                        command.Parameters.Add(prmTradeNumber);
                        command.ExecuteNonQuery();
                    }
                    // The parameters are disposed after either branch. The command that held them
                    // is disposed after the commit.
                    prmSlipId.Dispose();
                    prmBlockSlipId.Dispose();
                    prmSequence.Dispose();
                    prmNextSequence.Dispose();
                    prmSetNo.Dispose();
                    prmBlockId.Dispose();
                    prmParentOrder.Dispose();
                    prmDpClientNo.Dispose();
                    prmClientId.Dispose();
                    prmOrderNumber.Dispose();
                    prmTradeNumber.Dispose();
                    prmIsin.Dispose();
                    prmExchange.Dispose();
                    prmBookType.Dispose();
                    prmExecutedQty.Dispose();
                    prmInwardFlag.Dispose();
                    prmReverseFlag.Dispose();
                    prmFilledQty.Dispose();
                    prmFilledQtyCopy.Dispose();
                    prmPoaOrderNumber.Dispose();
                    prmSettlement.Dispose();
                    prmNegatedBlockQty.Dispose();
                    prmBlockQty.Dispose();
                    prmOrderMatchId.Dispose();
                    prmBlockMatchId.Dispose();
                    prmFyTradeNumber.Dispose();
                    prmPartyCode.Dispose();
                }
                // The commit makes all statements of both slip sets permanent together. A failure
                // at any earlier statement skips it, and the catch rolls everything back.
                transaction.Commit();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                transaction.Dispose();
                // From here on, an exception in the remaining cleanup no longer reaches Rollback.
                transaction = null;
                command.Parameters?.Clear();
                command.Dispose();
                slipTable.Dispose();
                xmlTable.Dispose();
                // Success is signalled by a non-null StringTable value, and every failure path
                // returns null instead.
                return StringTable.Get(495448);
            }
            catch (Exception exception)
            {
                // Rollback needs a started and not yet cleared transaction that still has a
                // connection.
                if (transaction != null)
                {
                    if (transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                }
                string cLocation = string.Empty;
                // Searches the stack trace for a StringTable pattern. If the pattern matches past
                // the start, cLocation takes the trace text beginning six characters after the
                // first occurrence of another fragment. Otherwise cLocation stays empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(exception.StackTrace, StringTable.Get(222382)))
                {
                    if (System.Text.RegularExpressions.Regex.Match(exception.StackTrace, StringTable.Get(222382)).Index > 0)
                    {
                        cLocation = Convert.ToString(exception.StackTrace.Substring(exception.StackTrace.IndexOf(StringTable.Get(222393), 0) + 6));
                    }
                }
                // The message joins fixed text, the exception message, a new line, this method's
                // name from reflection and the location. Callers read it after a null return.
                loLdcommon.gcErrormessage = StringTable.Get(222406) + exception.Message + Environment.NewLine + StringTable.Get(222453) + System.Reflection.MethodBase.GetCurrentMethod().Name + StringTable.Get(495541) + cLocation;
                // The log records the method name, the stack trace, the message, the firm number
                // and cQuery. cQuery holds the last statement text assembled before the failure,
                // or empty if none was built.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, exception.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, StringTable.Get(5273), cQuery);
                // The connection is closed here and then disposed in finally.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // Runs after every return, including the early ones. The adapter and connection
                // are disposed and their fields set to null, so loLdcommon needs a new open
                // connection before any further call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
