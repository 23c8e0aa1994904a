/*
 * Holds one error record: an exception, a message, an integer code and a timestamp that the
 * constructor sets to local time.
 */
using System;
namespace App.Views
{
	public sealed class ErrorInfo
	{
		private Exception exception;

		private DateTime dateTime;

		private string message;

		private int code;

		public ErrorInfo()
		{
			// Uses local time, not UTC, so the stamp follows the machine's time zone.
			DateTime = DateTime.Now;
		}

		public Exception GetException()
		{
			return exception;
		}

		public void SetException(Exception value)
		{
			exception = value;
		}

		public DateTime DateTime
		{
			get
			{
				return dateTime;
			}
			set
			{
				dateTime = value;
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}

		public int Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}
	}
}
