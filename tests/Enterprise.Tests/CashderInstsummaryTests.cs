/*
 * Checks CashderInstsummary.getInstsumfilter against one fixed day of data. The constructor, which
 * xUnit runs again before each test, empties and reseeds excgvala, the tcsalic and fxdescription
 * lookups, and three rows of cblh_cashe_clr_instr_angle. Filters are semicolon-separated
 * exchange-valan-groupval keys that match the excgvala rows. The tests assert on the returned
 * table and on the message left in the session's gcErrormessage.
 */
using System;
using System.Data;
using Institutionsummary;
using Xunit;

namespace Enterprise.Tests
{
    public class CashderInstsummaryTests
    {
        /// <summary>
        /// C1 and C2 are seeded with this colldate and C3 with the day before, so no test expects
        /// C3 in a result.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 14);

        public CashderInstsummaryTests()
        {
            Db.Exec("DELETE FROM cblh_cashe_clr_instr_angle", "DELETE FROM excgvala", "DELETE FROM tcsalic", "DELETE FROM fxdescription",
                "INSERT INTO excgvala (exchgrp, exchange, valan, groupval, eod, eof) VALUES ('G1', 'NSE', '12', 3, 'EOD-N', 'EOF-N')",
                "INSERT INTO excgvala (exchgrp, exchange, valan, groupval, eod, eof) VALUES ('G2', 'BSE', '7', 1, 'EOD-B', 'EOF-B')",
                "INSERT INTO tcsalic (client, derived_businessgroup100) VALUES ('C1', 'BG1')",
                "INSERT INTO tcsalic (client, derived_businessgroup100) VALUES ('C2', 'BG1')",
                "INSERT INTO fxdescription (fxtype, fxcode, fxdesc) VALUES ('D_CLOB', 'BG1', 'Business group one')",
                Row("C1", "G1", "12", 3, "2026-12-14"), Row("C2", "G2", "7", 1, "2026-12-14"), Row("C3", "G1", "12", 3, "2026-12-13"));
        }

        /// <summary>
        /// Builds one insert for cblh_cashe_clr_instr_angle. Every row gets cltype 'I', family
        /// 'FAM', coflatteningoption100 1 and unsettlementaffected 'N', so tests vary only the
        /// client, group, valan, groupval and day.
        /// </summary>
        private static string Row(string client, string group, string valan, int groupval, string day) =>
            "INSERT INTO cblh_cashe_clr_instr_angle (client, cltype, client_family, group_key1, valan, groupval, colldate, coflatteningoption100, unsettlementaffected) "
            + $"VALUES ('{client}', 'I', 'FAM', '{group}', '{valan}', {groupval}, TO_DATE('{day}', 'YYYY-MM-DD'), 1, 'N')";

        [Fact]
        public void getInstsumfilter_returns_the_rows_of_each_key_for_the_day()
        {
            var session = Db.Session();
            DataTable rows = new CashderInstsummary().getInstsumfilter(session, "NSE-12-3;BSE-7-1", Day, 1, "", 0);

            Assert.Equal("No.of Rows Fetched: 2", session.gcErrormessage);
            Assert.Equal(40, rows.Columns.Count);
            Assert.Equal(new[] { "C2", "C1" }, new[] { rows.Rows[0]["client"], rows.Rows[1]["client"] });
            // C2 is in group G2, whose excgvala eof is 'EOF-B' and eod is 'EOD-B', so the eod
            // column is expected to carry the group's eof value.
            Assert.Equal("EOF-B", rows.Rows[0]["eod"]);
            // The description is reached from client C2 through tcsalic (business group BG1) to
            // the D_CLOB row of fxdescription for BG1.
            Assert.Equal("Business group one", rows.Rows[0]["CFIBG"]);
            // The stored 'N' is expected back as a number 0, so it is converted rather than passed
            // through as text.
            Assert.Equal(0, Convert.ToInt32(rows.Rows[0]["unsettlementaffected"]));
            // No filter: every exchange group of the day.
            Assert.Equal(2, new CashderInstsummary().getInstsumfilter(Db.Session(), "", Day, 1, "", 0)?.Rows.Count);
        }

        [Fact]
        public void getInstsumfilter_view_2_returns_only_the_family_asked_for()
        {
            Db.Exec("UPDATE cblh_cashe_clr_instr_angle SET client_family = 'OTHER' WHERE client = 'C2'");
            var session = Db.Session();
            // C2 was moved to family OTHER above, and the asked-for family 'F AM' is expected to
            // match the stored 'FAM', so only C1 is left.
            DataTable rows = new CashderInstsummary().getInstsumfilter(session, "NSE-12-3;BSE-7-1", Day, 2, "F AM", 0);

            Assert.Equal("C1", ((DataRow)Assert.Single(rows.Rows))["client"]);
        }

        [Fact]
        public void getInstsumfilter_reads_the_bare_exchange_column_for_other_clearing_methods_and_skips_short_keys()
        {
            var session = Db.Session();
            // 'NSE-12' has only two parts, so that key is skipped and only BSE-7-1 (client C2) is
            // searched. The last argument 1 selects the other clearing method.
            DataTable rows = new CashderInstsummary().getInstsumfilter(session, "NSE-12;BSE-7-1", Day, 3, "", 1);

            Assert.Equal("C2", ((DataRow)Assert.Single(rows.Rows))["client"]);
        }

        [Fact]
        public void getInstsumfilter_fails_for_a_view_outside_1_to_3()
        {
            var session = Db.Session();
            Assert.Null(new CashderInstsummary().getInstsumfilter(session, "NSE-12-3", Day, 4, "", 0));
            // The message prefix names getInstsumexport even though getInstsumfilter was called.
            Assert.StartsWith("Exception Cashder getInstsumexport: ", session.gcErrormessage);
        }
    }
}
