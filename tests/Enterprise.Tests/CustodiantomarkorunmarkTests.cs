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
            Db.Exec("DELETE FROM markingdetails");
            return folder;
        }

        [Fact]
        public void CopyFiletoServer_uploads_the_file_and_records_it()
        {
            string server = FileServer(), local = Path.Combine(Db.Folder(), "marks.txt");
            File.WriteAllText(local, "line 1");
            var session = Db.Session();

            Assert.True(new Custodiantomarkorunmark().CopyFiletoServer(local, session, "NSE", "Normal", "N", 12));

            string uploaded = Assert.Single(Directory.GetFiles(server));
            Assert.EndsWith(".NSE", uploaded);
            Assert.Equal("line 1", File.ReadAllText(uploaded));
            Assert.Equal(Path.GetFileName(uploaded), Db.Scalar("SELECT filename FROM markingdetails WHERE exchangecode = 'NSE' AND settlement = 12"));
        }

        [Fact]
        public void CopyFiletoServer_reports_a_failed_upload()
        {
            Environment.SetEnvironmentVariable("ENTERPRISE_FILESERVER_URL", new Uri(Path.Combine(Db.Folder(), "missing")).AbsoluteUri);
            var session = Db.Session();

            Assert.False(new Custodiantomarkorunmark().CopyFiletoServer(Path.Combine(Db.Folder(), "none.txt"), session, "NSE", "Normal", "N", 12));
            Assert.StartsWith("Upload of ", session.gcErrormessage);
        }

        private static readonly string[] TradeColumns = { "Tag", "Markqty", "Clicode", "Selfbenind", "Tenderqty", "Iscin", "Isin", "Paperover", "Confiscationind",
            "Scripcode", "Cpcode", "Fetchqty", "Outturnqty", "Remarks", "Pendingqty", "MarkStatus", "Markedqty", "Tradeqty", "VoucherNo", "Marktype", "Trdseq", "Trdreceiptno" };

        [Fact]
        public void Tradeupload_uploads_the_tagged_trades_and_commits_the_record()
        {
            string server = FileServer(), xml = Path.Combine(Db.Folder(), "trades.xml");
            Db.Exec("DELETE FROM stockexchangecode", "INSERT INTO stockexchangecode (clear_operation, membercode) VALUES ('NSCCL', 'M77')");
            var trades = new DataTable("Trades");
            foreach (string column in TradeColumns) trades.Columns.Add(column);
            trades.Rows.Add("1", "5", "C1", "Y", "10", "IS1", "INE001", "0", "N", "INFY", "CP1", "3", "2", "ok", "1", "M", "4", "10", "V1", "1", "7", "R9");
            trades.Rows.Add("0", "5", "C2", "Y", "10", "IS1", "INE001", "0", "N", "INFY", "CP1", "3", "2", "ok", "1", "M", "4", "10", "V1", "1", "7", "R9");
            trades.WriteXml(xml, XmlWriteMode.WriteSchema);
            var session = Db.Session();

            Assert.True(new Custodiantomarkorunmark().Tradeupload(session, "NSE", "02", 12, xml, "D", Day, Db.Folder(), "Normal", 0, "", false, "NSCCL"));

            Assert.Equal(new[] { "Client|NSE|02|12|C1|M77|R|IS1|P|INE001|0|N|INFY|CP1|Y|10|3|3|2|ok||1|M|4|5|10|V1|0|0|14/12/2026|1|7|14/12/2026|||R9|", "\0" },
                File.ReadAllLines(Assert.Single(Directory.GetFiles(server))));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM markingdetails WHERE exchangecode = 'NSE' AND booktypecode = '02'")));
            Assert.Null(session.gcConn);
        }

        [Fact]
        public void Tradeupload_needs_the_trades_file()
        {
            var session = Db.Session();
            Assert.False(new Custodiantomarkorunmark().Tradeupload(session, "NSE", "02", 12, "/no/trades.xml", "D", Day, "", "Normal", 0, "M1", false, "NSCCL"));
            Assert.Equal("File not available : /no/trades.xml For Converting in to Text File.", session.gcErrormessage);
        }
    }
}
