/*
 * Declares part of a partial class derived from BLL.BllDisposable.
 */
namespace contractreg
{
    public partial class Contractreginst : BLL.BllDisposable
    {
        /// <summary>
        /// Only the implicit base constructor runs here.
        /// </summary>
        public Contractreginst()
        {

        }
    }
}
