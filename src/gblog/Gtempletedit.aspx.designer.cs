namespace Gblog2.gblog
{
    public partial class Gtempletedit
    {
        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.HtmlControls.HtmlForm form;

        protected global::System.Web.UI.HtmlControls.HtmlTextArea addTemplets;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
