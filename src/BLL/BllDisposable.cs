namespace BLL
{
    /// <summary>
    /// Base class of every business class of the library; none of its members is called from here.
    /// </summary>
    public class BllDisposable
    {
    }
}
