<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<html>
<head><title>Feedback</title></head>
<body>
<form id="Feedback" runat="server">
	<asp:Panel id="FeedbackForm" runat="server">
		<p>Name <asp:TextBox id="Name" runat="server" /></p>
		<p>E-mail <asp:TextBox id="Email" runat="server" /></p>
		<p>Message <asp:TextBox id="Message" runat="server" TextMode="MultiLine" />
		<asp:RequiredFieldValidator runat="server" ControlToValidate="Message" ErrorMessage="Please write a message." /></p>
		<asp:Button id="SendButton" runat="server" Text="Send" />
	</asp:Panel>
	<al:Mail id="FeedbackMail" runat="server" SmtpServer="127.0.0.1" SmtpPort="2525"
		From="feedback@example.com" Recipient="webmaster@example.com"
		Subject='<%# "Feedback from " + Request.Form["Name"] %>'
		DisplayBody="true" DisplayPrefix="<p>Thank you. This is what was sent:</p>"
		Body="<p>From: [Name] ([Email])</p>
<p>[Message]</p>
<p>Sent from [Site]</p>">
		<al:BodyItem runat="server" Label="Site" Value="the AltaLio example" />
		<al:MailHeader runat="server" Label="X-Feedback-Form" Value="example" />
		<al:ControlCloak runat="server" ControlToCloak="FeedbackForm" />
	</al:Mail>
</form>
</body>
</html>
