using System;
using System.Data;
using System.IO;
using System.Linq;
using Custmarkunmark;
using Xunit;

namespace Enterprise.Tests
{
    public class CustodiantomarkorunmarkTests
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        /// <summary>A new file-server folder, named by the ENTERPRISE_FILESERVER_URL setting.</summary>
        private static string FileServer()
        {
            string folder = Db.Folder();
            Environment.SetEnvironmentVariable("ENTERPRISE_FILESERVER_URL", new Uri(folder).AbsoluteUri);
            // Emptied so that later assertions on markingdetails see only the rows this test
            // writes.
            Db.Exec("DELETE FROM markingdetails");
            return folder;
        }

        [Fact]
        public void CopyFiletoServer_uploads_the_file_and_records_it()
        {
            // The local file lives in a different folder from the server, so the server folder
            // holds nothing but the upload.
            string server = FileServer(), local = Path.Combine(Db.Folder(), "marks.txt");
            File.WriteAllText(local, "line 1");
            var session = Db.Session();

            Assert.True(new Custodiantomarkorunmark().CopyFiletoServer(local, session, "NSE", "Normal", "N", 12));

            string uploaded = Assert.Single(Directory.GetFiles(server));
            // The uploaded name ends with the exchange argument "NSE".
            Assert.EndsWith(".NSE", uploaded);
            Assert.Equal("line 1", File.ReadAllText(uploaded));
            Assert.Equal(Path.GetFileName(uploaded), Db.Scalar("SELECT filename FROM markingdetails WHERE exchangecode = 'NSE' AND settlement = 12"));
        }

        [Fact]
        public void CopyFiletoServer_reports_a_failed_upload()
        {
            // Points at a "missing" subfolder that is never created. The source none.txt is never
            // written either, so File.OpenRead throws first and the catch in Serverfileupload sets
            // the "Upload of " message.
            Environment.SetEnvironmentVariable("ENTERPRISE_FILESERVER_URL", new Uri(Path.Combine(Db.Folder(), "missing")).AbsoluteUri);
            var session = Db.Session();

            Assert.False(new Custodiantomarkorunmark().CopyFiletoServer(Path.Combine(Db.Folder(), "none.txt"), session, "NSE", "Normal", "N", 12));
            Assert.StartsWith("Upload of ", session.gcErrormessage);
        }

        /// <summary>
        /// Column order matches the values passed to each trades.Rows.Add below.
        /// </summary>
        private static readonly string[] TradeColumns = { "Tag", "Markqty", "Clicode", "Selfbenind", "Tenderqty", "Iscin", "Isin", "Paperover", "Confiscationind",
            "Scripcode", "Cpcode", "Fetchqty", "Outturnqty", "Remarks", "Pendingqty", "MarkStatus", "Markedqty", "Tradeqty", "VoucherNo", "Marktype", "Trdseq", "Trdreceiptno" };

        [Fact]
        public void Tradeupload_uploads_the_tagged_trades_and_commits_the_record()
        {
            string server = FileServer(), xml = Path.Combine(Db.Folder(), "trades.xml");
            Db.Exec("DELETE FROM stockexchangecode", "INSERT INTO stockexchangecode (clear_operation, membercode) VALUES ('NSCCL', 'M77')");
            var trades = new DataTable("Trades");
            foreach (string column in TradeColumns) trades.Columns.Add(column);
            // Tag is "1" here and "0" on the next row, and the file is expected to hold only
            // client C1, so only tagged trades are uploaded.
            trades.Rows.Add("1", "5", "C1", "Y", "10", "IS1", "INE001", "0", "N", "INFY", "CP1", "3", "2", "ok", "1", "M", "4", "10", "V1", "1", "7", "R9");
            trades.Rows.Add("0", "5", "C2", "Y", "10", "IS1", "INE001", "0", "N", "INFY", "CP1", "3", "2", "ok", "1", "M", "4", "10", "V1", "1", "7", "R9");
            trades.WriteXml(xml, XmlWriteMode.WriteSchema);
            var session = Db.Session();

            // "NSCCL" is the clear_operation seeded above, and its membercode M77 is expected in
            // the output line.
            Assert.True(new Custodiantomarkorunmark().Tradeupload(session, "NSE", "02", 12, xml, "D", Day, Db.Folder(), "Normal", 0, "", false, "NSCCL"));

            // The uploaded file has one trade line followed by a line holding a single NUL
            // character. Both dates in the trade line come from Day, written as dd/MM/yyyy.
            Assert.Equal(new[] { "Client|NSE|02|12|C1|M77|R|IS1|P|INE001|0|N|INFY|CP1|Y|10|3|3|2|ok||1|M|4|5|10|V1|0|0|14/12/2026|1|7|14/12/2026|||R9|", "\0" },
                File.ReadAllLines(Assert.Single(Directory.GetFiles(server))));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM markingdetails WHERE exchangecode = 'NSE' AND booktypecode = '02'")));
            // A null gcConn afterwards shows that the method leaves no connection on the session.
            Assert.Null(session.gcConn);
        }

