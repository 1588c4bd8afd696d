/*
 * Declares a partial class derived from BLL.BllDisposable with an empty public constructor.
 */
namespace Custmarkunmark
{
    public partial class Custodiantomarkorunmark : BLL.BllDisposable
    {
        /// <summary>
        /// Only runs the base class's parameterless constructor.
        /// </summary>
        public Custodiantomarkorunmark() { }
    }
}
