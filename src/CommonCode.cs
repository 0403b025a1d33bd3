using System;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Net;
using System.Web.Mail;


namespace AltaLio
{
	/// <summary>
	/// Holds common methods and functions that most controls need
	/// </summary>
	public partial class CommonCode
	{

		/// <summary>
		/// Taken when the instance is built, so create CommonCode during a request; without one,
		/// the disk-path lookups that use Context throw.
		/// </summary>
		HttpContext Context = HttpContext.Current;
		public System.Collections.Hashtable ScrapeVals = new System.Collections.Hashtable();
		private string i_TheLink;
		private string i_OriginalURL;

		/// <summary>
		/// Html gives a paragraph fragment; every other format gets plain text padded with blank
		/// lines.
		/// </summary>
		public string UnregedString(MailFormatList MailFormat)
		{
			switch(MailFormat)
			{
				case MailFormatList.Html:
					return "<p><font face=\"Arial, Helvetica, sans-serif\">This message was sent using an evaluation copy of <a href=\"http://www.mailcontrols.example\">NorvaTor Mail Controls For .NET<a></font></p>";

				default:
					return "\n\nThis message was sent using an evaluation copy of NorvaTor Mail Controls For .NET http://www.mailcontrols.example\n\n";
			}

		}
		/// <summary>
		/// A blank name is skipped, and a file still not found after mapping is left out without
		/// raising. A null name throws at Trim.
		/// </summary>
		public void AddAttachment(MailMessage TheMsg, string TheFile)
		{
			if(TheFile.Trim() != "")
			{
				TheFile = URLpathToDiskPath(TheFile.Trim());
				if(File.Exists(TheFile))
				{
					TheMsg.Attachments.Add(new MailAttachment(TheFile));
				}
			}
		}
		public void RemapLink()
		{
			ArrayList URL = new ArrayList();
			URL.AddRange(i_OriginalURL.Split('/'));
			// The last part is dropped as a page name, unless it is the host of a URL with no path
			if((i_OriginalURL.IndexOf("//") == -1 || URL.Count > 3) && URL[URL.Count -1].ToString().IndexOf(".") > -1)
			{
				URL.RemoveAt(URL.Count -1);
			}
			// An empty link leaves i_OriginalURL as given, page name included.
			if(i_TheLink.Trim() != "" )
			{
				switch (i_TheLink.Substring(0,1) )
				{ 
					case "/":
						while(i_TheLink.StartsWith("/"))
						{
							i_TheLink = i_TheLink.Substring(1);
						}
						if(i_OriginalURL.IndexOf("//") > -1)
						{	
							while(URL.Count > 3)
							{
								URL.RemoveAt(URL.Count-1);
							}
						}
						else
						{
							// Without "//", the first part is taken as the root.
							while(URL.Count > 1)
							{
								URL.RemoveAt(URL.Count-1);
							}
						}
						i_OriginalURL = "";
						for (int x = 0; x < URL.Count; x++)
						{
							i_OriginalURL += URL[x] + "/";
						}
						i_OriginalURL = i_OriginalURL.TrimEnd('/');
						return;
				
					case ".":
						while(i_TheLink.StartsWith("../"))
						{
							i_TheLink = i_TheLink.Substring (3);
							// Each "../" drops one part. More "../" than parts throws, and
							// FixLinks then keeps that value as written.
							URL.RemoveAt(URL.Count -1);
						}
						i_OriginalURL = "";
						for (int x = 0; x < URL.Count; x++)
						{
							i_OriginalURL += URL[x] + "/";
						}

						i_OriginalURL = i_OriginalURL.TrimEnd('/');
						return;

		
					default:
						i_OriginalURL = "";
						for (int x = 0; x < URL.Count; x++)
						{
							i_OriginalURL += URL[x] + "/";
						}

						i_OriginalURL = i_OriginalURL.TrimEnd('/');
						return;
				}
			
			}
		}

