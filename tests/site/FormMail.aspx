<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">
void Sending(object sender, AltaLio.SendMailEventArgs e) { e.Message.Headers["X-Seen"] = e.Message.Subject; }
</script>
<form runat="server">
<asp:TextBox id="First" runat="server" /><asp:TextBox id="Note" runat="server" />
<asp:RequiredFieldValidator runat="server" ControlToValidate="First" />
<al:Mail runat="server" SmtpServer="127.0.0.1" SmtpPort="2626" OnSendMail="Sending" SenderName="Web Site"
	From="site@example.com" Recipient="to@example.com" Cc="cc@example.com" Bcc="bcc@example.com"
	ReplyTo="reply@example.com" RequestReadReceipt="true" MailPriority="High" Subject="M1"
	Header="<h1>[Subject]</h1>" Footer="<p>[Cc]</p>" Body="<p>[First] wrote [Note] on [Site]</p>
<p>to [Recipient] from [From]</p>">
	<al:BodyItem runat="server" Label="Site" Value="the site" />
	<al:MailHeader runat="server" Label="X-Test" Value="header" />
</al:Mail>
</form>
