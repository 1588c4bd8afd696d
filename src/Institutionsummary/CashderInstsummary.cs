/*
 * Declares one part of a partial class deriving from BllDisposable, with an empty public
 * constructor.
 */
using Microsoft.VisualBasic;

namespace Institutionsummary
{
    public partial class CashderInstsummary : BLL.BllDisposable
    {
        /// <summary>
        /// Base constructor and any field initializers still run despite this empty body.
        /// </summary>
        public CashderInstsummary()
        {

        }
    }
}
