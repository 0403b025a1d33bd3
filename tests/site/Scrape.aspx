<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M3 get"
	Body="http://127.0.0.1:8181/sub/Echo.aspx" ScrapeParams="a=1&b=2" />
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M3 post"
	Body="http://127.0.0.1:8181/sub/Echo.aspx" ScrapeMethod="Post" ScrapeParams="a=3&b=4" />