        [Fact]
        public void Tradeupload_needs_the_trades_file()
        {
            var session = Db.Session();
            // The trades path does not exist, so the method fails before any upload or database
            // work.
            Assert.False(new Custodiantomarkorunmark().Tradeupload(session, "NSE", "02", 12, "/no/trades.xml", "D", Day, "", "Normal", 0, "M1", false, "NSCCL"));
            Assert.Equal("File not available : /no/trades.xml For Converting in to Text File.", session.gcErrormessage);
        }
        /// <summary>
        /// Column order matches the values the UpdateCustmarkunmark helper below adds to each row.
        /// </summary>
        private static readonly string[] MarkColumns = { "HDRLINESEQ", "TYPE", "FKCUSTSEQ", "FKNMLBSTMSTHDRSEQ", "FKACCTTYPCDE", "CREATEDBY", "DETBOXQTY", "SACODE",
            "DETLINESEQ", "ITEMCODE", "ACCTNO", "AUNIT", "IDTYPE", "AGENCYID", "FCYAMT", "LCYAMT", "CSIDCODE", "BOXQTY", "REFERENCE", "ADMINFEERATE", "ITEMSTATUS",
            "FKCONTCODE", "PRODUCTGRPSEQ", "PROCESSINGFEERATE" };

        /// <summary>Runs UpdateCustmarkunmark on an XML of lines (line, type, custseq, operator, boxes, sacode).</summary>
        private static string UpdateCustmarkunmark(string transactionType, params (string line, string type, int custseq, string createdby, int boxes, string sacode)[] lines)
        {
            var table = new DataTable("Lines");
            foreach (string column in MarkColumns) table.Columns.Add(column);
            // Each tuple becomes one row. FKNMLBSTMSTHDRSEQ is custseq + 10, DETLINESEQ is "D" +
            // custseq, and both DETBOXQTY and BOXQTY take the box count. For example, custseq 12
            // gives 22 and "D12".
            foreach (var l in lines)
                table.Rows.Add(l.line, l.type, l.custseq, l.custseq + 10, "01", l.createdby, l.boxes, l.sacode, "D" + l.custseq, "IT", "AC", "3", "ID", "1", "10", "20",
                    "CS", l.boxes, "RF", "1.5", "A", "FC", "7", "0.5");
            string xml = Path.Combine(Db.Folder(), "marks.xml");
            table.WriteXml(xml, XmlWriteMode.WriteSchema);
            var session = Db.Session();
            string result = new Custodiantomarkorunmark().UpdateCustmarkunmark(session, Day, transactionType, xml);
            Assert.Null(session.gcConn);
            // When the method returns null, the session's error message is returned instead, so a
            // failed equality assertion shows the reason.
            return result ?? session.gcErrormessage;
        }

        private static void ClearVault() =>
            Db.Exec("DELETE FROM nmentrvault", "DELETE FROM gencust", "DELETE FROM gencustdepostdtl", "DELETE FROM wauncustintelligenttomarkunmark");

