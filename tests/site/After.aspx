<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">void Page_Load(object sender, EventArgs e) { A.AddControlCloak("Second"); }</script>
<asp:Label id="First" runat="server" Text="first label" /><asp:Label id="Second" runat="server" Text="second label" />
<asp:Label id="Third" runat="server" Text="third label" />
<al:Mail id="A" runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M5"
	DisplayBody="true" DisplayPrefix="Root.txt" DisplaySuffix="sub" Body="<html><body class=x><p>shown</p></body>
</html>"><al:ControlCloak runat="server" ControlToCloak="First" /></al:Mail>
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M5 text"
	MailFormat="Text" DisplayBody="true" Body="[q]
as text" />
