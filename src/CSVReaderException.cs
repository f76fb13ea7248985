/*
 * Application exception that only passes its message text to the base class.
 */
using System;

namespace DrameNo
{
	public class CSVReaderException : ApplicationException
	{
		public CSVReaderException(string message) : base(message)
		{
		}
	}
}
