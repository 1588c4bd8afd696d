// A caller's part: fill the session, open a connection, run one job and print what comes back.
// Usage: dotnet run --project example -- EXCHANGE_OTR.csv DEALER_OTR.csv
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

var session = new Ldcommon.ldclasslibrary
{
    gcConn = new OracleConnection(Environment.GetEnvironmentVariable("ENTERPRISE_ORACLE")
        ?? "User Id=enterprise;Password=enterprise;Data Source=127.0.0.1:15210/enterprise"),
    gcFirmnumber = "1",
    gcUserid = "example",
};
session.gcConn.Open();

DataSet result = new Bse6a7a_Otr_cpdeals.Exchangeexport().OtrFilecomparision(1, session, args[0], args[1]);

foreach (DataTable table in result?.Tables ?? new DataSet().Tables)
{
    Console.WriteLine("== " + table.TableName);
    foreach (DataRow row in table.Rows)
        Console.WriteLine($"{row["trim_desc"]} {row["model_code"]} {row["oem_model_code"]} amount={row["amount"]} match_flag={row["match_flag"]}"
            + (table.Columns.Contains("exp_amount") ? $" exp_amount={row["exp_amount"]}" : ""));
}
Console.WriteLine(session.gcErrormessage);
