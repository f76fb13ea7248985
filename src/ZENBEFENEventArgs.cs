/*
 * Event handler delegates for EFT server traffic, all returning void and taking the sender first.
 * Apart from one, each passes a single typed EFTSRVMsg object, so a subscriber receives the
 * message class for its event and needs no cast. The first group covers connect responses, link
 * management, exception counts, hello, AS2805 and general statistics. The second covers statistics
 * lists, line and link properties, inserts, deletes, line start and stop, statistics resets,
 * server configuration, tracing and remote registry.
 */
namespace DrameNo
{
	public delegate void OnConnectMessageEvent(object sender, EFTSRVMsgConnectResp msg); 
	public delegate void OnLinkManagementEvent(object sender, EFTSRVMsgLinkManagement msg);
	public delegate void OnExceptionCountEvent(object sender, EFTSRVMsgExceptionCount msg);
	public delegate void OnHelloEvent(object sender, EFTSRVMsgHello msg);
	public delegate void OnAS2805Event(object sender, EFTSRVMsgAS2805 msg);
	public delegate void OnStatsGeneralEvent(object sender, EFTSRVMsgStatsGeneral msg);
	public delegate void OnExceptionListEvent(object sender, EFTSRVMsgExceptionList msg);
	/// <summary>
	/// This is the only delegate here that passes a string instead of a message object, holding
	/// data received on the socket.
	/// </summary>
	public delegate void OnSocketRecvEvent(object sender, string data);

	/// <summary>
	/// From here on there is one delegate per statistics or configuration message class.
	/// </summary>
	public delegate void OnStatsLineListEvent(object sender, EFTSRVMsgStatsLineList msg);
	public delegate void OnStatsLinkListEvent(object sender, EFTSRVMsgStatsLinkList msg);
	public delegate void OnStatsClientListEvent(object sender, EFTSRVMsgStatsClientList msg);
	public delegate void OnStatsLinePropertiesEvent(object sender, EFTSRVMsgStatsLineProperties msg);
	public delegate void OnStatsRouteListEvent(object sender, EFTSRVMsgStatsRouteList msg);
	public delegate void OnStatsHostIDListForIPLineEvent(object sender, EFTSRVMsgStatsHostIDListForIPLine msg);
	public delegate void OnStatsInsertRouteEvent(object sender, EFTSRVMsgStatsInsertRoute msg);
	public delegate void OnStatsInsertLinkEvent(object sender, EFTSRVMsgStatsInsertLink msg);
	public delegate void OnStatsDeleteRouteEvent(object sender, EFTSRVMsgStatsDeleteRoute msg);
	public delegate void OnStatsDeleteLinkEvent(object sender, EFTSRVMsgStatsDeleteLink msg);
	public delegate void OnStatsLinkPropertiesEvent(object sender, EFTSRVMsgStatsLinkProperties msg);
	public delegate void OnStatsInsertLineEvent(object sender, EFTSRVMsgStatsInsertLine msg);
	public delegate void OnStatsStartStopLineEvent(object sender, EFTSRVMsgStatsStartStopLine msg);
	public delegate void OnStatsDeleteLineEvent(object sender, EFTSRVMsgStatsDeleteLine msg);
	public delegate void OnStatsResetStatisticsEvent(object sender, EFTSRVMsgStatsResetStatistics msg);
	public delegate void OnStatsConfigServerPageEvent(object sender, EFTSRVMsgStatsConfigServerPage msg);
	public delegate void OnStatsSetupTraceEvent(object sender, EFTSRVMsgStatsSetupTrace msg);
	/// <summary>
	/// Remote registry has two delegates, one for registry messages and one for reload messages.
	/// </summary>
	public delegate void OnRemoteRegistryEvent(object sender, EFTSRVMsgRemoteRegistry msg);
    public delegate void OnRemoteRegistryReloadEvent(object sender, EFTSRVMsgRemoteRegistryReload msg);
}
