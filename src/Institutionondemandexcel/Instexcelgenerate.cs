
namespace Institutionondemandexcel
{
    public partial class Instexcelgenerate: BLL.BllDisposable
    {
        /// <summary>
        /// Parameterless constructor takes no setup; the other partial part defines all behaviour.
        /// </summary>
        public Instexcelgenerate() { }
    }

}
