/*
 * Exercises four exchangecontract methods against the running Oracle database: client selection
 * for contract printing, the pay-in basket, the client-code change file and the contract-charges
 * journal. Each test first deletes and reseeds the tables it reads through Db.Exec. It then opens
 * a fresh session with Db.Session and changes its branch and family fields where needed. It checks
 * the returned rows or the written file together with session.gcErrormessage. Because every test
 * wipes shared tables, these tests depend on the assembly-wide setting that turns off parallel
 * test runs.
 */
using System;
using System.Data;
using System.Linq;
using contract;
using Xunit;

namespace Enterprise.Tests
{
    public class ExchangecontractTests
    {
        /// <summary>
        /// Run date for every call here. In Basket it separates the pay-in dated 10 Dec 2026, which
        /// is returned, from the one dated 20 Dec 2026, which is left out.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        /// <summary>
        /// Resets the client tables and seeds C1 and C2. The two are identical except for sebi_no
        /// (N against B) and party dp_id (X1 against X2). Both fo_client_clients rows carry dp_id
        /// X1, and each client_master party_code is F plus the code, e.g. FC1.
        /// </summary>
        private static void Clients()
        {
            Db.Exec("DELETE FROM party", "DELETE FROM client_master", "DELETE FROM client1", "DELETE FROM client2", "DELETE FROM sbudhi",
                "DELETE FROM fo_client_clients", "DELETE FROM sysmast",
                "INSERT INTO sysmast (proname, currencycode) VALUES ('FINANCE', 'INR')",
                "INSERT INTO sbudhi (code, firmnumber, branch_cd, id) VALUES ('S1', '1', 'B1', 'B1HO')");
            foreach (var (code, sebi, dp) in new[] { ("C1", "N", "X1"), ("C2", "B", "X2") })
                Db.Exec($"INSERT INTO party (cd, cl_type, sebi_no, l_name, trading_limit, tramode, foracid, linkcd, dp_id, l_address1, l_address2, seg_fg, currency) VALUES ('{code}', 'I', '{sebi}', 'Name {code}', 1000, 'OL', 'F{code}', '{code}', '{dp}', 'DIG', '1', 'N', 'INR')",
                    $"INSERT INTO client_master (party_code, firmnumber, ecn, branch_cd, effect_from, printf_srl_num) VALUES ('F{code}', '1', 'P', 'B1', TO_DATE('01/01/2026', 'DD/MM/YYYY'), 5)",
                    $"INSERT INTO client1 (cl_code, ecn, branch_cd) VALUES ('{code}', 'P', 'B1')",
                    $"INSERT INTO client2 (cl_code, sbdcd_srl_no, firmnumber, client_group) VALUES ('{code}', 'S1', '1', 'N')",
                    $"INSERT INTO fo_client_clients (client_id, firmnumber, contract_no, broker_id, print_status, dp_id) VALUES ('{code}', '1', 9, 'BR', 'N', 'X1')");
        }

        /// <summary>
        /// Runs Contclifilter for C1 and C2 on a fresh session, letting a test change the session
        /// first through user. It returns the CD column of the result in order. When the method
        /// returns null, it returns a one-element array holding gcErrormessage instead, so
        /// assertions compare either outcome the same way.
        /// </summary>
        private static string[] Contclifilter(int bounced, int failures, int angle, string digital = "DIG", double start = 0, double end = 0, int ignoreSubbroker = 0,
            int ignoreEconfirm = 0, Action<Ldcommon.ldclasslibrary> user = null)
        {
            Ldcommon.ldclasslibrary session = Db.Session();
            user?.Invoke(session);
            // The two SQL fragments restrict the P and FO aliases to the seeded clients, so
            // leftover rows in those tables cannot appear in the result.
            DataTable rows = new exchangecontract().Contclifilter(session, "'C1,C2'", Day, bounced, failures, angle, 1, start, end, "", ignoreSubbroker, ignoreEconfirm, 0,
                " AND P.CD IN ('C1','C2')", " AND FO.CLIENT_ID IN ('C1','C2')", digital, "");
            // The method hands the session back with gcConn set to null, on both the row path and
            // the error path exercised here.
            Assert.Null(session.gcConn);
            return rows == null ? new[] { session.gcErrormessage } : rows.Rows.Cast<DataRow>().Select(r => (string)r["CD"]).ToArray();
        }

