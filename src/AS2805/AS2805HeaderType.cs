/*
 * Header kinds for AS2805 messages: None (0), TPDU (1), CLNP (2).
 */
using DrameNo;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace DrameNo.AS2805
{
	public enum AS2805HeaderType
	{
		None = 0,
		TPDU,
		CLNP
	}
}