		/// <summary>
		/// Makes relative src, href and action values absolute against OriginalURL. The split is
		/// case-sensitive and needs "=" right after the name, so "SRC=" or "src =" are left alone.
		/// Piece 0 precedes the first match and is skipped.
		/// </summary>
		public string FixLinks(string HTMLsource, string OriginalURL)
		{
			Regex TheSplit = new Regex("src=");
			string[] pieces;
			string Quote;
			pieces = TheSplit.Split(HTMLsource);
			for(int i = 1; i < pieces.Length; i++)
			{
				// Reset for each piece because RemapLink rewrites i_OriginalURL in place.
				i_OriginalURL = OriginalURL;
				// The first character after "=" is used as the closing delimiter, so values must
				// be quoted. With no closing match Substring throws and the catch keeps the piece
				// unchanged.
				Quote = pieces [i].Substring (0,1);
				try
				{
					string TheBit = pieces[i].Substring(1,  pieces[i].IndexOf(Quote, 1) - 1);
					if(TheBit.ToLower().IndexOf ("http://") != 0 && TheBit.ToLower().IndexOf ("https://") != 0)
					{
						i_TheLink = TheBit;
						RemapLink ();
						pieces[i] = Quote + i_OriginalURL + "/" + i_TheLink + pieces[i].Substring (pieces[i].IndexOf(Quote, 1));
					}
				}
				catch 
				{
				}
			}
			// Joining with the same separator restores the text the split removed.
			HTMLsource = String.Join("src=", pieces);
			
			TheSplit = new Regex("href=");
			pieces = TheSplit.Split(HTMLsource);
			for(int i = 1; i < pieces.Length; i++)
			{
				i_OriginalURL = OriginalURL;
				Quote = pieces [i].Substring (0,1);
				try
				{
					string TheBit = pieces[i].Substring(1,  pieces[i].IndexOf(Quote, 1) - 1);
					// Values beginning with any of these prefixes, or with "#", stay as written.
					if(TheBit.ToLower().IndexOf ("http://") != 0 && TheBit.ToLower().IndexOf ("https") != 0 && TheBit.ToLower().IndexOf ("news") != 0 && TheBit.IndexOf ("#") != 0 && TheBit.ToLower().IndexOf ("mailto:") != 0 && TheBit.ToLower().IndexOf ("ftp://") != 0 && TheBit.ToLower().IndexOf("gopher") != 0)
					{
						i_TheLink = TheBit;
						RemapLink ();
						pieces[i] = Quote + i_OriginalURL + "/" + i_TheLink + pieces[i].Substring (pieces[i].IndexOf(Quote, 1));
					}
				}
				catch 
				{
				}
			}
			HTMLsource = String.Join("href=", pieces);

			TheSplit = new Regex("action=");
			pieces = TheSplit.Split(HTMLsource);
			for(int i = 1; i < pieces.Length; i++)
			{
				i_OriginalURL = OriginalURL;
				Quote = pieces [i].Substring (0,1);
				try
				{
					string TheBit = pieces[i].Substring(1,  pieces[i].IndexOf(Quote, 1) - 1);
					if(TheBit.ToLower().IndexOf ("http://") != 0 && TheBit.ToLower().IndexOf ("https://") != 0)
					{
						i_TheLink = TheBit;
						RemapLink ();
						pieces[i] = Quote + i_OriginalURL + "/" + i_TheLink + pieces[i].Substring (pieces[i].IndexOf(Quote, 1));
					}
				}
				catch 
				{
				}
			}
			HTMLsource = String.Join("action=", pieces);
			return HTMLsource;
		}

