/*
 * Declares the numeric code sets shared across the program: exception codes grouped by thousands,
 * interface statuses, line header kinds and line statuses. Three of the enums name a
 * TypeConverter, so components that honour TypeDescriptor convert their values through those
 * converter classes rather than the default enum conversion.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace DrameNo
{
	#region ExceptionTypeEnum
	/// <summary>
	/// Each link kind owns its own block of thousands, and the values inside a block have gaps, so
	/// a code's group can be read as code / 1000.
	/// </summary>
	public enum ExceptionTypeEnum
	{
		EXC_P66_CONNECT				= 0,
		EXC_P66_NO_DIAL_TONE		= 1,
		EXC_P66_NO_ANSWER			= 2,	
		EXC_P66_MODEM_OFFLINE		= 3,
		EXC_P66_BUSY				= 4,
		EXC_P66_NO_CARRIER			= 5,
		EXC_P66_LOCKUP				= 6,
		EXC_P66_NAC_SIGNON_FAIL		= 7,
		EXC_P66_PORT_ERROR			= 8,
		EXC_P66_COM_PORT_FAIL		= 9,

		/// <summary>
		/// NO_CARRIER and NAC_SIGNON_FAIL keep their P66 offsets (5, 7), but COM_PORT_FAIL does not
		/// (9 versus 1008), so subtracting 1000 does not map codes across groups.
		/// </summary>
		EXC_ARGENT_CONNECT			= 1000,
		EXC_ARGENT_NO_CARRIER		= 1005,
		EXC_ARGENT_NAC_SIGNON_FAIL	= 1007,
		EXC_ARGENT_COM_PORT_FAIL	= 1008,
		EXC_ARGENT_COMM_PROBLEM		= 1009,
		EXC_ARGENT_CLNP_ERROR		= 1010,

		EXC_X25_CONNECT				= 2000,
		EXC_X25_READ_ERROR			= 2001,
		EXC_X25_LOOKATONE_FAIL		= 2002,
		EXC_X25_WRITE_ERROR			= 2003,
		EXC_X25_MAKECALL_FAIL		= 2004,

		EXC_TCP_CONNECT				= 3000,
		EXC_TCP_LINK_CLOSE			= 3001,
		EXC_TCP_INTERFACE_CHANGE	= 3002,

		/// <summary>
		/// This block starts at 4001 and has no 4000 entry.
		/// </summary>
		EXC_CLNP_SEG_LENGTH_ERR		= 4001,
		EXC_CLNP_SRC_INVALID		= 4002,

		EXC_EFTSRV_START			= 5000,
		EXC_CLIENT_COUNT_TO_ZERO	= 5001,
		EXC_EFTSRV_REBOOT_LISTEN	= 5002,
		EXC_EFTSRV_REBOOT_CLIENT_ZERO = 5003,
		/// <summary>
		/// SEND_FAIL sits in the 5000 block without the EXC_ prefix.
		/// </summary>
		SEND_FAIL					= 5004
	};
	#endregion

	#region InterfaceStatusEnum
	
	[TypeConverter(typeof(InterfaceStatusEnumConverter))]
	public enum InterfaceStatusEnum
	{
		/// <summary>
		/// Values run 0 to 22 with no gaps and are set explicitly, so reordering members keeps
		/// their numbers.
		/// </summary>
		CONNECTING 		= 0,
		CONNECTED		= 1,
		DIALING			= 2,
		DIAL_ERROR		= 3,
		PORT_ERROR		= 4,
		NO_DIAL_TONE	= 5,
		NO_CARRIER		= 6,
		IDLE			= 7,
		WRONG_NUMBER	= 8,
		BUSY			= 9,
		REMOVING		= 10,
		ERROR			= 11,
		DISCONNECTING	= 12,
		STOPPED			= 13,
		READY			= 14,
		SIGNING_ON		= 15,
		SIGNON_WAIT		= 16,
		STARTING		= 17,
		CNP_ERROR		= 18,
		CARRIER_LOSS	= 19,
		HDLC_FAIL		= 20,
		NO_ANSWER		= 21,
		COM_PORT_ERROR	= 22
  }


	#endregion
	#region LineHeaderTypeEnum

	[TypeConverter(typeof(LineHeaderTypeEnumConverter))]
	public enum LineHeaderTypeEnum
	{
		None	=  0,
		TPDU	=  1,
		CNP		=  2,
		INTER_BYTE	=  3
	}

	#endregion
	#region LineStatusEnum

	[TypeConverter(typeof(LineStatusEnumConverter))]
	public enum LineStatusEnum
	{
		Connected		= 0,
		Starting		= 1,
		Idle			= 2,
		Ready			= 3,
		Disconnecting	= 4
	}
	#endregion
}
