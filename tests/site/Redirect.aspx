<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">void Page_Load(object sender, EventArgs e) { R.IncludeFormVars = Request.QueryString["vars"] != null;
	if (Request.QueryString["bg"] != null) { R.InBackGround = true; R.Subject = "M6 redirect"; } }</script>
<form runat="server"><asp:TextBox id="First" runat="server" /><asp:TextBox id="Second" runat="server" />
<al:Mail id="R" runat="server" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M5 redirect" RedirectURL="Target.aspx" Body="x
y" /></form>
