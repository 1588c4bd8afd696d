/*
 * Reads custodian mark or unmark rows from an XML file into a DataTable and applies them to
 * NMENTRVAULT, GENCUST, GENCUSTDEPOSTDTL and WAUNCUSTINTELLIGENTTOMARKUNMARK in one Oracle
 * transaction on loLdcommon.gcConn. Each row is sorted into one of four groups of parallel lists,
 * chosen by whether HDRLINESEQ is "-1" and by the row's TYPE. Each non-empty group is then written
 * with statements whose shape depends on whether tcTransactionType is "Mark". Some groups are
 * matched through SQL filter text built from row values, others through ODP.NET array binding that
 * runs one statement once per row. The method returns "Successful" after commit, or null with
 * loLdcommon.gcErrormessage set, and its finally block always disposes and nulls the connection
 * and data adapter held by loLdcommon.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BLL;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;

namespace Custmarkunmark
{
    public partial class Custodiantomarkorunmark : BllDisposable
    {
        /// <summary>
        /// tdTransactiondate becomes POSTDATE on the posting rows inserted by the mark paths.
        /// tcTransactionType selects the mark or the unmark path, and tcXmlFilename names the input
        /// file. The preconditions are an open gcConn, a 64-bit process on a 64-bit OS, and an
        /// existing file with at least one row. A failed precondition sets gcErrormessage, closes
        /// the connection and returns null before any SQL runs. Because the finally block disposes
        /// gcConn even on these early returns, every call consumes the caller's connection.
        /// </summary>
        public string UpdateCustmarkunmark(ldclasslibrary loLdcommon, DateTime tdTransactiondate, string tcTransactionType, string tcXmlFilename)
        {
            // Declared before the try so the catch can pass it to WriteToErrorLog. After a failure
            // it holds the text of the last statement built, which is usually the one that threw.
            string lcSqlStatement = string.Empty;
            // Stays null until BeginTransaction runs after parsing, so the catch rolls back only
            // failures that happen once SQL work has started.
            OracleTransaction oTransaction = null;
            DataTable dt;
            OracleCommand oCommand;
            string lcResult;
            try
            {
                // A closed connection is reported straight away. The finally block still disposes
                // the connection object and sets it to null.
                if ((loLdcommon.gcConn.State) != (ConnectionState.Open)) { loLdcommon.gcErrormessage = "Connection closed"; return null; }
                // On a 64-bit OS the process must itself be 64-bit; a 32-bit process stops here
                // with the configuration message. On a 32-bit OS this test never triggers.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess) { loLdcommon.gcErrormessage = "Please ensure the application is configured to run x64."; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return null; }

                // IsNullOrEmpty catches null and "" only. A whitespace-only name passes this test
                // and is rejected by the File.Exists test that follows.
                if (string.IsNullOrEmpty(tcXmlFilename))
                { loLdcommon.gcErrormessage = "Xml file - " + tcXmlFilename?.Trim() + " not specified."; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return null; }
                // File.Exists returns false for missing files and for paths it cannot check, so
                // both cases get the "not existed" message.
                if (!File.Exists(tcXmlFilename))
                { loLdcommon.gcErrormessage = "Xml file - " + tcXmlFilename.Trim() + " not existed."; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } return null; }
                dt = new DataTable();
                dt.ReadXml(tcXmlFilename);
                // An empty table also disposes dt here, because the normal cleanup at the end of
                // the try is never reached.
                if (dt.Rows.Count == 0)
                { loLdcommon.gcErrormessage = "Nothing to be processed."; if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); } dt?.Dispose(); return null; }
                // Equals is an exact, case-sensitive comparison. Only "Mark" gives CUSTODIANMARK;
                // "mark", "Unmark" or any other text gives CUSTODIANUNMARK. A null
                // tcTransactionType throws NullReferenceException, which the catch reports. The
                // resulting code is written into FILETYPE, FKPROCESSTYPE, WFREF and
                // FKTRANREASONCODE, and every later mark/unmark branch compares against it.
                string cFk_Tranreasoncode = (tcTransactionType.Equals("Mark")) ? "CUSTODIANMARK" : "CUSTODIANUNMARK";
                // HOSTMODE is written as CREATEDBY on rows the mark paths copy into the queue
                // table. The unmark paths use it to pick source queue rows through PROCIDHOSTMODE.
                string cCreatedBy = "HOSTMODE";
                // In the header-mark path, NMENTRVAULT rows with this account type are left out of
                // the STATUS 'M' update. In the header-unmark path, the copied queue rows are
                // given this value as FKACCTTYPCDE.
                string cAccttypcde = "00";

                #region Parameters

                // The lists form four groups, each with one entry per XML row: Hdrmark and Hdr
                // hold rows whose HDRLINESEQ is "-1", and Detmark and Det hold the rest. Within a
                // group, index i of every list describes the same row. The array binds below rely
                // on this, because every bound array is read for ArrayBindCount entries.
                // lnDetLcyamt is declared among the Hdr lists but belongs to the Det group.
                var lnDetFkCustseq = new List<long>();
                var lnDetFkNmlbstmsthdrseq = new List<long>();
                // The Detmark lists hold only the fields needed for the GENCUST updates and for
                // the cDetFilterVault/cDetFilterQueue text.
                var lnDetmarkFkCustseq = new List<long>();
                var lnDetmarkFkNmlbstmsthdrseq = new List<long>();

                var lcDetSacode = new List<string>();
                var lcDetmarkSacode = new List<string>();
                var lcDetFkAccttypcde = new List<string>();
                var lcDetmarkFkAccttypcde = new List<string>();
                var lcDetCreatedby = new List<string>();
                var lcDetmarkCreatedby = new List<string>();
                var lcDetHdrlineseq = new List<string>();
                var lcDetmarkHdrlineseq = new List<string>();
                var lcDetDetlineseq = new List<string>();
                var lcDetItemcode = new List<string>();
                var lcDetAcctno = new List<string>();
                var lcDetAggrecode = new List<string>();
                var lcDetDelstfcode = new List<string>();
                var lcDetCsidcode = new List<string>();
                var lcDetReference = new List<string>();
                var lcDetIdtype = new List<string>();
                // The admin fee rate is kept as double for Det rows. It is bound as R_ADMINFEERATE
                // in both Det posting inserts.
                var lnDetAdminfeerate = new List<double>();
                var lnDetDetboxqty = new List<int>();
                var lnDetmarkBoxqty = new List<int>();
                var lnDetBoxqty = new List<int>();
                var lcDetItemstatus = new List<string>();
                var lcDetFkContcode = new List<string>();
                var lcDetType = new List<string>();
                var lnDetProductgrpseq = new List<int>();
                var lnDetFcyamt = new List<double>();
                // lnDetAunitNegative and lnDetAunit hold the same AUNIT values with opposite
                // signs. The two Det mark postings use one each.
                var lnDetAunitNegative = new List<double>();
                var lnDetAunit = new List<double>();

                // The Hdrmark lists mirror the Detmark lists for header rows. They feed
                // cFilterVault and cFilterQueue and the two FILETYPE/FKPROCESSTYPE updates.
                var lnHdrmarkFkCustseq = new List<long>();
                var lnHdrmarkFkNmlbstmsthdrseq = new List<long>();
                var lnHdrFkCustseq = new List<long>();
                var lnHdrFkNmlbstmsthdrseq = new List<long>();
                var lcHdrSacode = new List<string>();
                var lcHdrmarkSacode = new List<string>();
                var lcHdrFkAccttypcde = new List<string>();
                var lcHdrmarkFkAccttypcde = new List<string>();
                var lcHdrCreatedby = new List<string>();
                var lcHdrmarkCreatedby = new List<string>();
                var lcHdrHdrlineseq = new List<string>();
                var lcHdrmarkHdrlineseq = new List<string>();
                var lcHdrDetlineseq = new List<string>();
                var lcHdrItemcode = new List<string>();
                var lcHdrAcctno = new List<string>();
                var lcHdrAggrecode = new List<string>();
                var lcHdrDelstfcode = new List<string>();
                var lcHdrCsidcode = new List<string>();
                var lcHdrReference = new List<string>();
                var lcHdrIdtype = new List<string>();
                var lnHdrAdminfeerate = new List<double>();
                // Only header rows carry PROCESSINGFEERATE; the Det group has no such list and its
                // posting inserts omit that column.
                var lnHdrProcessingfeerate = new List<double>();
                var lnHdrDetboxqty = new List<int>();
                var lnHdrmarkBoxqty = new List<int>();
                var lnHdrBoxqty = new List<int>();
                var lcHdrItemstatus = new List<string>();
                var lcHdrFkContcode = new List<string>();
                var lnHdrProductgrpseq = new List<int>();
                var lcHdrType = new List<string>();
                var lnHdrLcyamt = new List<double>();
                var lnDetLcyamt = new List<double>();
                var lnHdrFcyamt = new List<double>();
                var lnHdrAunit = new List<double>();

                #endregion Parameters
                #region OracleParameter declaration
                // These parameters are shared by many statements. Before each statement the
                // collection is cleared, each needed parameter gets a fresh array as Value and is
                // re-added. With BindByName, only the parameter name matters for binding, not the
                // variable name. For example, oAunqty is named R_DETAUNQTY and oAunit is named
                // R_AUNQTY, so the placeholder written in each INSERT decides which one feeds
                // PURPUNIT.
                var oCustseq = new OracleParameter("R_CUSTSEQ", OracleDbType.NChar, 10, ParameterDirection.Input);
                var oNmlbstmsthdrseq = new OracleParameter("R_NMLBSTMSTHDRSEQ", OracleDbType.NChar, 10, ParameterDirection.Input);
                var oXmlseqstart = new OracleParameter("R_XMLSEQSTART", OracleDbType.NChar, 10, ParameterDirection.Input);
                var oXmlseqend = new OracleParameter("R_XMLSEQEND", OracleDbType.NChar, 10, ParameterDirection.Input);
                var oCreatedby = new OracleParameter("R_CREATEDBY", OracleDbType.Char, ParameterDirection.Input);
                var oHdrlineseq = new OracleParameter("R_HDRLINESEQ", OracleDbType.Char, ParameterDirection.Input);
                var oDetboxqty = new OracleParameter("R_DETBOXQTY", OracleDbType.NChar, ParameterDirection.Input);
                var oDetlineseq = new OracleParameter("R_DETLINESEQ", OracleDbType.Char, ParameterDirection.Input);
                var oItemcode = new OracleParameter("R_DETITEMCODE", OracleDbType.Char, ParameterDirection.Input);
                var oIdtype = new OracleParameter("R_DETIDTYPE", OracleDbType.Char, ParameterDirection.Input);
                var oReference = new OracleParameter("R_REFERENCE", OracleDbType.Char, ParameterDirection.Input);
                var oAcctno = new OracleParameter("R_DETACCTNO", OracleDbType.Char, ParameterDirection.Input);
                var oFkAccttypcde = new OracleParameter("R_FKACCTTYPCDE", OracleDbType.Char, ParameterDirection.Input);
                var oSacode = new OracleParameter("R_DETSACODE", OracleDbType.Char, ParameterDirection.Input);
                var oAdminfeerate = new OracleParameter("R_ADMINFEERATE", OracleDbType.NChar, ParameterDirection.Input);
                var oAggrecode = new OracleParameter("R_DETAGGRECODE", OracleDbType.Char, ParameterDirection.Input);
                var oDelstfcode = new OracleParameter("R_DETDELSTFCODE", OracleDbType.Char, ParameterDirection.Input);
                var oFcyamt = new OracleParameter("R_DETFCYAMT", OracleDbType.Double, ParameterDirection.Input);
                var oLcyamt = new OracleParameter("R_DETLCYAMT", OracleDbType.Double, ParameterDirection.Input);
                var oCsidcode = new OracleParameter("R_DETCSIDCODE", OracleDbType.Char, ParameterDirection.Input);
                var oBoxqty = new OracleParameter("R_BOXQTY", OracleDbType.NChar, ParameterDirection.Input);
                var oAunqty = new OracleParameter("R_DETAUNQTY", OracleDbType.NChar, ParameterDirection.Input);
                var oAunit = new OracleParameter("R_AUNQTY", OracleDbType.NChar, ParameterDirection.Input);
                // oRemarks and oType are created without an explicit direction, so they take the
                // default. oType is bound as R_DETTYPE in the two second posting inserts.
                var oRemarks = new OracleParameter("R_DETREMARKS", OracleDbType.Char);
                var oType = new OracleParameter("R_DETTYPE", OracleDbType.Char);
                var oItemstatus = new OracleParameter("R_ITEMSTATUS", OracleDbType.Char, ParameterDirection.Input);
                var oFkContcode = new OracleParameter("R_FKCONTCODE", OracleDbType.Char, ParameterDirection.Input);
                var oProductgrpseq = new OracleParameter("R_PRODUCTGRPSEQ", OracleDbType.NChar, ParameterDirection.Input);
                var oProcessingfeerate = new OracleParameter("R_PROCESSINGFEERATE", OracleDbType.NChar, ParameterDirection.Input);
                #endregion

                // Visits every row once, in file order. That order is kept in each list and so in
                // the filter text and the array-bound executions.
                int lnCount = 0;
                while (lnCount <= dt.Rows.Count - 1)
                {
                    // HDRLINESEQ is compared as untrimmed text. Only exactly "-1" marks a header
                    // row; " -1" or "-1.0" are treated as detail rows.
                    if (Convert.ToString(dt.Rows[lnCount]["HDRLINESEQ"]).Equals("-1"))
                    {
                        // TYPE is trimmed and compared case-sensitively. A header row typed
                        // "CUSTODIANUNMARK", "MarkNEA", "INTELLIGENTVAULT", "NominalEntryMark" or
                        // "NominalEntryMarkNEA" goes to the Hdrmark lists, and any other type goes
                        // to Hdr. For example, HDRLINESEQ "-1" with TYPE " MarkNEA " trims to
                        // "MarkNEA" and goes to Hdrmark, while TYPE "marknea" goes to Hdr.
                        if (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("CUSTODIANUNMARK") || (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("CUSTODIANUNMARK") || (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("MarkNEA") || (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("INTELLIGENTVAULT") || (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("NominalEntryMark") || Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("NominalEntryMarkNEA"))))))
                        {
                            // A Hdrmark row keeps seven fields. DETBOXQTY goes into
                            // lnHdrmarkBoxqty and later appears in the filters as TOTNOOFBOXES or
                            // BOXQTY.
                            lnHdrmarkFkCustseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKCUSTSEQ"]));
                            lnHdrmarkFkNmlbstmsthdrseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKNMLBSTMSTHDRSEQ"]));
                            lcHdrmarkFkAccttypcde.Add(Convert.ToString(dt.Rows[lnCount]["FKACCTTYPCDE"]));
                            lcHdrmarkHdrlineseq.Add(Convert.ToString(dt.Rows[lnCount]["HDRLINESEQ"]));
                            lcHdrmarkCreatedby.Add(Convert.ToString(dt.Rows[lnCount]["CREATEDBY"]));
                            lnHdrmarkBoxqty.Add(Convert.ToInt32(dt.Rows[lnCount]["DETBOXQTY"]));
                            lcHdrmarkSacode.Add(Convert.ToString(dt.Rows[lnCount]["SACODE"]));
                        }
                        else
                        {
                            // Hdr rows keep the full field set, including PROCESSINGFEERATE and
                            // the raw TYPE. The raw TYPE is later bound as TRANTYPE in the second
                            // header posting.
                            lnHdrFkCustseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKCUSTSEQ"]));
                            lnHdrFkNmlbstmsthdrseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKNMLBSTMSTHDRSEQ"]));
                            lcHdrFkAccttypcde.Add(Convert.ToString(dt.Rows[lnCount]["FKACCTTYPCDE"]));
                            lcHdrCreatedby.Add(Convert.ToString(dt.Rows[lnCount]["CREATEDBY"]));
                            lcHdrHdrlineseq.Add(Convert.ToString(dt.Rows[lnCount]["HDRLINESEQ"]));
                            lcHdrDetlineseq.Add(Convert.ToString(dt.Rows[lnCount]["DETLINESEQ"]));
                            lcHdrItemcode.Add(Convert.ToString(dt.Rows[lnCount]["ITEMCODE"]));
                            lcHdrAcctno.Add(Convert.ToString(dt.Rows[lnCount]["ACCTNO"]));
                            lnHdrAunit.Add(Convert.ToDouble(dt.Rows[lnCount]["AUNIT"]));
                            lcHdrIdtype.Add(Convert.ToString(dt.Rows[lnCount]["IDTYPE"]));
                            lnHdrDetboxqty.Add(Convert.ToInt32(dt.Rows[lnCount]["DETBOXQTY"]));
                            // AGENCYID picks the pair of codes, which are always opposite. With
                            // AGENCYID 5, aggrecode is "INTELLIGENTVAULT" and delstfcode is
                            // "GENUSER". With 0 or a negative value, aggrecode is "GENUSER" and
                            // delstfcode is "INTELLIGENTVAULT".
                            lcHdrAggrecode.Add((Convert.ToInt32(dt.Rows[lnCount]["AGENCYID"])) > 0 ? "INTELLIGENTVAULT" : "GENUSER");
                            lcHdrDelstfcode.Add((Convert.ToInt32(dt.Rows[lnCount]["AGENCYID"])) > 0 ? "GENUSER" : "INTELLIGENTVAULT");
                            lnHdrFcyamt.Add(Convert.ToDouble(dt.Rows[lnCount]["FCYAMT"]));
                            lnHdrLcyamt.Add(Convert.ToDouble(dt.Rows[lnCount]["LCYAMT"]));
                            lcHdrSacode.Add(Convert.ToString(dt.Rows[lnCount]["SACODE"]));
                            lcHdrCsidcode.Add(Convert.ToString(dt.Rows[lnCount]["CSIDCODE"]));
                            // BOXQTY goes through Convert.ToInt16 before being stored as int. A
                            // value outside -32768..32767 throws OverflowException here, aborting
                            // the whole file before any SQL runs.
                            lnHdrBoxqty.Add(Convert.ToInt16(dt.Rows[lnCount]["BOXQTY"]));
                            lcHdrReference.Add(Convert.ToString(dt.Rows[lnCount]["REFERENCE"]));
                            lnHdrAdminfeerate.Add(Convert.ToDouble(dt.Rows[lnCount]["ADMINFEERATE"]));
                            lcHdrItemstatus.Add(Convert.ToString(dt.Rows[lnCount]["ITEMSTATUS"]));
                            lcHdrFkContcode.Add(Convert.ToString(dt.Rows[lnCount]["FKCONTCODE"]));
                            lnHdrProductgrpseq.Add(Convert.ToInt32(dt.Rows[lnCount]["PRODUCTGRPSEQ"]));
                            lnHdrProcessingfeerate.Add(Convert.ToDouble(dt.Rows[lnCount]["PROCESSINGFEERATE"]));
                            lcHdrType.Add(Convert.ToString(dt.Rows[lnCount]["TYPE"]));
                        }
                    }
                    else if (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("CUSTODIANUNMARK") || (Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("INTELLIGENTVAULT") || Convert.ToString(dt.Rows[lnCount]["TYPE"]).Trim().Equals("NominalEntryMarkNEA")))
                    {
                        // Non-header rows typed "CUSTODIANUNMARK", "INTELLIGENTVAULT" or
                        // "NominalEntryMarkNEA" go to Detmark. "MarkNEA" and "NominalEntryMark"
                        // select Hdrmark for header rows, but send non-header rows to Det through
                        // the final else.
                        lnDetmarkFkCustseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKCUSTSEQ"]));
                        lnDetmarkFkNmlbstmsthdrseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKNMLBSTMSTHDRSEQ"]));
                        lcDetmarkFkAccttypcde.Add(Convert.ToString(dt.Rows[lnCount]["FKACCTTYPCDE"]));
                        lcDetmarkHdrlineseq.Add(Convert.ToString(dt.Rows[lnCount]["HDRLINESEQ"]));
                        lcDetmarkCreatedby.Add(Convert.ToString(dt.Rows[lnCount]["CREATEDBY"]));
                        lnDetmarkBoxqty.Add(Convert.ToInt32(dt.Rows[lnCount]["DETBOXQTY"]));
                        lcDetmarkSacode.Add(Convert.ToString(dt.Rows[lnCount]["SACODE"]));
                    }
                    else
                    {
                        // The Det group collects every remaining non-header row. It mirrors the
                        // Hdr fields except PROCESSINGFEERATE and adds the negated AUNIT.
                        lnDetFkCustseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKCUSTSEQ"]));
                        lnDetFkNmlbstmsthdrseq.Add(Convert.ToInt64(dt.Rows[lnCount]["FKNMLBSTMSTHDRSEQ"]));
                        lcDetFkAccttypcde.Add(Convert.ToString(dt.Rows[lnCount]["FKACCTTYPCDE"]));
                        lcDetCreatedby.Add(Convert.ToString(dt.Rows[lnCount]["CREATEDBY"]));
                        lcDetHdrlineseq.Add(Convert.ToString(dt.Rows[lnCount]["HDRLINESEQ"]));
                        lcDetDetlineseq.Add(Convert.ToString(dt.Rows[lnCount]["DETLINESEQ"]));
                        lcDetItemcode.Add(Convert.ToString(dt.Rows[lnCount]["ITEMCODE"]));
                        lcDetAcctno.Add(Convert.ToString(dt.Rows[lnCount]["ACCTNO"]));
                        // AUNIT is stored twice. For AUNIT 12.5, lnDetAunitNegative gets -12.5 and
                        // lnDetAunit gets 12.5. The first Det posting binds the negative value as
                        // PURPUNIT and the second binds the positive one.
                        lnDetAunitNegative.Add(Convert.ToDouble(dt.Rows[lnCount]["AUNIT"]) * -1);
                        lnDetAunit.Add(Convert.ToDouble(dt.Rows[lnCount]["AUNIT"]));
                        lcDetIdtype.Add(Convert.ToString(dt.Rows[lnCount]["IDTYPE"]));
                        lnDetDetboxqty.Add(Convert.ToInt32(dt.Rows[lnCount]["DETBOXQTY"]));
                        // Same AGENCYID rule as the header rows: a value greater than zero gives
                        // aggrecode "INTELLIGENTVAULT" and delstfcode "GENUSER", otherwise the
                        // reverse.
                        lcDetAggrecode.Add((Convert.ToInt32(dt.Rows[lnCount]["AGENCYID"])) > 0 ? "INTELLIGENTVAULT" : "GENUSER");
                        lcDetDelstfcode.Add((Convert.ToInt32(dt.Rows[lnCount]["AGENCYID"])) > 0 ? "GENUSER" : "INTELLIGENTVAULT");
                        lnDetFcyamt.Add(Convert.ToDouble(dt.Rows[lnCount]["FCYAMT"]));
                        lnDetLcyamt.Add(Convert.ToDouble(dt.Rows[lnCount]["LCYAMT"]));
                        lcDetSacode.Add(Convert.ToString(dt.Rows[lnCount]["SACODE"]));
                        lcDetCsidcode.Add(Convert.ToString(dt.Rows[lnCount]["CSIDCODE"]));
                        // The same Int16 range limit applies to BOXQTY on Det rows.
                        lnDetBoxqty.Add(Convert.ToInt16(dt.Rows[lnCount]["BOXQTY"]));
                        lcDetReference.Add(Convert.ToString(dt.Rows[lnCount]["REFERENCE"]));
                        lnDetAdminfeerate.Add(Convert.ToDouble(dt.Rows[lnCount]["ADMINFEERATE"]));
                        lcDetItemstatus.Add(Convert.ToString(dt.Rows[lnCount]["ITEMSTATUS"]));
                        lcDetFkContcode.Add(Convert.ToString(dt.Rows[lnCount]["FKCONTCODE"]));
                        lnDetProductgrpseq.Add(Convert.ToInt32(dt.Rows[lnCount]["PRODUCTGRPSEQ"]));
                        lcDetType.Add(Convert.ToString(dt.Rows[lnCount]["TYPE"]));
                    }
                    lnCount += 1;
                }

                // The transaction starts only after all rows have been parsed, so a parse failure
                // never leaves a transaction open. Every statement below runs on this connection
                // before the Commit at the end, or the Rollback in the catch.
                oTransaction = loLdcommon.gcConn.BeginTransaction();
                // One command object is reused for every statement. Each step resets CommandText,
                // ArrayBindCount and the parameter collection before it executes.
                oCommand = loLdcommon.gcConn.CreateCommand();
                oCommand.CommandType = CommandType.Text;
                // BindByName matches parameters to placeholders by name rather than by position.
                // The Add order therefore does not need to follow the SQL, and a placeholder used
                // twice, such as :R_CUSTSEQ in the conditional inserts, is served by a single
                // parameter.
                oCommand.BindByName = true;

                // Hdrmark rows first get FILETYPE and FKPROCESSTYPE set by sequence. Then the rows
                // selected through the built filters are copied into the queue table.
                if (lnHdrmarkFkCustseq.Count() > 0)
                {
                    lcSqlStatement = "UPDATE NMENTRVAULT ";
                    lcSqlStatement = lcSqlStatement + "SET FILETYPE = '" + cFk_Tranreasoncode + "' ";
                    lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_FKCUSTSEQ ";
                    lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";

                    oCommand.CommandText = lcSqlStatement;
                    // With array binding, the statement runs once per element. Three Hdrmark rows
                    // with FKCUSTSEQ 101, 102 and 101 give three executions of this UPDATE, and
                    // the repeated 101 simply updates the same rows again.
                    oCommand.ArrayBindCount = Convert.ToInt32(lnHdrmarkFkCustseq.Count());
                    var oCommand_FkCustseq = new OracleParameter("R_FKCUSTSEQ", OracleDbType.Int64, 10, ParameterDirection.Input);
                    oCommand_FkCustseq.Value = lnHdrmarkFkCustseq.ToArray();
                    oCommand.Parameters.Add(oCommand_FkCustseq);
                    oCommand.ExecuteNonQuery();

                    lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                    lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                    lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_FKCUSTSEQ ";
                    lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";

                    oCommand.CommandText = lcSqlStatement;
                    oCommand.ArrayBindCount = Convert.ToInt32(lnHdrmarkFkCustseq.Count());
                    oCommand_FkCustseq.Value = lnHdrmarkFkCustseq.ToArray();
                    // The collection is cleared before the same parameter is added back, so it
                    // holds R_FKCUSTSEQ only once for the second UPDATE.
                    oCommand.Parameters?.Clear();
                    oCommand.Parameters.Add(oCommand_FkCustseq);
                    oCommand.ExecuteNonQuery();

                    // cFilterVault targets NMENTRVAULT columns and cFilterQueue targets
                    // queue-table columns. The two hold the same values per row, ORed together
                    // into one condition appended after the GCFIRM test.
                    var cFilterVault = string.Empty;
                    var cFilterQueue = string.Empty;
                    long pnFkCustseqPrev = 0;
                    for (int i = 0; i <= lnHdrmarkFkCustseq.Count() - 1; i++)
                    {
                        // pnFkCustseqPrev starts at 0 and tracks the previous row's sequence. When
                        // the current sequence equals the previous one, the else branch reads
                        // element i - 1, which by this test holds the same value, so both branches
                        // produce the same text.
                        if (!(pnFkCustseqPrev.Equals(lnHdrmarkFkCustseq[i])))
                        {
                            // The first row opens the group with "AND (" and later rows add " OR
                            // ". For two rows with sequences 101 and 102 the result becomes "AND
                            // ((FKNMENTRVAULTSEQ = 101 AND ...) OR (FKNMENTRVAULTSEQ = 102 AND
                            // ...))" once the closing parenthesis is appended.
                            cFilterVault += i == 0 ? "AND (" : " OR ";
                            cFilterQueue += i == 0 ? "AND (" : " OR ";
                            // Text values are embedded as SQL literals with single quotes doubled,
                            // so a quote inside CREATEDBY, HDRLINESEQ or SACODE stays inside its
                            // literal. Sequence and box counts are inserted through ToString as
                            // numbers.
                            cFilterVault = cFilterVault + "(FKNMENTRVAULTSEQ = " + lnHdrmarkFkCustseq[i].ToString() + " AND ALTEDBY = '" + lcHdrmarkCreatedby[i].Replace("'", "''") + "' AND REFID = '" + lcHdrmarkHdrlineseq[i].Replace("'", "''") + "' AND TOTNOOFBOXES = " + lnHdrmarkBoxqty[i].ToString() + " AND PSID = '" + lcHdrmarkSacode[i].Replace("'", "''") + "')";
                            cFilterQueue = cFilterQueue + "(FKCUSTSEQ = " + lnHdrmarkFkCustseq[i].ToString() + " AND CREATEDBY = '" + lcHdrmarkCreatedby[i].Replace("'", "''") + "' AND REFNO = '" + lcHdrmarkHdrlineseq[i].Replace("'", "''") + "' AND BOXQTY = " + lnHdrmarkBoxqty[i].ToString() + " AND FKSACODE = '" + lcHdrmarkSacode[i].Replace("'", "''") + "')";
                        }
                        else
                        {
                            cFilterVault += i == 0 ? "AND (" : " OR ";
                            cFilterQueue += i == 0 ? "AND (" : " OR ";
                            cFilterVault = cFilterVault + "(FKNMENTRVAULTSEQ = " + lnHdrmarkFkCustseq[i - 1].ToString() + " AND ALTEDBY = '" + lcHdrmarkCreatedby[i].Replace("'", "''") + "' AND REFID = '" + lcHdrmarkHdrlineseq[i].Replace("'", "''") + "' AND TOTNOOFBOXES = " + lnHdrmarkBoxqty[i].ToString() + " AND PSID = '" + lcHdrmarkSacode[i].Replace("'", "''") + "')";
                            cFilterQueue = cFilterQueue + "(FKCUSTSEQ = " + lnHdrmarkFkCustseq[i - 1].ToString() + " AND CREATEDBY = '" + lcHdrmarkCreatedby[i].Replace("'", "''") + "' AND REFNO = '" + lcHdrmarkHdrlineseq[i].Replace("'", "''") + "' AND BOXQTY = " + lnHdrmarkBoxqty[i].ToString() + " AND FKSACODE = '" + lcHdrmarkSacode[i].Replace("'", "''") + "')";
                        }
                        pnFkCustseqPrev = lnHdrmarkFkCustseq[i];
                    }
                    // The group is closed only when something was appended. An empty filter would
                    // leave the WHERE clause with just the firm condition.
                    cFilterVault += !string.IsNullOrEmpty(cFilterVault) ? ")" : "";
                    cFilterQueue += !string.IsNullOrEmpty(cFilterQueue) ? ")" : "";

                    // Mark path for header-mark rows: copy matching NMENTRVAULT rows into the
                    // queue table with flag 'N', then mark those vault rows. The INSERT runs
                    // before the STATUS update, so the copy always reflects the vault rows as
                    // matched by the filter.
                    if (cFk_Tranreasoncode == "CUSTODIANMARK")
                    {
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, BOXQTY, FKSACODE, CREATEDBY, FILETYPE, PSTFLAG, CREATED) ";
                        // PROCID comes from the database function captureproctoid applied to each
                        // source row's GCFIRM and OPERID. CREATEDBY is the HOSTMODE literal and
                        // CREATED is SYSDATE.
                        lcSqlStatement += "SELECT captureproctoid(GCFIRM, OPERID), GCFIRM, FKNMENTRVAULTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFID, TOTNOOFBOXES, PSID, ";
                        lcSqlStatement = lcSqlStatement + "'" + cCreatedBy + "' AS CREATEDBY, ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "' AS FILETYPE, 'N' AS PSTFLAG, SYSDATE ";
                        lcSqlStatement += "FROM NMENTRVAULT ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' " + cFilterVault;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        // No parameters are bound and ArrayBindCount is set back to 1, so this SQL
                        // with its filter literals runs exactly once instead of once per earlier
                        // array element.
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();

                        // Sets STATUS 'M' on the filtered vault rows, except those whose
                        // FKACCTTYPCDE is "00". Those rows keep their status but have still been
                        // copied by the INSERT above.
                        lcSqlStatement = "UPDATE NMENTRVAULT SET STATUS = 'M' ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND FKACCTTYPCDE <> '" + cAccttypcde + "' " + cFilterVault;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        // Unmark path for header-mark rows: queue rows created under
                        // PROCIDHOSTMODE 'HOSTMODE' and matching cFilterQueue are copied back as
                        // new CUSTODIANUNMARK rows with FKACCTTYPCDE "00" and flag 'N'. The source
                        // rows are then flagged 'P'.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, BOXQTY, FKSACODE, CREATEDBY, FILETYPE, PSTFLAG, CREATED) ";
                        lcSqlStatement += "SELECT PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, ";
                        lcSqlStatement = lcSqlStatement + "'" + cAccttypcde + "' AS FKACCTTYPCDE, REFNO, BOXQTY, FKSACODE, CREATEDBY, ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "' AS FILETYPE, 'N' AS PSTFLAG, SYSDATE ";
                        lcSqlStatement += "FROM WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND PROCIDHOSTMODE = '" + cCreatedBy + "' " + cFilterQueue;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();

                        // Uses the same firm, PROCIDHOSTMODE and filter as the INSERT, so the rows
                        // flagged 'P' are the ones just copied from.
                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK SET PSTFLAG = 'P' ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND PROCIDHOSTMODE = '" + cCreatedBy + "' " + cFilterQueue;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();
                    }
                }

                // Hdr rows are posted in full when marking, or re-linked and given STATUS 'U' when
                // unmarking. Every statement is array-bound over the Hdr lists, whose lengths are
                // equal because they are filled together.
                if (lnHdrFkCustseq.Count() > 0)
                {
                    if (cFk_Tranreasoncode == "CUSTODIANMARK")
                    {
                        // Fetches one value from FIRMADMIN.SEQXMLSEQ per Hdr row, through a
                        // separate query each time. If NEXTVAL returns 500, the row gets POSTSEQ
                        // 500 and MAINSEQ 501; MAINSEQ is computed as start + 1, not read from the
                        // sequence.
                        var lnXmlseqstart = new List<long>();
                        var lnXmlseqend = new List<long>();
                        var loDS = new DataTable();
                        int i = 0;
                        long pnXmlseqstart = 0;

                        while (i <= lnHdrFkCustseq.Count() - 1)
                        {
                            loDS = new DataTable();
                            lcSqlStatement = "SELECT FIRMADMIN.SEQXMLSEQ.NEXTVAL AS NEXTVAL FROM DUAL";
                            // Each query assigns a new OracleDataAdapter to
                            // loLdcommon.moDataadapter. It reads through the same open connection
                            // as the transactional statements.
                            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(loDS);
                            pnXmlseqstart = Convert.ToInt64(loDS.Rows[0]["NEXTVAL"]);
                            lnXmlseqstart.Add(pnXmlseqstart);
                            lnXmlseqend.Add(pnXmlseqstart + 1);
                            i += 1;
                        }
                        loDS?.Dispose();

                        // First posting row per Hdr row. Each R_ placeholder is filled from the
                        // matching Hdr list, and the firm number, transaction date and reason code
                        // are embedded as literals. REFPOSTSEQ receives DETLINESEQ and TXNSTATUS
                        // receives ITEMSTATUS.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(POSTSEQ, MAINSEQ, CREATEDBY, UNIT, REFNO, FKSACODE, FKACCTTYPCDE, ADMINFEERATE, DELSTFCODE, LCYAMT, FCYAMT, ";
                        lcSqlStatement += "REFPOSTSEQ, FKCUSTSEQ, CSIDCODE, BOXQTY, TXNSTATUS, FKCONTCODE, FKPRODCODE, PROCESSINGFEERATE, GCFIRM, POSTDATE, FKTRANREASONCODE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_XMLSEQEND, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETSACODE, :R_FKACCTTYPCDE, :R_ADMINFEERATE, :R_DETDELSTFCODE, :R_DETLCYAMT, :R_DETFCYAMT, ";
                        lcSqlStatement += ":R_DETLINESEQ, :R_CUSTSEQ, :R_DETCSIDCODE, :R_BOXQTY, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, :R_PROCESSINGFEERATE, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', ";
                        // The .NET format and the Oracle mask must agree field by field: day,
                        // month, four-digit year, then a 24-hour time. In a .NET custom format the
                        // "/" stands for the current culture's date separator.
                        lcSqlStatement = lcSqlStatement + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy HH:mm:ss") + "', 'DD/MM/YYYY HH24:MI:SS'), ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        // ArrayBindCount equals the Hdr row count, so each of the nineteen arrays
                        // below supplies one value per execution.
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnXmlseqstart.ToArray();
                        oXmlseqend.Value = lnXmlseqend.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oDetboxqty.Value = lnHdrDetboxqty.ToArray();
                        oHdrlineseq.Value = lcHdrHdrlineseq.ToArray();
                        oSacode.Value = lcHdrSacode.ToArray();
                        oFkAccttypcde.Value = lcHdrFkAccttypcde.ToArray();
                        oAdminfeerate.Value = lnHdrAdminfeerate.ToArray();
                        oDelstfcode.Value = lcHdrDelstfcode.ToArray();
                        oLcyamt.Value = lnHdrLcyamt.ToArray();
                        oFcyamt.Value = lnHdrFcyamt.ToArray();
                        oDetlineseq.Value = lcHdrDetlineseq.ToArray();
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCsidcode.Value = lcHdrCsidcode.ToArray();
                        oBoxqty.Value = lnHdrBoxqty.ToArray();
                        oItemstatus.Value = lcHdrItemstatus.ToArray();
                        oFkContcode.Value = lcHdrFkContcode.ToArray();
                        oProductgrpseq.Value = lnHdrProductgrpseq.ToArray();
                        oProcessingfeerate.Value = lnHdrProcessingfeerate.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oXmlseqend);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oSacode);
                        oCommand.Parameters.Add(oFkAccttypcde);
                        oCommand.Parameters.Add(oAdminfeerate);
                        oCommand.Parameters.Add(oDelstfcode);
                        oCommand.Parameters.Add(oLcyamt);
                        oCommand.Parameters.Add(oFcyamt);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCsidcode);
                        oCommand.Parameters.Add(oBoxqty);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.Parameters.Add(oProcessingfeerate);
                        oCommand.ExecuteNonQuery();

                        // Adds a GENCUSTDEPOSTDTL row keyed by the same new sequence value used as
                        // POSTSEQ. Columns are filled from: OPERID ← CREATEDBY, TOTNOOFBOXES ←
                        // DETBOXQTY, REFID ← HDRLINESEQ, CSIDENVLBARCODE ← ITEMCODE, DOCTYPE ←
                        // IDTYPE, PSID ← REFERENCE, CTRLSEAL ← ACCTNO, STATUS ← ITEMSTATUS,
                        // CUSTSEAL ← FKCONTCODE, ENVLSEAL ← PRODUCTGRPSEQ.
                        lcSqlStatement = "INSERT INTO GENCUSTDEPOSTDTL ";
                        lcSqlStatement += "(FKNMENTRVAULTSEQ, OPERID, TOTNOOFBOXES, REFID, CSIDENVLBARCODE, DOCTYPE, ";
                        lcSqlStatement += "PSID, CTRLSEAL, STATUS, CUSTSEAL, ENVLSEAL, GCFIRM, FKPROCESSTYPE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETITEMCODE, :R_DETIDTYPE, ";
                        lcSqlStatement += ":R_REFERENCE, :R_DETACCTNO, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', '" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnXmlseqstart.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oDetboxqty.Value = lnHdrDetboxqty.ToArray();
                        oHdrlineseq.Value = lcHdrHdrlineseq.ToArray();
                        oItemcode.Value = lcHdrItemcode.ToArray();
                        oIdtype.Value = lcHdrIdtype.ToArray();
                        oReference.Value = lcHdrReference.ToArray();
                        oAcctno.Value = lcHdrAcctno.ToArray();
                        oItemstatus.Value = lcHdrItemstatus.ToArray();
                        oFkContcode.Value = lcHdrFkContcode.ToArray();
                        oProductgrpseq.Value = lnHdrProductgrpseq.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.Parameters.Add(oAcctno);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.ExecuteNonQuery();

                        // These literals end up as FILETYPE "CUSTODIANMARK" and FKACCTTYPCDE "00"
                        // on the second posting row, whatever account type the XML row carries.
                        string cInName = "CUSTODIANMARK";
                        string cOutAccttypcde = "00";

                        // Second posting row per Hdr row, reusing the same POSTSEQ and MAINSEQ
                        // arrays as the first. It differs in TRANTYPE (from TYPE), FKAGGRECODE
                        // (aggrecode instead of DELSTFCODE), PURPUNIT (from AUNIT) and the fixed
                        // FILETYPE and FKACCTTYPCDE.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(POSTSEQ, MAINSEQ, CREATEDBY, UNIT, REFNO, FKSACODE, TRANTYPE, ADMINFEERATE, FKAGGRECODE, LCYAMT, FCYAMT, ";
                        lcSqlStatement += "REFPOSTSEQ, FKCUSTSEQ, CSIDCODE, BOXQTY, PURPUNIT, TXNSTATUS, FKCONTCODE, FKPRODCODE, PROCESSINGFEERATE, ";
                        lcSqlStatement += "GCFIRM, POSTDATE, FILETYPE, FKACCTTYPCDE, FKTRANREASONCODE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_XMLSEQEND, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETSACODE, :R_DETTYPE, :R_ADMINFEERATE, :R_DETAGGRECODE, :R_DETLCYAMT, :R_DETFCYAMT, ";
                        lcSqlStatement += ":R_DETLINESEQ, :R_CUSTSEQ, :R_DETCSIDCODE, :R_BOXQTY, :R_DETAUNQTY, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, :R_PROCESSINGFEERATE, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', ";
                        lcSqlStatement = lcSqlStatement + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy HH:mm:ss") + "', 'DD/MM/YYYY HH24:MI:SS'), '" + cInName + "', '" + cOutAccttypcde + "', ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnXmlseqstart.ToArray();
                        oXmlseqend.Value = lnXmlseqend.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oDetboxqty.Value = lnHdrDetboxqty.ToArray();
                        oHdrlineseq.Value = lcHdrHdrlineseq.ToArray();
                        oSacode.Value = lcHdrSacode.ToArray();
                        oType.Value = lcHdrType.ToArray();
                        oAdminfeerate.Value = lnHdrAdminfeerate.ToArray();
                        oAggrecode.Value = lcHdrAggrecode.ToArray();
                        oLcyamt.Value = lnHdrLcyamt.ToArray();
                        oFcyamt.Value = lnHdrFcyamt.ToArray();
                        oDetlineseq.Value = lcHdrDetlineseq.ToArray();
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCsidcode.Value = lcHdrCsidcode.ToArray();
                        oBoxqty.Value = lnHdrBoxqty.ToArray();
                        // oAunqty carries the R_DETAUNQTY name used in this VALUES list. Here it
                        // holds the positive header AUNIT values.
                        oAunqty.Value = lnHdrAunit.ToArray();
                        oItemstatus.Value = lcHdrItemstatus.ToArray();
                        oFkContcode.Value = lcHdrFkContcode.ToArray();
                        oProductgrpseq.Value = lnHdrProductgrpseq.ToArray();
                        oProcessingfeerate.Value = lnHdrProcessingfeerate.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oXmlseqend);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oSacode);
                        oCommand.Parameters.Add(oType);
                        oCommand.Parameters.Add(oAdminfeerate);
                        oCommand.Parameters.Add(oAggrecode);
                        oCommand.Parameters.Add(oLcyamt);
                        oCommand.Parameters.Add(oFcyamt);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCsidcode);
                        oCommand.Parameters.Add(oBoxqty);
                        oCommand.Parameters.Add(oAunqty);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.Parameters.Add(oProcessingfeerate);
                        oCommand.ExecuteNonQuery();

                        // The next three updates tag existing rows with the reason code, each
                        // matched by FKCUSTSEQ through FKNMENTRVAULTSEQ and the firm. They run
                        // once per Hdr row.
                        lcSqlStatement = "UPDATE NMENTRVAULT ";
                        lcSqlStatement = lcSqlStatement + "SET FILETYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                        lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "SET FKTRANREASONCODE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        // The unmark path for Hdr rows uses two extra parameters for the EXISTS
                        // tests. They carry the same arrays as R_HDRLINESEQ and R_DETBOXQTY.
                        var oRefno = new OracleParameter("R_REFNO", OracleDbType.Char, ParameterDirection.Input);
                        var oRefboxqty = new OracleParameter("R_REFBOXQTY", OracleDbType.NChar, ParameterDirection.Input);

                        // WFREF is set only where both FKNMENTRVAULTSEQ and FKNMLBSTMSTHDRSEQ
                        // match the row's values, so the two arrays must stay aligned element by
                        // element.
                        lcSqlStatement = "UPDATE NMENTRVAULT ";
                        lcSqlStatement = lcSqlStatement + "SET WFREF = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement += "AND FKNMLBSTMSTHDRSEQ = :R_NMLBSTMSTHDRSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oNmlbstmsthdrseq.Value = lnHdrFkNmlbstmsthdrseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oNmlbstmsthdrseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                        lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "SET FKTRANREASONCODE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        // Inserts per row only when no GENCUSTDEPOSTDTL row for the firm already
                        // has this FKNMENTRVAULTSEQ, and an NMENTRVAULT row exists with REFID =
                        // HDRLINESEQ and TOTNOOFBOXES = DETBOXQTY. Running the same file twice
                        // adds no second row. Columns are filled from: CSIDCODE ← DETLINESEQ,
                        // CSIDENVLBARCODE ← ITEMCODE, DOCTYPE ← IDTYPE, PSID ← REFERENCE, and
                        // STATUS is fixed at 'U'.
                        lcSqlStatement = "INSERT INTO GENCUSTDEPOSTDTL ";
                        lcSqlStatement += "(FKNMENTRVAULTSEQ, OPERID, REFID, TOTNOOFBOXES, CSIDCODE, GCFIRM, CSIDENVLBARCODE, DOCTYPE, PSID, STATUS) ";
                        lcSqlStatement = lcSqlStatement + "SELECT :R_CUSTSEQ, :R_CREATEDBY, :R_HDRLINESEQ, :R_DETBOXQTY, :R_DETLINESEQ, '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += ", :R_DETITEMCODE, :R_DETIDTYPE, :R_REFERENCE, 'U' ";
                        lcSqlStatement += "FROM DUAL ";
                        lcSqlStatement = lcSqlStatement + "WHERE NOT EXISTS (SELECT 1 FROM GENCUSTDEPOSTDTL WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND FKNMENTRVAULTSEQ = :R_CUSTSEQ) AND EXISTS (SELECT 1 FROM NMENTRVAULT WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND REFID = :R_REFNO AND TOTNOOFBOXES = :R_REFBOXQTY) ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oHdrlineseq.Value = lcHdrHdrlineseq.ToArray();
                        oDetboxqty.Value = lnHdrDetboxqty.ToArray();
                        oRefboxqty.Value = lnHdrDetboxqty.ToArray();
                        oDetlineseq.Value = lcHdrDetlineseq.ToArray();
                        oItemcode.Value = lcHdrItemcode.ToArray();
                        oIdtype.Value = lcHdrIdtype.ToArray();
                        // R_REFNO and R_REFBOXQTY hold the same values as R_HDRLINESEQ and
                        // R_DETBOXQTY. They are used only inside the EXISTS subquery.
                        oRefno.Value = lcHdrHdrlineseq.ToArray();
                        oReference.Value = lcHdrReference.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oRefno);
                        oCommand.Parameters.Add(oRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();

                        // Same conditional pattern for the queue table: a row is added with
                        // PSTFLAG 'N' only if none exists yet for this FKNMENTRVAULTSEQ and firm,
                        // and the NMENTRVAULT reference exists. ITEMCODE, IDTYPE and DOCNO come
                        // from the row's ITEMCODE, IDTYPE and REFERENCE.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(FKNMENTRVAULTSEQ, CREATEDBY, REFNO, BOXQTY, REFPOSTSEQ, GCFIRM, ITEMCODE, IDTYPE, DOCNO, PSTFLAG) ";
                        lcSqlStatement = lcSqlStatement + "SELECT :R_CUSTSEQ, :R_CREATEDBY, :R_HDRLINESEQ, :R_DETBOXQTY, :R_DETLINESEQ, '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += ", :R_DETITEMCODE, :R_DETIDTYPE, :R_REFERENCE, 'N' ";
                        lcSqlStatement += "FROM DUAL ";
                        lcSqlStatement = lcSqlStatement + "WHERE NOT EXISTS (SELECT 1 FROM WAUNCUSTINTELLIGENTTOMARKUNMARK WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND FKNMENTRVAULTSEQ = :R_CUSTSEQ) AND EXISTS (SELECT 1 FROM NMENTRVAULT WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND REFID = :R_REFNO AND TOTNOOFBOXES = :R_REFBOXQTY) ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oHdrlineseq.Value = lcHdrHdrlineseq.ToArray();
                        oDetboxqty.Value = lnHdrDetboxqty.ToArray();
                        oDetlineseq.Value = lcHdrDetlineseq.ToArray();
                        oItemcode.Value = lcHdrItemcode.ToArray();
                        oIdtype.Value = lcHdrIdtype.ToArray();
                        oReference.Value = lcHdrReference.ToArray();
                        oRefno.Value = lcHdrHdrlineseq.ToArray();
                        oRefboxqty.Value = lnHdrDetboxqty.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oRefno);
                        oCommand.Parameters.Add(oRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();

                        // STATUS becomes 'U' only on vault rows matching all seven values from the
                        // XML row at once. A row differing in any one of sequence, operator,
                        // reference, box count, barcode, document type or PSID is left untouched.
                        lcSqlStatement = "UPDATE NMENTRVAULT ";
                        lcSqlStatement = lcSqlStatement + "SET STATUS = 'U' WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND FKNMENTRVAULTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement += "AND OPERID = :R_CREATEDBY ";
                        lcSqlStatement += "AND REFID = :R_REFNO ";
                        lcSqlStatement += "AND TOTNOOFBOXES = :R_REFBOXQTY ";
                        lcSqlStatement += "AND CSIDENVLBARCODE = :R_DETITEMCODE ";
                        lcSqlStatement += "AND DOCTYPE = :R_DETIDTYPE ";
                        lcSqlStatement += "AND PSID = :R_REFERENCE ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnHdrFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnHdrFkCustseq.ToArray();
                        oCreatedby.Value = lcHdrCreatedby.ToArray();
                        oRefno.Value = lcHdrHdrlineseq.ToArray();
                        oRefboxqty.Value = lnHdrDetboxqty.ToArray();
                        oItemcode.Value = lcHdrItemcode.ToArray();
                        oIdtype.Value = lcHdrIdtype.ToArray();
                        oReference.Value = lcHdrReference.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oRefno);
                        oCommand.Parameters.Add(oRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();
                    }
                }

                // Detmark rows: GENCUST FILETYPE and GENCUSTDEPOSTDTL FKPROCESSTYPE are tagged per
                // sequence. Then the matching GENCUST or queue rows are selected through built
                // filters, as in the Hdrmark block.
                if (lnDetmarkFkCustseq.Count() > 0)
                {
                    lcSqlStatement = "UPDATE GENCUST ";
                    lcSqlStatement = lcSqlStatement + "SET FILETYPE = '" + cFk_Tranreasoncode + "' ";
                    lcSqlStatement += "WHERE FKCUSTSEQ = :R_FKCUSTSEQ ";
                    lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";

                    oCommand.CommandText = lcSqlStatement;
                    oCommand.ArrayBindCount = Convert.ToInt32(lnDetmarkFkCustseq.Count());
                    // A separate Int64 parameter with the same R_FKCUSTSEQ name. It is disposed at
                    // the end of this block, unlike the shared parameters.
                    var oCommand_DetFkCustseq = new OracleParameter("R_FKCUSTSEQ", OracleDbType.Int64, 10, ParameterDirection.Input);
                    oCommand_DetFkCustseq.Value = lnDetmarkFkCustseq.ToArray();
                    oCommand.Parameters?.Clear();
                    oCommand.Parameters.Add(oCommand_DetFkCustseq);
                    oCommand.ExecuteNonQuery();

                    lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                    lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                    // This UPDATE matches the Detmark FKCUSTSEQ values against the
                    // FKNMLBSTMSTHDRSEQ column of GENCUSTDEPOSTDTL, once per element.
                    lcSqlStatement += "WHERE FKNMLBSTMSTHDRSEQ = :R_FKCUSTSEQ ";
                    lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";

                    oCommand.CommandText = lcSqlStatement;
                    oCommand.ArrayBindCount = Convert.ToInt32(lnDetmarkFkCustseq.Count());
                    oCommand_DetFkCustseq.Value = lnDetmarkFkCustseq.ToArray();
                    oCommand.Parameters?.Clear();
                    oCommand.Parameters.Add(oCommand_DetFkCustseq);
                    oCommand.ExecuteNonQuery();

                    // Built like cFilterVault and cFilterQueue. The vault filter uses GENCUST
                    // columns CREATEDBY and BOXQTY, while the queue filter uses ALTEDBY and UNIT
                    // for the same values. The loop bound uses the Nmlbstmsthdrseq list, which is
                    // filled alongside the Custseq list and has the same length.
                    var cDetFilterVault = string.Empty;
                    var cDetFilterQueue = string.Empty;
                    long pnDetFkCustseqPrev = 0;
                    int j = 0;
                    while (j <= lnDetmarkFkNmlbstmsthdrseq.Count() - 1)
                    {
                        if (!(pnDetFkCustseqPrev.Equals(lnDetmarkFkCustseq[j])))
                        {
                            cDetFilterVault += j == 0 ? "AND (" : " OR ";
                            cDetFilterQueue += j == 0 ? "AND (" : " OR ";
                            cDetFilterVault = cDetFilterVault + "(FKCUSTSEQ = " + lnDetmarkFkCustseq[j].ToString() + " AND CREATEDBY = '" + lcDetmarkCreatedby[j].Replace("'", "''") + "' AND REFNO = '" + lcDetmarkHdrlineseq[j].Replace("'", "''") + "' AND BOXQTY = " + lnDetmarkBoxqty[j].ToString() + " AND FKSACODE = '" + lcDetmarkSacode[j].Replace("'", "''") + "')";
                            cDetFilterQueue = cDetFilterQueue + "(FKCUSTSEQ = " + lnDetmarkFkCustseq[j].ToString() + " AND ALTEDBY = '" + lcDetmarkCreatedby[j].Replace("'", "''") + "' AND REFNO = '" + lcDetmarkHdrlineseq[j].Replace("'", "''") + "' AND UNIT = " + lnDetmarkBoxqty[j].ToString() + " AND FKSACODE = '" + lcDetmarkSacode[j].Replace("'", "''") + "')";
                        }
                        else
                        {
                            cDetFilterVault += j == 0 ? "AND (" : " OR ";
                            cDetFilterQueue += j == 0 ? "AND (" : " OR ";
                            cDetFilterVault = cDetFilterVault + "(FKCUSTSEQ = " + lnDetmarkFkCustseq[j - 1].ToString() + " AND CREATEDBY = '" + lcDetmarkCreatedby[j].Replace("'", "''") + "' AND REFNO = '" + lcDetmarkHdrlineseq[j].Replace("'", "''") + "' AND BOXQTY = " + lnDetmarkBoxqty[j].ToString() + " AND FKSACODE = '" + lcDetmarkSacode[j].Replace("'", "''") + "')";
                            cDetFilterQueue = cDetFilterQueue + "(FKCUSTSEQ = " + lnDetmarkFkCustseq[j - 1].ToString() + " AND ALTEDBY = '" + lcDetmarkCreatedby[j].Replace("'", "''") + "' AND REFNO = '" + lcDetmarkHdrlineseq[j].Replace("'", "''") + "' AND UNIT = " + lnDetmarkBoxqty[j].ToString() + " AND FKSACODE = '" + lcDetmarkSacode[j].Replace("'", "''") + "')";
                        }
                        pnDetFkCustseqPrev = lnDetmarkFkCustseq[j];
                        j += 1;
                    }
                    cDetFilterVault += !string.IsNullOrEmpty(cDetFilterVault) ? ")" : "";
                    // Both filters are appended in every iteration, so they are empty or non-empty
                    // together. Testing cDetFilterVault therefore closes the queue filter exactly
                    // when it has content.
                    cDetFilterQueue += !string.IsNullOrEmpty(cDetFilterVault) ? ")" : "";

                    if (cFk_Tranreasoncode == "CUSTODIANMARK")
                    {
                        // Mark path for Detmark rows: matching GENCUST rows are copied once into
                        // the queue table with CREATEDBY 'HOSTMODE', FILETYPE CUSTODIANMARK, flag
                        // 'N' and SYSDATE.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, BOXQTY, FKSACODE, CREATEDBY, FILETYPE, PSTFLAG, CREATED) ";
                        lcSqlStatement += "SELECT PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, BOXQTY, FKSACODE, ";
                        lcSqlStatement = lcSqlStatement + "'" + cCreatedBy + "' AS CREATEDBY, ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "' AS FILETYPE, 'N' AS PSTFLAG, SYSDATE ";
                        lcSqlStatement += "FROM GENCUST ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' " + cDetFilterVault;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();

                        // Runs once per Detmark element. Each execution requires both FKCUSTSEQ
                        // equal to that element and the whole ORed filter, so rows outside the
                        // filter keep their status.
                        lcSqlStatement = "UPDATE GENCUST SET STATUS = 'M' WHERE FKCUSTSEQ = :R_FKCUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += cDetFilterVault;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetmarkFkCustseq.Count());
                        oCommand.Parameters.Add(oCommand_DetFkCustseq);
                        oCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        // Unmark path for Detmark rows: queue rows under PROCIDHOSTMODE 'HOSTMODE'
                        // that match cDetFilterQueue are copied with their ALTEDBY and UNIT, as
                        // CUSTODIANUNMARK with flag 'N'. The same rows are then flagged 'P'.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, UNIT, FKSACODE, ALTEDBY, FILETYPE, PSTFLAG, CREATED) ";
                        lcSqlStatement += "SELECT PROCID, GCFIRM, FKCUSTSEQ, FKNMLBSTMSTHDRSEQ, FKACCTTYPCDE, REFNO, UNIT, FKSACODE, ALTEDBY, ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "' AS FILETYPE, 'N' AS PSTFLAG, SYSDATE ";
                        lcSqlStatement += "FROM WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND PROCIDHOSTMODE = '" + cCreatedBy + "' " + cDetFilterQueue;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK SET PSTFLAG = 'P' ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement = lcSqlStatement + "AND PROCIDHOSTMODE = '" + cCreatedBy + "' " + cDetFilterQueue;

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = 1;
                        oCommand.ExecuteNonQuery();
                    }
                    oCommand_DetFkCustseq?.Dispose();
                }

                // Det rows are posted in two rows plus a deposit detail row when marking, or
                // re-linked and set to STATUS 'U' when unmarking. Their statements work on GENCUST
                // where the header versions work on NMENTRVAULT.
                if (lnDetFkCustseq.Count() > 0)
                {
                    if (cFk_Tranreasoncode == "CUSTODIANMARK")
                    {
                        var lnDetXmlseqstart = new List<long>();
                        var lnDetSecondaryseq = new List<long>();
                        var loDetDS = new DataTable();
                        int k = 0;
                        while (k <= lnDetFkCustseq.Count() - 1)
                        {
                            // Clear drops the previous fetch's rows but keeps the columns. Without
                            // it, Fill would append rows and Rows[0] would keep returning the
                            // first fetched pair.
                            loDetDS?.Clear();
                            // Each Det row gets one value from FIRMADMIN.SEQXMLSEQ as POSTSEQ and
                            // one from SEQSCONDARYITEM as MAINSEQ. Header rows instead use start +
                            // 1 for MAINSEQ.
                            lcSqlStatement = "SELECT FIRMADMIN.SEQXMLSEQ.NEXTVAL AS NEXTVAL, SEQSCONDARYITEM.NEXTVAL AS MAXSEQ FROM DUAL ";
                            loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlStatement, loLdcommon.gcConn);
                            loLdcommon.moDataadapter.Fill(loDetDS);
                            lnDetXmlseqstart.Add(Convert.ToInt64(loDetDS.Rows[0]["NEXTVAL"]));
                            lnDetSecondaryseq.Add(Convert.ToInt64(loDetDS.Rows[0]["MAXSEQ"]));
                            k += 1;
                        }
                        loDetDS?.Dispose();

                        // First Det posting. PURPUNIT is bound through R_DETAUNQTY, which here
                        // carries the negated AUNIT, so AUNIT 3 is posted as -3. Unlike the header
                        // version it has no PROCESSINGFEERATE column.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(POSTSEQ, MAINSEQ, CREATEDBY, UNIT, REFNO, FKSACODE, FKACCTTYPCDE, ADMINFEERATE, DELSTFCODE, LCYAMT, FCYAMT, ";
                        lcSqlStatement += "REFPOSTSEQ, FKCUSTSEQ, CSIDCODE, BOXQTY, PURPUNIT, TXNSTATUS, FKCONTCODE, FKPRODCODE, GCFIRM, POSTDATE, FKTRANREASONCODE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_XMLSEQEND, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETSACODE, :R_FKACCTTYPCDE, :R_ADMINFEERATE, :R_DETDELSTFCODE, :R_DETLCYAMT, :R_DETFCYAMT, ";
                        lcSqlStatement += ":R_DETLINESEQ, :R_CUSTSEQ, :R_DETCSIDCODE, :R_BOXQTY, :R_DETAUNQTY, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', ";
                        lcSqlStatement = lcSqlStatement + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy HH:mm:ss") + "', 'DD/MM/YYYY HH24:MI:SS'), ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnDetXmlseqstart.ToArray();
                        oXmlseqend.Value = lnDetSecondaryseq.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oDetboxqty.Value = lnDetDetboxqty.ToArray();
                        oHdrlineseq.Value = lcDetHdrlineseq.ToArray();
                        oSacode.Value = lcDetSacode.ToArray();
                        oFkAccttypcde.Value = lcDetFkAccttypcde.ToArray();
                        oAdminfeerate.Value = lnDetAdminfeerate.ToArray();
                        oDelstfcode.Value = lcDetDelstfcode.ToArray();
                        oLcyamt.Value = lnDetLcyamt.ToArray();
                        oFcyamt.Value = lnDetFcyamt.ToArray();
                        oDetlineseq.Value = lcDetDetlineseq.ToArray();
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCsidcode.Value = lcDetCsidcode.ToArray();
                        oBoxqty.Value = lnDetBoxqty.ToArray();
                        oAunqty.Value = lnDetAunitNegative.ToArray();
                        oItemstatus.Value = lcDetItemstatus.ToArray();
                        oFkContcode.Value = lcDetFkContcode.ToArray();
                        oProductgrpseq.Value = lnDetProductgrpseq.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oXmlseqend);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oSacode);
                        oCommand.Parameters.Add(oFkAccttypcde);
                        oCommand.Parameters.Add(oAdminfeerate);
                        oCommand.Parameters.Add(oDelstfcode);
                        oCommand.Parameters.Add(oLcyamt);
                        oCommand.Parameters.Add(oFcyamt);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCsidcode);
                        oCommand.Parameters.Add(oBoxqty);
                        oCommand.Parameters.Add(oAunqty);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.ExecuteNonQuery();

                        // Same deposit detail insert as for Hdr rows, keyed by the new POSTSEQ
                        // value and filled from the Det lists.
                        lcSqlStatement = "INSERT INTO GENCUSTDEPOSTDTL ";
                        lcSqlStatement += "(FKNMENTRVAULTSEQ, OPERID, TOTNOOFBOXES, REFID, CSIDENVLBARCODE, DOCTYPE, ";
                        lcSqlStatement += "PSID, CTRLSEAL, STATUS, CUSTSEAL, ENVLSEAL, GCFIRM, FKPROCESSTYPE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETITEMCODE, :R_DETIDTYPE, ";
                        lcSqlStatement += ":R_REFERENCE, :R_DETACCTNO, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', '" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnDetXmlseqstart.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oDetboxqty.Value = lnDetDetboxqty.ToArray();
                        oHdrlineseq.Value = lcDetHdrlineseq.ToArray();
                        oItemcode.Value = lcDetItemcode.ToArray();
                        oIdtype.Value = lcDetIdtype.ToArray();
                        oReference.Value = lcDetReference.ToArray();
                        oAcctno.Value = lcDetAcctno.ToArray();
                        oItemstatus.Value = lcDetItemstatus.ToArray();
                        oFkContcode.Value = lcDetFkContcode.ToArray();
                        oProductgrpseq.Value = lnDetProductgrpseq.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.Parameters.Add(oAcctno);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.ExecuteNonQuery();

                        string cDetInName = "CUSTODIANMARK";
                        string cDetOutAccttypcde = "00";

                        // Second Det posting, with the same POSTSEQ and MAINSEQ arrays. PURPUNIT
                        // is bound through R_AUNQTY (oAunit), which carries the positive AUNIT, so
                        // AUNIT 3 is posted as 3, paired with the -3 above.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(POSTSEQ, MAINSEQ, CREATEDBY, UNIT, REFNO, FKSACODE, TRANTYPE, ADMINFEERATE, FKAGGRECODE, LCYAMT, FCYAMT, ";
                        lcSqlStatement += "REFPOSTSEQ, FKCUSTSEQ, CSIDCODE, BOXQTY, PURPUNIT, TXNSTATUS, FKCONTCODE, FKPRODCODE, ";
                        lcSqlStatement += "GCFIRM, POSTDATE, FILETYPE, FKACCTTYPCDE, FKTRANREASONCODE) ";
                        lcSqlStatement += "VALUES (:R_XMLSEQSTART, :R_XMLSEQEND, :R_CREATEDBY, :R_DETBOXQTY, :R_HDRLINESEQ, :R_DETSACODE, :R_DETTYPE, :R_ADMINFEERATE, :R_DETAGGRECODE, :R_DETLCYAMT, :R_DETFCYAMT, ";
                        lcSqlStatement += ":R_DETLINESEQ, :R_CUSTSEQ, :R_DETCSIDCODE, :R_BOXQTY, :R_AUNQTY, :R_ITEMSTATUS, :R_FKCONTCODE, :R_PRODUCTGRPSEQ, ";
                        lcSqlStatement = lcSqlStatement + "'" + loLdcommon.gcFirmnumber + "', ";
                        lcSqlStatement = lcSqlStatement + "TO_DATE('" + tdTransactiondate.ToString("dd/MM/yyyy HH:mm:ss") + "', 'DD/MM/YYYY HH24:MI:SS'), '" + cDetInName + "', '" + cDetOutAccttypcde + "', ";
                        lcSqlStatement = lcSqlStatement + "'" + cFk_Tranreasoncode + "'";
                        lcSqlStatement += ") ";

                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oXmlseqstart.Value = lnDetXmlseqstart.ToArray();
                        oXmlseqend.Value = lnDetSecondaryseq.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oDetboxqty.Value = lnDetDetboxqty.ToArray();
                        oHdrlineseq.Value = lcDetHdrlineseq.ToArray();
                        oSacode.Value = lcDetSacode.ToArray();
                        oType.Value = lcDetType.ToArray();
                        oAdminfeerate.Value = lnDetAdminfeerate.ToArray();
                        oAggrecode.Value = lcDetAggrecode.ToArray();
                        oLcyamt.Value = lnDetLcyamt.ToArray();
                        oFcyamt.Value = lnDetFcyamt.ToArray();
                        oDetlineseq.Value = lcDetDetlineseq.ToArray();
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCsidcode.Value = lcDetCsidcode.ToArray();
                        oBoxqty.Value = lnDetBoxqty.ToArray();
                        oAunit.Value = lnDetAunit.ToArray();
                        oItemstatus.Value = lcDetItemstatus.ToArray();
                        oFkContcode.Value = lcDetFkContcode.ToArray();
                        oProductgrpseq.Value = lnDetProductgrpseq.ToArray();
                        oCommand.Parameters.Add(oXmlseqstart);
                        oCommand.Parameters.Add(oXmlseqend);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oSacode);
                        oCommand.Parameters.Add(oType);
                        oCommand.Parameters.Add(oAdminfeerate);
                        oCommand.Parameters.Add(oAggrecode);
                        oCommand.Parameters.Add(oLcyamt);
                        oCommand.Parameters.Add(oFcyamt);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCsidcode);
                        oCommand.Parameters.Add(oBoxqty);
                        oCommand.Parameters.Add(oAunit);
                        oCommand.Parameters.Add(oItemstatus);
                        oCommand.Parameters.Add(oFkContcode);
                        oCommand.Parameters.Add(oProductgrpseq);
                        oCommand.ExecuteNonQuery();

                        // Three tagging updates keyed by the Det sequences: GENCUST by FKCUSTSEQ,
                        // GENCUSTDEPOSTDTL by FKNMLBSTMSTHDRSEQ, and the queue table by FKCUSTSEQ.
                        lcSqlStatement = "UPDATE GENCUST ";
                        lcSqlStatement = lcSqlStatement + "SET FILETYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKCUSTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                        lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMLBSTMSTHDRSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "SET FKTRANREASONCODE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKCUSTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        // Copies of the DETBOXQTY and HDRLINESEQ lists serve as the arrays for
                        // R_REFBOXQTY and R_REFNO. Their values equal the originals at the time
                        // they are bound.
                        var lnDetRefboxqty = new List<int>(lnDetDetboxqty);
                        var lcDetRefno = new List<string>(lcDetHdrlineseq);
                        var oDetRefno = new OracleParameter("R_REFNO", OracleDbType.Char, ParameterDirection.Input);
                        var oDetRefboxqty = new OracleParameter("R_REFBOXQTY", OracleDbType.NChar, ParameterDirection.Input);

                        // FILETYPE is set only where both FKCUSTSEQ and FKNMLBSTMSTHDRSEQ match
                        // the same Det row.
                        lcSqlStatement = "UPDATE GENCUST ";
                        lcSqlStatement = lcSqlStatement + "SET FILETYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKCUSTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement += "AND FKNMLBSTMSTHDRSEQ = :R_NMLBSTMSTHDRSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oNmlbstmsthdrseq.Value = lnDetFkNmlbstmsthdrseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oNmlbstmsthdrseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE GENCUSTDEPOSTDTL ";
                        lcSqlStatement = lcSqlStatement + "SET FKPROCESSTYPE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKNMLBSTMSTHDRSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        lcSqlStatement = "UPDATE WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "SET FKTRANREASONCODE = '" + cFk_Tranreasoncode + "' ";
                        lcSqlStatement += "WHERE FKCUSTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement = lcSqlStatement + "AND GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.Parameters?.Clear();
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.ExecuteNonQuery();

                        // Inserts a deposit detail row only if none exists for this sequence and
                        // firm, and GENCUST has a row with REFNO = HDRLINESEQ and BOXQTY =
                        // DETBOXQTY. STATUS is fixed at 'U'.
                        lcSqlStatement = "INSERT INTO GENCUSTDEPOSTDTL ";
                        lcSqlStatement += "(FKNMENTRVAULTSEQ, OPERID, REFID, TOTNOOFBOXES, CSIDCODE, GCFIRM, CSIDENVLBARCODE, DOCTYPE, PSID, STATUS) ";
                        lcSqlStatement = lcSqlStatement + "SELECT :R_CUSTSEQ, :R_CREATEDBY, :R_HDRLINESEQ, :R_DETBOXQTY, :R_DETLINESEQ, '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += ", :R_DETITEMCODE, :R_DETIDTYPE, :R_REFERENCE, 'U' ";
                        lcSqlStatement += "FROM DUAL ";
                        lcSqlStatement += "WHERE NOT EXISTS (SELECT 1 FROM GENCUSTDEPOSTDTL ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND FKNMENTRVAULTSEQ = :R_CUSTSEQ) ";
                        lcSqlStatement += "AND EXISTS (SELECT 1 FROM GENCUST ";
                        lcSqlStatement += "WHERE REFNO = :R_REFNO AND BOXQTY = :R_REFBOXQTY) ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oHdrlineseq.Value = lcDetHdrlineseq.ToArray();
                        oDetboxqty.Value = lnDetDetboxqty.ToArray();
                        oDetRefboxqty.Value = lnDetRefboxqty.ToArray();
                        oDetlineseq.Value = lcDetDetlineseq.ToArray();
                        oItemcode.Value = lcDetItemcode.ToArray();
                        oIdtype.Value = lcDetIdtype.ToArray();
                        oDetRefno.Value = lcDetRefno.ToArray();
                        oReference.Value = lcDetReference.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oDetRefno);
                        oCommand.Parameters.Add(oDetRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();

                        // Adds a queue row with PSTFLAG 'N' only if none exists for this FKCUSTSEQ
                        // and firm, and the same GENCUST reference exists. A rerun adds no
                        // duplicate.
                        lcSqlStatement = "INSERT INTO WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement += "(FKCUSTSEQ, CREATEDBY, REFNO, BOXQTY, REFPOSTSEQ, GCFIRM, ITEMCODE, IDTYPE, DOCNO, PSTFLAG) ";
                        lcSqlStatement = lcSqlStatement + "SELECT :R_CUSTSEQ, :R_CREATEDBY, :R_HDRLINESEQ, :R_DETBOXQTY, :R_DETLINESEQ, '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += ", :R_DETITEMCODE, :R_DETIDTYPE, :R_REFERENCE, 'N' ";
                        lcSqlStatement += "FROM DUAL ";
                        lcSqlStatement += "WHERE NOT EXISTS (SELECT 1 FROM WAUNCUSTINTELLIGENTTOMARKUNMARK ";
                        lcSqlStatement = lcSqlStatement + "WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND FKCUSTSEQ = :R_CUSTSEQ) ";
                        lcSqlStatement += "AND EXISTS (SELECT 1 FROM GENCUST ";
                        lcSqlStatement += "WHERE REFNO = :R_REFNO AND BOXQTY = :R_REFBOXQTY) ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oHdrlineseq.Value = lcDetHdrlineseq.ToArray();
                        oDetboxqty.Value = lnDetDetboxqty.ToArray();
                        oDetlineseq.Value = lcDetDetlineseq.ToArray();
                        oItemcode.Value = lcDetItemcode.ToArray();
                        oIdtype.Value = lcDetIdtype.ToArray();
                        oDetRefno.Value = lcDetHdrlineseq.ToArray();
                        oDetRefboxqty.Value = lnDetDetboxqty.ToArray();
                        oReference.Value = lcDetReference.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oHdrlineseq);
                        oCommand.Parameters.Add(oDetboxqty);
                        oCommand.Parameters.Add(oDetlineseq);
                        oCommand.Parameters.Add(oDetRefno);
                        oCommand.Parameters.Add(oDetRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();

                        // STATUS becomes 'U' only on GENCUST rows matching all seven values of the
                        // Det row: sequence, CREATEDBY, REFNO, BOXQTY, ITEMCODE, IDTYPE and DOCNO.
                        lcSqlStatement = "UPDATE GENCUST ";
                        lcSqlStatement = lcSqlStatement + "SET STATUS = 'U' WHERE GCFIRM = '" + loLdcommon.gcFirmnumber + "' ";
                        lcSqlStatement += "AND FKCUSTSEQ = :R_CUSTSEQ ";
                        lcSqlStatement += "AND CREATEDBY = :R_CREATEDBY ";
                        lcSqlStatement += "AND REFNO = :R_REFNO ";
                        lcSqlStatement += "AND BOXQTY = :R_REFBOXQTY ";
                        lcSqlStatement += "AND ITEMCODE = :R_DETITEMCODE ";
                        lcSqlStatement += "AND IDTYPE = :R_DETIDTYPE ";
                        lcSqlStatement += "AND DOCNO = :R_REFERENCE ";
                        oCommand.CommandText = lcSqlStatement;
                        oCommand.ArrayBindCount = Convert.ToInt32(lnDetFkCustseq.Count());
                        oCommand.Parameters?.Clear();
                        oCustseq.Value = lnDetFkCustseq.ToArray();
                        oCreatedby.Value = lcDetCreatedby.ToArray();
                        oDetRefno.Value = lcDetRefno.ToArray();
                        oDetRefboxqty.Value = lnDetRefboxqty.ToArray();
                        oItemcode.Value = lcDetItemcode.ToArray();
                        oIdtype.Value = lcDetIdtype.ToArray();
                        oReference.Value = lcDetReference.ToArray();
                        oCommand.Parameters.Add(oCustseq);
                        oCommand.Parameters.Add(oCreatedby);
                        oCommand.Parameters.Add(oDetRefno);
                        oCommand.Parameters.Add(oDetRefboxqty);
                        oCommand.Parameters.Add(oItemcode);
                        oCommand.Parameters.Add(oIdtype);
                        oCommand.Parameters.Add(oReference);
                        oCommand.ExecuteNonQuery();
                    }
                }
                // Commits every statement above as one unit. A failure in any earlier statement
                // skips this line and goes to the rollback in the catch.
                oTransaction.Commit();
                // After the commit, the command, transaction and shared parameters are disposed
                // and set to null. oTransaction being null afterwards means a later failure in
                // this cleanup cannot reach the rollback path.
                oCommand.Parameters?.Clear();
                oCommand?.Dispose();
                oCommand = null;
                lcSqlStatement = null;
                oTransaction?.Dispose();
                oTransaction = null;
                oCustseq?.Dispose();
                oNmlbstmsthdrseq?.Dispose();
                oXmlseqstart?.Dispose();
                oXmlseqend?.Dispose();
                oCreatedby?.Dispose();
                oHdrlineseq?.Dispose();
                oDetboxqty?.Dispose();
                oItemcode?.Dispose();
                oIdtype?.Dispose();
                oReference?.Dispose();
                oAcctno?.Dispose();
                oFkAccttypcde?.Dispose();
                oSacode?.Dispose();
                oAdminfeerate?.Dispose();
                oAggrecode?.Dispose();
                oDelstfcode?.Dispose();
                oFcyamt?.Dispose();
                oLcyamt?.Dispose();
                oCsidcode?.Dispose();
                oBoxqty?.Dispose();
                oAunqty?.Dispose();
                oAunit?.Dispose();
                oRemarks?.Dispose();
                oItemstatus?.Dispose();
                oType?.Dispose();
                oFkContcode?.Dispose();
                oProductgrpseq?.Dispose();
                oProcessingfeerate?.Dispose();
                oCustseq = null;
                oNmlbstmsthdrseq = null;
                oXmlseqstart = null;
                oXmlseqend = null;
                oCreatedby = null;
                oHdrlineseq = null;
                oDetboxqty = null;
                oItemcode = null;
                oIdtype = null;
                oReference = null;
                oAcctno = null;
                oFkAccttypcde = null;
                oSacode = null;
                oAdminfeerate = null;
                oAggrecode = null;
                oDelstfcode = null;
                oFcyamt = null;
                oLcyamt = null;
                oCsidcode = null;
                oBoxqty = null;
                oAunqty = null;
                oAunit = null;
                oRemarks = null;
                oItemstatus = null;
                oType = null;
                oFkContcode = null;
                oProductgrpseq = null;
                oProcessingfeerate = null;
                dt?.Dispose();
                dt = null;

                // The lists are emptied and released once their arrays have been bound and
                // executed. Nothing reads them after this point.
                lnDetFkCustseq?.Clear();
                lnDetFkNmlbstmsthdrseq?.Clear();
                lnDetmarkFkCustseq?.Clear();
                lnDetmarkFkNmlbstmsthdrseq?.Clear();
                lcDetSacode?.Clear();
                lcDetmarkSacode?.Clear();
                lcDetFkAccttypcde?.Clear();
                lcDetmarkFkAccttypcde?.Clear();
                lcDetCreatedby?.Clear();
                lcDetmarkCreatedby?.Clear();
                lcDetHdrlineseq?.Clear();
                lcDetmarkHdrlineseq?.Clear();
                lcDetDetlineseq?.Clear();
                lcDetItemcode?.Clear();
                lcDetAcctno?.Clear();
                lcDetAggrecode?.Clear();
                lcDetDelstfcode?.Clear();
                lcDetCsidcode?.Clear();
                lcDetReference?.Clear();
                lcDetIdtype?.Clear();
                lnDetAdminfeerate?.Clear();
                lnDetDetboxqty?.Clear();
                lnDetmarkBoxqty?.Clear();
                lnDetBoxqty?.Clear();
                lcDetItemstatus?.Clear();
                lcDetFkContcode?.Clear();
                lcDetType?.Clear();
                lnDetProductgrpseq?.Clear();
                lnDetFcyamt?.Clear();
                lnDetAunitNegative?.Clear();
                lnDetAunit?.Clear();
                lnHdrmarkFkCustseq?.Clear();
                lnHdrmarkFkNmlbstmsthdrseq?.Clear();
                lnHdrFkCustseq?.Clear();
                lnHdrFkNmlbstmsthdrseq?.Clear();
                lcHdrSacode?.Clear();
                lcHdrmarkSacode?.Clear();
                lcHdrFkAccttypcde?.Clear();
                lcHdrmarkFkAccttypcde?.Clear();
                lcHdrCreatedby?.Clear();
                lcHdrmarkCreatedby?.Clear();
                lcHdrHdrlineseq?.Clear();
                lcHdrmarkHdrlineseq?.Clear();
                lcHdrDetlineseq?.Clear();
                lcHdrItemcode?.Clear();
                lcHdrAcctno?.Clear();
                lcHdrAggrecode?.Clear();
                lcHdrItemcode?.Clear();
                lcHdrAcctno?.Clear();
                lcHdrAggrecode?.Clear();
                lcHdrDelstfcode?.Clear();
                lcHdrCsidcode?.Clear();
                lcHdrReference?.Clear();
                lcHdrIdtype?.Clear();
                lnHdrAdminfeerate?.Clear();
                lnHdrProcessingfeerate?.Clear();
                lnHdrDetboxqty?.Clear();
                lnHdrmarkBoxqty?.Clear();
                lnHdrBoxqty?.Clear();
                lcHdrItemstatus?.Clear();
                lcHdrFkContcode?.Clear();
                lnHdrProductgrpseq?.Clear();
                lcHdrType?.Clear();
                lnHdrLcyamt?.Clear();
                lnDetLcyamt?.Clear();
                lnHdrFcyamt?.Clear();
                lnHdrAunit?.Clear();

                lnDetFkCustseq = null;
                lnDetFkNmlbstmsthdrseq = null;
                lnDetmarkFkCustseq = null;
                lnDetmarkFkNmlbstmsthdrseq = null;
                lcDetSacode = null;
                lcDetmarkSacode = null;
                lcDetFkAccttypcde = null;
                lcDetmarkFkAccttypcde = null;
                lcDetCreatedby = null;
                lcDetmarkCreatedby = null;
                lcDetHdrlineseq = null;
                lcDetmarkHdrlineseq = null;
                lcDetDetlineseq = null;
                lcDetItemcode = null;
                lcDetAcctno = null;
                lcDetAggrecode = null;
                lcDetDelstfcode = null;
                lcDetCsidcode = null;
                lcDetReference = null;
                lcDetIdtype = null;
                lnDetAdminfeerate = null;
                lnDetDetboxqty = null;
                lnDetmarkBoxqty = null;
                lnDetBoxqty = null;
                lcDetItemstatus = null;
                lcDetFkContcode = null;
                lcDetType = null;
                lnDetProductgrpseq = null;
                lnDetFcyamt = null;
                lnDetAunitNegative = null;
                lnDetAunit = null;
                lnHdrmarkFkCustseq = null;
                lnHdrmarkFkNmlbstmsthdrseq = null;
                lnHdrFkCustseq = null;
                lnHdrFkNmlbstmsthdrseq = null;
                lcHdrSacode = null;
                lcHdrmarkSacode = null;
                lcHdrFkAccttypcde = null;
                lcHdrmarkFkAccttypcde = null;
                lcHdrCreatedby = null;
                lcHdrmarkCreatedby = null;
                lcHdrHdrlineseq = null;
                lcHdrmarkHdrlineseq = null;
                lcHdrDetlineseq = null;
                lcHdrItemcode = null;
                lcHdrAcctno = null;
                lcHdrAggrecode = null;
                lcHdrItemcode = null;
                lcHdrAcctno = null;
                lcHdrAggrecode = null;
                lcHdrDelstfcode = null;
                lcHdrCsidcode = null;
                lcHdrReference = null;
                lcHdrIdtype = null;
                lnHdrAdminfeerate = null;
                lnHdrProcessingfeerate = null;
                lnHdrDetboxqty = null;
                lnHdrmarkBoxqty = null;
                lnHdrBoxqty = null;
                lcHdrItemstatus = null;
                lcHdrFkContcode = null;
                lnHdrProductgrpseq = null;
                lcHdrType = null;
                lnHdrLcyamt = null;
                lnDetLcyamt = null;
                lnHdrFcyamt = null;
                lnHdrAunit = null;

                // The connection is closed before the success result is set. The finally block
                // then disposes it and nulls loLdcommon.gcConn.
                if ((loLdcommon.gcConn.State) == (ConnectionState.Open)) { loLdcommon.gcConn.Close(); }
                lcResult = "Successful";
            }
            catch (Exception e)
            {
                // Rolls back only when a transaction was started and is still live. An ADO.NET
                // transaction reports a null Connection once it has been committed or rolled back,
                // so a completed one is not touched again.
                if (!((oTransaction) == (null)))
                {
                    if (!((oTransaction.Connection) == (null)))
                    {
                        oTransaction.Rollback();
                    }
                }
                var cMethodNameErr = string.Empty;
                // cMethodNameErr is filled only when the stack trace contains a line break past
                // its first character. It then takes the text starting six characters after the
                // first "tagat". If "tagat" is absent, IndexOf gives -1 and the substring starts
                // at index 5.
                if (Regex.IsMatch(e.StackTrace, "\r\n"))
                {
                    if (Regex.Match(e.StackTrace, "\r\n").Index > 0) { cMethodNameErr = Convert.ToString(e.StackTrace.Substring(e.StackTrace.IndexOf("tagat", 0) + 6)); }
                }
                // The message combines the exception text, this method's name and cMethodNameErr.
                // It is left in gcErrormessage for the caller to read alongside the null return.
                loLdcommon.gcErrormessage = "Exception error - " + e.Message + Environment.NewLine + "Error method = " + MethodBase.GetCurrentMethod().Name + " total number of rollback updates" + cMethodNameErr;
                // The log entry also receives the last SQL text built, which ties the failure to a
                // particular statement.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, "", lcSqlStatement); if ((loLdcommon.gcConn.State) == (ConnectionState.Open)) { loLdcommon.gcConn.Close(); }
                lcResult = null;
            }
            finally
            {
                // Runs on every exit, including the early returns. The adapter and connection are
                // disposed and cleared on loLdcommon, so the caller must supply a new open
                // connection before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
            // "Successful" after a commit, otherwise null with loLdcommon.gcErrormessage
            // describing the reason.
            return lcResult;
        }
    }
}