        [Fact]
        public void UpdateCustmarkunmark_marks_headers_details_and_vault_entries()
        {
            ClearVault();
            // The vault row's fknmentrvaultseq 12 and fknmlbstmsthdrseq 22 match the MarkNEA line
            // with custseq 12 (22 = 12 + 10).
            Db.Exec("INSERT INTO nmentrvault (fknmentrvaultseq, gcfirm, fknmlbstmsthdrseq, fkaccttypcde, operid, altedby, refid, totnoofboxes, psid) VALUES (12, '1', 22, '01', 'OP2', 'OP2', '-1', 4, 'SA2')");

            // Two lines have header sequence "-1" and one has "1". All three are expected to
            // succeed together.
            Assert.Equal("Successful", UpdateCustmarkunmark("Mark", ("-1", "GENERAL", 11, "OP1", 2, "SA1"), ("-1", "MarkNEA", 12, "OP2", 4, "SA2"), ("1", "GENERAL", 13, "OP3", 1, "SA3")));

            // Custseq 11 is expected to produce two queued rows with reason CUSTODIANMARK.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM wauncustintelligenttomarkunmark WHERE fkcustseq = 11 AND fktranreasoncode = 'CUSTODIANMARK'")));
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM wauncustintelligenttomarkunmark WHERE fkcustseq = 13 AND postseq >= 1000 AND mainseq >= 5000")));
            Assert.Equal("1-OP2", Db.Scalar("SELECT procid FROM wauncustintelligenttomarkunmark WHERE fkcustseq = 12 AND filetype = 'CUSTODIANMARK'"));
            // The MarkNEA line is expected to set the matching vault row's status to 'M'.
            Assert.Equal("M", Db.Scalar("SELECT status FROM nmentrvault WHERE fknmentrvaultseq = 12"));
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM gencustdepostdtl WHERE fkprocesstype = 'CUSTODIANMARK'")));
        }

