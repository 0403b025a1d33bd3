<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">
void Page_PreRender(object sender, EventArgs e)
{
	System.Data.DataTable T = new System.Data.DataTable();
	T.Columns.Add("Email"); T.Rows.Add("one@example.com"); T.Rows.Add("two@example.com");
	M.DataSource = T; M.MakeMessages(); M.AddAttachment("Root.txt", 1);
	Response.Write("Last=" + M["to"] + ";Reply=" + M["replyto"] + ";");
	M["subject"] = "MM2 last"; M["replyto"] = "back@example.com"; M.Send(1);
}
</script>
<al:MailMerge id="M" runat="server" AutoSend="false" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" RecipientSource="Email" Subject="MM2" Body="sub/Part.txt" />
