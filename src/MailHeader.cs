/*
 * Server control that holds a Label and a Value string as bindable properties, but writes markup
 * only when it has no HTTP context.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace AltaLio {
    [DefaultProperty("Text"), ToolboxData("<{0}:MailHeader runat=server></{0}:MailHeader>")]
    public class MailHeader : Control{
        [Bindable(true), Category("Header"), DefaultValue("")]
        public string Label {
		get { return _Label; }
		set{ _Label = value; }
	}
        private string _Label="";
        
        
        [Category("Header"), DefaultValue(""), Bindable(true)]
	public string Value {
		get { return _Value; }
		set{ _Value = value; }
	}
        private string _Value="";

        protected override void Render(HtmlTextWriter output) {
		// With no Context, as outside a request, it writes "MailHeader : " plus Label. Inside a
		// request it writes nothing, and Value is never written.
		if (Context==null) output.Write( "MailHeader : "+Label );
	}

    }
    
}