        [Fact]
        public void UpdateCustmarkunmark_unmarks_queued_headers_and_details()
        {
            ClearVault();
            // Two queued rows with pstflag 'N' are seeded: custseq 31 with header sequence "-1",
            // and custseq 32 with "1" plus a gencust row.
            Db.Exec("INSERT INTO gencust (fkcustseq, gcfirm) VALUES (32, '1')",
                "INSERT INTO wauncustintelligenttomarkunmark (procid, procidhostmode, gcfirm, fkcustseq, fknmlbstmsthdrseq, fkaccttypcde, refno, boxqty, fksacode, createdby, pstflag) VALUES ('P31', 'HOSTMODE', '1', 31, 41, '01', '-1', 5, 'SA3', 'OP3', 'N')",
                "INSERT INTO wauncustintelligenttomarkunmark (procid, procidhostmode, gcfirm, fkcustseq, fknmlbstmsthdrseq, fkaccttypcde, refno, unit, fksacode, altedby, pstflag) VALUES ('P32', 'HOSTMODE', '1', 32, 42, '01', '1', 6, 'SA4', 'OP4', 'N')");

            Assert.Equal("Successful", UpdateCustmarkunmark("Unmark", ("-1", "CUSTODIANUNMARK", 31, "OP3", 5, "SA3"), ("1", "CUSTODIANUNMARK", 32, "OP4", 6, "SA4")));

            Assert.Equal("CUSTODIANUNMARK", Db.Scalar("SELECT filetype FROM gencust WHERE fkcustseq = 32"));
            // The seeded row for 31 had account type '01', and the unmark row is expected to carry
            // '00'.
            Assert.Equal("00", Db.Scalar("SELECT fkaccttypcde FROM wauncustintelligenttomarkunmark WHERE fkcustseq = 31 AND filetype = 'CUSTODIANUNMARK'"));
            // The unmark row for 32 is expected to reuse procid P32 from the queued row.
            Assert.Equal("P32", Db.Scalar("SELECT procid FROM wauncustintelligenttomarkunmark WHERE fkcustseq = 32 AND filetype = 'CUSTODIANUNMARK'"));
            // Both seeded HOSTMODE rows are expected to move from pstflag 'N' to 'P'.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM wauncustintelligenttomarkunmark WHERE procidhostmode = 'HOSTMODE' AND pstflag = 'P'")));
        }
        [Fact]
        public void Bsecustmarkup_uploads_the_days_obligations_and_stamps_them()
        {
            string server = FileServer();
            Db.Exec("DELETE FROM client_master", "DELETE FROM branch_master", "DELETE FROM obligation_parameter", "DELETE FROM obligation_details",
                "DELETE FROM tds_details", "DELETE FROM budget_details",
                "INSERT INTO client_master (firmnumber, customfieldslist) VALUES ('1', 1)",
                "INSERT INTO branch_master (firmnumber, branchcode, customfieldslist) VALUES ('1', 'HO', 1)",
                "INSERT INTO obligation_parameter (firmnumber, stockexchangecode, sysdocid, exchsegmentcode, termnumber, obl_settno, slipno, clientsettypecode, "
                + "tdsable_amount, accrued_tdsable_amount, other_docrefno, custom1date, custom1numeric, transactiondate_time, cpd_mainbusinessocode, mailsentflag, cpd_ref_no, enterby, payertypecode) "
                + "VALUES ('1', 'NSE', 'S1', 'E', 'T', 'O', 'SL1', 'C', 1000, 400, 'REF1', TO_DATE('14/12/2026', 'DD/MM/YYYY'), 7, TO_DATE('14/12/2026 10:30', 'DD/MM/YYYY HH24:MI'), 'C', 'N', 555, 'TRADER', 'PT')",
                "INSERT INTO obligation_details (firmnumber, stockexchangecode, sysdocid, exchsegmentcode, termnumber, obl_settno, slipno, tds_percentage, cpd_ref_no, "
                + "outturnline_amount, expense_ratepct, outturnline_quantity, qty, outturnline_price_beforeexpense) VALUES ('1', 'NSE', 'S1', 'E', 'T', 'O', 'SL1', 10, 555, 50, 0, 3, 3, 12.5)",
                "INSERT INTO tds_details (firmnumber, cpd_ref_no) VALUES ('1', 555)",
                "INSERT INTO budget_details (firmnumber, cpd_ref_no) VALUES ('1', 555)");
            var session = Db.Session();

            // Exchange, segment, settlement and transaction arguments are comma-terminated lists
            // of one item each. The transaction list "555," matches cpd_ref_no 555 in all four
            // obligation tables.
            Assert.True(new Custodiantomarkorunmark().Bsecustmarkup(session, "NSE,", "C,", "12,", "555,", "C", Day, Db.Folder(), "Normal", "C"));

            // The session message is expected to equal the file's last line, "EODEND".
            Assert.Equal("EODEND", session.gcErrormessage);
            // Fields such as REF1, 14/12/2026, quantity 3, price 12.5, reference 555, payer type
            // PT and the amounts 1000 and 400 come from the seeded obligation rows.
            Assert.Equal(new[] { "C|NSE|C|12|REF1|20032|M|REF1|14/12/2026|||F|3|C|NA|F|3|12.5|12.5|555|PT|2026-12-14|0||-10||7|C|0||0|2026-12-14|0||2026-12-14|1000|400", "EODEND" },
                File.ReadAllLines(Assert.Single(Directory.GetFiles(server))));
            // Each of the three tables tied to reference 555 is expected to get a transcustdid
            // starting with "OMD".
            foreach (string table in new[] { "obligation_parameter", "tds_details", "budget_details" })
                Assert.StartsWith("OMD", (string)Db.Scalar($"SELECT transcustdid FROM {table} WHERE cpd_ref_no = 555"));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM markingdetails WHERE exchangecode = 'NSE' AND settlement = 12")));
        }

