using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace LdAddon
{
    /// <summary>
    /// Master lookups shared by the jobs. Success leaves gcErrormessage starting with "OK"; a failure leaves
    /// the reason there.
    /// </summary>
    public class ldclasslibrary
    {
        /// <summary>
        /// The EXCHANGEMASTER rows of the exchange.
        /// </summary>
        public DataTable getExchangeparameter(int tnDatasessionid, int tnQueryoption, string tcFirst, string tcSecond, string tcParameter, string tcValue, string tcExchangecode, string tcBooktypecode, Ldcommon.ldclasslibrary loLdcommon)
        {
            return Lookup(loLdcommon, "SELECT * FROM EXCHANGEMASTER WHERE EXCHANGECODE = :exchangecode", tcExchangecode);
        }

        /// <summary>
        /// The SETTLEMENTMASTER rows of the exchange, book type and settlement.
        /// </summary>
        public DataTable getSettlementmaster(int tnDatasessionid, int tnQueryoption, string tcExchangecode, string tcBooktypecode, int tnSettlement, DateTime tdDate, Ldcommon.ldclasslibrary loLdcommon)
        {
            return Lookup(loLdcommon, "SELECT * FROM SETTLEMENTMASTER WHERE EXCHANGECODE = :exchangecode AND BOOKTYPECODE = :booktypecode AND SETTLEMENT = :settlement",
                tcExchangecode, tcBooktypecode, tnSettlement);
        }

        private static DataTable Lookup(Ldcommon.ldclasslibrary loLdcommon, string tcSql, params object[] taValues)
        {
            DataTable loTable = new DataTable();
            try
            {
                OracleDataAdapter loAdapter = new OracleDataAdapter(tcSql, loLdcommon.gcConn);
                for (int i = 0; i < taValues.Length; i++)
                {
                    loAdapter.SelectCommand.Parameters.Add("p" + i, taValues[i]);
                }
                loAdapter.Fill(loTable);
                loLdcommon.gcErrormessage = "OK";
            }
            catch (Exception ex)
            {
                loLdcommon.gcErrormessage = ex.Message;
            }
            return loTable;
        }
    }
}
