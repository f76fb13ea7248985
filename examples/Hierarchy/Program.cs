/*
 * Prints a tree of EFTSRV servers. Main needs exactly an address and a port. It builds the
 * hierarchy from them with EFTSRVHierarchy and passes the top server to Print. Print writes one
 * server's version, statistics, routes, links with their line names, lines and clients. It then
 * calls itself for each child with four more spaces of indent, so the indent in the output follows
 * the depth in the tree.
 */
using System;
using DrameNo;

namespace DrameNo.Examples
{
    /// <summary>
    /// Walks the tree of EFTSRV servers from one address and prints each server's details.
    /// Usage: Hierarchy.exe address port
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Hierarchy.exe address port");
                // Exit code 2 marks a wrong argument count. A port that is not an integer makes
                // int.Parse throw instead.
                return 2;
            }
            EFTSRV top = new EFTSRVHierarchy().BuildEFTSRVHierarchy(args[0], int.Parse(args[1]));
            Print(top, "");
            return 0;
        }

        static void Print(EFTSRV server, string indent)
        {
            EFTSRVStats stats = server.Stats;
            Console.WriteLine(indent + "Server " + server.UniqueKey + " version " + server.EFTSRVVersion);
            Console.WriteLine(indent + "  started " + stats.StartTime + ", clients " + stats.NumOfClients
                + ", tx " + stats.TotalTxnTx + ", rx " + stats.TotalTxnRx + ", rate " + stats.TxnRateCurrent
                + ", exceptions " + server.ExceptionCount);
            foreach (EFTSRVRoute route in server.Routes)
                Console.WriteLine(indent + "  route " + route.RouteName + " host " + route.RouteHostID + " via " + route.RouteLinkName);
            foreach (EFTSRVLink link in server.Links)
            {
                // Each line name is added with a leading space, so a link with no lines prints
                // "lines:" with nothing after it.
                string lines = "";
                foreach (EFTSRVLink.EFTSRVLinkLines line in link.LinkLines)
                    lines += " " + line.LineName;
                Console.WriteLine(indent + "  link " + link.LinkName + " " + link.LinkStatus + ", lines:" + lines);
            }
            foreach (EFTSRVLine line in server.Lines)
                Console.WriteLine(indent + "  line " + line.LineName + " " + line.LineType + " " + line.LineStatus
                    + ", host IDs " + line.IpLineHostIDList.Count);
            foreach (EFTSRVClient client in server.Clients)
                Console.WriteLine(indent + "  client " + client.ClientID + " at " + client.ClientAddress + " " + client.ClientStatus);
            foreach (EFTSRV child in server.Children)
                Print(child, indent + "    ");
        }
    }
}
