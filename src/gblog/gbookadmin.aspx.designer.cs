namespace Gblog2.gblog
{
    public partial class gbookadmin
    {
        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
