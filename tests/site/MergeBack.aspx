<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">
void Page_Load(object sender, EventArgs e)
{
	System.Data.DataTable T = new System.Data.DataTable();
	T.Columns.Add("Email"); T.Rows.Add("back@example.com"); M.DataSource = T;
}
</script>
<al:MailMerge id="M" runat="server" InBackGround="true" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" RecipientSource="Email"
	Subject="MM1 background" RedirectURL="Target.aspx" Body="x
y" />
