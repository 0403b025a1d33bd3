<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<al:Mail id="R" runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="R1"
	RegEmail="dev@example.com" RegKey="not-a-key" Body="x
y" />
Registered=<%= R.IsRegistered %>