        /// <summary>
        /// Each call varies one print-mode argument. Only the failures=1 case with angle 2 returns
        /// C2 as well as C1. Since C1 and C2 differ only in sebi_no and dp_id, those values are
        /// what separate them in the other cases. A digital filter containing a single quote, D'G,
        /// still runs and returns C1.
        /// </summary>
        [Fact]
        public void Contclifilter_returns_the_clients_of_each_print_mode()
        {
            Clients();
            Assert.Equal(new[] { "C1" }, Contclifilter(1, 0, 2));
            Assert.Equal(new[] { "C1", "C2" }, Contclifilter(0, 1, 2));
            Assert.Equal(new[] { "C1" }, Contclifilter(0, 0, 1));
            Assert.Equal(new[] { "C1" }, Contclifilter(1, 0, 3));
            Assert.Equal(new[] { "C1" }, Contclifilter(0, 0, 1, ignoreSubbroker: 1));
            Assert.Equal(new[] { "C1" }, Contclifilter(1, 0, 2, digital: "D'G"));
            Assert.Equal(new[] { "C1" }, Contclifilter(0, 0, 4, ignoreEconfirm: 1));
        }

        [Fact]
        public void Contclifilter_keeps_a_branch_user_to_the_branch_and_family_rights()
        {
            Clients();
            // Gives each client a family code built from its party_code, e.g. FC1 becomes FAMFC1,
            // for the family-rights check below.
            Db.Exec("UPDATE client_master SET family = 'FAM' || party_code");
            // Mode (0,0,1) already returns only C1 for head office, and a branch user with branch
            // code B1 gets the same row.
            Assert.Equal(new[] { "C1" }, Contclifilter(0, 0, 1, user: s => { s.gcBranchid = "H0000000002"; s.gcBranchcode = "B1"; }));
            // Both clients belong to branch B1. A B2 branch user therefore gets no rows even in
            // the mode that returns both, and the method returns null with this message.
            Assert.Equal(new[] { "No Record found For This Selection" }, Contclifilter(0, 1, 2, user: s => { s.gcBranchid = "H0000000002"; s.gcBranchcode = "B2"; }));
            // A sub-HO user whose branch list holds B1 and whose family list holds only FAMFC1
            // narrows the two-client mode to C1. The family filter therefore applies on top of the
            // branch list.
            Assert.Equal(new[] { "C1" }, Contclifilter(0, 1, 2, user: s =>
            {
                s.gcBranchid = "H0000000002"; s.gnSubho = 1; s.gnFamilyfilter = 1;
                s.gaSubbranchho = new[] { "B1" }; s.gaSubbranchcode = new[] { "FAMFC1" };
            }));
        }

        [Fact]
        public void Contclifilter_checks_its_filters_first()
        {
            // No clients are seeded here, so these messages come from argument checks alone. An
            // empty digital filter is refused with its own message.
            Assert.Equal(new[] { "Digital client filter must not be empty" }, Contclifilter(0, 0, 2, digital: ""));
            var session = Db.Session();
            // A start number of 9 above an end number of 3 makes the method return null and set
            // the range message.
            Assert.Null(new exchangecontract().Contclifilter(session, "'C1'", Day, 0, 0, 2, 0, 9, 3, "x", 0, 0, 0, "", "", "DIG", ""));
            Assert.Equal("Start contract no should be less than End Contract no", session.gcErrormessage);
        }
        [Fact]
        public void Basket_returns_the_settlement_lines_due_for_payin()
        {
            Db.Exec("DELETE FROM FIRM1.clientbasket2026", "DELETE FROM FIRM1.cashsettlementsbill2026", "DELETE FROM FIRM1.securities",
                "DELETE FROM FIRM1.clients", "DELETE FROM FIRM1.dispatchbanks", "DELETE FROM FIRM1.companies",
                "INSERT INTO FIRM1.securities (custodianscrip, isin, lot_size_val, recommendedperc_val) VALUES ('INFY', 'INE009A01021', 1, '10')",
                "INSERT INTO FIRM1.clients (client_code, client_name1, settbankname) VALUES ('C1', 'Client One', 'BK')",
                "INSERT INTO FIRM1.dispatchbanks (bank_id) VALUES ('BK')",
                "INSERT INTO FIRM1.companies (company_code, segment, payin_day) VALUES ('FIRM1', 'C', 'T+1')");
            // Two baskets for C1 differ only in number and client pay-in date. Basket 11 pays in
            // on 10 Dec, before Day, and basket 12 on 20 Dec, after it.
            foreach (var (basket, payin) in new[] { (11, "2026/12/10"), (12, "2026/12/20") })
                Db.Exec($"INSERT INTO FIRM1.clientbasket2026 (clientbasket_no, contractno, cinno, client_code, ign_code, custodianscrip, amount) VALUES ({basket}, {basket}, 'N1', 'C1', 'G', 'INFY', 500)",
                    $"INSERT INTO FIRM1.cashsettlementsbill2026 (contractno, cinno, client_code, ign_code, company_code, segment, contractdate, clientpayindate, method, settled_posted) VALUES ({basket}, 'N1', 'C1', 'G', 'FIRM1', 'C', '2026/12/09', '{payin}', 'B', 1)");
            var session = Db.Session();
            // The seeded tables sit under FIRM1 with the 2026 suffix, matching this firm number
            // and the session's financial year 2026.
            session.gcFirmnumber = "FIRM1";

            DataTable rows = new exchangecontract().Basket(session, " and FIRM1.CASHSETTLEMENTSBILL2026.segment = 'C'", "", Day);

            // Only basket 11 comes back. Its dNum3 of 50 equals 10 percent of its 500 amount,
            // given recommendedperc_val 10, and MDATE1 is its pay-in date.
            DataRow line = Assert.Single(rows.Rows.Cast<DataRow>());
            Assert.Equal(11m, line["Int1"]);
            Assert.Equal(50m, line["dNum3"]);
            Assert.Equal(new DateTime(2026, 12, 10), line["MDATE1"]);
            Assert.Equal(new DateTime(1990, 1, 1), line["date3"]);

            // A sub-HO user: the full branch list and the family rights both hold.
            Db.Exec("UPDATE FIRM1.clients SET client_branchid = 'BR1', family_code = 'F1'");
            // BR1 is in the sub-HO branch list in both passes, so only the family list decides. F1
            // matches the client's family_code and gives one line, while F2 gives none. A null
            // result counts as zero rows.
            foreach (var (family, count) in new[] { ("F1", 1), ("F2", 0) })
            {
                session = Db.Session();
                session.gcFirmnumber = "FIRM1"; session.gcBranchid = "1B"; session.gnSubho = 1; session.gnFamilyfilter = 1;
                session.gaSubbranchho = new[] { "BR1" }; session.gaSubbranchcode = new[] { family };
                Assert.Equal(count, new exchangecontract().Basket(session, " and FIRM1.CASHSETTLEMENTSBILL2026.segment = 'C'", "", Day)?.Rows.Count ?? 0);
            }
        }

