<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M2 relative" Body="Part.txt" />
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M2 root" Body="/Root.txt" />
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M2 up" Body="../Root.txt" />
<al:Mail runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M2 folder" Body="/sub" />
