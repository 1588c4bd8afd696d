namespace Ldcommon
{
    /// <summary>
    /// Messages shared by the jobs.
    /// </summary>
    public static class CommonLibrary
    {
        public const string connectionOpenError = "001 - Connect to Server before performing any operation!";
        public const string bitserror = "Operating System is 64-bit operating system, but application is running in 32-bit mode. Change the Bin and Debug folders' platform setting to x64 from Project Properties->Build tab then rebuild the project.";
        public const string filenotavailable = "File not available : ";
    }

    /// <summary>
    /// Error codes written to the error log.
    /// </summary>
    public static class EODErrorCodes
    {
        public const string Otherlogic = "EOD-OTHERLOGIC";
    }
}
