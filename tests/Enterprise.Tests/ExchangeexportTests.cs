using System.Data;
using System.IO;
using Bse6a7a_Otr_cpdeals;
using Xunit;

namespace Enterprise.Tests
{
    public class ExchangeexportTests
    {
        [Fact]
        public void OtrFilecomparision_flags_the_exchange_row_that_a_dealer_row_matches()
        {
            Db.Exec("DELETE FROM vehicle_otr_proposal_export",
                "INSERT INTO vehicle_otr_proposal_export (trim_desc, year_desc, model_code, oem_model_code, pli_price_line_item, pli_item_type, amount, first_char, process_level) "
                + "VALUES ('DB', 'Y1', 'M1', 'Y1', 'P1', 'L', 100, 'X', 0)");
            string folder = Db.Folder();
            string exchangeFile = Path.Combine(folder, "exchange.csv"), dealerFile = Path.Combine(folder, "dealer.csv");
            File.WriteAllLines(exchangeFile, new[] { "header", "Z,Y1,MC,1,M1,P1,PL,0,120,1,0,0,L", "A,skipped" });
            File.WriteAllLines(dealerFile, new[] { "header", "T,Y2,M2,1,O2,D2,PLD,0,80,P2,7,N" });
            var session = Db.Session();

            DataSet result = new Exchangeexport().OtrFilecomparision(1, session, exchangeFile, dealerFile);

            Assert.StartsWith("File Comparision done successfully", session.gcErrormessage);
            Assert.Null(session.gcConn);
            DataTable exchange = result.Tables["exchangedata"], dealer = result.Tables["ldoutputdata"];
            Assert.Equal(2, exchange.Rows.Count);
            DataRow matched = exchange.Rows[1];
            Assert.Equal("Z", matched["trim_desc"]);
            Assert.Equal(100m, System.Convert.ToDecimal(matched["exp_amount"]));
            Assert.Equal(1, System.Convert.ToInt32(matched["match_flag"]));
            Assert.Equal("L", matched["pli_item_type"]);
            Assert.Equal(1, System.Convert.ToInt32(dealer.Rows[0]["match_flag"]));
            Assert.Equal(0, System.Convert.ToInt32(dealer.Rows[1]["match_flag"]));
        }

        [Fact]
        public void OtrFilecomparision_stops_when_a_file_name_is_missing()
        {
            var session = Db.Session();
            Assert.Null(new Exchangeexport().OtrFilecomparision(1, session, "", "dealer.csv"));
            Assert.Equal("Exchange OTR File Name is missing. Exiting", session.gcErrormessage);
        }
    }
}
