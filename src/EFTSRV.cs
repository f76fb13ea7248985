/*
 * Holds one server's state: its address, port, version, key and exception count, its stats, and
 * lists of routes, links, lines, clients and child servers. The lookups chain by name:
 * getRouteLink finds a route's link, and getLinkLines turns that link's line names into lines
 * through getLineFromName. The Update methods change matching entries in place, so anyone holding
 * those objects sees the new values.
 */
using System;
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRV
    {
        /// <summary>
        /// Every list starts empty rather than null, so the lookup loops can run on a new object.
        /// </summary>
        public EFTSRV()
        {
            stats = new EFTSRVStats();
            routes = new List<EFTSRVRoute>();
            links = new List<EFTSRVLink>();
            lines = new List<EFTSRVLine>();
            clients = new List<EFTSRVClient>();
            children = new List<EFTSRV>();
        }

        /// <summary>
        /// Copies the version and takes the same List instances as clone, so adding or removing
        /// routes, links, lines, clients or children through either object shows in both.
        /// IPAddress, Port, UniqueKey and ExceptionCount are not copied and keep their defaults of
        /// null, 0, empty and 0.
        /// </summary>
        public EFTSRV(EFTSRV clone)
        {
            this.eftsrvVersion = clone.EFTSRVVersion;

            this.stats = clone.Stats;
            this.routes = clone.Routes;
            this.links = clone.Links;
            this.lines = clone.Lines;
            this.clients = clone.Clients;

            this.children = clone.Children;

        }

        protected EFTSRVStats stats;
        protected List<EFTSRVRoute> routes;
        protected List<EFTSRVLink> links;
        protected List<EFTSRVLine> lines;
        protected List<EFTSRVClient> clients;
        protected List<EFTSRV> children;

        protected int exceptionCount = 0;

        protected string ipAddress;
        protected string ipAddressString;
        protected int port = 0;
        protected string eftsrvVersion = "";
        protected string uniqueKey = "";

        public string IPAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                ipAddress = value;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        public string EFTSRVVersion
        {
            get
            {
                return eftsrvVersion;
            }
            set
            {
                eftsrvVersion = value;
            }
        }

        public string UniqueKey
        {
            get
            {
                return uniqueKey;
            }
            set
            {
                uniqueKey = value;
            }
        }

        public int ExceptionCount
        {
            get
            {
                return exceptionCount;
            }
            set
            {
                exceptionCount = value;
            }
        }

        public EFTSRVStats Stats
        {
            get
            {
                return stats;
            }
            set
            {
                stats = value;
            }
        }

        public List<EFTSRVRoute> Routes
        {
            get
            {
                return routes;
            }
            set
            {
                routes = value;
            }
        }

        public List<EFTSRVLink> Links
        {
            get
            {
                return links;
            }
            set
            {
                links = value;
            }
        }

        public List<EFTSRVLine> Lines
        {
            get
            {
                return lines;
            }
            set
            {
                lines = value;
            }
        }

        public List<EFTSRVClient> Clients
        {
            get
            {
                return clients;
            }
            set
            {
                clients = value;
            }
        }

        public List<EFTSRV> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
            }
        }



        /// <summary>
        /// Adds up each character of UniqueKey cast to byte, so order does not matter: "AB" and
        /// "BA" both give 65 + 66 = 131, and an empty key gives 0. UniqueKey must not be null,
        /// since foreach over a null string throws.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (char c in this.UniqueKey)
            {
                hashCode += (byte)c;
            }

            return hashCode;
        }

        /// <summary>
        /// Returns the first line whose LineName equals lineName exactly, with case and spaces
        /// counting; a null name or no match gives null. getLinkLines trims the names it passes,
        /// but stored names are compared as they are.
        /// </summary>
        public EFTSRVLine getLineFromName(string lineName)
        {
            if (lineName == null)
                return null;

            foreach (EFTSRVLine line in lines)
            {
                if (line.LineName == lineName)
                {
                    return line;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry in Links whose LinkName equals the route's RouteLinkName; a null
        /// route or no match gives null.
        /// </summary>
        public EFTSRVLink getRouteLink(EFTSRVRoute route)
        {
            if (route == null)
                return null;

            foreach (EFTSRVLink link in this.Links)
            {
                if (route.RouteLinkName == link.LinkName)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Always returns a new list, which is empty for a null link. Each name is trimmed and
        /// resolved; unknown names are skipped and repeats are kept, so " L1 ", "L9", "L1" with
        /// only L1 defined give [L1, L1].
        /// </summary>
        public List<EFTSRVLine> getLinkLines(EFTSRVLink link)
        {
            List<EFTSRVLine> tempLines = new List<EFTSRVLine>();

            if (link == null)
                return tempLines;

            EFTSRVLine line;

            foreach (EFTSRVLink.EFTSRVLinkLines linkLine in link.LinkLines)
            {
                line = this.getLineFromName(linkLine.LineName.Trim());
                if (line != null)
                {
                    tempLines.Add(line);
                }
            }

            return tempLines;
        }

        /// <summary>
        /// Updates every route named originalRouteName, not just the first, through CloneFrom, so
        /// the objects in Routes keep their identity; with no match nothing is added.
        /// </summary>
        public void UpdateRoute(string originalRouteName, EFTSRVRoute newRoute)
        {
            foreach (EFTSRVRoute foundRoute in this.Routes)
            {
                if (foundRoute.RouteName == originalRouteName)
                {
                    foundRoute.CloneFrom(newRoute);
                }
            }
        }

        /// <summary>
        /// Works like UpdateRoute, on Links.
        /// </summary>
        public void UpdateLink(string originalLinkName, EFTSRVLink newLink)
        {
            foreach (EFTSRVLink foundLink in this.Links)
            {
                if (foundLink.LinkName == originalLinkName)
                {
                    foundLink.CloneFrom(newLink);
                }
            }
        }

        /// <summary>
        /// Works like UpdateRoute, on Lines; the line's Copy also takes the name, so a matched line
        /// is renamed to newLine's LineName.
        /// </summary>
        public void UpdateLine(string originalLineName, EFTSRVLine newLine)
        {
            foreach (EFTSRVLine foundLine in this.Lines)
            {
                if (foundLine.LineName == originalLineName)
                {
                    foundLine.CloneFrom(newLine);
                }
            }
        }


    }
}
