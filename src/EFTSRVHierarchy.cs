namespace DrameNo
{
	/// <summary>
	/// Builds a tree of servers by connecting to each one in turn and following its client list;
	/// each client address becomes a child node queried on the same port.
	/// </summary>
	public class EFTSRVHierarchy
	{
        // Addresses from the top server down to the one being walked, so a server that lists
        // one above it among its clients is not walked again.
        private System.Collections.Generic.List<string> path = new System.Collections.Generic.List<string>();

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

            path.Add(ipAddress);
            for (int i = 0; i < eftsrv.Clients.Count; i++)
            {
                EFTSRVClient eftClient = eftsrv.Clients[i];

                // If the client is this server, one above it or localnode continue
                if (path.Contains(eftClient.ClientAddress) || eftClient.ClientAddress == "LocalNode")
                    continue;

                eftsrv.Children.Add(BuildEFTSRVHierarchy(eftClient.ClientAddress, port, includeStats, includeRouteList, includeLinkList, includeLineList, includeLinkProperties, includeLineProperties, includeExtraProperties));
            }
            path.Remove(ipAddress);

            return eftsrv;
        }
    }
}
