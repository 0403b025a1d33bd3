namespace AltaLio
{
	public enum MailFormatList{Text, Html}
	public enum ScrapeMethodList{GET, POST}

}
