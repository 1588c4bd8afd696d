/*
 * Checks that UpdateSTPBatchno writes batch number 77 and a non-null ltransin onto only the order
 * row whose contract number matches, and returns its success message.
 */
using System;
using Stp;
using Xunit;

namespace Enterprise.Tests
{
    public class StpexportTests
    {
        [Fact]
        public void UpdateSTPBatchno_stamps_the_matching_order_only()
        {
            // Seeds two rows identical except for contractno, so only the contract number can tell
            // them apart.
            Db.Exec("DELETE FROM onlstpp.stporders_gen",
                "INSERT INTO onlstpp.stporders_gen (member_mapid, exch_code, booktype, vallan, clientcode, scripname, contractno) VALUES ('1', 'NSE', 'N', 12, 'C1', 'INFY', 501)",
                "INSERT INTO onlstpp.stporders_gen (member_mapid, exch_code, booktype, vallan, clientcode, scripname, contractno) VALUES ('1', 'NSE', 'N', 12, 'C1', 'INFY', 502)");
            var session = Db.Session();

            string result = new Stpexport().UpdateSTPBatchno(session, "C1", "NSE", "N", 12, "INFY", 501, true, 77, new DateTime(2026, 12, 14));

            Assert.Equal("Updated successfully", result);
            // After the call, session.gcConn must be null.
            Assert.Null(session.gcConn);
            Assert.Equal(77m, Db.Scalar("SELECT stp3exportbatchno FROM onlstpp.stporders_gen WHERE contractno = 501"));
            Assert.NotEqual(DBNull.Value, Db.Scalar("SELECT ltransin FROM onlstpp.stporders_gen WHERE contractno = 501"));
            // Contract 502 keeping a null batch number shows the update did not spill onto its
            // sibling row.
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT stp3exportbatchno FROM onlstpp.stporders_gen WHERE contractno = 502"));
        }
    }
}