        [Fact]
        public void Basket_needs_a_cash_settlement_filter()
        {
            var session = Db.Session();
            // An empty cash-settlement filter makes Basket return null and set the message checked
            // below.
            Assert.Null(new exchangecontract().Basket(session, "", "", Day));
            Assert.Equal("Error Message: Customer Cash filter is empty", session.gcErrormessage);
        }
        /// <summary>
        /// Seeds KLSE as an export exchange with settlement 12 for book N and 13 for book O. It
        /// writes a one-row Clichn input table to XML and runs the export for the given operation.
        /// It returns the generated file's text, or null when no file name comes back.
        /// </summary>
        private static string Clientcodechangeexport(string operation, out Ldcommon.ldclasslibrary session)
        {
            Db.Exec("DELETE FROM exchangemaster", "DELETE FROM settlementmaster",
                "INSERT INTO exchangemaster (exchangecode, exchange_operation) VALUES ('KLSE', 'EXPORT')",
                "INSERT INTO settlementmaster (exchangecode, booktypecode, settlement) VALUES ('KLSE', 'N', 12)",
                "INSERT INTO settlementmaster (exchangecode, booktypecode, settlement) VALUES ('KLSE', 'O', 13)");
            string folder = Db.Folder(), xml = System.IO.Path.Combine(folder, "clichn.xml");
            var input = new DataTable("Clichn");
            foreach (string column in new[] { "Clientcode", "Lastname", "Suffixcode", "Branch", "Firstname", "Address2", "Icnumber", "Nationality", "Joinedexchange" })
                input.Columns.Add(column);
            input.Rows.Add("C1", "Tan", "S1", "B1", "Ali", "Street 2", "IC9", "1", "0");
            // The schema is written inline so the column set travels with the data in the file.
            input.WriteXml(xml, XmlWriteMode.WriteSchema);
            session = Db.Session();
            // Each call gets a new session. The settlement numbers 12 and 13 passed here match the
            // seeded settlementmaster rows.
            new exchangecontract().Clientcodechangeexport(1, "KLSE", "N", 12, session, Day, folder, "Normal", operation, out string file, "O", "Oddlot", 13,
                new LdAddon.ldclasslibrary(), new Ldmasters.ldclasslibrary(), 0, 0, xml);
            return file == null ? null : System.IO.File.ReadAllText(file);
        }

        [Fact]
        public void Clientcodechangeexport_writes_each_layout()
        {
            // EXPORT gives a header naming the exchange, with Day written as 20261214. One
            // D-prefixed line of code, last name, suffix and branch follows. Carriage returns are
            // stripped so the check holds for either line ending.
            Assert.Equal("EXPORT,KLSE,20261214,SOStoCLICHN,I,000001\nDC1,Tan,S1,B1\n", Clientcodechangeexport("EXPORT", out var session).Replace("\r", ""));
            Assert.Equal("OK.Total Number of Lines Generated : 1", session.gcErrormessage);
            Assert.Null(session.gcConn);
            // MOVEMENT writes a single comma-separated record without a header, drawing on more of
            // the input columns.
            Assert.Equal("C1,S1,S1,B1,Ali,B1,Street 2,IC9,Y,C1,N\n", Clientcodechangeexport("MOVEMENT", out _).Replace("\r", ""));
        }