		/// <summary>
		/// Every "/" becomes "\" and runs of backslashes collapse to one: "a//b/c" gives "a\b\c".
		/// </summary>
		public string FixPathStr(string TheStr)
		{
			while (TheStr.IndexOf("/") > -1)
			{
				TheStr = TheStr.Replace("/", @"\");
			}
			while (TheStr.IndexOf(@"\\") > -1)
			{
				TheStr = TheStr.Replace(@"\\", @"\");
			}
			return TheStr;
		}

		/// <summary>
		/// Errors from the file check are reported as false.
		/// </summary>
		public bool Exists(string ThePath, bool IsFolder)
		{
			if(!IsFolder)
			{
				try
				{
					if(File.Exists(ThePath))
					{
						return true;
					}
				}
				catch
				{
				}

			}
			else if(IsFolder == true)
			{
				if (Directory.Exists(ThePath))
				{
					return true;
				}
			}
			return false;	//this means we failed :-(
		}


		/// <summary>
		/// Tries, in order: a file: URL, an existing absolute path, a path under the application
		/// root, a "../" path from the current folder, then the current folder. If none exists, the
		/// untrimmed input comes back. Null input throws.
		/// </summary>
		public string URLpathToDiskPath(string URLpath)
		{

			//local variables
			string PossiblePath = "";
			string OrigPath = URLpath;
			URLpath = URLpath.Trim();
			if (URLpath == "")	return "";

			// IS IT A FILE:/// PATH?
			if (URLpath.ToLower().IndexOf("file:") == 0)
			{
				// PATH OF FORM: /foldername/filename.ext or file:///c|/foldername/filename.ext
				URLpath = URLpath.Substring(5);				// strip off 'file:'
				while (URLpath.IndexOf("/") == 0)			// in case there are multiple /
				{
					URLpath = URLpath.Substring(1);			// strip off /
				}
				while (URLpath.IndexOf("/") > -1)			// in case there are multiple /
				{
					URLpath = URLpath.Replace("/", @"\");	// change / to \
				}
				URLpath = URLpath.Replace("|",":");			// replace 'c|' with 'c:'
				return URLpath;							// return the new file path
			}

			// IS IT AN ABSOLUTE DISK PATH?
			bool IsFolder;
			// A name with an extension is tested as a file, any other as a folder, so a folder
			// with a dot in its name is tested as a file.
			FileInfo FI = new FileInfo(URLpath);
			if(FI.Extension != "")
			{
				IsFolder = false;
			}
			else
			{
				IsFolder = true;
			}

			if (Exists(URLpath, IsFolder))
			{
				// PATH OF FORM:  c:\foldername\filename.ext
				return URLpath;						// return the path supplied
			}

			// IS IT A PHYSICAL APPLICATION PATH?
			if(URLpath.IndexOf("/") == 0)
			{
				// test for any file paths starting with /
				PossiblePath = Context.Request.PhysicalApplicationPath;
				PossiblePath += URLpath;
				PossiblePath = FixPathStr(PossiblePath);
				try
				{
					if (Exists(PossiblePath, IsFolder))
					{
						return PossiblePath;
					}
				}
				catch
				{
				}
			}

			// IS IT A PATH UP TREE considering the fact that
			//  '../' we back up one dir (back up 3 chars)
			//  '../../' back up a second dir (back up 6 chars)
			//  resolve by stripping off ../ from file and shortening server path as appropriate

			if (URLpath.IndexOf ("../") == 0)
			{
				// MapPath(".") is the current request's folder. Example: "C:\site\a\b" with
				// "../../x.gif" gives "C:\site\x.gif". More "../" than parts throws here, outside
				// any catch.
				string CurPath = Context.Server.MapPath(".");
				ArrayList PathParts = new ArrayList();
				PathParts.AddRange(FixPathStr(CurPath).Split('\\'));
				while (URLpath.IndexOf("../") == 0)
				{
					//URLpath tells us we go back up..
					//	so, remove the last element from PathParts so we go back up
					PathParts.RemoveAt(PathParts.Count -1);
					URLpath = URLpath.Substring (3);
				}
				PossiblePath = "";
				for(int i = 0; i < PathParts.Count; i++)
				{
					PossiblePath = PossiblePath + PathParts[i] + @"\";
				}
				PossiblePath = FixPathStr(PossiblePath + URLpath);
				try
				{
					if(Exists(PossiblePath, IsFolder))
					{
						return PossiblePath;
					}
				}
				catch
				{
				}
			}
			PossiblePath = FixPathStr(Context.Server.MapPath(".") + @"\" + URLpath);
			try
			{

				if(Exists(PossiblePath, IsFolder))
				{
					return PossiblePath;
				}
			}
			catch
			{
			}
			// Callers must check existence themselves; AddAttachment does.
			return OrigPath;
		}

		/// <summary>
		/// Reads the whole template as UTF-8 text; a missing file throws to the caller.
		/// </summary>
		public string GetFileContent(string Template, bool HTML)
		{
			//local variables
			string strBody = "";
			//read the body file into the strBody string
			StreamReader SR = File.OpenText(Template);
			strBody = SR.ReadToEnd();
			SR.Close();
			return strBody;
		}

		/// <summary>
		/// If either argument is blank, both are taken from AltaLioRegKey and AltaLioRegEmail in
		/// appSettings, and only when both keys are present. True only when encrypting the email
		/// with PKey reproduces the key exactly.
		/// </summary>
		public bool CheckRegInfo(string RegEmail, string RegKey, string PKey) 
		{
			RenvozaCrypto Crypto = new RenvozaCrypto();
			if(RegKey.Trim() == "" || RegEmail.Trim() == "")
			{
				if(System.Configuration.ConfigurationSettings.AppSettings ["AltaLioRegKey"] != null && System.Configuration.ConfigurationSettings.AppSettings ["AltaLioRegEmail"] != null)
				{
					RegKey = System.Configuration.ConfigurationSettings.AppSettings ["AltaLioRegKey"];
					RegEmail = System.Configuration.ConfigurationSettings.AppSettings ["AltaLioRegEmail"];
				}
			}
			if(RegKey.Trim() == "" || RegEmail.Trim() == "")
			{
				return false;
			}
			if(Crypto.EnCrypt(RegEmail, PKey) == RegKey)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method used to grab the content of a page and echo it back as a string
		/// to populate the body of email 
		/// </summary>
		/// <param name="TheUrl">relative or absolute url to the page we are scraping</param>
		/// <param name="Method">POST or GET constant</param>
		/// <param name="PostVals">If we are doing a post operation the vals to post - format: &TheVal=ContentOfVal</param>
		/// <returns>massive string representing the file we are grabbing</returns>
		public string ScreenScrape(string TheUrl, ScrapeMethodList Method, string PostVals)
		{
			// Null becomes empty, so GET adds no query string and POST sends a zero-length body.
			if(PostVals == null)
			{
				PostVals = "";
			}
			switch (Method)
			{
				case ScrapeMethodList.Get:
					return DoGetScrape(TheUrl,  PostVals);

				// Any method other than Get is sent as POST.
				default:
					return DoPostScrape( TheUrl, PostVals);
				
			}
		}

		/// <summary>
		/// the GET scraper - fetch the page and return as a string
		/// </summary>
		/// <param name="TheUrl">url of the page to grab</param>
		/// <param name="PostVals">values appended to the url as the query string</param>
		/// <returns>entire page contents as a string</returns>
		private string DoGetScrape(string TheUrl, string PostVals)
		{
			// TheUrl must not already hold a query string, since another "?" is added.
			if(PostVals != "" )
			{
				TheUrl = TheUrl + "?" + PostVals;
			}
			HttpWebRequest WR = (HttpWebRequest)WebRequest.Create (TheUrl);
			WR.Method = "GET";
			WR.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.0; Q312461; .NET CLR 1.0.3705)";
			StreamReader Reader = new StreamReader (WR.GetResponse().GetResponseStream());
			string strBody = Reader.ReadToEnd();
			Reader.Close();
			return strBody;
		}

		/// <summary>
		/// the POST scraper - post the values as a form and return the page as a string
		/// </summary>
		/// <param name="TheUrl">url of the page to grab</param>
		/// <param name="PostVals">values posted as the form body - format: a=1&amp;b=2</param>
		/// <returns>entire page contents as a string</returns>
		private string DoPostScrape(string TheUrl, string PostVals)
		{
			// ContentLength is the UTF-8 byte count, not the character count, and must be set
			// before GetRequestStream.
			byte[] PostData = System.Text.Encoding.UTF8.GetBytes(PostVals);
			HttpWebRequest WR = (HttpWebRequest)WebRequest.Create (TheUrl);
			WR.Method = "POST";
			WR.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.0; Q312461; .NET CLR 1.0.3705)";
			WR.ContentType = "application/x-www-form-urlencoded";
			WR.ContentLength = PostData.Length;
			Stream PostStream = WR.GetRequestStream();
			PostStream.Write(PostData, 0, PostData.Length);
			PostStream.Close();
			StreamReader Reader = new StreamReader (WR.GetResponse().GetResponseStream());
			string strBody = Reader.ReadToEnd();
			Reader.Close();
			return strBody;
		}
	}
}
