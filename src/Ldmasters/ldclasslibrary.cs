namespace Ldmasters
{
    /// <summary>
    /// Masters session object; the jobs only pass it along.
    /// </summary>
    public class ldclasslibrary
    {
    }
}
