/*
 * Event data carrying a link ID and message text as public fields.
 */
using System;

namespace DrameNo
{
	public class IPLinkEventArgs : EventArgs
	{
		public string linkID;
		public string message;
	}
}
