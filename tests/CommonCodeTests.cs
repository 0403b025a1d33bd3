/*
 * Checks two CommonCode rules that run without a server. FixLinks rewrites relative src, href and
 * action values against a page URL and leaves absolute, mail and fragment links alone.
 * URLpathToDiskPath trims a path or maps a file URL to a disk path.
 */
using System.IO;
using AltaLio;
using Xunit;

namespace AltaLio.Tests
{
	// CommonCode's rules that need no web request.
	public class CommonCodeTests
	{
		[Fact]
		public void FixLinksMakesRelativeLinksAbsoluteAndLeavesOthers()
		{
			string Html = "<img src=\"img/a.png\"><a href='page.aspx'>p</a><form action=\"../post.aspx\"></form><link href=\"/top.css\">"
				+ "<img src=\"https://other/z.png\"><form action=\"http://other/post\"></form>"
				+ "<a href=\"http://other/x\">h</a><a href=\"https://other/y\">s</a><a href=\"mailto:a@b.c\">m</a><a href=\"#top\">t</a>";
			// Against the page in /dir/sub/, img/a.png stays in sub, ../post.aspx climbs to dir
			// and /top.css goes to the host root.
			string Fixed = new CommonCode().FixLinks(Html, "http://host/dir/sub/page.aspx");
			Assert.Contains("src=\"http://host/dir/sub/img/a.png\"", Fixed);
			Assert.Contains("href='http://host/dir/sub/page.aspx'", Fixed);
			Assert.Contains("action=\"http://host/dir/post.aspx\"", Fixed);
			Assert.Contains("href=\"http://host/top.css\"", Fixed);
			Assert.Contains("href=\"http://other/x\"", Fixed);
			Assert.Contains("href=\"https://other/y\"", Fixed);
			Assert.Contains("href=\"mailto:a@b.c\"", Fixed);
			Assert.Contains("href=\"#top\"", Fixed);
			Assert.Contains("src=\"https://other/z.png\"", Fixed);
			Assert.Contains("action=\"http://other/post\"", Fixed);
			// A site root with no path: the dotted host name is no page to drop.
			Assert.Equal("<img src=\"http://host.example/a.png\">", new CommonCode().FixLinks("<img src=\"a.png\">", "http://host.example"));
		}

		[Fact]
		public void URLpathToDiskPathKeepsAbsolutePathsAndMapsFilePaths()
		{
			// A real file is made so the trimmed path can be checked, and the finally block
			// deletes it even when the assertion fails.
			string TheFile = Path.GetTempFileName() + ".txt";
			File.WriteAllText(TheFile, "x");
			try
			{
				Assert.Equal(TheFile, new CommonCode().URLpathToDiskPath("  " + TheFile + " "));
			}
			finally
			{
				File.Delete(TheFile);
			}
			Assert.Equal(@"c:\folder\file.ext", new CommonCode().URLpathToDiskPath("file:///c|/folder/file.ext"));
		}
	}
}
