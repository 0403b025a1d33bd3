<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">void Page_Load(object sender, EventArgs e) { A.AddAttachment("Root.txt"); }</script>
<al:Mail id="A" runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M4" Body="two
files">
	<al:FileAttachment runat="server" Path="sub/Part.txt" /><al:FileAttachment runat="server" Path="Missing.txt" />
</al:Mail>
