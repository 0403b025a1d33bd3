/*
 * Defines four event argument types that carry mail outcome data to handlers: a message, a failed
 * address with its exception, a successful address, or a message paired with a data row. Each
 * value is set once by its constructor and exposed through getter-only properties.
 */
using System;
using System.Web.Mail;
using System.Data;

namespace AltaLio
{
	public class SendMailEventArgs : EventArgs
	{
		private MailMessage i_Message;
		public SendMailEventArgs(MailMessage p_Message):base()
		{
			i_Message = p_Message;
		}
		public MailMessage Message
		{
			get
			{
				return i_Message;
			}
		}
	}

	public class SendFailedEventArgs : EventArgs
	{
		/// <summary>
		/// The address and exception are kept together so a handler can tell which address the
		/// failure belongs to.
		/// </summary>
		public SendFailedEventArgs(string p_Email, Exception p_Exception):base()
		{
			i_Email = p_Email;
			i_Exception = p_Exception;
		}
		private string i_Email;
		private Exception i_Exception;

		public string Email
		{
			get
			{
				return i_Email;
			}
		}
		public Exception Exception
		{
			get
			{
				return i_Exception;
			}
		}
		

	}

	public class SendSuccessEventArgs : EventArgs
	{
		public SendSuccessEventArgs(string p_Email):base()
		{
			i_Email = p_Email;
		}
		private string i_Email;
		public string Email
		{
			get
			{
				return i_Email;
			}
		}
	}

	public class MessageCreatedEventArgs : EventArgs
	{
		private MailMessage i_Message;
		private DataRow i_DataRow;
		public MessageCreatedEventArgs(MailMessage p_Message, DataRow p_DataRow):base()
		{
			i_Message = p_Message;
			i_DataRow = p_DataRow;
		}
		public MailMessage Message
		{
			get
			{
				return i_Message;
			}
		}
		public DataRow DataRow
		{
			get
			{
				return i_DataRow;
			}
		}
	}
}
