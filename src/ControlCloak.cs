/*
 * Stores a control name string and renders only a text placeholder, showing that name, when no
 * HTTP context exists.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AltaLio
{
	[ToolboxData("<{0}:ControlCloak runat=server></{0}:ControlCloak>"), DefaultProperty("ControlToCloak")]
	public class ControlCloak : System.Web.UI.WebControls.WebControl
	{
		private string i_ControlToCloak = "";

		[DefaultValue("")]
		[ Bindable(true), Category("ControlCloak")]
		public string ControlToCloak
		{
			get
			{
				return i_ControlToCloak;
			}
			set 
			{
				i_ControlToCloak = value;
			}
		}

		/// <summary>
		/// During a request Context is set, so nothing is written.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			if(this.Context == null)
			{
				output.Write("ControlCloak : " + ControlToCloak);
			}
		}
	}
}