        [Fact]
        public void Bsecustmarkup_needs_a_transaction_filter()
        {
            var session = Db.Session();
            // The transaction list is empty, so the method is expected to fail with the message
            // below before writing anything.
            Assert.False(new Custodiantomarkorunmark().Bsecustmarkup(session, "NSE,", "C,", "12,", "", "C", Day, "", "Normal", "C"));
            Assert.Equal("Transaction code is required.", session.gcErrormessage);
        }

        [Fact]
        public void Custmarkupsum_joins_positions_to_receivables_and_pending_releases()
        {
            // The stored BO id is padded with leading spaces, while the calls pass "12345", so the
            // lookup must match despite the padding.
            const string Bo = "       12345";
            Db.Exec("DELETE FROM position_view", "DELETE FROM minvestor.scheme_surv_hldr_position", "DELETE FROM comp_prfl", "DELETE FROM sett_receivable_gtt",
                "DELETE FROM cust_peni_rel_stat_os",
                $"INSERT INTO position_view VALUES ('1', '+', 100, 'T1', 'INE001', 'SB1', 'C1', 'NSDL', '{Bo}', '00001311', '01')",
                $"INSERT INTO position_view VALUES ('1', '-', 30, 'T1', 'INE001', 'SB1', 'C1', 'NSDL', '{Bo}', '00001311', '01')",
                "INSERT INTO minvestor.scheme_surv_hldr_position VALUES ('1', 'INE001', 'C1')",
                "INSERT INTO comp_prfl VALUES ('1', 'INE001', 'SH', 'T1', 'NSDL', 'INE001', 'Infosys')",
                $"INSERT INTO sett_receivable_gtt VALUES ('1', DATE '2026-12-14', DATE '2026-12-14', 'INE001', 'C1', '{Bo}', '00001311', NULL, 'SB1', 'NSDL', '+', 40, '000', 'B1', 2, '00001311')",
                $"INSERT INTO sett_receivable_gtt VALUES ('1', DATE '2026-12-14', DATE '2026-12-14', 'INE001', 'C2', '{Bo}', '00001311', NULL, 'SB1', 'NSDL', '+', 90, '000', 'B1', 2, '00001311')",
                $"INSERT INTO cust_peni_rel_stat_os VALUES ('1', DATE '2026-12-13', 'INE001', 'C1', '{Bo}', '00001311', 15, 'SB1', 'PENDING', '+', 'NSDL', '000')");

            DataTable rows = new Custodiantomarkorunmark().Custmarkupsum(Db.Session(), "12345", Day, "C1", "NSDL");
            // Position +100 and -30 net to a range_max of 70. It is paired once with C1's
            // receivable of 40 (C2's 90 is excluded) and once with the pending release of 15.
            // Sorting descending makes the string order fixed.
            Assert.Equal(new[] { "70 40", "70 15" }, rows.Rows.Cast<DataRow>().Select(r => $"{r["range_max"]} {r["tot_balance"]}").OrderByDescending(t => t));

            // A sub-HO branch user whose sub-branch and family lists are full.
            var session = Db.Session();
            // A sub-HO branch user with the family filter set, whose sub-branch and family lists
            // hold SB1 and C1, still gets both rows.
            session.gcBranchid = "B0000000002"; session.gnSubho = 1; session.gnFamilyfilter = 1;
            session.gaSubbranchho = new[] { "SB1" }; session.gaSubbranchcode = new[] { "C1" };
            Assert.Equal(2, new Custodiantomarkorunmark().Custmarkupsum(session, "12345", Day, "C1", "NSDL")?.Rows.Count);
            session = Db.Session();
            // The same branch user with neither list filled is expected to get null and the
            // message below.
            session.gcBranchid = "B0000000002"; session.gnSubho = 1;
            Assert.Null(new Custodiantomarkorunmark().Custmarkupsum(session, "12345", Day, "C1", "NSDL"));
            Assert.Equal("No Records found For the specificed criteria", session.gcErrormessage);
        }
    }
}
