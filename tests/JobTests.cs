/*
 * Runs each job of the mail controls end to end. Each JobTests test opens pages of the shared Site
 * fixture, which serves them over HTTP and collects sent mail in a Maildir, then reads mails back
 * by exact subject and checks their headers and bodies. Every test uses its own subjects, so mails
 * left by other tests on the same server never match. DesignerTests needs no server and renders
 * each control directly to compare its placeholder text.
 */
using System;
using System.IO;
using System.Web.UI;
using Xunit;

namespace AltaLio.Tests
{
	/// <summary>
	/// One test for each job of the controls, through the pages of tests/site as the host runs them.
	/// </summary>
	public class JobTests : IClassFixture<Site>
	{
		/// <summary>
		/// The one Site shared by every test in the class, so its server starts once and its
		/// Maildir holds all their mails.
		/// </summary>
		readonly Site Site;
		public JobTests(Site TheSite)
		{
			Site = TheSite;
		}

		/// <summary>
		/// Expected in mails sent by a copy that is not registered, as R1 confirms with
		/// Registered=False.
		/// </summary>
		const string Notice = "This message was sent using an evaluation copy";

		[Fact]
		public void M1FormToMail()
		{
			// Neither the plain visit nor a post with First left empty may send; only the post
			// with both fields does.
			Site.Open("FormMail.aspx");
			Site.Open("FormMail.aspx", "First=&Note=x");
			Assert.Empty(Site.Mails("M1"));
			// The note's markup is expected HTML encoded and its CRLF turned into a line break, as
			// the body check below shows.
			Site.Open("FormMail.aspx", "First=Ann&Note=" + Uri.EscapeDataString("a<b\r\nc"));
			string Mail = Assert.Single(Site.Mails("M1"));
			Assert.Contains("From: \"Web Site\" <site@example.com>", Mail);
			Assert.Contains("Cc: <cc@example.com>", Mail);
			Assert.Contains("X-RcptTo: to@example.com, cc@example.com, bcc@example.com", Mail);
			Assert.Contains("Reply-To: Web Site<reply@example.com>", Mail);
			Assert.Contains("Disposition-Notification-To: Web Site<reply@example.com>", Mail);
			Assert.Contains("Importance: high", Mail);
			Assert.Contains("Content-Type: text/html", Mail);
			Assert.Contains("X-Test: header", Mail);
			Assert.Contains("X-Seen: M1", Mail);
			Assert.Contains("<h1>M1</h1><p>Ann wrote a&lt;b<br>c on the site</p>", Mail);
			Assert.Contains("<p>to to@example.com from site@example.com</p><p>cc@example.com</p>", Mail);
			Assert.Contains(Notice, Mail);
		}

		[Fact]
		public void M2BodyFromFile()
		{
			// The page sends four mails, one for each way of naming the body file; the folder case
			// expects the page's folder, /sub, in the body.
			Site.Open("sub/Files.aspx");
			Assert.Contains("part file for M2 relative", Assert.Single(Site.Mails("M2 relative")));
			Assert.Contains("root file", Assert.Single(Site.Mails("M2 root")));
			Assert.Contains("root file", Assert.Single(Site.Mails("M2 up")));
			Assert.Contains("</p>/sub<p>", Assert.Single(Site.Mails("M2 folder")));
		}

		[Fact]
		public void M3BodyFromWebPage()
		{
			Site.Open("Scrape.aspx");
			string Got = Assert.Single(Site.Mails("M3 get"));
			// The relative image link in the scraped page must come back absolute under /sub/, and
			// each mail echoes the parameters of its GET or POST.
			Assert.Contains("<p>GET a=1 b=2</p><img src=\"http://127.0.0.1:8181/sub/pic.png\">", Got);
			Assert.Contains("<p>POST a=3 b=4</p>", Assert.Single(Site.Mails("M3 post")));
		}

		[Fact]
		public void M4Attachments()
		{
			Site.Open("Attach.aspx");
			string Mail = Assert.Single(Site.Mails("M4"));
			Assert.Contains("filename=\"Part.txt\"", Mail);
			Assert.Contains("filename=\"Root.txt\"", Mail);
			// Splitting on the marker gives one more piece than there are attachments, so this
			// asserts exactly two.
			Assert.Equal(2, Mail.Split(new[] { "Content-Disposition: attachment" }, StringSplitOptions.None).Length - 1);
		}

		[Fact]
		public void M5AfterSending()
		{
			// The query carries markup that must come back encoded and never raw.
			string Page = Site.Open("After.aspx?q=" + Uri.EscapeDataString("<b>x</b>"));
			Assert.Contains("root file\n<p>shown</p>sub", Page);
			Assert.Contains("&lt;b&gt;x&lt;/b&gt;", Page);
			Assert.DoesNotContain("<b>x</b>", Page);
			// Of the three labels, only the third is expected on the page after sending.
			Assert.DoesNotContain("first label", Page);
			Assert.DoesNotContain("second label", Page);
			Assert.Contains("third label", Page);
			// Without vars the redirect goes to Target.aspx alone; with vars=1 the posted fields
			// are appended, the space encoded as a plus.
			Site.Open("Redirect.aspx", "First=a&Second=b");
			Assert.EndsWith("Target.aspx", Site.Location);
			Site.Open("Redirect.aspx?vars=1", "First=a&Second=b c");
			Assert.Equal(Site.Url + "Target.aspx?First=a&Second=b+c", Site.Location);
			// Both posts send a mail as well as redirecting.
			Assert.Equal(2, Site.Mails("M5 redirect").Length);
		}

