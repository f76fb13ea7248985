namespace DrameNo
{
	/// <summary>
	/// Builds a tree of servers by connecting to each one in turn and following its client list;
	/// each client address becomes a child node queried on the same port.
	/// </summary>
	public class EFTSRVHierarchy
	{
        public EFTSRV BuildEFTSRVHierarchy(string ipAddress, int port)
        {
            return BuildEFTSRVHierarchy(ipAddress, port, true, true, true, true, true, true, true);
        }

        public EFTSRV BuildEFTSRVHierarchy(string ipAddress, int port, bool includeStats, bool includeRouteList, bool includeLinkList, bool includeLineList, bool includeLinkProperties, bool includeLineProperties, bool includeExtraProperties)
        {
            EFTSRV eftsrv = null;

            EftSrvLink link = new EftSrvLink();
            eftsrv = link.DoCollectAllDetails(ipAddress, port, includeStats, true, includeRouteList, includeLinkList, includeLineList, includeLinkProperties, includeLineProperties, includeExtraProperties);
            // The connection is closed before recursing, so only one link is open at a time
            // however deep the tree goes.
            link.Disconnect();

            for (int i = 0; i < eftsrv.Clients.Count; i++)
            {
                EFTSRVClient eftClient = eftsrv.Clients[i];

                // If parent is the client itself or localnode continue
                if (eftClient.ClientAddress == ipAddress || eftClient.ClientAddress == "LocalNode")
                    continue;

                eftsrv.Children.Add(BuildEFTSRVHierarchy(eftClient.ClientAddress, port, includeStats, includeRouteList, includeLinkList, includeLineList, includeLinkProperties, includeLineProperties, includeExtraProperties));
            }

            return eftsrv;
        }
    }
}
