/*
 * Holds the session state a caller fills before a job runs (the Oracle connection, firm, user,
 * financial year and branch filter settings) and offers helpers that log errors, create folders,
 * and read or write small tables over that connection. The database helpers use gcConn as it
 * stands and never open or close it, so it must already be open when they are called. Failures are
 * reported in different ways: setUserImportFilesstat returns the reason as a string,
 * Createdirectory puts it in gcErrormessage, and WriteToErrorLog and getStockexchangecode let
 * exceptions propagate.
 */
using System;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    /// <summary>
    /// The session object the caller fills before calling a job: the open connection, the firm, the user and
    /// the user's branch rights. Jobs report back through gcErrormessage and gcWarningmessage.
    /// </summary>
    public class ldclasslibrary
    {
        public OracleConnection gcConn;
        /// <summary>
        /// Jobs store their adapter here so that their finally blocks can dispose it on every exit
        /// path.
        /// </summary>
        public OracleDataAdapter moDataadapter;
        public string gcErrormessage = string.Empty;
        public string gcWarningmessage = string.Empty;
        public string gcFirmnumber = string.Empty;
        public string gcFinancialyear = string.Empty;
        public int gnFinancialyear;
        public string gcUserid = string.Empty;
        public string gcPassword = string.Empty;
        public string gcLoginipaddress = string.Empty;
        public string gcBranchid = string.Empty;
        public string gcBranchcode = string.Empty;
        public string gcOracledmpdir = string.Empty;
        public int gnSubho;
        public int gnIndividuallogin;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnCurDealerfilter;
        public int gnIntroducerfilter;
        public int gnTeamleaderfilter;
        public int gnRelationshipfilter;
        public int gnSpecialnavigation;
        public int gnAnnulled;
        public int gnMutualFund;
        /// <summary>
        /// Both arrays start empty rather than null, so loops over them run zero times until the
        /// caller fills them.
        /// </summary>
        public string[] gaSubbranchho = new string[0];
        public string[] gaSubbranchcode = new string[0];

        /// <summary>
        /// Appends one entry to ErrorLog.txt in the folder that the ENTERPRISE_ERRORLOG_DIR setting names
        /// (the temporary folder when it is not set).
        /// </summary>
        public void WriteToErrorLog(string tcMethod, string tcStacktrace, string tcMessage, string tcFirmnumber, string tcUser, string lcPath)
        {
            string lcFolder = Environment.GetEnvironmentVariable("ENTERPRISE_ERRORLOG_DIR");
            // An unset variable and an empty value both fall back to the temporary folder.
            if (string.IsNullOrEmpty(lcFolder))
            {
                lcFolder = Path.GetTempPath();
            }
            // This creates a configured folder that does not exist yet and does nothing when the
            // folder is already there.
            Directory.CreateDirectory(lcFolder);
            // Each entry is a header line (timestamp, method, firm, user), then the message, the
            // lcPath text (the shown jobs pass their SQL here), the stack trace, and a blank
            // separator line.
            File.AppendAllText(Path.Combine(lcFolder, "ErrorLog.txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + tcMethod + " | firm " + tcFirmnumber + " | " + tcUser + Environment.NewLine
                + tcMessage + Environment.NewLine + lcPath + Environment.NewLine + tcStacktrace + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Makes the folder when it is missing; false, with the reason in gcErrormessage, when it can't.
        /// </summary>
        public bool Createdirectory(string tcPath)
        {
            try
            {
                // An existing folder is not an error, so this also returns true when nothing had
                // to be created.
                Directory.CreateDirectory(tcPath);
                return true;
            }
            catch (Exception ex)
            {
                // This overwrites any earlier status in gcErrormessage.
                gcErrormessage = "Folder " + tcPath + " can not be created: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Records an import or export file's counts in USERIMPORTFILESSTAT; "OK" on success, else the reason.
        /// </summary>
        public string setUserImportFilesstat(DateTime tdTransactiondate, string tcFiletype, string tcFilename, string tcExchangecode, string tcBooktypecode, int tnSettlement,
            int tnTotalrecords, int tnImportedrecords, long tnFilesize, DateTime tdFiletime, int tnRejectedrecords, double tnAmount)
        {
            try
            {
                OracleCommand loCommand = gcConn.CreateCommand();
                loCommand.CommandText = "INSERT INTO USERIMPORTFILESSTAT (FIRMNUMBER, USERID, TRANSACTIONDATE, FILETYPE, FILENAME, EXCHANGECODE, BOOKTYPECODE, SETTLEMENT, TOTALRECORDS, IMPORTEDRECORDS, FILESIZE, FILETIME, REJECTEDRECORDS, AMOUNT) "
                    + "VALUES (:firmnumber, :userid, :transactiondate, :filetype, :filename, :exchangecode, :booktypecode, :settlement, :totalrecords, :importedrecords, :filesize, :filetime, :rejectedrecords, :amount)";
                // BindByName is not set, so the parameters bind by position and must be added in
                // the same order as the VALUES placeholders.
                loCommand.Parameters.Add("firmnumber", gcFirmnumber);
                loCommand.Parameters.Add("userid", gcUserid);
                // Only the calendar date is stored. For example, 14:30 on a day is saved as
                // midnight of that day.
                loCommand.Parameters.Add("transactiondate", tdTransactiondate.Date);
                loCommand.Parameters.Add("filetype", tcFiletype);
                loCommand.Parameters.Add("filename", tcFilename);
                loCommand.Parameters.Add("exchangecode", tcExchangecode);
                loCommand.Parameters.Add("booktypecode", tcBooktypecode);
                loCommand.Parameters.Add("settlement", tnSettlement);
                loCommand.Parameters.Add("totalrecords", tnTotalrecords);
                loCommand.Parameters.Add("importedrecords", tnImportedrecords);
                loCommand.Parameters.Add("filesize", tnFilesize);
                loCommand.Parameters.Add("filetime", tdFiletime);
                loCommand.Parameters.Add("rejectedrecords", tnRejectedrecords);
                loCommand.Parameters.Add("amount", tnAmount);
                loCommand.ExecuteNonQuery();
                // On success gcErrormessage is left untouched, and the status is only in the
                // return value.
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The member code of a clearing operation, from STOCKEXCHANGECODE; empty when none is set up.
        /// </summary>
        public string getStockexchangecode(string tcClearoperation)
        {
            OracleCommand loCommand = gcConn.CreateCommand();
            loCommand.CommandText = "SELECT MEMBERCODE FROM STOCKEXCHANGECODE WHERE CLEAR_OPERATION = :clear_operation";
            loCommand.Parameters.Add("clear_operation", tcClearoperation);
            // ExecuteScalar reads the first column of the first row. No row or a null MEMBERCODE
            // gives null or DBNull, which Convert.ToString turns into an empty string, and several
            // matching rows yield only the first.
            return Convert.ToString(loCommand.ExecuteScalar()).Trim();
        }
    }
}
