/*
 * Builds and sends one e-mail from an ASP.NET page through System.Web.Mail. It is configured by
 * properties and by child controls that supply body tokens, attachments, extra headers and IDs of
 * controls to hide. During OnLoad the control data-binds itself and collects those children, then
 * sends either on a valid postback or on every load, depending on WaitForPostBack. Sending runs
 * DoSend, Send and then InternalSend, which builds the message once through MakeMessages, raises
 * SendMail, hands it to SmtpMail, and may then redirect and hide the listed controls. The single
 * MailMessage field is shared by the indexer, the event and Render, which can echo the sent body
 * into the page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Mail;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace AltaLio
{
	[ParseChildren(false)]
	[DefaultProperty("Item")]
	[ToolboxData("<{0}:Mail runat=server></{0}:Mail>")]
	public partial class Mail : Panel
	{
		#region internal properties
		/// <summary>
		/// OnLoad sends only through DoSend, which checks this flag; with AutoSend false nothing
		/// goes out until the page calls Send itself.
		/// </summary>
		private bool		i_AutoSend = true;
		private bool		i_RequestReadReceipt = false;
		/// <summary>
		/// True sends only on a postback whose validators pass; false sends on every load, the
		/// first GET included.
		/// </summary>
		private bool		i_WaitForPostBack = true;
		private bool		i_IncludeFormVars = false;
		private bool		i_InBackGround = false;
		private string		i_Bcc = "";
		private string		i_Body = "";
		private string		i_Cc = "";
		private string		i_SenderName = "";
		private string		i_From = "";
		private string		i_ReplyTo = "";
		private string		i_Subject = "";
		private string		i_Recipient = "";
		private string		i_SmtpServer = "";
		private string		i_RegEmail = "";
		private string		i_RegKey = "";
		private string		i_ScrapeParams = "";
		private string		i_RedirectURL = "";
		private bool		i_DisplayBody = false;
		private string		i_DisplayPrefix = "";
		private string		i_DisplaySuffix = "";
		private string		i_Header = "";
		private string		i_Footer = "";
		private string		i_SmtpPort = "";
		private string		i_SmtpUser = "";
		private string		i_SmtpPassword = "";
		private AuthenticationMode	i_AuthenticationMode = AuthenticationMode.None;
		private MailFormatList		i_MailFormat = MailFormatList.Html;
		private MailPriorityList	i_MailPriority = MailPriorityList.Normal;
		private ScrapeMethodList	i_ScrapeMethod = ScrapeMethodList.Get;
		/// <summary>
		/// The one message this control builds and sends; the indexer, the SendMail handlers and
		/// Render all work on this same instance.
		/// </summary>
		private MailMessage		MailMessage = new MailMessage();
		private CommonCode		Ccode = new CommonCode();
		private ArrayList		i_Attachments = new ArrayList();
		private ArrayList		i_ControlCloaks = new ArrayList();
		/// <summary>
		/// Hashtables keyed by label; Add throws ArgumentException on a duplicate label, whether it
		/// comes from a child item or from AddBodyItem, AddBodyItems or AddHeader. Their
		/// enumeration order is not defined, so tokens and headers are applied in no fixed order.
		/// </summary>
		private Hashtable		i_BodyItems = new Hashtable();
		private Hashtable		i_Headers = new Hashtable();
		private bool			i_IsRegistered = false;
		/// <summary>
		/// Set by MakeMessages so InternalSend builds the message only once; a message built
		/// earlier by a direct MakeMessages call is sent as it stands.
		/// </summary>
		private bool			MsgMade = false;
		/// <summary>
		/// Set once SmtpMail.Send has been called or started; Render shows the body only after
		/// that.
		/// </summary>
		private bool			MsgSent = false;
		private bool			i_Offline = false;
		/// <summary>
		/// Set by the DataBinding event; OnLoad uses it to data-bind once if the page has not
		/// already done so.
		/// </summary>
		private bool			BindingDone = false;
		#endregion
		#region event declaractions
		private SendMailEventHandler sendMailHandlers;
		#endregion

		
		#region aspx compatible properties
		/// <summary>
		/// Text placed before the body by FormatBody, so tokens inside it are replaced as well.
		/// </summary>
		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public string Header
		{
			get { return i_Header; }
			set { this.i_Header = value; }
		}
		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public string Footer
		{
			get { return i_Footer; }
			set { this.i_Footer = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public bool RequestReadReceipt
		{
			get { return i_RequestReadReceipt; }
			set { this.i_RequestReadReceipt = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(true), Browsable(false)]
		public bool WaitForPostBack
		{
			get { return i_WaitForPostBack; }
			set { this.i_WaitForPostBack = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public bool IncludeFormVars
		{
			get { return i_IncludeFormVars; }
			set { this.i_IncludeFormVars = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public bool InBackGround
		{
			get { return i_InBackGround; }
			set { this.i_InBackGround = value; }
		}

		/// <summary>
		/// After sending, a non-empty value causes a redirect; relative URLs are made absolute only
		/// when IncludeFormVars is set.
		/// </summary>
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false),
		 Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string RedirectURL
		{
			get { return i_RedirectURL; }
			set { this.i_RedirectURL = value; }
		}

		/// <summary>
		/// This holds literal text, a URL beginning with http that is fetched, or a single-line
		/// path to a file that is read. MakeMessages replaces this property with the loaded
		/// content.
		/// </summary>
		[ Bindable(true), Category("Message"), DefaultValue(""), Browsable(false), 
		 Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor)) ]
		public string Body
		{
			get { return i_Body; }
			set { this.i_Body = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false), 
		 Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string DisplayPrefix
		{
			get { return i_DisplayPrefix; }
			set { this.i_DisplayPrefix = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false),
		 Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string DisplaySuffix
		{
			get { return i_DisplaySuffix; }
			set { this.i_DisplaySuffix = value; }
		}

		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string Bcc
		{
			get { return i_Bcc; }
			set { this.i_Bcc = value; }
		}
		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string Cc
		{
			get { return i_Cc; }
			set { this.i_Cc = value; }
		}


		[Bindable(true), Category("Message"), DefaultValue(true), Browsable(false)]
		public bool AutoSend
		{
			get { return i_AutoSend; }
			set { this.i_AutoSend = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(false), Browsable(false)]
		public bool DisplayBody
		{
			get { return i_DisplayBody; }
			set { this.i_DisplayBody = value; }
		}

		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string SenderName
		{
			get { return i_SenderName; }
			set { this.i_SenderName = value; }
		}


		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string From
		{
			get { return i_From; }
			set { this.i_From = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string ReplyTo
		{
			get { return i_ReplyTo; }
			set { this.i_ReplyTo = value; }
		}
		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string Subject
		{
			get { return i_Subject; }
			set { this.i_Subject = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string Recipient
		{
			get { return i_Recipient; }
			set { this.i_Recipient = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string SmtpServer
		{
			get { return i_SmtpServer; }
			set { this.i_SmtpServer = value; }
		}


		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string SmtpUser
		{
			get { return i_SmtpUser; }
			set { this.i_SmtpUser = value; }
		}

		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string SmtpPort
		{
			get { return i_SmtpPort; }
			set { this.i_SmtpPort = value; }
		}

		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string SmtpPassword
		{
			get { return i_SmtpPassword; }
			set { this.i_SmtpPassword = value; }
		}
		
		
		[Bindable(true), Category("Message"), DefaultValue(MailFormatList.Html), Browsable(false)]
		public MailFormatList MailFormat 
		{
			get { return i_MailFormat; }
			set { this.i_MailFormat = value; }
		}
		
		[Bindable(true), Category("Message"), DefaultValue(AuthenticationMode.None), Browsable(false)]
		public AuthenticationMode AuthenticationMode
		{
			get { return i_AuthenticationMode; }
			set { this.i_AuthenticationMode = value; }
		}
		

		
		[Bindable(true), Category("Message"), DefaultValue(MailPriorityList.Normal), Browsable(false)]
		public MailPriorityList MailPriority 
		{
			get { return i_MailPriority; }
			set { this.i_MailPriority = value; }
		}
		
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string RegEmail
		{
			get { return i_RegEmail; }
			set { this.i_RegEmail = value; }
		}

		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string RegKey
		{
			get { return i_RegKey; }
			set { this.i_RegKey = value; }
		}

		
		[Bindable(true), Category("Message"), DefaultValue(ScrapeMethodList.Get), Browsable(false)]
		public ScrapeMethodList ScrapeMethod
		{
			get { return i_ScrapeMethod; }
			set { this.i_ScrapeMethod = value; }
		}
				
		[Bindable(true), Category("Message"), DefaultValue(""), Browsable(false)]
		public string ScrapeParams
		{
			get { return i_ScrapeParams; }
			set { this.i_ScrapeParams = value; }
		}

		/// <summary>
		/// Computed from RegEmail and RegKey in OnLoad and again in InternalSend; when false, the
		/// body is wrapped in Ccode.UnregedString before sending.
		/// </summary>
		[Browsable(false)]
		public bool IsRegistered
		{
			get { return i_IsRegistered; }
		}

		/// <summary>
		/// When true, errors thrown by SmtpMail.Send are swallowed, so the page still completes if
		/// no server is reachable.
		/// </summary>
		[Bindable(false), Category("Message"), DefaultValue(false), Browsable(false)]
		public bool Offline
		{
			get { return i_Offline; }
			set { this.i_Offline = value; }
		}

		#endregion

		#region constructor and lifecycle overrides		
		/// <summary>
		/// Hooks DataBinding before base initialisation, so a bind done by the page is noticed in
		/// OnLoad.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.DataBinding += new System.EventHandler(this.Control_DataBinding);
			base.OnInit(e);
		}

		private void Control_DataBinding(object sender, EventArgs e) 
		{
			BindingDone = true;
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (IsInPage())
			{
				// Done at load so that IsRegistered is available to page code before any send.
				i_IsRegistered = Ccode.CheckRegInfo(RegEmail, RegKey, "altalio:v1");

				// Binding here evaluates data-binding expressions on this control and its child
				// items before their values are read below. It runs only if the page has not bound
				// the control yet.
				if (BindingDone == false) 
				{
					DataBind();
				}


				// Only direct children are inspected, and they are matched by exact type name. A
				// subclass of these items, or an item nested inside another control, is ignored.
				foreach (Control C in Controls)
				{
					switch (C.GetType().ToString()) 
					{
						case "AltaLio.BodyItem":
						{
							BodyItem B = (BodyItem)C;
							i_BodyItems.Add(B.Label, B.Value);
							break;
						}
						case "AltaLio.FileAttachment":
						{
							FileAttachment F = (FileAttachment)C;
							i_Attachments.Add(F.Path);
							break;
						}
						case "AltaLio.MailHeader":
						{
							MailHeader H = (MailHeader)C;
							i_Headers.Add(H.Label, H.Value);
							break;
						}
						case "AltaLio.ControlCloak":
						{
							ControlCloak H = (ControlCloak)C;
							i_ControlCloaks.Add(H.ControlToCloak);
							break;
						}
					}
				}

				// A postback that fails validation sends nothing.
				if (WaitForPostBack == true) 
				{
					if (Page.IsPostBack) 
					{
						Page.Validate();
						if (Page.IsValid) 
						{
							DoSend();
						}
					}
				} 
				else 
				{
					DoSend();
				}

			}
		}
		#endregion

		#region event declarations
		/// <summary>
		/// The accessors are synchronized, locking on this instance while a handler is added or
		/// removed.
		/// </summary>
		public event SendMailEventHandler SendMail {
			[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				sendMailHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(
			 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				sendMailHandlers -= value;
			}
		}
		#endregion
		#region event handling methods
		protected virtual void OnSendMail(SendMailEventArgs e) 
		{
			if (sendMailHandlers != null) sendMailHandlers(this, e);
		}

		/// <summary>
		/// Creates the event args only when someone listens. Handlers receive the built message
		/// before the unregistered wrap and the send, so any changes they make to it are sent.
		/// </summary>
		private void FireSendMailEvent(System.Web.Mail.MailMessage p_Msg) 
		{
			if (sendMailHandlers != null) 
			{
				SendMailEventArgs e = new SendMailEventArgs(p_Msg);
				OnSendMail(e);
			}
		}
		#endregion
		#region public methods
		/// <summary>
		/// Trims the text properties first, so the comparisons with "" in MakeMessages and
		/// InternalSend see trimmed values.
		/// </summary>
		private void DoSend()
		{
			cleanProps();
			if (AutoSend == true) 
			{
				Send();
			}
		}


		/// <summary>
		/// Copies the properties into MailMessage and always returns true. For every field it sets,
		/// values written earlier through the indexer are overwritten. It also replaces Body with
		/// loaded content and adds CDO fields with Fields.Add, so it is meant to run once;
		/// InternalSend guards this with MsgMade.
		/// </summary>
		public bool MakeMessages()
		{
			if (Cc != "") 
			{
				MailMessage.Cc = Cc;
			}
			if (Bcc != "") 
			{
				MailMessage.Bcc = Bcc;
			}

			if (MailFormat == MailFormatList.Html) MailMessage.BodyFormat = System.Web.Mail.MailFormat.Html;
			else MailMessage.BodyFormat = System.Web.Mail.MailFormat.Text;

			
			switch(MailPriority) 
			{
				case MailPriorityList.Low:
						MailMessage.Priority = System.Web.Mail.MailPriority.Low;
						break;
				case MailPriorityList.High:
						MailMessage.Priority = System.Web.Mail.MailPriority.High;
						break;
				default:
						MailMessage.Priority = System.Web.Mail.MailPriority.Normal;
						break;
			
			}

			// A body beginning with http in any letter case is fetched with ScrapeMethod and
			// ScrapeParams. FixLinks then receives the fetched text together with the source URL.
			if (Body.ToLower().IndexOf("http") == 0) 
			{	// load it from a url
				string ScrapedBody = Ccode.ScreenScrape(Body, ScrapeMethod, ScrapeParams);
				Body = Ccode.FixLinks(ScrapedBody, Body);
			} 
			else 
			{
				// Text with no line feed is tried as a URL path mapped to disk. If no file exists
				// there, the text is kept as the literal body. Html format passes true to
				// GetFileContent and Text format passes false.
				if (Body.IndexOf("\n") == -1) 
				{
					string BodyPath = Ccode.URLpathToDiskPath(Body);
					System.IO.FileInfo TheFile = new System.IO.FileInfo(BodyPath);
					if (TheFile.Exists) 
					{
						if (MailFormat == MailFormatList.Html) 
						{
							Body = Ccode.GetFileContent(BodyPath, true);
						} 
						else 
						{
							Body = Ccode.GetFileContent(BodyPath, false);
						}
					}
				}
			}
			
			// The display name is joined directly to the address: SenderName "Sales" with From F
			// gives "Sales<F>".
			if (SenderName != "") 
			{
				MailMessage.From = SenderName + "<" + From + ">";
			} 
			else 
			{
				MailMessage.From = From;
			}

			if (ReplyTo != "") 
			{
				if (SenderName != "") 
				{
					MailMessage.Headers["Reply-To"] = SenderName + "<" + ReplyTo + ">";
				} 
				else 
				{
					MailMessage.Headers["Reply-To"] = ReplyTo;
				}
			}

			// The receipt goes to ReplyTo when it is set and to From otherwise, with SenderName
			// prefixed in the same way.
			if (RequestReadReceipt == true) 
			{
				if (ReplyTo != "") 
				{
					if (SenderName != "") 
					{
						MailMessage.Headers["Disposition-Notification-To"] = SenderName + "<" + ReplyTo + ">";
					} 
					else 
					{
						MailMessage.Headers["Disposition-Notification-To"] = ReplyTo;
					}
				} 
				else 
				{
					if (SenderName != "") 
					{
						MailMessage.Headers["Disposition-Notification-To"] = SenderName + "<" + From + ">";
					} 
					else 
					{
						MailMessage.Headers["Disposition-Notification-To"] = From;
					}
				}
			}

			// Basic sets the smtpauthenticate field to "1", and any other mode except None sets it
			// to "2". The user and password fields are added in both cases.
			if (AuthenticationMode != AuthenticationMode.None) 
			{
				if (AuthenticationMode == AuthenticationMode.Basic)
				{
					MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
				}
				else 
				{
					MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "2");
				}
				MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", SmtpUser);
				MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", SmtpPassword);
			}

			// The port is passed as the string given, without any parsing.
			if (SmtpPort != "") 
			{
				MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", SmtpPort);
			}

			MailMessage.To = Recipient;
			MailMessage.Subject = Subject;
			// FormatBody runs after Body has been loaded, so tokens inside a fetched page or file
			// are replaced too.
			MailMessage.Body = FormatBody(Body);
			
			// Custom headers are written after Reply-To and Disposition-Notification-To, so a
			// header with either name replaces the value set above.
			foreach (string key in i_Headers.Keys) 
			{
				MailMessage.Headers[key] = i_Headers[key].ToString();
			}

			if (i_Attachments.Count > 0) 
			{
				for (int i=0; i < i_Attachments.Count; i++) 
				{				
					Ccode.AddAttachment(MailMessage, i_Attachments[i].ToString());
				}
			}
			MsgMade = true;
			return(true);
		}
		#endregion
		#region helper methods
		/// <summary>
		/// Wraps the text in Header and Footer, then replaces [Name] tokens in three passes. The
		/// first pass uses every request parameter in Context.Request.Params (query string, form,
		/// cookies and server variables). The second handles the fixed tokens, and the third
		/// handles body items. An earlier pass wins: a request field named Subject fills [Subject]
		/// before the property can. Tokens with no value stay in the text.
		/// </summary>
		private string FormatBody(string TheText) 
		{
			string TheBody = Header + TheText + Footer;
			string TempString;
			foreach (string TheParam in Context.Request.Params.AllKeys) 
			{
				TempString = Context.Request.Params[TheParam];
				// In Html format, request values are HTML-encoded and every line-break style
				// becomes <br>; for example "a<b\r\nc" becomes "a&lt;b<br>c". Text format inserts
				// the values unchanged.
				if (MailFormat == MailFormatList.Html) 
				{
					TempString = HttpUtility.HtmlEncode(TempString);
					TempString = TempString.Replace("\r\n", "<br>");
					TempString = TempString.Replace("\n\r", "<br>");
					TempString = TempString.Replace("\n", "<br>");
					TempString = TempString.Replace("\r", "<br>");
				}
				TheBody = TheBody.Replace("[" + TheParam + "]", TempString);
			}
			TheBody = TheBody.Replace("[From]", From);
			TheBody = TheBody.Replace("[Recipient]", Recipient);
			TheBody = TheBody.Replace("[Subject]", Subject);
			TheBody = TheBody.Replace("[Bcc]", Bcc);
			TheBody = TheBody.Replace("[Cc]", Cc);
			TheBody = TheBody.Replace("[SmtpServer]", SmtpServer);
			foreach (string TheKey in i_BodyItems.Keys) 
			{
				TempString = i_BodyItems[TheKey].ToString();
				// Body items are not encoded. In Html format only \n is turned into <br>, so in a
				// \r\n pair the \r stays before it.
				if (MailFormat == MailFormatList.Html) 
				{
					TempString = TempString.Replace("\n", "<br>");
				}
				TheBody = TheBody.Replace("[" + TheKey + "]", TempString);
			}
			return(TheBody);
		}

		private string FixURL(string PartUrl) 
		{
			ArrayList PageArr = new ArrayList();
			PageArr.AddRange(Context.Request.Url.ToString().Split('/'));
			PageArr.RemoveAt(PageArr.Count - 1);

			string FullURL = "";
			switch (PartUrl.Substring(0,1)) 
			{
				case "/": 
					while (PageArr.Count > 4) 
					{
						PageArr.RemoveAt(PageArr.Count - 1);
					}
					for (int i=0; i < PageArr.Count; i++) 
					{
						FullURL += PageArr[i] + "/";
					}
					// The trailing slash is removed because PartUrl already begins with one.
					FullURL = FullURL.Substring(0, FullURL.Length - 1);
					FullURL += PartUrl;
					break;
				case ".":
					// Each leading ../ removes one more directory. A ./ prefix is not stripped and
					// is appended as it stands.
					while (PartUrl.StartsWith("../")) 
					{
						PageArr.RemoveAt(PageArr.Count - 1);
						PartUrl = PartUrl.Substring(3);
					}
					for (int i=0; i < PageArr.Count; i++) 
					{
						FullURL += PageArr[i] + "/";
					}
					FullURL += PartUrl;
					break;
				default:
					for (int i=0; i < PageArr.Count; i++) 
					{
						FullURL += PageArr[i] + "/";
					}
					FullURL += PartUrl;
					break;
			}
			return (FullURL);
		}

		private void TranferTo(string URL) 
		{
			// The posted form fields travel on the query string. ASP.NET's own hidden fields, such
			// as __VIEWSTATE, are left out, so the target does not take the request for a postback.
			string FormVars = "";
			foreach (string TheField in Context.Request.Form.AllKeys) 
			{
				if (!TheField.StartsWith("__")) 
				{
					// Names and values are URL-encoded, so a field "name" holding "A B" becomes
					// "name=A+B"; the leading & is trimmed below.
					FormVars += "&" + HttpUtility.UrlEncode(TheField) + "=" + HttpUtility.UrlEncode(Context.Request.Form[TheField]);
				}
			}
			Context.Response.Redirect(URL + "?" + FormVars.TrimStart('&'));
		}

		/// <summary>
		/// IDs with no matching control anywhere in the page are skipped.
		/// </summary>
		public void CloakControls() 
		{
			for (int i=0; i < i_ControlCloaks.Count; i++) 
			{
				// get to it!
				Control Ctarget = getControl(this.Page, i_ControlCloaks[i].ToString());
				// hide it!
				if (Ctarget != null) 
				{
					Ctarget.Visible = false;
				}
			}
		}

		/// <summary>
		/// Tries FindControl on the parent, which searches within its naming container, then
		/// recurses depth-first into each child. The first match wins, so when the same ID exists
		/// in different containers, the earliest one in tree order is returned.
		/// </summary>
		private Control getControl(Control ParentControl, string TheID) 
		{
			Control Lctrl = ParentControl.FindControl(TheID);
			if (Lctrl != null) 
			{
				return(Lctrl);
			}
			foreach (Control CdrillDeeper in ParentControl.Controls) 
			{
				Lctrl = getControl(CdrillDeeper, TheID);
				if (Lctrl != null) 
				{
					return(Lctrl);
				}
			}
			return(null);
		}
		#endregion
		#region indexer stuff
		/// <summary>
		/// Reads and writes the MailMessage fields, not the properties, so before MakeMessages the
		/// getter returns the message's own initial values. Writes made after MakeMessages, for
		/// example in a SendMail handler, are the ones that get sent. Names are matched trimmed and
		/// case-insensitively; unknown names read as "" and writes to them are ignored.
		/// </summary>
		public string this[ string PropName ]  
		{
			get 
			{
				switch (PropName.Trim().ToLower()) 
				{
					case "bcc":
						return MailMessage.Bcc;

					case "body":
						return MailMessage.Body;

					case "mailformat":
						if (MailMessage.BodyFormat.ToString().ToLower() == "html") 
						{
							return "Html";
						}
						return "Text";

					case "cc":
						return MailMessage.Cc;

					case "from":
						return MailMessage.From;

					case "mailpriority":
						// Any priority other than Low or Normal reads as High.
						if (MailMessage.Priority.ToString().ToLower() == "low") 
						{
							return "Low";
						}
						else if (MailMessage.Priority.ToString().ToLower() == "normal") 
						{
							return "Normal";
						}
						return "High";

					case "subject":
						return MailMessage.Subject;

					case "recipient":
						return MailMessage.To;

					case "to":
						return MailMessage.To;

					case "replyto":
						return this.ReplyTo;

					default:
						return "";
				}
				
			}
			set 
			{
				switch (PropName.Trim().ToLower()) 
				{
					case "bcc":
						MailMessage.Bcc = value;
						break;
					
					case "body":
						MailMessage.Body = value;
						break;

					case "mailformat":
						if (value.ToLower() == "html") 
						{
							MailMessage.BodyFormat = System.Web.Mail.MailFormat.Html;
						}
						else 
						{
							MailMessage.BodyFormat = System.Web.Mail.MailFormat.Text;
						}
						break;

					case "cc":
						MailMessage.Cc = value;
						break;

					case "from":
						MailMessage.From = value;
						break;

					case "mailpriority":
						// An unrecognised priority string leaves the current priority unchanged.
						switch (value.ToLower()) 
						{
							case "low":
								MailMessage.Priority = System.Web.Mail.MailPriority.Low;
								break;
							case "normal":
								MailMessage.Priority = System.Web.Mail.MailPriority.Normal;
								break;
							case "high":
								MailMessage.Priority = System.Web.Mail.MailPriority.High;
								break;
							default:
								break;
						}
						break;

					case "subject":
						MailMessage.Subject = value;
						break;

					case "recipient":
						MailMessage.To = value;
						break;

					case "to":
						MailMessage.To = value;
						break;

					// Setting "replyto" writes the Reply-To header. Reading "replyto" returns the
					// ReplyTo property.
					case "replyto":
						MailMessage.Headers["Reply-To"] = value;
						break;

					default:
						break;
				}
			}
		}
		
		#endregion
		#region send
		/// <summary>
		/// Entry point for pages that set AutoSend to false; it builds the message first if that
		/// has not been done.
		/// </summary>
		public void Send()
		{
			this.InternalSend();
		}

		private void InternalSend()
		{
			// Checked again here because Send can be called without going through the OnLoad path.
			i_IsRegistered = Ccode.CheckRegInfo(RegEmail, RegKey, "altalio:v1");

			if (!MsgMade) 
			{
				MakeMessages();
			}
			FireSendMailEvent(MailMessage);
			if (!IsRegistered) 
			{
				MailMessage.Body = Ccode.UnregedString(MailFormat) + MailMessage.Body + Ccode.UnregedString(MailFormat);
			}
			// SmtpMail.SmtpServer is static, so this setting stays in effect for later sends in
			// the same application that do not set their own server.
			if (SmtpServer.Trim() != "") 
			{
				SmtpMail.SmtpServer = SmtpServer;
			}
			if (InBackGround == true) 
			{
				// In background mode only the talk with the SMTP server runs on a new thread, and
				// Send returns before the mail is sent. The message is built, and the redirect and
				// cloaking done, within the request. A failure on the new thread has no caller to
				// reach, and would end the whole application, so it is swallowed as in Offline mode.
				System.Threading.Thread FireAndForget = new System.Threading.Thread(delegate() { try { SmtpMail.Send(MailMessage); } catch {} });
				FireAndForget.Start();
			}
			else if (Offline) 
			{
				// Offline mode discards any send failure; in the default branch below, failures
				// propagate to the page.
				try 
				{
					SmtpMail.Send(MailMessage);
				}
				catch 
				{}
			}
			else 
			{
				SmtpMail.Send(MailMessage);
			}
			// Set even in background mode, where the send may still be running or may have failed.
			MsgSent = true;

			// A plain redirect passes RedirectURL to Response.Redirect unchanged.
			// Response.Redirect(string) ends the response, so when any redirect happens,
			// CloakControls below is not reached.
			if (RedirectURL != "") 
			{
				if (IncludeFormVars) 
				{
					string TestForProtocol = RedirectURL.ToLower();
					if (TestForProtocol.IndexOf("http") == 0) 
					{
						// remote transfer
						TranferTo(RedirectURL);
					}
					else 
					{
						// local transfer
						string FixedURL = FixURL(RedirectURL);
						TranferTo(FixedURL);
					}
				}
				else 
				{
					Context.Response.Redirect(RedirectURL);
				}
			}

			CloakControls();

		}
		#endregion

		#region rendering methods
		/// <summary>
		/// Writes only the sent body, between DisplayPrefix and DisplaySuffix. base.Render is not
		/// called, so neither a panel tag nor the child items are output. Outside a request, as in
		/// a designer, the control writes its ID instead.
		/// </summary>
		protected override void Render(HtmlTextWriter output)
		{
			if (IsInPage())
			{
				//Render the messages
				if (DisplayBody == true && MsgSent == true)
				{
					if (DisplayPrefix.Trim() != "") 
					{
						// A single-line value is tried as a file path and read as HTML if the file
						// exists; otherwise it is written as literal markup.
						if (DisplayPrefix.IndexOf("\n") == -1) 
						{
							string PrefixPath = Ccode.URLpathToDiskPath(DisplayPrefix);
							System.IO.FileInfo TheFile = new System.IO.FileInfo(PrefixPath);
							if (TheFile.Exists) 
							{
								DisplayPrefix = Ccode.GetFileContent(PrefixPath, true);
							}
						}
					}
					if (DisplaySuffix.Trim() != "") 
					{
						if (DisplaySuffix.IndexOf("\n") == -1) 
						{
							string SuffixPath = Ccode.URLpathToDiskPath(DisplaySuffix);
							System.IO.FileInfo TheFile = new System.IO.FileInfo(SuffixPath);
							if (TheFile.Exists) 
							{
								DisplaySuffix = Ccode.GetFileContent(SuffixPath, true);
							}
						}
					}
					output.Write(DisplayPrefix);
					// A Text body is text, request values and all, so the page shows it encoded.
					if (MailMessage.BodyFormat == System.Web.Mail.MailFormat.Text) 
					{
						output.Write(HttpUtility.HtmlEncode(GetDisplayHtml(MailMessage.Body)));
					}
					else 
					{
						output.Write(GetDisplayHtml(MailMessage.Body));
					}
					output.Write(DisplaySuffix);
				}
			}
			else 
			{
				output.Write(ID);
			}
		}

		/// <summary>
		/// Returns only what lies inside the body element, or the whole text if either tag is
		/// missing. For "&lt;html&gt;&lt;body
		/// class=x&gt;&lt;p&gt;Hi&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;", cutting at "&lt;/body" and
		/// then at "&lt;body" leaves "&lt;body class=x&gt;&lt;p&gt;Hi&lt;/p&gt;", and the loop
		/// below reduces that to "&lt;p&gt;Hi&lt;/p&gt;".
		/// </summary>
		private string GetDisplayHtml(string RawHtml) 
		{
			string LowerCaseHTML = RawHtml.ToLower();
			if (LowerCaseHTML.IndexOf("<body") > -1 && LowerCaseHTML.IndexOf("</body") > -1)
			{
				string HttpToDisplay = RawHtml.Substring(0, LowerCaseHTML.IndexOf("</body"));
				HttpToDisplay = HttpToDisplay.Substring(LowerCaseHTML.IndexOf("<body"));
				// Drops characters until the first > is at the start, which removes the body tag
				// and its attributes; the next line then drops that >.
				while (HttpToDisplay.IndexOf(">") > 0) 
				{
					HttpToDisplay = HttpToDisplay.Substring(1);
				}
				HttpToDisplay = HttpToDisplay.Substring(1);
				return(HttpToDisplay);
			}
			return(RawHtml);
		}
		#endregion

		/// <summary>
		/// These methods fill the same collections as the child items. Attachments, body items and
		/// headers take effect only if added before MakeMessages runs, and cloaks only if added
		/// before CloakControls runs.
		/// </summary>
		public void AddAttachment(string FilePath) 
		{
			i_Attachments.Add(FilePath);
		}

		public void AddControlCloak(string ControlID) 
		{
			i_ControlCloaks.Add(ControlID);
		}

		public void AddBodyItem(string Label, string Value) 
		{
			i_BodyItems.Add(Label, Value);
		}

		/// <summary>
		/// Adds one body item per column, keyed by column name; DBNull values become "".
		/// </summary>
		public void AddBodyItems(DataRow Dr) 
		{
			foreach (DataColumn Dc in Dr.Table.Columns) 
			{
				i_BodyItems.Add(Dc.ColumnName, Dr[Dc.ColumnName].ToString());
			}
		}

		public void AddHeader(string Label, string Value) 
		{
			i_Headers.Add(Label, Value);
		}

		/// <summary>
		/// Context is null outside a request, for example at design time, and then no loading,
		/// sending or normal rendering takes place.
		/// </summary>
		private bool IsInPage()
		{
			return (Context != null);
		}

		/// <summary>
		/// Trims only these properties; Header, Footer, the display texts, and the SMTP port, user
		/// and password are left as given.
		/// </summary>
		private void cleanProps()
		{
			Bcc = Bcc.Trim();
			Body = Body.Trim();
			Cc = Cc.Trim();
			From = From.Trim();
			ReplyTo = ReplyTo.Trim();
			Subject = Subject.Trim();
			Recipient = Recipient.Trim();
			SmtpServer = SmtpServer.Trim();
			SenderName = SenderName.Trim();
			RegEmail = RegEmail.Trim();
			RegKey = RegKey.Trim();
			ScrapeParams = ScrapeParams.Trim();
			RedirectURL = RedirectURL.Trim();
		}
	}

}
