/*
 * Declares part of the Stpexport partial class, which derives from BllDisposable and has an empty
 * constructor.
 */
using BLL;
using System.Data.Common;

namespace Stp
{
    public partial class Stpexport : BllDisposable
    {
        /// <summary>
        /// The body is empty, so only the implicit BllDisposable base constructor runs.
        /// </summary>
        public Stpexport()
        {

        }
    }
}
