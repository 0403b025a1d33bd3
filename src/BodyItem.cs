using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AltaLio
{
	/// <summary>
	///		Build a custom control for use in the MailMerge class
	///		These need to be registered with the MailMerge control
	/// </summary>
	[ToolboxData("<{0}:BodyItem runat=server></{0}:BodyItem>"), DefaultProperty("Text")]
	public class BodyItem : System.Web.UI.Control
	{
		/// <summary>
		/// Both fields stay null until set; nothing here gives them a default.
		/// </summary>
		private string i_Label;
		private string i_Value;

		[ Bindable(true),Category("BodyItem"), DefaultValue("")]
		public string Value
		{
			get
			{
				return i_Value;
			}
			set
			{
				i_Value = value;
			}
		}
		
		[ Bindable(true),Category("BodyItem"), DefaultValue("")]
		public string Label
		{
			
			get
			{
				return i_Label;
			}
			set
			{
				i_Label = value;
			}
		}

		/// <summary>
		/// Text is written only when there is no HttpContext, as in the designer; at run time the
		/// item renders nothing.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			if(this.Context == null)
			{
				output.Write("BodyItem : " + Label);
			}
		}
	}
}
