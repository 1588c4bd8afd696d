
namespace Institutionondemandexcel
{
    public partial class Instexcelgenerate: BLL.BllDisposable
    {
        /// <summary>
        /// Parameterless constructor; the class holds no other member.
        /// </summary>
        public Instexcelgenerate() { }
    }

}