		[Fact]
		public void M6FromCode()
		{
			// The page prints its SMTP settings; no mail keeps the plain M6 subject, and the one
			// sent as M6 changed carries the changed body, header and reply address.
			string Page = Site.Open("Code.aspx");
			Assert.Contains("smtpauthenticate=1;", Page);
			Assert.Contains("sendusername=user;", Page);
			Assert.Contains("sendpassword=secret;", Page);
			Assert.Contains("Done", Page);
			Assert.Empty(Site.Mails("M6"));
			string Mail = Assert.Single(Site.Mails("M6 changed"));
			Assert.Contains("one red big", Mail);
			Assert.Contains("X-Code: yes", Mail);
			Assert.Contains("Reply-To: back@example.com", Mail);
			Assert.DoesNotContain("Disposition-Notification-To", Mail);
			// The offline send leaves no mail, while the background one is waited for with a Least
			// of 1 because it may arrive after the page returns.
			Assert.Empty(Site.Mails("M6 offline"));
			Assert.Single(Site.Mails("M6 background", 1));
			// The host outlived the failed background send; the redirect stays with the request.
			Site.Open("Redirect.aspx?bg=1", "First=a&Second=b");
			Assert.EndsWith("Target.aspx", Site.Location);
			Assert.Single(Site.Mails("M6 redirect", 1));
		}

		[Fact]
		public void MM1Merge()
		{
			// The Counts line is compared whole, and no MailHeader placeholder may leak into the
			// page.
			string Page = Site.Open("Merge.aspx?town=Leeds");
			Assert.Contains("Counts=3|ann@example.com;bob@example.com;|[]|3,2,1,1", Page);
			Assert.DoesNotContain("MailHeader : ", Page);
			string[] Mails = Site.Mails("MM1");
			Assert.Equal(2, Mails.Length);
			// Mails are picked by their To header because the order of files in the Maildir is not
			// fixed.
			string Ann = Array.Find(Mails, M => M.Contains("To: <ann@example.com>"));
			Assert.Contains("<h1>MM1</h1>Dear Ann of Leeds,\none<br>two merged<p>site@example.com</p>", Ann);
			Assert.Contains("X-Merge: yes", Ann);
			Assert.Contains("filename=\"Root.txt\"", Ann);
			Assert.Contains(Notice, Ann);
			Assert.Contains("Dear Bob of Leeds", Array.Find(Mails, M => M.Contains("To: <bob@example.com>")));
			string FromSet = Assert.Single(Site.Mails("MM1 set"));
			Assert.Contains("To: <cy@example.com>", FromSet);
			Assert.Contains("</p>sub<p>", FromSet);
			// MergeBack redirects, and its background mail is awaited with a Least of 1.
			Site.Open("MergeBack.aspx");
			Assert.EndsWith("Target.aspx", Site.Location);
			Assert.Single(Site.Mails("MM1 background", 1));
		}

		[Fact]
		public void MM2MergeFromCode()
		{
			// The page reports an empty Reply value, yet the mail must carry a Reply-To header.
			Assert.Contains("Last=two@example.com;Reply=;", Site.Open("MergeCode.aspx"));
			Assert.Empty(Site.Mails("MM2"));
			string Mail = Assert.Single(Site.Mails("MM2 last"));
			Assert.Contains("To: <two@example.com>", Mail);
			Assert.Contains("part file for MM2", Mail);
			Assert.Contains("filename=\"Root.txt\"", Mail);
			Assert.Contains("Reply-To: back@example.com", Mail);
		}

		[Fact]
		public void R1WrongKeyStaysUnregistered()
		{
			// With the wrong key, the control reports itself unregistered but still sends, adding
			// the notice.
			Assert.Contains("Registered=False", Site.Open("Reg.aspx"));
			Assert.Contains(Notice, Assert.Single(Site.Mails("R1")));
		}
	}

	/// <summary>
	/// Renders controls with no page or request and compares the placeholder each writes: the ID
	/// for Mail, MailMerge and FileAttachment, otherwise the type name with Label or
	/// ControlToCloak.
	/// </summary>
	public class DesignerTests
	{
		[Fact]
		public void D1EachControlRendersItsPlaceholder()
		{
			Assert.Equal("Mailer", Render(new Mail { ID = "Mailer" }));
			Assert.Equal("Merger", Render(new MailMerge { ID = "Merger" }));
			Assert.Equal("BodyItem : Name", Render(new BodyItem { Label = "Name" }));
			Assert.Equal("MailHeader : X-Test", Render(new MailHeader { Label = "X-Test" }));
			Assert.Equal("ControlCloak : Form", Render(new ControlCloak { ControlToCloak = "Form" }));
			Assert.Equal("Picture", Render(new FileAttachment { ID = "Picture" }));
		}

		/// <summary>
		/// Collects a control's output as a string by rendering through an HtmlTextWriter into a
		/// StringWriter.
		/// </summary>
		static string Render(Control TheControl)
		{
			StringWriter Writer = new StringWriter();
			TheControl.RenderControl(new HtmlTextWriter(Writer));
			return Writer.ToString();
		}
	}
}
