<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">
void Page_PreRender(object sender, EventArgs e)
{
	System.Data.DataTable T = new System.Data.DataTable();
	T.Columns.Add("Colour"); T.Columns.Add("Size"); T.Rows.Add("red", "big");
	C.AddBodyItem("Item", "one"); C.AddBodyItems(T.Rows[0]); C.AddHeader("X-Code", "yes");
	C.MakeMessages(); C["subject"] = C["subject"] + " changed"; C["replyto"] = "back@example.com"; C.Send();
}
void Auth(object sender, AltaLio.SendMailEventArgs e)
{
	foreach (System.Collections.DictionaryEntry F in e.Message.Fields) Response.Write(F.Key + "=" + F.Value + ";");
}
</script>
<al:Mail id="C" runat="server" AutoSend="false" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M6"
	AuthenticationMode="Basic" SmtpUser="user" SmtpPassword="secret" OnSendMail="Auth" Body="[Item] [Colour] [Size]
end" />
<al:Mail runat="server" Offline="true" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="1" From="site@example.com"
	Recipient="to@example.com" Subject="M6 offline" Body="x
y" />
<al:Mail runat="server" InBackGround="true" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" Recipient="to@example.com" Subject="M6 background" Body="x
y" />
<al:Mail runat="server" InBackGround="true" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="1" From="site@example.com" Recipient="to@example.com" Subject="M6 lost" Body="x
y" />
Done
