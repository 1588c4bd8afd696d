/*
 * Declares part of a disposable business-layer class that holds one empty data table.
 */
using BLL;
using Oracle.ManagedDataAccess.Client;
using System.Data;

namespace contract
{
    public partial class exchangecontract : BLL.BllDisposable
    {
        /// <summary>
        /// Created with the instance, so it is never null even before anything fills it.
        /// </summary>
        private System.Data.DataTable dataTable = new System.Data.DataTable();
        public exchangecontract()
        {

        }
    }
}
