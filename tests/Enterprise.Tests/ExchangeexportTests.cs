/*
 * Tests four Exchangeexport routines against the running Oracle database: the OTR file comparison,
 * Cpdeals_mismatch, Cpdeals and FoCpdeals_mismatch. Each test seeds the tables or CSV files it
 * needs and calls the routine with a fresh session from Db.Session. It then checks the returned
 * tables or the lines of the written file together with session.gcErrormessage. Several tests
 * cover refusals and failures, where the routine returns null and explains itself only through
 * gcErrormessage.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bse6a7a_Otr_cpdeals;
using Xunit;

namespace Enterprise.Tests
{
    public class ExchangeexportTests
    {
        [Fact]
        public void OtrFilecomparision_flags_the_exchange_row_that_dealer_lines_match()
        {
            // One proposal row is stored in the database beside the two CSV files that are
            // compared.
            Db.Exec("DELETE FROM vehicle_otr_proposal_export",
                "INSERT INTO vehicle_otr_proposal_export (trim_desc, year_desc, model_code, oem_model_code, pli_price_line_item, pli_item_type, amount, first_char, process_level) "
                + "VALUES ('DB', 'Y1', 'M1', 'Y1', 'P1', 'L', 100, 'X', 0)");
            string folder = Db.Folder();
            string exchangeFile = Path.Combine(folder, "exchange.csv"), dealerFile = Path.Combine(folder, "dealer.csv");
            File.WriteAllLines(exchangeFile, new[] { "header", "Z,Y1,MC,1,M1,P1,PL,0,120,1,0,0,L", "A,skipped", "Z,Y2,MC,1,M2,P2,PL,0,,1,0,0,O" });
            // The dealer file has three Y1/M1/P1 lines, 100 and 50.25 ending in L and 80 ending in
            // O, plus one Y2/M2/P2 line of 30.
            File.WriteAllLines(dealerFile, new[] { "header", "T,Y1,M1,1,Y1,D1,PLD,0,100,P1,7,L", "T,Y1,M1,1,Y1,D1,PLD,0,50.25,P1,8,L", "T,Y1,M1,1,Y1,D1,PLD,0,80,P1,7,O",
                "T,Y2,M2,1,Y2,D1,PLD,0,30,P2,7,O" });
            var session = Db.Session();

            DataSet result = new Exchangeexport().OtrFilecomparision(1, session, exchangeFile, dealerFile);

            // Success is reported through a message prefix, and the session's connection is
            // cleared afterwards.
            Assert.StartsWith("File Comparision done successfully", session.gcErrormessage);
            Assert.Null(session.gcConn);
            DataTable exchange = result.Tables["exchangedata"], dealer = result.Tables["ldoutputdata"];
            Assert.Equal(3, exchange.Rows.Count);
            Assert.Equal(0, Convert.ToInt32(exchange.Rows[0]["match_flag"]));
            DataRow matched = exchange.Rows[1];
            Assert.Equal("Z", matched["trim_desc"]);
            // 150.25 is the sum of the two Y1/M1/P1 dealer lines ending in L, 100 + 50.25. The 80
            // line ending in O is not added.
            Assert.Equal(150.25m, matched["exp_amount"]);
            Assert.Equal(1, Convert.ToInt32(matched["match_flag"]));
            // The matched row takes pli_item_type 7 from those dealer lines.
            Assert.Equal("7", matched["pli_item_type"]);
            // Five dealer rows come back, and three of them are flagged as matched.
            Assert.Equal(new[] { 0, 1, 1, 0, 1 }, dealer.Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["match_flag"])));
            // A blank exchange amount counts as 0 against the dealer's 30.
            Assert.Equal(30m, exchange.Rows[2]["exp_amount"]);
        }

        [Fact]
        public void OtrFilecomparision_stops_when_a_file_name_is_missing()
        {
            var session = Db.Session();
            // An empty exchange file name makes the routine return null with this message.
            Assert.Null(new Exchangeexport().OtrFilecomparision(1, session, "", "dealer.csv"));
            Assert.Equal("Exchange OTR File Name is missing. Exiting", session.gcErrormessage);
        }

        [Fact]
        public void OtrFilecomparision_reports_the_line_that_failed()
        {
            string folder = Db.Folder();
            string exchangeFile = Path.Combine(folder, "exchange.csv"), dealerFile = Path.Combine(folder, "dealer.csv");
            File.WriteAllLines(exchangeFile, new[] { "header" });
            // A dealer line with only two fields makes the comparison fail partway through.
            File.WriteAllLines(dealerFile, new[] { "header", "T,Y1" });
            var session = Db.Session();
            // The error log is written to ErrorLog.txt in the folder this variable names. It is
            // cleared in finally so later tests do not log here.
            Environment.SetEnvironmentVariable("ENTERPRISE_ERRORLOG_DIR", folder);
            try
            {
                Assert.Null(new Exchangeexport().OtrFilecomparision(1, session, exchangeFile, dealerFile));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENTERPRISE_ERRORLOG_DIR", null);
            }
            // The message must end with the same line number that the logged stack trace shows,
            // taken from its first :line entry.
            string stackLine = Regex.Match(File.ReadAllText(Path.Combine(folder, "ErrorLog.txt")), @":line (\d+)").Groups[1].Value;
            Assert.EndsWith("Method =>OtrFilecomparisionLine number - " + stackLine, session.gcErrormessage);
        }
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        /// <summary>
        /// Makes BSE a CP &amp; DEALS exchange and adds one settlementmaster row per fragment, each
        /// a quoted book type and a settlement number.
        /// </summary>
        private static void Masters(params string[] settlements)
        {
            Db.Exec("DELETE FROM exchangemaster", "DELETE FROM settlementmaster", "INSERT INTO exchangemaster (exchangecode, exchange_operation) VALUES ('BSE', 'CP & DEALS')");
            foreach (string settlement in settlements)
                Db.Exec("INSERT INTO settlementmaster (exchangecode, booktypecode, settlement) VALUES ('BSE', " + settlement + ")");
        }

        /// <summary>
        /// Seeds settlements T1 21 and OT 22 to match the book types passed in, then runs
        /// Cpdeals_mismatch into a new folder given with a trailing slash. A null table must come
        /// with no file, and the reverse. It returns the file's lines, or else the error message.
        /// </summary>
        private static string[] Cpdeals_mismatch(Ldcommon.ldclasslibrary session, string operation = "CP & DEALS", int datasession = 1)
        {
            Masters("'T1', 21", "'OT', 22");
            string folder = Db.Folder() + "/";
            DataTable rows = new Exchangeexport().Cpdeals_mismatch(datasession, "BSE", "N", 20, session, Day, "Normal", operation, "O", "Oddlot", 30,
                new LdAddon.ldclasslibrary(), new Ldmasters.ldclasslibrary(), folder, out string file, "T1", 21, "OT", 22);
            Assert.Equal(rows == null, file == null);
            return file == null ? new[] { session.gcErrormessage } : File.ReadAllLines(file);
        }

        [Fact]
        public void Cpdeals_mismatch_writes_the_client_file_of_the_buys_a_user_may_see()
        {
            Db.Exec("DELETE FROM client01", "DELETE FROM buysell1", "DELETE FROM companymaster", "DELETE FROM client05", "DELETE FROM branches",
                "DELETE FROM groupcompany", "DELETE FROM instrumenttran1", "DELETE FROM securityloan1", "DELETE FROM userimportfilesstat",
                "INSERT INTO client01 (firmnumber, clientcode, clientname, branchcode, cpdeals, enabled) VALUES ('1', 'C1', 'Client One', 'B1', 1, 1)",
                "INSERT INTO companymaster (firmnumber, isin, companyname) VALUES ('1', 'INE001', 'Infosys')",
                "INSERT INTO client05 (firmnumber, clientcode, isin, boaccountid, branchcode, permitteddelivery, cpdeals) VALUES ('1', 'C1', 'INE001', 'BO1', 'B1', 'EQ', 1)",
                "INSERT INTO branches (firmnumber, branchcode, groupcode) VALUES ('1', 'B1', 'G1')",
                "INSERT INTO groupcompany (firmnumber, groupcode, brokernumber) VALUES ('1', 'G1', '123')");
            // Two buys by C1 differ only in contract number and entryby: B1 for CN1 and B2 for
            // CN2.
            foreach (var (contract, entry) in new[] { ("CN1", "B1"), ("CN2", "B2") })
                Db.Exec("INSERT INTO buysell1 (firmnumber, clientcode, isin, boaccountid, exchangecode, booktypecode, settlementnumber, contractnumber, contractdate, settlementdate, netamount, sharesdone, entryby) "
                    + $"VALUES ('1', 'C1', 'INE001', 'BO1', 'BSE', 'N', '20', '{contract}', TO_DATE('14/12/2026', 'DD/MM/YYYY'), TO_DATE('15/12/2026', 'DD/MM/YYYY'), 1000, 10, '{entry}')");

            var session = Db.Session();
            // Lines are sorted ordinally so the check does not depend on output order. The H
            // header sorts ahead of the ~ records and reports two records.
            Assert.Equal(new[] { "H~CMBP_ID~00A2CLT~Brokernumber~00125123~Trade_Date~141226~Total Records~2", "~CN1~C1~Client One", "~CN2~C1~Client One" },
                Cpdeals_mismatch(session).OrderBy(line => line, StringComparer.Ordinal));
            Assert.Equal("672", session.gcErrormessage);
            // The run also records two rows of type CLIENT_CODE_IMPORT.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM userimportfilesstat WHERE filetype = 'CLIENT_CODE_IMPORT'")));

            // For a sub-HO user, the list B1 plus an empty entry writes only CN1, and the list B2
            // writes only CN2. The client's branchcode is B1 both times, so the list is matched
            // against each buy's entryby.
            session = Db.Session();
            session.gcBranchid = "5000";
            session.gnSubho = 1;
            session.gaSubbranchho = new[] { "B1", "" };
            Assert.Equal(new[] { "H~CMBP_ID~00A2CLT~Brokernumber~00125123~Trade_Date~141226~Total Records~1", "~CN1~C1~Client One" }, Cpdeals_mismatch(session));
            session = Db.Session();
            session.gcBranchid = "5000";
            session.gnSubho = 1;
            session.gaSubbranchho = new[] { "B2" };
            Assert.Equal(new[] { "H~CMBP_ID~00A2CLT~Brokernumber~00125123~Trade_Date~141226~Total Records~1", "~CN2~C1~Client One" }, Cpdeals_mismatch(session));
        }

        [Fact]
        public void Cpdeals_mismatch_is_only_for_cp_and_deals()
        {
            // An operation other than CP & DEALS is refused with a coded message and no file.
            Assert.Equal(new[] { "004 - This procedure is only for Clearing corporation (CP & DEALS) exchange operations!" }, Cpdeals_mismatch(Db.Session(), "OTR"));
        }

        [Fact]
        public void Cpdeals_mismatch_reports_a_database_error()
        {
            // Datasession 99 makes the query use buysell99 instead of the seeded buysell1. The
            // failure is reported with the module name and a positive line number.
            string[] message = Cpdeals_mismatch(Db.Session(), datasession: 99);
            Assert.StartsWith("Application Error: ", message[0]);
            Assert.Contains("buysell99", message[0], StringComparison.OrdinalIgnoreCase);
            Assert.Matches(@"Error Module: Cpdeals_mismatch Error Line: [1-9][0-9]*$", message[0]);
        }

        [Fact]
        public void Cpdeals_passes_its_lookups_and_stops_at_its_sql()
        {
            Masters("'T1', 21", "'OT', 22");
            var session = Db.Session();
            // With the settlement lookups satisfied, Cpdeals still returns null and reports a
            // failed function execution.
            Assert.Null(new Exchangeexport().Cpdeals(1, "BSE", "N", 20, session, Day, "Normal", "O", "O", "Oddlot", 30,
                new LdAddon.ldclasslibrary(), new Ldmasters.ldclasslibrary(), Db.Folder(), out string file, "T1", 21, "OT", 22, 1));
            Assert.StartsWith("Failed in Function Execution  : ", session.gcErrormessage);
        }

        /// <summary>
        /// Runs FoCpdeals_mismatch for BSE book N settlement 20 on a new session. Passing branch
        /// codes makes it a sub-HO user with that branch list.
        /// </summary>
        private static string[] FoCpdeals_mismatch(out Ldcommon.ldclasslibrary session, params string[] subbranches)
        {
            session = Db.Session();
            if (subbranches.Length > 0) { session.gcBranchid = "A1"; session.gnSubho = 1; session.gaSubbranchho = subbranches; }
            DataTable rows = new Exchangeexport().FoCpdeals_mismatch(1, "BSE", "N", 20, session, Day, "Normal", "1", new LdAddon.ldclasslibrary(),
                new Ldmasters.ldclasslibrary(), Db.Folder(), out string file);
            Assert.Equal(rows == null, file == null);
            return file == null ? null : File.ReadAllLines(file);
        }

        [Fact]
        public void FoCpdeals_mismatch_writes_the_dk_client_with_a_buy_delivery()
        {
            Masters("'N', 20");
            // DK1 and DK2 are both level-4 clients in branch B1, but only DK1 has a buy, ctrantype
            // B, in trantable.
            Db.Exec("DELETE FROM climaster", "DELETE FROM trantable", "DELETE FROM data010t",
                "INSERT INTO climaster (nfirmnumber, ccpcode, cclcode, cirstatus, ssicai, cexchid, cclname, nlvl4code, cclstatus, cactstatus, cclbranid) VALUES ('1', 'CP1', 'DK1', 'I', 'S1', 'EX1', 'Dk Client', 4, 'N', '1', 'B1')",
                "INSERT INTO climaster (nfirmnumber, ccpcode, cclcode, cirstatus, ssicai, cexchid, cclname, nlvl4code, cclstatus, cactstatus, cclbranid) VALUES ('1', 'CP2', 'DK2', 'I', 'S1', 'EX1', 'No Buys', 4, 'N', '1', 'B1')",
                "INSERT INTO data010t (cinstype, cinsid, substatus) VALUES ('01', 'S1', 'A')",
                "INSERT INTO trantable (nfirmnumber, cexchangecode, cbooktypecode, nsettlement, ccpcode, ccocode, ctranmode, ctrantype, adt_srno, ntrdstt, cpro) VALUES ('1', 'BSE', 'N', 20, 'CP1', 'CL01', 'DVP1', 'B', 1, 1, 'X1')");

            // The file holds a header naming exchange id EX1 and Day, then one line for DK1. DK2
            // is left out.
            Assert.Equal(new[] { "EXTERNAL CLIENT BROWSING -D-EX1-14/12/2026-1", "C3_DKDK1-Dk Client-4-N-Active" }, FoCpdeals_mismatch(out var session));
            Assert.Equal("Report generated for1", session.gcErrormessage);
            // A sub-HO user whose full branch list holds the client's branch, and one whose list does not.
            Assert.Equal(2, FoCpdeals_mismatch(out _, "B1").Length);
            // A list holding only B9 excludes the B1 client, so no file is written and the result
            // is null.
            Assert.Null(FoCpdeals_mismatch(out _, "B9"));
        }

        [Fact]
        public void FoCpdeals_mismatch_needs_the_settlement_set_up()
        {
            // With no settlement rows at all, the routine stops with the setup message naming the
            // exchange, book type and settlement.
            Masters();
            Assert.Null(FoCpdeals_mismatch(out var session));
            Assert.Equal("Settlement details not found.Kindly setup settlements for Exchange - BSE Booktype -Normal20 via exchange settings form.", session.gcErrormessage);
        }
    }
}
