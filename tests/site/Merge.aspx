<%@ Page Language="C#" %>
<%@ Register TagPrefix="al" Namespace="AltaLio" Assembly="AltaLio" %>
<script runat="server">
int Made; string Good = "", Bad = "";
void Page_Load(object sender, EventArgs e)
{
	System.Data.DataTable T = new System.Data.DataTable();
	T.Columns.Add("Name"); T.Columns.Add("Email"); T.Columns.Add("Note");
	T.Rows.Add("Ann", "ann@example.com", "one\ntwo"); T.Rows.Add("Bad", "", "x"); T.Rows.Add("Bob", "bob@example.com", "three");
	M.DataSource = T;
	System.Data.DataSet D = new System.Data.DataSet();
	D.Tables.Add("Other"); D.Tables.Add("People").Columns.Add("Email"); D.Tables["People"].Rows.Add("cy@example.com");
	N.DataSource = D;
}
void Created(object sender, AltaLio.MessageCreatedEventArgs e) { Made++; }
void Sent(object sender, AltaLio.SendSuccessEventArgs e) { Good += e.Email + ";"; }
void Lost(object sender, AltaLio.SendFailedEventArgs e) { Bad += "[" + e.Email + "]"; }
</script>
<al:MailMerge id="M" runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" RecipientSource="Email" Subject="MM1"
	OnMessageCreated="Created" OnSendSuccess="Sent" OnSendFailed="Lost" Header="<h1>[Subject]</h1>" Footer="<p>[From]</p>"
	Body="Dear [Name] of [town],
[Note] [Item]">
	<al:BodyItem runat="server" Label="Item" Value="merged" /><al:MailHeader runat="server" Label="X-Merge" Value="yes" />
	<al:FileAttachment runat="server" Path="Root.txt" />
</al:MailMerge>
<al:MailMerge id="N" runat="server" WaitForPostBack="false" SmtpServer="127.0.0.1" SmtpPort="2626" From="site@example.com" DataMember="People" RecipientSource="Email" Subject="MM1 set" Body="sub" />
Counts=<%= Made %>|<%= Good %>|<%= Bad %>|<%= M.MessageCount %>,<%= M.SentCount %>,<%= M.FailedCount %>,<%= M.FailedItems.Count %>
