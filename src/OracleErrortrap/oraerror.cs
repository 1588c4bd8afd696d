namespace OracleErrortrap
{
    public static class oraerror
    {
        /// <summary>
        /// Puts the Oracle error text into the session's error message.
        /// </summary>
        public static void Oraclegenericerror(string tcOraclemessage, Ldcommon.ldclasslibrary loLdcommon)
        {
            loLdcommon.gcErrormessage = tcOraclemessage;
        }
    }
}