        [Fact]
        public void Clientcodechangeexport_refuses_other_operations()
        {
            // Any operation other than export or movement leaves no file and sets this message.
            Assert.Null(Clientcodechangeexport("IMPORT", out var session));
            Assert.Equal("Please specify the exchange operation between export/movement", session.gcErrormessage);
        }
        /// <summary>
        /// Seeds two invoices for client C1 in branch 1, one in invmst and one in invmst_asctl,
        /// each with CGST 9, SGST 9, UGST 1 and IGST 2. It adds matching cheque rows and a JV
        /// series, then runs contractcharges with the given charge. It returns the journal lines
        /// with trailing pipes removed, or null when no file is produced.
        /// </summary>
        private static string[] Contractcharges(double charge, out Ldcommon.ldclasslibrary session)
        {
            Db.Exec("DELETE FROM invmst", "DELETE FROM invmst_asctl", "DELETE FROM chqlst", "DELETE FROM mclient", "DELETE FROM vw_trn_seriesgen",
                "INSERT INTO vw_trn_seriesgen (series_code, year_code, seriescode, seriestag, currvalue) VALUES ('1', '2026', 'JV', 'T', 101)",
                "INSERT INTO mclient (branch_code, client_code, start_date, end_date) VALUES ('1', 'C1', TO_DATE('01/01/2026', 'DD/MM/YYYY'), TO_DATE('31/12/2026', 'DD/MM/YYYY'))",
                "INSERT INTO chqlst (branch_code, av_code, rec_no, rec_type, nbank_code, exch_code, xn_mode) VALUES ('1', 'AV1', 1, 'I', 'NB', 'NSE', 'CQ')",
                "INSERT INTO chqlst (branch_code, av_code, rec_no, rec_type, nbank_code, exch_code, xn_mode) VALUES ('1', 'AV1', 2, 'I', 'NB', 'NSE', 'CQ')");
            foreach (string table in new[] { "invmst", "invmst_asctl" })
                Db.Exec($"INSERT INTO {table} (branch_code, av_code, inv_no, inv_type, prefix, client_code, cgst, sgst, ugst, igst, inv_no_date, trans_date) "
                    + $"VALUES ('1', 'AV1', {(table == "invmst" ? 1 : 2)}, 'I', 'E', 'C1', 9, 9, 1, 2, TO_DATE('10/12/2026', 'DD/MM/YYYY'), TO_DATE('10/12/2026', 'DD/MM/YYYY'))");
            session = Db.Session();
            new exchangecontract().contractcharges(new DateTime(2026, 12, 1), Day, session, 1, charge, Db.Folder(), "JV", "T", "NSE", "n1", "n2", "n3", "n4",
                "SJV", "OFF", Day, "N", 12, out string file, 0, "CGST", "SGST", "IGST", "UGST", "", "");
            return file == null ? null : System.IO.File.ReadAllLines(file).Select(l => l.TrimEnd('|')).ToArray();
        }

        [Fact]
        public void contractcharges_writes_the_branch_journal_with_its_tax_credits()
        {
            // With two records read and a charge of 100, the OFF credit is 2 × 100 = 200. Each tax
            // credit doubles its per-invoice amount: CGST 18, SGST 18, UGST 2 and IGST 4. The D
            // line carries their total: 200 + 18 + 18 + 2 + 4 = 242.
            string[] journal = Contractcharges(100, out var session);

            Assert.Equal("Total records read.. 2", session.gcErrormessage);
            Assert.Equal(new[]
            {
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|1|242|D|n1|n2|n3|n4",
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|OFF|200|C|n1|n2|n3|n4",
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|CGST|18|C|n1|n2|n3|n4",
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|SGST|18|C|n1|n2|n3|n4",
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|UGST|2|C|n1|n2|n3|n4",
                "SSJV   0000100|14/12/2026|NSE|12|N|AV1|SJV|IGST|4|C|n1|n2|n3|n4",
            }, journal);
        }

        [Fact]
        public void contractcharges_refuses_a_zero_charge()
        {
            // A zero charge stops the run with no file written, and gcConn is still cleared.
            Assert.Null(Contractcharges(0, out var session));
            Assert.Equal("Amount is 0 cannot proceed with contract charges", session.gcErrormessage);
            Assert.Null(session.gcConn);
        }
    }
}
