using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AltaLio.Tests
{
	/// <summary>
	/// Serves tests/site with example/serve on the tests' own ports, once for all the tests that
	/// use it, requests its pages as a browser does and reads the mails back from its Maildir.
	/// </summary>
	public class Site : IDisposable
	{
		public const string Url = "http://127.0.0.1:8181/";
		public string Location;
		readonly string Maildir = Path.Combine(Path.GetTempPath(), "altalio-tests-" + Guid.NewGuid().ToString("N"));
		readonly Process Serve;

		public Site()
		{
			ProcessStartInfo Start = new ProcessStartInfo("bash", "example/serve tests/site");
			Start.UseShellExecute = false;
			Start.WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
			Start.EnvironmentVariables["HTTP_PORT"] = "8181";
			Start.EnvironmentVariables["FASTCGI_PORT"] = "9191";
			Start.EnvironmentVariables["SMTP_PORT"] = "2626";
			Start.EnvironmentVariables["MAILDIR"] = Maildir;
			Serve = Process.Start(Start);
			for (int i = 0; i < 240; i++)
			{
				try
				{
					Open("sub/Echo.aspx");
					return;
				}
				catch (Exception)
				{
					Thread.Sleep(500);
				}
			}
			Dispose();
			throw new Exception("example/serve did not answer on " + Url);
		}

		public void Dispose()
		{
			Process.Start("kill", "-TERM " + Serve.Id).WaitForExit();
			Serve.WaitForExit(20000);
			Directory.Delete(Maildir, true);
		}

		/// <summary>
		/// Requests a page. With Form, the page is first fetched and then posted back with the
		/// form's hidden fields added, as a browser does. Redirects are not followed.
		/// </summary>
		public string Open(string Page, string Form = null)
		{
			if (Form != null)
			{
				foreach (Match M in Regex.Matches(Open(Page), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
				{
					Form += "&" + M.Groups[1].Value + "=" + Uri.EscapeDataString(M.Groups[2].Value);
				}
			}
			HttpWebRequest WR = (HttpWebRequest)WebRequest.Create(Url + Page);
			WR.AllowAutoRedirect = false;
			if (Form != null)
			{
				byte[] Data = Encoding.UTF8.GetBytes(Form);
				WR.Method = "POST";
				WR.ContentType = "application/x-www-form-urlencoded";
				using (Stream Body = WR.GetRequestStream()) Body.Write(Data, 0, Data.Length);
			}
			try
			{
				using (WebResponse Response = WR.GetResponse())
				{
					Location = Response.Headers["Location"];
					return new StreamReader(Response.GetResponseStream()).ReadToEnd();
				}
			}
			catch (WebException E) when (E.Response != null)
			{
				throw new Exception(new StreamReader(E.Response.GetResponseStream()).ReadToEnd(), E);
			}
		}

		/// <summary>
		/// The mails with this subject, waiting up to ten seconds for at least Least of them.
		/// </summary>
		public string[] Mails(string Subject, int Least = 0)
		{
			for (int i = 0; ; i++)
			{
				string[] Found = Directory.GetFiles(Path.Combine(Maildir, "new")).Select(File.ReadAllText)
					.Where(M => M.Contains("\nSubject: " + Subject + "\n")).ToArray();
				if (Found.Length >= Least || i == 40) return Found;
				Thread.Sleep(250);
			}
		}
	}
}
