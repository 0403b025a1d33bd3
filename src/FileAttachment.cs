/*
 * Holds two string settings, a path and a file field, as a control with no runtime output; only
 * when no HTTP context exists does it render, writing just its ID.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.IO;
using AltaLio;

namespace AltaLio
{
	/// <summary>
	/// Custom control for attaching files, hand to the MailMerge class
	/// </summary>
	[ToolboxData("<{0}:FileAttachment runat=server></{0}:FileAttachment>"), DefaultProperty("Text")]

	public class FileAttachment : System.Web.UI.Control
	{
		private string i_Path;
		private string i_FileField;

		/// <summary>
		/// The UrlEditor attribute lets the property grid open a URL picker for this value instead
		/// of a plain text box.
		/// </summary>
		[ Bindable(true),Category("Attachment"), DefaultValue(""), Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Path
		{
			get
			{
				return i_Path;
			}
			set
			{
				i_Path = value;
			}
		}
		[ Bindable(true),Category("Attachment"), DefaultValue(""), Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FileField
		{

			get
			{
				return i_FileField;
			}
			set
			{
				i_FileField = value;
			}
		}

		protected override void Render(HtmlTextWriter output)
		{
			if(this.Context == null)
			{
				output.Write(this.ID);
			}
		}

	}
}
