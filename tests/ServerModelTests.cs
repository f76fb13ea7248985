/*
 * Pins down the server model, in which a server holds lines, links and routes, a link names its
 * lines and a route names its link. A shared fixture builds a server whose link lists a padded
 * line name, a name with no matching line and an exact name, so name lookups can be checked
 * against it. Further tests cover in-place updates, the server's hash and copy constructor, and
 * settings comparison, cloning and the positional dump of a line. They also cover name equality of
 * routes and links, and the type converters that map the status and type enums to and from text,
 * characters and numbers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DrameNo;
using Xunit;

namespace DrameNo.Tests
{
    public class ServerModelTests
    {
        /// <summary>
        /// Builds the fixture the server tests start from: two lines, one link whose three entries
        /// are a padded name, an unknown name and an exact name, and one route that points at that
        /// link by name.
        /// </summary>
        static EFTSRV Server()
        {
            EFTSRV server = new EFTSRV();
            server.UniqueKey = "AB";
            server.Lines.Add(new EFTSRVLine("TCP1"));
            server.Lines.Add(new EFTSRVLine("DIAL1"));
            EFTSRVLink link = new EFTSRVLink("HOSTLINK");
            // The trailing spaces test that link-line lookups trim names: the assertion on
            // getLinkLines expects this entry to resolve to the first line.
            link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("TCP1  "));
            // No line has this name, and the expected result of getLinkLines lists only two lines,
            // so an unknown entry is dropped rather than returned.
            link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("GONE"));
            link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("DIAL1"));
            server.Links.Add(link);
            EFTSRVRoute route = new EFTSRVRoute("VISA");
            route.RouteLinkName = "HOSTLINK";
            server.Routes.Add(route);
            return server;
        }

        [Fact]
        public void FindsLinesLinksAndTheLinesOfALink()
        {
            EFTSRV server = Server();
            // Same, not Equal, checks that the lookup returns the stored instance and not a copy.
            Assert.Same(server.Lines[1], server.getLineFromName("DIAL1"));
            // The direct name lookup does not trim, so a trailing space finds nothing, unlike the
            // link entries resolved through getLinkLines.
            Assert.Null(server.getLineFromName("DIAL1 "));
            Assert.Null(server.getLineFromName(null));
            Assert.Same(server.Links[0], server.getRouteLink(server.Routes[0]));
            // A route that names no existing link gives null, and so does a null route.
            Assert.Null(server.getRouteLink(new EFTSRVRoute("AMEX")));
            Assert.Null(server.getRouteLink(null));
            // Results follow the order of the link's entries, with the padded name resolved and
            // the unknown one left out.
            Assert.Equal(new[] { "TCP1", "DIAL1" }, server.getLinkLines(server.Links[0]).Select(l => l.LineName));
            // A null link gives an empty sequence, so a caller can enumerate the result without
            // checking for null.
            Assert.Empty(server.getLinkLines(null));
        }

        [Fact]
        public void UpdatesRoutesLinksAndLinesInPlaceUnderTheirOriginalNames()
        {
            EFTSRV server = Server();
            // The assertions read through this held reference, so they show the update copied
            // fields into the existing route instead of replacing it in the list.
            EFTSRVRoute held = server.Routes[0];
            EFTSRVRoute renamed = new EFTSRVRoute("VISA2");
            renamed.RouteNII = 7;
            // The route is found by its old name and takes the new name along with the other
            // fields.
            server.UpdateRoute("VISA", renamed);
            Assert.Equal("VISA2", held.RouteName);
            Assert.Equal(7, held.RouteNII);

            EFTSRVLink newLink = new EFTSRVLink("LINK2");
            newLink.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("DIAL1"));
            // The link's line list is replaced as well: only the new link's single entry remains.
            server.UpdateLink("HOSTLINK", newLink);
            Assert.Equal("LINK2", server.Links[0].LinkName);
            Assert.Equal("DIAL1", server.Links[0].LinkLines.Single().LineName);

            EFTSRVLine newLine = new EFTSRVLine("TCP9");
            newLine.LineNII = 44;
            EFTSRVLine heldLine = server.Lines[0];
            server.UpdateLine("TCP1", newLine);
            Assert.Equal("TCP9", heldLine.LineName);
            Assert.Equal(44, heldLine.LineNII);
            // An unknown old name neither changes nor adds a line, so the count stays at the
            // fixture's two.
            server.UpdateLine("NOTHERE", newLine);
            Assert.Equal(2, server.Lines.Count);
        }

        [Fact]
        public void TheHashComesFromTheUniqueKeyAndACopySharesTheLists()
        {
            EFTSRV server = Server();
            // The hash is fixed at 131 for the fixture key and stays the same after the key's two
            // characters swap places.
            Assert.Equal(131, server.GetHashCode());
            server.UniqueKey = "BA";
            Assert.Equal(131, server.GetHashCode());

            server.EFTSRVVersion = "4.2.5.40";
            // The copy takes the version but not the unique key, which comes back empty.
            EFTSRV copy = new EFTSRV(server);
            Assert.Equal("4.2.5.40", copy.EFTSRVVersion);
            Assert.Equal("", copy.UniqueKey);
            copy.Routes.Add(new EFTSRVRoute("AMEX"));
            copy.Children.Add(new EFTSRV());
            // The fixture had one route and no children, so these counts show that the copy's
            // route and child lists are the original's own lists; the stats object is shared too.
            Assert.Equal(2, server.Routes.Count);
            Assert.Single(server.Children);
            Assert.Same(server.Stats, copy.Stats);
        }

        /// <summary>
        /// Gives a line non-default settings, a transaction count and one host-id entry, so
        /// comparisons and the dump have distinct values to check.
        /// </summary>
        static EFTSRVLine Line()
        {
            EFTSRVLine line = new EFTSRVLine("TCP1");
            line.LineType = LineTypeEnum.TCPIP;
            line.LineStatus = LineStatusEnum.Ready;
            line.LinePriority = 5;
            line.LineTimeout = 30;
            line.LineNonEFTSRVMode = 2;
            line.LineNetID = 7;
            line.LineTxCount = 11;
            line.IpLineHostIDList.Add(new EFTSRVLine.IPLineHostID("00000001", InterfaceStatusEnum.CONNECTED));
            return line;
        }

        [Fact]
        public void LineSettingsCompareApartFromNameStatusAndCounters()
        {
            EFTSRVLine line = Line();
            EFTSRVLine other = Line();
            other.LineName = "OTHER";
            other.LineStatus = LineStatusEnum.Idle;
            other.LineTxCount = 99;
            // CompareSettings ignores the name, status and transaction count that differ here,
            // while Equals compares names only after trimming, so a padded copy of the name is
            // equal.
            Assert.True(line.CompareSettings(other));
            Assert.False(line.Equals(other));
            Assert.True(line.Equals(new EFTSRVLine("TCP1 ")));
            // The net id counts as a setting, so changing it alone makes the comparison fail.
            other.LineNetID = 8;
            Assert.False(line.CompareSettings(other));
        }

        [Fact]
        public void ALineCopyHasItsOwnHostIdList()
        {
            EFTSRVLine line = Line();
            // The copy gets its own host-id list with its own entries: changing an entry's status
            // and adding an entry on the original leaves the copy's single entry as it was.
            EFTSRVLine copy = new EFTSRVLine(line);
            Assert.True(copy.CompareSettings(line));
            // Matching dumps show that every field the dump writes was copied.
            Assert.Equal(line.Dump(), copy.Dump());
            line.IpLineHostIDList[0].InterfaceStatus = InterfaceStatusEnum.IDLE;
            line.IpLineHostIDList.Add(new EFTSRVLine.IPLineHostID());
            Assert.Equal(InterfaceStatusEnum.CONNECTED, copy.IpLineHostIDList.Single().InterfaceStatus);
            Assert.Equal("00000001", copy.IpLineHostIDList[0].HostID);
        }

        [Fact]
        public void DumpWritesTheLineAsOnePositionalRecord()
        {
            // Numbers are zero-padded to fixed widths: priority 5 appears as 05, timeout 30 as
            // 0030, net id 7 as 07, non-EFTSRV mode 2 as 02 and transaction count 11 as 00000011,
            // while the header type of a new line is written as 3.
            string dump = Line().Dump();
            // Success, name, type, status, priority, enabled, phone, COM port, 8 flags, fill polls, poll
            // address, carrier wait, timeout, header type, NII, NII from message.
            Assert.StartsWith("0TCP1TCPIPReady050" + new string(' ', 26) + "00000000" + "000000000" + "0030" + "3" + "000" + "0", dump);
            // Non-EFTSRV mode, net id, local address, auto restart, dial retries, reflect, ENG mode,
            // line speed, new IP port, tx count, rx count.
            Assert.EndsWith("False" + new string(' ', 40) + "02" + "07" + new string(' ', 30) + "0" + "00" + "False" + "0" + "0" + "000000" + "00000011" + "00000000", dump);
        }

        [Fact]
        public void RoutesLinksAndLinkLinesAreEqualByTrimmedNameAndCloneTheirFields()
        {
            EFTSRVRoute route = new EFTSRVRoute("VISA");
            route.RouteHostID = "00000001";
            route.RouteNII = 5;
            route.RouteSHAOverride = "SHA";
            EFTSRVRoute clone = new EFTSRVRoute(route);
            // The copy constructor carries all four route fields across.
            Assert.Equal(new object[] { "VISA", "00000001", 5, "SHA" }, new object[] { clone.RouteName, clone.RouteHostID, clone.RouteNII, clone.RouteSHAOverride });
            // Equality trims the name, so trailing spaces still match, while a different name or
            // an object of another type does not.
            Assert.True(route.Equals(new EFTSRVRoute("VISA  ")));
            Assert.False(route.Equals(new EFTSRVRoute("AMEX")));
            Assert.False(route.Equals("VISA"));

            EFTSRVLink link = new EFTSRVLink("HOSTLINK");
            link.LinkStatus = LinkStatusEnum.READY;
            link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("TCP1"));
            EFTSRVLink linkClone = new EFTSRVLink(link);
            Assert.Equal(LinkStatusEnum.READY, linkClone.LinkStatus);
            // Each link line is cloned rather than shared, yet the clone compares equal by name.
            Assert.NotSame(link.LinkLines[0], linkClone.LinkLines[0]);
            Assert.Equal(link.LinkLines[0], linkClone.LinkLines[0]);
            // Leading spaces are trimmed as well as trailing ones.
            Assert.True(link.Equals(new EFTSRVLink(" HOSTLINK")));
            Assert.False(link.Equals(route));
            Assert.Equal(new EFTSRVLink.EFTSRVLinkLines("TCP1 "), new EFTSRVLink.EFTSRVLinkLines("TCP1"));
            Assert.NotEqual(new EFTSRVLink.EFTSRVLinkLines("TCP1"), new EFTSRVLink.EFTSRVLinkLines("TCP2"));
        }
    }

    /// <summary>
    /// A plain EnumConverter would reject one-character codes and unknown text, so these passing
    /// conversions show that each enum carries its own converter, reached here through
    /// TypeDescriptor.
    /// </summary>
    public class EnumConverterTests
    {
        static TypeConverter For<T>()
        {
            return TypeDescriptor.GetConverter(typeof(T));
        }

        [Fact]
        public void LinkStatusConvertsTextAndOneCharCodes()
        {
            TypeConverter c = For<LinkStatusEnum>();
            // Text matches regardless of case and trailing spaces, and a character is read as a
            // one-character code.
            Assert.Equal(LinkStatusEnum.READY, c.ConvertFrom("ready   "));
            Assert.Equal(LinkStatusEnum.CONNECTING, c.ConvertFrom('2'));
            // Unknown text and unknown codes both fall back to ERROR instead of throwing.
            Assert.Equal(LinkStatusEnum.ERROR, c.ConvertFrom("BROKEN"));
            Assert.Equal(LinkStatusEnum.ERROR, c.ConvertFrom('9'));
            Assert.Equal("IDLE", c.ConvertTo(LinkStatusEnum.IDLE, typeof(string)));
            // Converting to char gives the code back, so codes work in both directions.
            Assert.Equal('5', c.ConvertTo(LinkStatusEnum.READY, typeof(char)));
        }

        [Fact]
        public void InterfaceStatusConvertsTextAndOneCharCodes()
        {
            TypeConverter c = For<InterfaceStatusEnum>();
            // The text form of a multi-word member uses spaces where the member name has
            // underscores, and converting to string gives that spaced form back.
            Assert.Equal(InterfaceStatusEnum.DIAL_ERROR, c.ConvertFrom("Dial Error  "));
            Assert.Equal(InterfaceStatusEnum.BUSY, c.ConvertFrom('A'));
            Assert.Equal(InterfaceStatusEnum.COM_PORT_ERROR, c.ConvertFrom('N'));
            // Codes are case sensitive: upper-case A gives BUSY, while lower-case a is unknown and
            // falls back to ERROR.
            Assert.Equal(InterfaceStatusEnum.ERROR, c.ConvertFrom('a'));
            Assert.Equal(InterfaceStatusEnum.ERROR, c.ConvertFrom("ON FIRE"));
            Assert.Equal("NO DIAL TONE", c.ConvertTo(InterfaceStatusEnum.NO_DIAL_TONE, typeof(string)));
            Assert.Equal('2', c.ConvertTo(InterfaceStatusEnum.CONNECTED, typeof(char)));
        }

        [Fact]
        public void LineTypeAndLineStatusConvertText()
        {
            TypeConverter type = For<LineTypeEnum>();
            // The form with a slash and spaces is accepted in lower case with trailing spaces, as
            // is the bare name, and unknown text gives UNKNOWN.
            Assert.Equal(LineTypeEnum.TCPIP_SSL, type.ConvertFrom("tcp/ip ssl   "));
            Assert.Equal(LineTypeEnum.TCPIP, type.ConvertFrom("TCPIP"));
            Assert.Equal(LineTypeEnum.UNKNOWN, type.ConvertFrom("CARRIER PIGEON"));
            Assert.Equal("P66 DIALUP", type.ConvertToString(LineTypeEnum.P66_DIALUP));

            TypeConverter status = For<LineStatusEnum>();
            Assert.Equal(LineStatusEnum.Disconnecting, status.ConvertFrom("DISCONNECTING "));
            // Status text with no matching member falls back to Idle.
            Assert.Equal(LineStatusEnum.Idle, status.ConvertFrom("Lost"));
            Assert.Equal("Ready", status.ConvertTo(LineStatusEnum.Ready, typeof(string)));
        }

        [Fact]
        public void LineHeaderTypeConvertsNumbersAndDigits()
        {
            TypeConverter c = For<LineHeaderTypeEnum>();
            // Integers and digit strings both convert, and a number with no member or a non-digit
            // gives None.
            Assert.Equal(LineHeaderTypeEnum.CNP, c.ConvertFrom(2));
            Assert.Equal(LineHeaderTypeEnum.INTER_BYTE, c.ConvertFrom("3"));
            Assert.Equal(LineHeaderTypeEnum.None, c.ConvertFrom(7));
            Assert.Equal(LineHeaderTypeEnum.None, c.ConvertFrom("x"));
            Assert.Equal(1, c.ConvertTo(LineHeaderTypeEnum.TPDU, typeof(int)));
            // A new line's header type converts to 3, the same default the dump test shows.
            Assert.Equal(3, c.ConvertTo(new EFTSRVLine().LineHeaderType, typeof(int)));
        }
    }
}
