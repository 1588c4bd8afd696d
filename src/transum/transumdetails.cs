namespace transum
{
    public partial class transumdetails : BLL.BllDisposable
    {

        public transumdetails()
        {
        }
    }
}
