/*
 * An ASP.NET Panel control that builds one mail message per row of a bound DataTable and sends
 * them through System.Web.Mail. On load it binds data if that has not happened yet. It collects
 * its BodyItem, FileAttachment, MailHeader and ControlCloak children into lookup tables, then
 * sends (when AutoSend is on) either at once or only on a valid postback. MakeMessages works out
 * the body text, fills the bracketed placeholders and queues one message per row in Pending. Send
 * mails that queue, records the recipients that failed, optionally redirects, and hides the
 * cloaked controls. Events let callers inspect or alter each message as it is created and sent.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Mail;
using System.Web.UI;
using System.ComponentModel;
using System.Data;
using System.Web.UI.WebControls;
using System.IO;
namespace AltaLio 
{
	[DefaultProperty("Item"),
		ToolboxData("<{0}:MailMerge runat=server></{0}:MailMerge>"),
		ParseChildren(false)]
	public class MailMerge : Panel
	{
		private bool i_AutoSend = true;
		private bool i_InBackGround = false;
		private bool i_RequestReadReceipt = false;
		private bool i_WaitForPostBack = true;
		private string i_Body="";
		private string i_SenderName="";
		private string i_From="";
		private string i_ReplyTo="";
		private string i_Subject="";
		private string i_SmtpServer="";
		private string i_RegEmail = "";
		private string i_RegKey = "";
		private string i_ScrapeParams = "";
		private string i_RedirectURL = "";
		private string i_Header="";
		private string i_Footer="";

		private object i_dataSource=null;
		private string i_dataMember=String.Empty;
		private string i_RecipientSource=String.Empty;
		private string i_SmtpPort = "";
		private string i_SmtpUser = "";
		private string i_SmtpPassword = "";

		private AuthenticationMode i_AuthenticationMode = AuthenticationMode.None;
		private MailFormatList i_MailFormat = MailFormatList.Html;
		private MailPriorityList i_MailPriority = MailPriorityList.Normal;
		private ScrapeMethodList i_ScrapeMethod = ScrapeMethodList.Get;

		/// <summary>
		/// The most recently built message. After MakeMessages it is the last row's message, before
		/// that an empty one; the string indexer reads and writes only this instance.
		/// </summary>
		MailMessage MailMessage = new MailMessage();
		/// <summary>
		/// Helper for registration checks, screen scraping, file reading and attachments;
		/// MakeMessages and both Send overloads depend on it.
		/// </summary>
		private CommonCode Ccode = new CommonCode();
		private ArrayList i_Attachments = new ArrayList();
		private ArrayList i_ControlCloaks = new ArrayList();
		/// <summary>
		/// Extra mail headers and body placeholder values, keyed by label. Hashtable.Add throws on
		/// a duplicate label, so two children or calls with the same label fail.
		/// </summary>
		private Hashtable i_Headers = new Hashtable();
		private Hashtable i_BodyItems = new Hashtable();

		private bool i_IsRegistered = false;
		/// <summary>
		/// Set only after a table was found and processed, so each Send rebuilds the messages until
		/// one succeeds.
		/// </summary>
		private bool MsgMade = false;
		/// <summary>
		/// Messages queued by MakeMessages in row order; Send(int) and AddAttachment(string,int)
		/// index into it.
		/// </summary>
		private ArrayList Pending = new ArrayList();
		/// <summary>
		/// Distinct recipient addresses whose send threw. Nothing here clears it, so it accumulates
		/// across sends on the same instance.
		/// </summary>
		private ArrayList i_FailedItems = new ArrayList();
		private string BodyTextRaw = "";
		/// <summary>
		/// Set by the DataBinding handler so OnLoad does not bind a second time when the page
		/// already called DataBind.
		/// </summary>
		private bool BindingDone=false;

		protected override void OnInit(EventArgs e) 
		{
			// Hooks DataBinding before the base init runs, so a DataBind from the page at any
			// later point is noticed.
			base.DataBinding += new EventHandler(this.Control_DataBinding);
			base.OnInit(e);
		}
		private void Control_DataBinding(object sender, EventArgs e) 
			{
				BindingDone = true;
			}

				
		protected override void OnLoad(EventArgs e)

		{
			ControlCloak cc;
			BodyItem bi;
			FileAttachment fa;
			MailHeader mh;
			base.OnLoad(e);
			// Context is null outside a live request, such as in the designer, and then nothing is
			// loaded or sent.
			if(this.IsInPage())
			{
				i_IsRegistered = 
					Ccode.CheckRegInfo(RegEmail,RegKey,"altalio:v1");

				if(!BindingDone)
				{
					DataBind();
				}
				
				// Children are matched by exact runtime type name, so subclasses of these types
				// are skipped; a duplicate BodyItem or MailHeader label throws here.
				foreach(Control ctl in this.Controls)
				{
					switch(ctl.GetType().ToString())
					{
						case "AltaLio.BodyItem":
							bi = (BodyItem)ctl;
							i_BodyItems.Add(bi.Label,bi.Value);
							break;
						case "AltaLio.FileAttachment":
							fa = (FileAttachment)ctl;
							i_Attachments.Add(fa.Path);
							break;
						case "AltaLio.MailHeader":
							mh = (MailHeader)ctl;
							i_Headers.Add(mh.Label,mh.Value);
							break;
						case "AltaLio.ControlCloak":
							cc = (ControlCloak)ctl;
							i_ControlCloaks.Add(cc.ControlToCloak);
							break;
					}
				}

				// With WaitForPostBack on, the first page view only renders the control; sending
				// happens on a postback that passes all validators.
				if(WaitForPostBack)
				{
					if(this.Page.IsPostBack)
					{
						this.Page.Validate();				
						if(this.Page.IsValid)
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

		// SendFailed Event stuff... 
		public event SendFailedEventHandler SendFailed;
		
		protected virtual void OnSendFailed(SendFailedEventArgs e) 
		{
			if ( SendFailed != null ) 
			{
				SendFailed(this, e);
			}
		}		
		/// <summary>
		/// The args object is built only when a handler is attached; derived classes that override
		/// OnSendFailed see no call when nobody subscribed.
		/// </summary>
		private void FireSendFailedEvent(string Email,Exception Ex) 
		{
			if ( SendFailed != null ) 
			{
				SendFailedEventArgs sd = new SendFailedEventArgs(Email,Ex);
				OnSendFailed(sd);
			}
		}

		// SendSuccess Event stuff...
		public event SendSuccessEventHandler SendSuccess;
		protected virtual void OnSendSuccess(SendSuccessEventArgs e) 
		{
			if ( SendSuccess != null ) 
			{
				SendSuccess(this, e);
			}
		}		
		private void FireSendSuccessEvent(string Email) 
		{
			if ( SendSuccess != null ) 
			{
				SendSuccessEventArgs sd = new SendSuccessEventArgs(Email);
				OnSendSuccess(sd);
			}
		}


		// SendMail Event Stuff
		public event SendMailEventHandler SendMail;

		protected virtual void OnSendMail(SendMailEventArgs e) 
		{
			if ( SendMail != null ) 
			{
				SendMail(this, e);
			}
		}
		private void FireSendMailEvent(System.Web.Mail.MailMessage p_Msg) 
		{
			if ( SendMail != null ) 
			{
				SendMailEventArgs sd = new SendMailEventArgs(p_Msg);
				OnSendMail(sd);
			}
		}


		// MessageCreated event stuff

		public event MessageCreatedEventHandler MessageCreated;

		protected virtual void OnMessageCreated(MessageCreatedEventArgs e) 
		{
			if ( MessageCreated != null ) 
			{
				MessageCreated(this, e);
			}
		}
		private void FireMessageCreatedEvent(System.Web.Mail.MailMessage p_Msg,DataRow p_DataRow) 
		{
			if ( MessageCreated != null ) 
			{
				MessageCreatedEventArgs sd = new MessageCreatedEventArgs(p_Msg,p_DataRow);
				OnMessageCreated(sd);
			}
		}

		/// <summary>
		/// Gate used by OnLoad; with AutoSend off, a caller has to call Send or Send(int) itself.
		/// </summary>
		private void DoSend()
		{
			if(AutoSend)
			{
				Send();
			}
		}

		[Category("Data"),
		Description("RecipientSource")]
		[Browsable(false)]
		[DefaultValue("")]
		public virtual string RecipientSource
		{
			get{return i_RecipientSource;}
			set{i_RecipientSource = value;}
		}	

		
		[DefaultValue(""),
		Description("The datamember"),
		Browsable(false), 
		Category("Data")]
		public virtual string DataMember {
			get {
				return i_dataMember;
			}
			set {
                i_dataMember = value;
			}
		}

		[Bindable(true), 
		Category("Data"), 
		DefaultValue(null), 
		Description("The datasource that is used to populate the items in the list."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), 
		PersistenceMode(PersistenceMode.Attribute)]
		public object DataSource {
			get {
				return i_dataSource;
			}
			set {		
				i_dataSource = value;
			}
		}


		public void MakeMessages()
		{
			
			// Trimming first means a Body with leading spaces before "http" or a path is still
			// recognised below.
			cleanProps(); // Get rid of excess white space, etc...

			// A Body beginning with "http" (any case) is fetched with ScrapeMethod and
			// ScrapeParams, and the result has its links fixed against that URL.
			if(Body.ToLower().IndexOf("http") == 0)
			{
				string BodyText = Ccode.ScreenScrape(Body,ScrapeMethod,ScrapeParams);
				BodyTextRaw = Ccode.FixLinks(BodyText,Body);
			}
			else
			{
				BodyTextRaw = Body;
				// A single-line Body is treated as a URL path. If it maps to an existing file on
				// disk, the file content replaces the text, read according to MailFormat;
				// otherwise the literal Body stays.
				if(Body.IndexOf("\n") == -1) 
				{
					string BodyPath = Ccode.URLpathToDiskPath(Body);
					if(File.Exists(BodyPath))
					{
						switch(MailFormat)
						{
							case MailFormatList.Html:
								BodyTextRaw = Ccode.GetFileContent(BodyPath,true);
								break;
							case MailFormatList.Text:
								BodyTextRaw = Ccode.GetFileContent(BodyPath,false);
								break;
						}
					}
				}
			}
			Pending.Clear();

			string strBody;
			string strValue="";
			DataTable dt=null;

			// Only an exact DataSet or DataTable is accepted, compared by full type name. A
			// derived typed DataSet, any other source or a null one leaves dt null, and the method
			// returns with Pending empty and MsgMade still false.
			switch(DataSource == null ? "" : DataSource.GetType().ToString())
			{
				case "System.Data.DataSet":
					DataSet ds=(DataSet)DataSource;
					dt = ds.Tables[DataMember];
					break;
				case "System.Data.DataTable":
					dt = (DataTable) DataSource;
					break;
			}

			if(dt==null)
			{
				return;
			}

			foreach(DataRow Dr in dt.Rows)
			{
				// A fresh message per row, also stored in the shared field, so the indexer
				// afterwards sees the last row's message.
				MailMessage = new System.Web.Mail.MailMessage();

				// Format

				switch(MailFormat)
				{
					case MailFormatList.Html:
						MailMessage.BodyFormat = System.Web.Mail.MailFormat.Html;
						break;
					case MailFormatList.Text:
						MailMessage.BodyFormat = System.Web.Mail.MailFormat.Text;
						break;
				}

				// Priority

				switch(MailPriority)
				{
					case MailPriorityList.High:
						MailMessage.Priority = System.Web.Mail.MailPriority.High;
						break;
					
					case MailPriorityList.Low:
						MailMessage.Priority = System.Web.Mail.MailPriority.Low;
						break;

					case MailPriorityList.Normal:
						MailMessage.Priority = System.Web.Mail.MailPriority.Normal;
						break;
				}

				// The mail message headers

				if(SenderName != "")
				{
					MailMessage.From = SenderName + "<" + From + ">";
				}
				else
				{
					MailMessage.From = From;
				}

				if(ReplyTo != "")
				{
					if(SenderName != "")
					{
						MailMessage.Headers["Reply-To"] = SenderName + "<" + ReplyTo + ">";
					}
					else
					{
						MailMessage.Headers["Reply-To"] = ReplyTo;
					}
				}

				// The read-receipt address is ReplyTo when one is set, otherwise From, wrapped
				// with SenderName in the same way as From.
				if(RequestReadReceipt)
				{
					if(ReplyTo != "")
					{
						if(SenderName != "")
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
						if(SenderName != "")
						{
							MailMessage.Headers["Disposition-Notification-To"] = SenderName + "<" + From + ">";
						}
						else
						{
							MailMessage.Headers["Disposition-Notification-To"] = From;
						}
					}

				}
				// These are CDO configuration fields: Basic sends 1, any other non-None mode sends
				// 2, and the user name and password go with either.
				if(AuthenticationMode != AuthenticationMode.None)
				{
					if(AuthenticationMode == AuthenticationMode.Basic)
					{
						MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate","1");	
					}
					else
					{
						MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate","2");	
					}
					MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername",SmtpUser);	
					MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword",SmtpPassword);	
				}
				if(SmtpPort != "")
				{
					MailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport",SmtpPort);	
				}

				// Throws if RecipientSource does not name a column of the table.
				MailMessage.To = Dr[RecipientSource].ToString();
				MailMessage.Subject = Subject;
				
				strBody = Header + BodyTextRaw + Footer;

				// Request values are substituted first and win over row columns of the same name.
				// In HTML mode they are HTML-encoded and their newlines become <br>. For example,
				// "[Name]" with a request value "A&B" gives "A&amp;B".
				foreach( string Param in this.Context.Request.Params.AllKeys)
				{
					strValue = this.Context.Request.Params[Param];
					if(MailFormat == MailFormatList.Html)
					{
						strValue = HttpUtility.HtmlEncode(strValue).Replace("\n","<br>");
					}

					strBody = strBody.Replace("[" + Param + "]",strValue);
				}

				// merge the data
				foreach(DataColumn Dc in dt.Columns)
				{
					// Row values are not HTML-encoded; in HTML mode only their newlines become
					// <br>. A row with Name "Ann" turns "Hi [Name]" into "Hi Ann".
					if(MailFormat == MailFormatList.Html)
					{
						strBody = strBody.Replace("[" + Dc.ColumnName + "]",
							Dr[Dc.ColumnName].ToString().Replace("\n","<br>"));
					}
					else
					{
						strBody = strBody.Replace("[" + Dc.ColumnName + "]",
							Dr[Dc.ColumnName].ToString());
					}
				}

				// things that might conflict with the data columns..
				strBody = strBody.Replace("[From]",From);
				// Applied after the columns, so a column named Subject or From has already taken
				// these placeholders.
				strBody = strBody.Replace("[Subject]",Subject);
				strBody = strBody.Replace("[SmtpServer]",SmtpServer);				

				// Add any body items
				foreach(string BodyItemLabel in i_BodyItems.Keys)
				{
					// Body items are substituted last, so they fill only placeholders that no
					// request value or column already replaced.
					strValue = i_BodyItems[BodyItemLabel].ToString();
					if(MailFormat == MailFormatList.Html)
					{
						strValue = strValue.Replace("\n","<br>");
					}
					strBody = strBody.Replace("[" + BodyItemLabel + "]",strValue);
				}

				MailMessage.Body = strBody;
				
				// Add Any MailHeaders
				foreach(string Key in i_Headers.Keys)
				{
					// Assigned after the Reply-To and read-receipt headers, so a MailHeader child
					// with the same name overrides them.
					MailMessage.Headers[Key] = i_Headers[Key].ToString();
				}

				// Add attachments.
				
				if(i_Attachments.Count > 0)
				{	
					for(int i=0;i<i_Attachments.Count;i++)
					{
						// Every message gets every attachment path collected before this run;
						// AddAttachment(string) calls made afterwards need a rebuild to take
						// effect.
						Ccode.AddAttachment(MailMessage,i_Attachments[i].ToString()); 
					}
				}

				// Handlers receive the message before it is queued and may still change it.
				FireMessageCreatedEvent(MailMessage,Dr);
				Pending.Add(MailMessage);
			}
	
			MsgMade = true;
		}


		[Description("Allows access to the properties of the currently stored message."),
		Browsable(false)]  
		public string this[string PropName]
		{
			get
			{
				// Names are trimmed and matched case-insensitively. An unknown name returns ""
				// here and is silently ignored by the setter.
				switch(PropName.Trim().ToLower())
				{
					case "bcc":
						return MailMessage.Bcc;
					case "body":
						return MailMessage.Body;
					case "mailformat":
						if(MailMessage.BodyFormat.ToString().ToLower() == "html")
						{
							return "Html";
						}
						else
						{
							return "Text";
						}
					case "cc":
						return MailMessage.Cc;
					case "from":
						return MailMessage.From;
					case "mailpriority":
						// Any priority other than Low or Normal is reported as "High".
						if(MailMessage.Priority.ToString().ToLower() == "low")
						{
							return "Low";
						}
						else if(MailMessage.Priority.ToString().ToLower() == "normal")
						{
							return "Normal";
						}
						else
						{
							return "High";
						}
					case "subject":
						return MailMessage.Subject;
					case "recipient":
						return MailMessage.To;
					case "to":
						return MailMessage.To;
					case "replyto":
						return Convert.ToString(MailMessage.Headers["Reply-To"]);
				}
				
				return "";
			}
			set
			{
				switch(PropName.Trim().ToLower())
				{
					case "bcc":
						MailMessage.Bcc = value;
						break;
					case "body":
						MailMessage.Body = value;
						break;
					case "mailformat":
						if(value.ToLower() == "html")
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
						switch(value.ToLower())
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
					case "replyto":
						MailMessage.Headers["Reply-To"] = value;
						break;
				}							
			}
		}

		public void Send()
		{
			InternalSend();
		}

		private void InternalSend()
		{
			// Registration is checked again at send time because RegEmail or RegKey may have been
			// set after OnLoad.
			i_IsRegistered = 
				Ccode.CheckRegInfo(RegEmail,RegKey,"altalio:v1");
			if(!MsgMade)
			{
				MakeMessages();
			}
			// SmtpMail.SmtpServer is static, so the value set here applies process-wide; a blank
			// value leaves the previous server in place.
			if(SmtpServer.Trim() != "") 
			{
				SmtpMail.SmtpServer = SmtpServer;
			}

			// In background mode only this loop runs on a new thread: the messages are built
			// from the request, and the redirect and cloaking done, within the request. The
			// SendMail, SendSuccess and SendFailed events and FailedItems then come from that
			// thread, after Send has returned.
			System.Threading.ThreadStart SendPending = delegate()
			{
				foreach(System.Web.Mail.MailMessage TheMail in Pending)
				{
					// SendMail fires before the unregistered wrapping below, so handlers see the
					// body without it.
					FireSendMailEvent(TheMail); 

					if(!IsRegistered)
					{
						TheMail.Body =  Ccode.UnregedString(MailFormat) + TheMail.Body + Ccode.UnregedString(MailFormat);
					}
					try
					{
						SmtpMail.Send(TheMail);
						FireSendSuccessEvent(TheMail.To);
					}
					catch(Exception Ex)
					{
						// The inner exception is preferred because System.Web.Mail usually wraps
						// the real SMTP error.
						FireSendFailedEvent(TheMail.To,Ex.InnerException != null ? Ex.InnerException : Ex);
						AddToStatusArray(FailedItems,TheMail.To);
					}
				}
			};
			if(InBackGround)
			{
				new System.Threading.Thread(SendPending).Start();
			}
			else
			{
				SendPending();
			}
 
			// Response.Redirect with its default ending of the response throws
			// ThreadAbortException, so CloakControls is not reached when a redirect is set.
			if(RedirectURL != "" )
			{	
				this.Context.Response.Redirect(RedirectURL);
			}
			CloakControls();
			
		}

		public void CloakControls()
		{
			for(int i=0; i < i_ControlCloaks.Count; i++)
			{
				// Searches the whole page, so the IDs do not need to sit in this control's naming
				// container.
				Control c = getControl(Page,i_ControlCloaks[i].ToString());
				if(c!=null) { c.Visible=false; }
			}
		}

		private Control getControl(Control ParentControl,string TheID)
		{
			Control r;
			// FindControl checks only the naming container of the current level; the recursion
			// descends into each child so that IDs inside nested containers are found, depth
			// first.
			Control c = ParentControl.FindControl(TheID);
			if( c != null) { return c; }
	
			foreach(System.Web.UI.Control C in ParentControl.Controls)
			{
				r = getControl(C,TheID);
				if(r!=null) { return r;}
			}

			return null;
		}
		
		/// <summary>
		/// Sends one queued message by zero-based index and fires no SendMail or SendSuccess event.
		/// An index beyond MessageCount throws ArgumentOutOfRangeException. Unlike Send, this
		/// overload assigns SmtpServer even when it is blank.
		/// </summary>
		public void Send(int Index)
		{
			i_IsRegistered = 
				Ccode.CheckRegInfo(RegEmail,RegKey,"altalio:v1");
			if(!MsgMade)
			{
				MakeMessages();
			}
			SmtpMail.SmtpServer = SmtpServer;
			System.Web.Mail.MailMessage TheMail = (System.Web.Mail.MailMessage)Pending[Index];
			
			if(!IsRegistered)
			{
				TheMail.Body = Ccode.UnregedString(MailFormat) +  TheMail.Body + Ccode.UnregedString(MailFormat);
			}
			try
			{
				SmtpMail.Send(TheMail);
			}
			catch(Exception Ex)
			{
				FireSendFailedEvent(TheMail.To,Ex.InnerException != null ? Ex.InnerException : Ex);
				AddToStatusArray(FailedItems,TheMail.To);
			}

			if(RedirectURL != "")
			{
				this.Context.Response.Redirect(RedirectURL);
			}
			CloakControls();

		}
	
		/// <summary>
		/// Keeps the list distinct: a second failure to the same address adds nothing.
		/// </summary>
		public void AddToStatusArray(ArrayList theArray,string TheValue)
		{
			if( !theArray.Contains(TheValue) )
			{
				theArray.Add(TheValue);
			}
		}

		[Browsable(false)]
		public ArrayList FailedItems
		{
			get 
			{
				return(i_FailedItems);
			}
		}
		[Browsable(false)]		
		public int MessageCount
		{
			get
			{
				return(Pending.Count);
			}
		}
		[Browsable(false)]	
		public int SentCount
		{
			get 
			{
				// Because failures are deduplicated by address, 5 queued messages with two
				// failures to one address give FailedCount 1 and SentCount 4.
				return(Pending.Count - FailedItems.Count);
			}
		}
		[Browsable(false)]		
		public int FailedCount
		{
			get 
			{
				return(FailedItems.Count);
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue(false)]
		[Browsable(false)]
		public bool RequestReadReceipt
		{
			get
			{
				return(i_RequestReadReceipt);
			}
			set
			{
				i_RequestReadReceipt = value;
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue(false)]
		[Browsable(false)]
		public bool WaitForPostBack
		{

			get
			{
				return(i_WaitForPostBack);
			}
			set
			{
				i_WaitForPostBack = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(false)]
		[Browsable(false)]
			public string Header
		{

			get
			{
				return(i_Header);
			}
			set
			{
				i_Header = value;
			}
		}
		
		[Category("Message"),
		Bindable(true),
		DefaultValue(false)]	
		[Browsable(false)]	
		public string Footer
		{
			get
			{
				return(i_Footer);
			}
			set
			{
				i_Footer = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(""),
		Editor(typeof(System.Web.UI.Design.UrlEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(false)]
        public string RedirectURL
        {
            get
            {
                return(i_RedirectURL);
            }
            set
            {
                i_RedirectURL = value;
            }
        }

		[Category("Message"),
		Bindable(true),
		DefaultValue(""),
		Editor(typeof(System.Web.UI.Design.UrlEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(false)]
		public string Body
		{
			get
			{
				return(i_Body);
			}
			set
			{
				i_Body = value;
			}
		}		
		[Category("Message"),
		Bindable(true),
		DefaultValue(true)]
		[Browsable(false)]
		public bool AutoSend
		{
			get
			{
				return(i_AutoSend);
			}
			set
			{
				i_AutoSend = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(AuthenticationMode.None)]
		[Browsable(false)]
		public AuthenticationMode AuthenticationMode
		{
			get
			{
				return(i_AuthenticationMode);
			}
			set
			{
				i_AuthenticationMode = value;
			}
		}


		[Category("Message"),
		Bindable(true),
		DefaultValue(false)]
		[Browsable(false)]
		public bool InBackGround
		{
			get
			{
				return(i_InBackGround);
			}
			set
			{
				i_InBackGround = value;
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string SenderName
		{
			get
			{
				return(i_SenderName);
			}
			set
			{
				i_SenderName = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string From
		{
			get
			{
				return(i_From);
			}
			set
			{
				i_From = value;
			}
		}		
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string ReplyTo
		{
			get
			{
				return(i_ReplyTo);
			}
			set
			{
				i_ReplyTo = value;
			}
		}				
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string Subject
		{
			get
			{
				return(i_Subject);
			}
			set
			{
				i_Subject = value;
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string SmtpServer
		{
			get
			{
				return(i_SmtpServer);
			}
			set
			{
				i_SmtpServer = value;
			}
		}
		
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string SmtpUser
		{
			get
			{
				return(i_SmtpUser);
			}
			set
			{
				i_SmtpUser = value;
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string SmtpPort
		{
			get
			{
				return(i_SmtpPort);
			}
			set
			{
				i_SmtpPort = value;
			}
		}
		
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string SmtpPassword
		{
			get
			{
				return(i_SmtpPassword);
			}
			set
			{
				i_SmtpPassword = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(MailFormatList.Html)]
		[Browsable(false)]
		public MailFormatList MailFormat
		{
			get
			{
				return(i_MailFormat);
			}
			set
			{
				i_MailFormat = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(MailPriorityList.Normal)]
		[Browsable(false)]
		public MailPriorityList MailPriority
		{
			get
			{
				return(i_MailPriority);
			}
			set
			{
				i_MailPriority = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string RegEmail
		{
			get
			{
				return(i_RegEmail);
			}
			set
			{
				i_RegEmail = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string RegKey
		{
			get
			{
				return(i_RegKey);
			}
			set
			{
				i_RegKey = value;
			}
		}

		[Category("Message"),
		Bindable(true),
		DefaultValue(ScrapeMethodList.Get)]
		[Browsable(false)]
		public ScrapeMethodList ScrapeMethod
		{
			get
			{
				return(i_ScrapeMethod);
			}
			set
			{
				i_ScrapeMethod = value;
			}
		}
		[Category("Message"),
		Bindable(true),
		DefaultValue("")]
		[Browsable(false)]
		public string ScrapeParams
		{
			get
			{
				return(i_ScrapeParams);
			}
			set
			{
				i_ScrapeParams = value;
			}
		}
		
		[Browsable(false)]
		public bool IsRegistered
		{
			get{ return(i_IsRegistered);}
		}
		private bool IsInPage()
		{
			// A null Context means no live request, as in the designer.
			return(this.Context != null);
		}

		private void cleanProps()
		{
			// clean up all properties

			Body = Body.Trim();
			// Values are written back through the setters, so the trimmed values stay visible to
			// callers after a build.
			From = From.Trim();
			ReplyTo = ReplyTo.Trim();
			Subject = Subject.Trim();
			SmtpServer = SmtpServer.Trim();
			SenderName = SenderName.Trim();
			RegEmail = RegEmail.Trim();
			RegKey = RegKey.Trim();			
			ScrapeParams = ScrapeParams.Trim();
			RedirectURL = RedirectURL.Trim();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
			// In a live page nothing is written, neither for this control nor for its children, so
			// the declared child controls never render; in the designer the ID shows as a
			// placeholder.
			if(!this.IsInPage())
			{
				output.Write(ID);
			}
		}

		/// <summary>
		/// Affects only messages built by a later MakeMessages run.
		/// </summary>
		public void AddAttachment(string FilePath)
		{
				i_Attachments.Add(FilePath);
		}
		/// <summary>
		/// Attaches to one already queued message by index, so MakeMessages or a Send must have run
		/// first.
		/// </summary>
		public void AddAttachment(string FilePath,int Message)
		{
			Ccode.AddAttachment((System.Web.Mail.MailMessage)Pending[Message],FilePath);
		}

		public void AddControlCloak(string ControlID)
		{
			i_ControlCloaks.Add(ControlID);
		}
		public void AddBodyItem(string Label,string Value)
		{
			i_BodyItems.Add(Label,Value);
		}

		/// <summary>
		/// Adds every column of the row as a body item; a column name that already exists as a
		/// label throws.
		/// </summary>
		public void AddBodyItems(DataRow Dr)
		{
			foreach(DataColumn dc in Dr.Table.Columns)
			{
				i_BodyItems.Add(dc.ColumnName,Dr[dc.ColumnName].ToString());
			}
		}

		public void AddHeader(string Label,string Value)
		{
			i_Headers.Add(Label,Value);
		}

	}
}
