
/*
 * Declares one part of a partial class deriving from BLL.BllDisposable, with an empty public
 * parameterless constructor.
 */
namespace Bse6a7a_Otr_cpdeals
{
    public partial class Exchangeexport :BLL.BllDisposable
    {
        public Exchangeexport()
        {
        }
    }
}
