/*
 * Exercises EftSrvLink and EFTSRVHierarchy against EftSrvStub servers on loopback, whose data
 * comes from seed files in the seeds folder beside the test binaries. xUnit builds a new
 * EftSrvLinkTests for each test, so every test gets its own stub on a fresh port and a fresh link,
 * and Dispose disconnects the link before stopping the stub. Most requests are checked twice: once
 * through the blocking ...Inline call, and once through the event-raising call via Await, which
 * subscribes before sending. Tests that need other data start extra stubs from serverB.txt or from
 * a temporary seed made by appending lines, and stop them in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DrameNo;
using DrameNo.Stubs;
using Xunit;

namespace DrameNo.Tests
{
    /// <summary>
    /// Each job of EftSrvLink against the EFTSRV stand-in (stubs/EftSrvStub) on 127.0.0.1.
    /// </summary>
    public class EftSrvLinkTests : IDisposable
    {
        EftSrvStub stub;
        /// <summary>
        /// One link per test; Dispose disconnects it even when a test connected it to a second
        /// stub.
        /// </summary>
        EftSrvLink link = new EftSrvLink();
        /// <summary>
        /// Field initialisers run before the constructor, so the port is already chosen when the
        /// constructor starts the stub on it.
        /// </summary>
        int port = FreePort();

        public EftSrvLinkTests()
        {
            stub = StartStub("serverA.txt", IPAddress.Loopback, port);
        }

        public void Dispose()
        {
            link.Disconnect();
            stub.Stop();
        }

        /// <summary>
        /// A relative seed name is resolved under the seeds folder of the base directory;
        /// Path.Combine returns an absolute second argument unchanged, which is how a temporary
        /// seed path passes through.
        /// </summary>
        internal static EftSrvStub StartStub(string seed, IPAddress address, int port)
        {
            EftSrvStub stub = new EftSrvStub(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seeds", seed));
            stub.Start(address, port);
            return stub;
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port; the listener is stopped
        /// at once so a stub can bind the same number.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        // Subscribes a handler to one of the link's events, sends the request and waits for the reply.
        static T Await<T>(Action<Action<T>> subscribe, Action request) where T : class
        {
            T result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler is attached before the request is sent, so a reply that arrives at once
            // is not missed; result is written before the event is set, so it is ready when
            // WaitOne returns.
            subscribe(m => { result = m; done.Set(); });
            request();
            Assert.True(done.WaitOne(5000), "no " + typeof(T).Name);
            return result;
        }

        void Connect()
        {
            // ConnectInline returns the connect response, so a null here fails the test before any
            // request is made.
            Assert.NotNull(link.ConnectInline("127.0.0.1", port));
        }

        [Fact]
        public void ConnectReadsTheServerVersion()
        {
            EFTSRVMsgConnectResp viaEvent = null;
            // The handler is attached before connecting, and Assert.Same shows the event carries
            // the same object the inline call returns.
            link.OnConnectMessage += (s, m) => viaEvent = m;
            EFTSRVMsgConnectResp resp = link.ConnectInline("127.0.0.1", port);
            Assert.Equal("4.2.5.40", resp.EFTSRVVersion);
            Assert.Same(resp, viaEvent);
            Assert.True(link.IsConnected());
        }

        [Fact]
        public void TheHelloIsAnsweredAndReported()
        {
            // Connect is passed as the request, so the hello the stub sends after accepting is
            // caught by the handler attached just before.
            EFTSRVMsgHello hello = Await<EFTSRVMsgHello>(h => link.OnHello += (s, m) => h(m), Connect);
            Assert.Equal("SRVA0001", hello.HostIdent);
            // The stub's count may lag behind the event, so it is polled for up to a second (50 ×
            // 20 ms) rather than read once.
            for (int i = 0; i < 50 && stub.HelloReplies == 0; i++)
                Thread.Sleep(20);
            Assert.Equal(1, stub.HelloReplies);
        }

        [Fact]
        public void EachConnectOpensOneConnectionWithoutStalling()
        {
            // Each of five connect and disconnect rounds must add exactly one accepted connection,
            // and all five must finish within five seconds. A connect that opened an extra socket
            // or waited out a timeout would fail.
            Stopwatch watch = Stopwatch.StartNew();
            for (int i = 1; i <= 5; i++)
            {
                Connect();
                Assert.Equal(i, stub.Accepted);
                link.Disconnect();
            }
            Assert.True(watch.ElapsedMilliseconds < 5000, watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void AnUnansweredInlineCallGivesUpAfterTheInlineFunctionTimeout()
        {
            // Connections to this listener are never accepted, so nothing is ever sent back and
            // the connect reply the link waits for never comes.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // Lowered so the wait ends quickly; the only check on its length is that the call
            // returns well inside five seconds.
            link.InlineFunctionTimeout = 500;
            Stopwatch watch = Stopwatch.StartNew();
            // With no reply, the inline call gives up and returns null instead of blocking.
            Assert.Null(link.ConnectInline("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port));
            Assert.True(watch.ElapsedMilliseconds < 5000, watch.ElapsedMilliseconds + " ms");
            silent.Stop();
        }

        [Fact]
        public void StatisticsAreExtendedFromVersion4_2_5_35()
        {
            Connect();
            EFTSRVStats stats = link.DoStatsRequestInline().Stats;
            Assert.Equal(2.25, stats.TxnRateAverage);
            Assert.Equal(2, stats.NumOfClients);
            Assert.Equal(120, stats.TotalTxnTx);
            Assert.Equal(5, stats.NumOfTxnQueuedMax);
            Assert.Equal(new[] { 2, 2, 2 }, new[] { stats.NumOfRoutes, stats.NumOfLinks, stats.NumOfLines });
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), stats.StartTime);
            Assert.Equal(new Version("4.2.5.40"), stats.EftServerVersion);
            Assert.Equal("SRVA0001", stats.ServerIdent);
            Assert.Equal("7100", stats.ServerIPPort);
            Assert.Equal('1', stats.TaskBarIconStatus);
            // In this seed, routing and socket tracing are on and server tracing is off.
            Assert.True(stats.TraceOptionRouting && !stats.TraceOptionServer && stats.TraceOptionSocket);
            Assert.Equal("trace.log", stats.TraceFilename);
            Assert.Equal(50000, stats.ExceptionLogSize);

            // Passing false asks for the basic statistics: counters such as TotalTxnTx still
            // arrive, but ServerIdent stays empty.
            EFTSRVMsgStatsGeneral basic = Await<EFTSRVMsgStatsGeneral>(h => link.OnStatsGeneral += (s, m) => h(m), () => link.DoStatsRequest(false));
            Assert.Equal(120, basic.Stats.TotalTxnTx);
            Assert.Equal("", basic.Stats.ServerIdent);
        }

        [Fact]
        public void AnOlderServerGetsTheBasicStatisticsAndRoutes()
        {
            int oldPort = FreePort();
            EftSrvStub old = StartStub("serverB.txt", IPAddress.Loopback, oldPort);
            try
            {
                Assert.Equal("4.2.5.30", link.ConnectInline("127.0.0.1", oldPort).EFTSRVVersion);
                EFTSRVStats stats = link.DoStatsRequestInline().Stats;
                Assert.Equal(20, stats.TotalTxnTx);
                Assert.Equal("", stats.ServerIdent);
                EFTSRVRoute route = link.DoRouteListInline().Routes.Single();
                Assert.Equal("LOCAL", route.RouteName);
                Assert.Equal("0000", route.RouteHostID);
                Assert.Equal(0, route.RouteNII);
                // A count of one returns a single client.
                Assert.Equal("POS00009", link.DoClientListInline(1).Clients.Single().ClientID);
            }
            finally
            {
                old.Stop();
            }
        }

        [Fact]
        public void ListsRoutesLinksLinesAndClients()
        {
            Connect();
            EFTSRVRoute[] routes = link.DoRouteListInline().Routes.ToArray();
            // Routes come back in seed order.
            Assert.Equal(new[] { "VISA", "AMEX" }, routes.Select(r => r.RouteName));
            Assert.Equal("00000001", routes[0].RouteHostID);
            Assert.Equal("CLIENT01", routes[0].RouteClientID);
            Assert.Equal(5, routes[0].RouteNII);
            Assert.Equal(-1, routes[1].RouteNII);
            Assert.Equal("SHA0000000000002", routes[1].RouteSHAOverride);
            Assert.Equal("BACKUPLINK", routes[1].RouteLinkName);
            // With false the route list is basic, and the first route's host ID reads "0000"
            // instead of the "00000001" the default call gave.
            EFTSRVMsgStatsRouteList basic = Await<EFTSRVMsgStatsRouteList>(h => link.OnRouteList += (s, m) => h(m), () => link.DoRouteList(false));
            Assert.Equal("0000", basic.Routes[0].RouteHostID);

            // The method group link.DoLinkList can be passed as the request because it takes no
            // arguments.
            EFTSRVLink[] links = Await<EFTSRVMsgStatsLinkList>(h => link.OnLinkList += (s, m) => h(m), link.DoLinkList).Links.ToArray();
            Assert.Equal(new[] { "HOSTLINK", "BACKUPLINK" }, links.Select(l => l.LinkName));
            Assert.Equal(new[] { LinkStatusEnum.CONNECTED, LinkStatusEnum.IDLE }, links.Select(l => l.LinkStatus).ToArray());
            // In the list reply HOSTLINK carries only TCP1, while its properties reply lists both
            // TCP1 and DIAL1.
            Assert.Equal("TCP1", links[0].LinkLines.Single().LineName);
            Assert.Equal(2, link.DoLinkListInline().Links.Count);

            EFTSRVLine[] lines = Await<EFTSRVMsgStatsLineList>(h => link.OnLineList += (s, m) => h(m), link.DoLineList).Lines.ToArray();
            Assert.Equal(new[] { LineTypeEnum.TCPIP, LineTypeEnum.P66_DIALUP }, lines.Select(l => l.LineType).ToArray());
            Assert.Equal(new[] { LineStatusEnum.Connected, LineStatusEnum.Idle }, lines.Select(l => l.LineStatus).ToArray());
            Assert.Equal(new[] { 1, 2 }, lines.Select(l => l.LinePriority));
            Assert.Equal("DIAL1", link.DoLineListInline().Lines[1].LineName);

            EFTSRVClient[] clients = link.DoClientListInline().Clients.ToArray();
            // The first client is another server, addressed by IP; the second has "LocalNode" as
            // its address.
            Assert.Equal(new[] { "127.0.0.2", "LocalNode" }, clients.Select(c => c.ClientAddress));
            Assert.Equal("SRVB0001", clients[0].ClientID);
            Assert.Equal("CONNECTED", clients[0].ClientStatus);
            Assert.Equal(40, clients[0].ClientTXCount);
            Assert.Equal(79, clients[1].ClientRXCount);
            // Asking for one client with the further argument 75 yields POS00001, which is the
            // second entry of the full list, not the first.
            EFTSRVMsgStatsClientList page = Await<EFTSRVMsgStatsClientList>(h => link.OnClientList += (s, m) => h(m), () => link.DoClientList(1, 75));
            Assert.Equal("POS00001", page.Clients.Single().ClientID);
        }

        [Fact]
        public void ClientsAreFetchedAPageAtATimeWithNoneMissed()
        {
            // Range(2, 158) yields POS00002 to POS00159; with the two clients already in
            // serverA.txt that makes 160.
            string[] added = Enumerable.Range(2, 158).Select(i => "POS" + i.ToString("D5")).ToArray();
            // GetTempFileName creates the file; WriteAllLines replaces its content with the
            // serverA seed plus one client line per added ID, and the finally block deletes it.
            string seed = Path.GetTempFileName();
            File.WriteAllLines(seed, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seeds", "serverA.txt"))
                .Concat(added.Select(id => "client|" + id + "|CONNECTED|LocalNode|1|1")));
            int manyPort = FreePort();
            EftSrvStub many = StartStub(seed, IPAddress.Loopback, manyPort);
            try
            {
                link.ConnectInline("127.0.0.1", manyPort);
                // The client count from statistics is passed on as the number to fetch.
                int numClients = link.DoStatsRequestInline().Stats.NumOfClients;
                Assert.Equal(160, numClients);
                // The result must list all 160 IDs in seed order, with none missing or repeated.
                Assert.Equal(new[] { "SRVB0001", "POS00001" }.Concat(added), link.DoClientListInline(numClients).Clients.Select(c => c.ClientID));
            }
            finally
            {
                many.Stop();
                File.Delete(seed);
            }
        }

        [Fact]
        public void LinkAndLinePropertiesAndTheHostIdsOfAnIpLine()
        {
            Connect();
            EFTSRVLink hostLink = link.DoLinkPropertiesInline("HOSTLINK").Link;
            Assert.True(hostLink.LinkSuccess);
            Assert.Equal(LinkStatusEnum.CONNECTED, hostLink.LinkStatus);
            // The properties reply gives HOSTLINK both lines, in order.
            Assert.Equal(new[] { "TCP1", "DIAL1" }, hostLink.LinkLines.Select(l => l.LineName));
            // An unknown link still produces a reply, with LinkSuccess false, not an exception or
            // a missing event.
            EFTSRVMsgStatsLinkProperties unknownLink = Await<EFTSRVMsgStatsLinkProperties>(h => link.OnLinkProperties += (s, m) => h(m), () => link.DoLinkProperties("NOLINK"));
            Assert.False(unknownLink.Link.LinkSuccess);

            EFTSRVLine tcp = link.DoLinePropertiesInline("TCP1").Line;
            Assert.True(tcp.LineSuccess);
            Assert.Equal(LineTypeEnum.TCPIP, tcp.LineType);
            Assert.Equal(LineHeaderTypeEnum.TPDU, tcp.LineHeaderType);
            Assert.Equal(5, tcp.LineNII);
            Assert.Equal("127.0.0.1", tcp.LineHostServerAddress);
            Assert.Equal(5000, tcp.LineHostServerPort);
            Assert.Equal(30, tcp.LineTimeout);
            Assert.Equal(2, tcp.LineNonEFTSRVMode);
            Assert.Equal(7, tcp.LineNetID);
            Assert.Equal(80, tcp.LineTxCount);
            EFTSRVLine dial = Await<EFTSRVMsgStatsLineProperties>(h => link.OnLineProperties += (s, m) => h(m), () => link.DoLineProperties("DIAL1")).Line;
            Assert.Equal("0298765432", dial.LinePhoneNumber);
            // The COM port keeps its trailing blanks; the field is compared untrimmed.
            Assert.Equal("COM1  ", dial.LineCOMPort);
            Assert.True(dial.LineHangupFlag);
            Assert.False(dial.LineQuickConnectFlag);
            Assert.Equal(3, dial.LineDialRetries);
            // An unknown line answers with LineSuccess false.
            Assert.False(link.DoLinePropertiesInline("NOLINE").Line.LineSuccess);

            // Host IDs are listed per IP line; "00" marks success here, and the two hosts keep
            // their seed order.
            EFTSRVMsgStatsHostIDListForIPLine hosts = link.DoHostIDListForIPLineInline("TCP1");
            Assert.Equal("00", hosts.ResponseCode);
            Assert.Equal(new[] { "00000001", "00000002" }, hosts.IpLineHostIDList.Select(h => h.HostID));
            Assert.Equal(new[] { InterfaceStatusEnum.CONNECTED, InterfaceStatusEnum.IDLE }, hosts.IpLineHostIDList.Select(h => h.InterfaceStatus).ToArray());
            // An unknown line gives a code other than "00" and an empty list, not a null one.
            EFTSRVMsgStatsHostIDListForIPLine unknown = Await<EFTSRVMsgStatsHostIDListForIPLine>(h => link.OnHostIDListForIPLine += (s, m) => h(m), () => link.DoHostIDListForIPLine("NOLINE"));
            Assert.NotEqual("00", unknown.ResponseCode);
            Assert.Empty(unknown.IpLineHostIDList);
        }

        [Fact]
        public void ExceptionCountAndListWithTheCnpError()
        {
            Connect();
            // The count from the inline call and the count from the event must agree.
            Assert.Equal(2, link.DoExceptionCountInline().ExceptionCount);
            Assert.Equal(2, Await<EFTSRVMsgExceptionCount>(h => link.OnExceptionCount += (s, m) => h(m), link.DoExceptionCount).ExceptionCount);

            EFTSRVException[] list = link.DoExceptionListInline().Exceptions.ToArray();
            Assert.Equal(new DateTime(2026, 12, 1, 8, 15, 0), list[0].ExceptionWhen);
            Assert.Equal("TCP1", list[0].ExceptionName);
            Assert.Equal(ExceptionTypeEnum.EXC_TCP_CONNECT, list[0].ExceptionType);
            // The TCP connect exception carries CNPError 0; the second entry carries a CNP error
            // of 12 and its own exception type.
            Assert.Equal(0, list[0].CNPError);
            Assert.Equal("DIAL1", list[1].ExceptionName);
            Assert.Equal(12, list[1].CNPError);
            Assert.Equal(ExceptionTypeEnum.EXC_ARGENT_CLNP_ERROR, list[1].ExceptionType);
            Assert.Equal(2, Await<EFTSRVMsgExceptionList>(h => link.OnExceptionList += (s, m) => h(m), link.DoExceptionList).Exceptions.Count);
        }

        [Fact]
        public void RemoteRegistryWriteReadAndReload()
        {
            Connect();
            // Before any write the value is absent, and ValueExists is false rather than the call
            // failing.
            EFTSRVMsgRemoteRegistry missing = link.DoRemoteRegistryReadInline(EftSrvLink.RemoteRegCmdRegRootEnum.LocalMachine, "SOFTWARE\\TEST", "VALUE", EftSrvLink.RemoteRegCmdRegTypeEnum.String);
            Assert.False(missing.ValueExists);

            // The write's reply is not checked; the read that follows proves it.
            link.DoRemoteRegistryWriteInline(EftSrvLink.RemoteRegCmdRegRootEnum.LocalMachine, "SOFTWARE\\TEST", "VALUE", EftSrvLink.RemoteRegCmdRegTypeEnum.String, "written");
            EFTSRVMsgRemoteRegistry read = Await<EFTSRVMsgRemoteRegistry>(h => link.OnRemoteRegistry += (s, m) => h(m),
                () => link.DoRemoteRegistryRead(EftSrvLink.RemoteRegCmdRegRootEnum.LocalMachine, "SOFTWARE\\TEST", "VALUE", EftSrvLink.RemoteRegCmdRegTypeEnum.String));
            Assert.True(read.ValueExists);
            Assert.Equal("written", read.RespData);
            // RespLength is the character count of "written", 7.
            Assert.Equal(7, read.RespLength);
            // The same key and value under another root is absent, so values are kept apart by
            // root.
            Assert.False(link.DoRemoteRegistryReadInline(EftSrvLink.RemoteRegCmdRegRootEnum.CurrentUser, "SOFTWARE\\TEST", "VALUE", EftSrvLink.RemoteRegCmdRegTypeEnum.String).ValueExists);

            // Reload is only checked for a non-null reply, on both paths.
            Assert.NotNull(link.DoRemoteRegistryReloadInline());
            Assert.NotNull(Await<EFTSRVMsgRemoteRegistryReload>(h => link.OnRemoteRegistryReload += (s, m) => h(m), link.DoRemoteRegistryReload));
        }

        [Fact]
        public void ConfigServerPageResetStatisticsAndSetupTraceChangeTheExtendedStatistics()
        {
            Connect();
            EFTSRVMsgStatsConfigServerPageRequest page = new EFTSRVMsgStatsConfigServerPageRequest();
            page.ServerIPAddress = "127.0.0.9";
            page.ServerIPPort = "7200";
            page.ServerIdent = "NEWIDENT";
            page.ServerPassword = "pw";
            // Each change is sent twice, inline and through the event, and both must answer "00",
            // so sending the same page or request again is accepted.
            Assert.Equal("00", link.DoConfigServerPageInline(page).ResponseCode);
            Assert.Equal("00", Await<EFTSRVMsgStatsConfigServerPage>(h => link.OnConfigServerPage += (s, m) => h(m), () => link.DoConfigServerPage(page)).ResponseCode);
            Assert.Equal("00", link.DoResetStatisticsInline(new EFTSRVMsgStatsResetStatisticsRequest()).ResponseCode);
            Assert.Equal("00", Await<EFTSRVMsgStatsResetStatistics>(h => link.OnResetStatistics += (s, m) => h(m),
                () => link.DoResetStatistics(new EFTSRVMsgStatsResetStatisticsRequest())).ResponseCode);
            EFTSRVMsgStatsSetupTraceRequest trace = new EFTSRVMsgStatsSetupTraceRequest();
            trace.TraceOptionServer = true;
            trace.TraceSizeLimit = 2048;
            trace.TraceFilename = "new.trc";
            trace.ExceptionLogName = "new.exc";
            Assert.Equal("00", link.DoSetupTraceInline(trace).ResponseCode);
            Assert.Equal("00", Await<EFTSRVMsgStatsSetupTrace>(h => link.OnSetupTrace += (s, m) => h(m), () => link.DoSetupTrace(trace)).ResponseCode);

            // true is passed explicitly to get the extended statistics, which hold the configured
            // fields.
            EFTSRVStats stats = link.DoStatsRequestInline(true).Stats;
            Assert.Equal("127.0.0.9", stats.ServerIPAddress);
            Assert.Equal("7200", stats.ServerIPPort);
            Assert.Equal("NEWIDENT", stats.ServerIdent);
            // The task-bar status was '1' before, and none of the requests above sets it, yet it
            // now reads '0'.
            Assert.Equal('0', stats.TaskBarIconStatus);
            // Reset cleared the counters (TotalTxnTx was 120 in the seed) but not the
            // configuration, since two routes remain.
            Assert.Equal(0, stats.TotalTxnTx);
            Assert.Equal(0, stats.TxnRatePeak);
            Assert.Equal(2, stats.NumOfRoutes);
            // Routing tracing, on in the seed, is now off because the trace request set only
            // server tracing, so the setup replaces every trace option.
            Assert.True(stats.TraceOptionServer && !stats.TraceOptionRouting);
            Assert.Equal(2048, stats.TraceSizeLimit);
            Assert.Equal("new.trc", stats.TraceFilename);
            // ExceptionLogEnabled also reads false, since the trace request left it unset.
            Assert.False(stats.ExceptionLogEnabled);
            Assert.Equal("new.exc", stats.ExceptionLogName);
        }

        [Fact]
        public void InsertRenameAndDeleteARoute()
        {
            Connect();
            // One request object serves both insert and rename: with OriginalRouteName unset it
            // adds a route, and once it is set it renames that route.
            EFTSRVMsgStatsInsertRouteRequest insert = new EFTSRVMsgStatsInsertRouteRequest();
            insert.Route = new EFTSRVRoute("MC");
            insert.Route.RouteHostID = "00000003";
            insert.Route.RouteClientID = "CLIENT03";
            insert.Route.RouteNII = 12;
            insert.Route.RouteLinkName = "HOSTLINK";
            Assert.Equal("00", link.DoInsertRouteInline(insert).ResponseCode);
            // New routes are appended after VISA and AMEX.
            EFTSRVRoute added = link.DoRouteListInline().Routes.Last();
            Assert.Equal("MC", added.RouteName);
            Assert.Equal("00000003", added.RouteHostID);
            Assert.Equal("CLIENT03", added.RouteClientID);
            Assert.Equal(12, added.RouteNII);

            insert.OriginalRouteName = "MC";
            insert.Route.RouteName = "MASTERCARD";
            Assert.Equal("00", Await<EFTSRVMsgStatsInsertRoute>(h => link.OnInsertRoute += (s, m) => h(m), () => link.DoInsertRoute(insert)).ResponseCode);
            // Renaming leaves three routes and keeps the renamed one in its position.
            Assert.Equal(new[] { "VISA", "AMEX", "MASTERCARD" }, link.DoRouteListInline().Routes.Select(r => r.RouteName));

            Assert.Equal("00", link.DoDeleteRouteInline(new EFTSRVMsgStatsDeleteRouteRequest("MASTERCARD")).ResponseCode);
            // Deleting the same name a second time fails with a code other than "00".
            Assert.NotEqual("00", Await<EFTSRVMsgStatsDeleteRoute>(h => link.OnDeleteRoute += (s, m) => h(m), () => link.DoDeleteRoute(new EFTSRVMsgStatsDeleteRouteRequest("MASTERCARD"))).ResponseCode);
            Assert.Equal(2, link.DoRouteListInline().Routes.Count);
        }

        [Fact]
        public void InsertRenameAndDeleteALink()
        {
            Connect();
            EFTSRVMsgStatsInsertLinkRequest insert = new EFTSRVMsgStatsInsertLinkRequest();
            insert.Link = new EFTSRVLink("NEWLINK");
            // Lines are added in the reverse of HOSTLINK's order, and the properties reply keeps
            // the order given.
            insert.Link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("DIAL1"));
            insert.Link.LinkLines.Add(new EFTSRVLink.EFTSRVLinkLines("TCP1"));
            Assert.Equal("00", link.DoInsertLinkInline(insert).ResponseCode);
            Assert.Equal(new[] { "DIAL1", "TCP1" }, link.DoLinkPropertiesInline("NEWLINK").Link.LinkLines.Select(l => l.LineName));

            insert.OriginalLinkName = "NEWLINK";
            insert.Link.LinkName = "RENAMED";
            Assert.Equal("00", Await<EFTSRVMsgStatsInsertLink>(h => link.OnInsertLink += (s, m) => h(m), () => link.DoInsertLink(insert)).ResponseCode);
            // RENAMED replaces NEWLINK at the end instead of adding a fourth link.
            Assert.Equal(new[] { "HOSTLINK", "BACKUPLINK", "RENAMED" }, link.DoLinkListInline().Links.Select(l => l.LinkName));

            Assert.Equal("00", Await<EFTSRVMsgStatsDeleteLink>(h => link.OnDeleteLink += (s, m) => h(m), () => link.DoDeleteLink(new EFTSRVMsgStatsDeleteLinkRequest("RENAMED"))).ResponseCode);
            // A second delete of the same link is refused.
            Assert.NotEqual("00", link.DoDeleteLinkInline(new EFTSRVMsgStatsDeleteLinkRequest("RENAMED")).ResponseCode);
        }

        [Fact]
        public void InsertRenameAndDeleteALine()
        {
            Connect();
            EFTSRVMsgStatsInsertLineRequest insert = new EFTSRVMsgStatsInsertLineRequest();
            insert.Line = new EFTSRVLine();
            insert.Line.LineName = "TCP2";
            insert.Line.LineType = LineTypeEnum.TCPIP;
            insert.Line.LinePriority = 3;
            insert.Line.LineHostServerAddress = "127.0.0.5";
            insert.Line.LineNetID = 9;
            insert.Line.LineNewIPPort = 6001;
            Assert.Equal("00", link.DoInsertLineInline(insert).ResponseCode);
            EFTSRVLine added = link.DoLinePropertiesInline("TCP2").Line;
            Assert.Equal(LineTypeEnum.TCPIP, added.LineType);
            Assert.Equal(3, added.LinePriority);
            // LineHeaderType was never set on the request, and the stored line reports INTER_BYTE.
            Assert.Equal(LineHeaderTypeEnum.INTER_BYTE, added.LineHeaderType);
            Assert.Equal("127.0.0.5", added.LineHostServerAddress);
            Assert.Equal(9, added.LineNetID);
            Assert.Equal(6001, added.LineNewIPPort);

            insert.OriginalLineName = "TCP2";
            insert.Line.LineName = "TCP3";
            Assert.Equal("00", Await<EFTSRVMsgStatsInsertLine>(h => link.OnInsertLine += (s, m) => h(m), () => link.DoInsertLine(insert)).ResponseCode);
            // TCP3 takes TCP2's place at the end of the line list.
            Assert.Equal(new[] { "TCP1", "DIAL1", "TCP3" }, link.DoLineListInline().Lines.Select(l => l.LineName));

            Assert.Equal("00", Await<EFTSRVMsgStatsDeleteLine>(h => link.OnDeleteLine += (s, m) => h(m), () => link.DoDeleteLine(new EFTSRVMsgStatsDeleteLineRequest("TCP3"))).ResponseCode);
            Assert.NotEqual("00", link.DoDeleteLineInline(new EFTSRVMsgStatsDeleteLineRequest("TCP3")).ResponseCode);
        }

        [Fact]
        public void StartAndStopALineThenDialHangUpAndAskTheStatusOfAHost()
        {
            Connect();
            Assert.Equal("00", link.DoStartStopLineInline("DIAL1", true).ResponseCode);
            // DIAL1 is second in the line list, hence Lines[1].
            Assert.Equal(LineStatusEnum.Connected, link.DoLineListInline().Lines[1].LineStatus);
            Assert.Equal("00", Await<EFTSRVMsgStatsStartStopLine>(h => link.OnStartStopLine += (s, m) => h(m), () => link.DoStartStopLine("DIAL1", false)).ResponseCode);
            Assert.Equal(LineStatusEnum.Idle, link.DoLinePropertiesInline("DIAL1").Line.LineStatus);
            // Starting an unknown line is refused.
            Assert.NotEqual("00", link.DoStartStopLineInline("NOLINE", true).ResponseCode);

            // Dial, hang-up and status act on the host named by link.HostID, so it is set before
            // those calls.
            link.HostID = "00000001";
            Assert.Equal(LinkStatusEnum.IDLE, link.DoLineStatusInline(true).LinkStatus);
            link.DoLineDialInline(true);
            EFTSRVMsgLinkManagement status = link.DoLineStatusInline(true);
            Assert.Equal("121", status.ResponseCode);
            Assert.Equal(LinkStatusEnum.CONNECTED, status.LinkStatus);
            Assert.Equal(InterfaceStatusEnum.CONNECTED, status.InterfaceStatus);
            Assert.True(status.ReadyFlag);
            link.DoLineHangUpInline(true);
            status = Await<EFTSRVMsgLinkManagement>(h => link.OnLineStatus += (s, m) => h(m), () => link.DoLineStatus(true));
            Assert.Equal(LinkStatusEnum.IDLE, status.LinkStatus);
            Assert.Equal(InterfaceStatusEnum.IDLE, status.InterfaceStatus);
            Assert.False(status.ReadyFlag);

            // An ID the stub does not know gives ERROR for both link and interface status, not a
            // failed call.
            link.HostID = "99999999";
            status = link.DoLineStatusInline(true);
            Assert.Equal(LinkStatusEnum.ERROR, status.LinkStatus);
            Assert.Equal(InterfaceStatusEnum.ERROR, status.InterfaceStatus);
        }

        [Fact]
        public void AnAs2805RequestComesBackThroughTheServer()
        {
            Connect();
            string message = "\u0002\u0000\u0060\u0000\u0001\u0000\u0000\u0008\u0000\u0082\u00ff0800";
            // The string is sent unchanged, and the reply must hold exactly the bytes
            // DirectEncoding.DIRECT gives for it, so nothing is added, dropped or re-encoded on
            // the way through the server.
            EFTSRVMsgAS2805 resp = link.DoSendAS2805Inline(message);
            Assert.Equal(DirectEncoding.DIRECT.GetBytes(message), resp.AS2805Msg);
            // The event path is checked with a shorter text request, whose four bytes come back as
            // sent.
            EFTSRVMsgAS2805 viaEvent = Await<EFTSRVMsgAS2805>(h => link.OnAS2805Resp += (s, m) => h(m), () => link.DoSendAS2805("0810"));
            Assert.Equal(new byte[] { 0x30, 0x38, 0x31, 0x30 }, viaEvent.AS2805Msg);
        }

        [Fact]
        public void AFrameSplitAcrossTwoReadsIsJoinedBeforeItIsParsed()
        {
            // Set before connecting, so the change is in place before the stub sends any reply.
            stub.SplitReplies = true;
            Connect();
            EFTSRVStats stats = link.DoStatsRequestInline(true).Stats;
            Assert.Equal(120, stats.TotalTxnTx);
            // Both values parse correctly only if the two reads were joined into one frame before
            // parsing.
            Assert.Equal("exceptions.log", stats.ExceptionLogName);
        }

        [Fact]
        public void CollectAllDetailsOfOneServer()
        {
            // DoCollectAllDetails connects by itself, so Connect is not called first; all eight
            // flags are true.
            EFTSRV server = link.DoCollectAllDetails("127.0.0.1", port, true, true, true, true, true, true, true, true);
            Assert.Equal("4.2.5.40", server.EFTSRVVersion);
            Assert.Equal("SRVA0001", server.Stats.ServerIdent);
            Assert.Equal(2, server.Clients.Count);
            Assert.Equal(2, server.Routes.Count);
            Assert.Equal(new[] { "TCP1", "DIAL1" }, server.Links[0].LinkLines.Select(l => l.LineName));
            Assert.Equal(5000, server.Lines[0].LineHostServerPort);
            Assert.Equal(2, server.Lines[0].IpLineHostIDList.Count);
            // The dial line DIAL1 gets an empty host ID list, while the IP line TCP1 gets two
            // entries.
            Assert.Empty(server.Lines[1].IpLineHostIDList);
            // UniqueKey differs from the server's ServerIdent.
            Assert.Equal("SRVA-UNIQUE-0001", server.UniqueKey);
            Assert.Equal(2, server.ExceptionCount);
        }
    }

    public class EFTSRVHierarchyTests
    {
        [Fact]
        public void BuildsTheTreeOfServersFromTheirClientLists()
        {
            int port = EftSrvLinkTests.FreePort();
            EftSrvStub a = EftSrvLinkTests.StartStub("serverA.txt", IPAddress.Parse("127.0.0.1"), port);
            EftSrvStub b = EftSrvLinkTests.StartStub("serverB.txt", IPAddress.Parse("127.0.0.2"), port);
            try
            {
                EFTSRV top = new EFTSRVHierarchy().BuildEFTSRVHierarchy("127.0.0.1", port);
                Assert.Equal("4.2.5.40", top.EFTSRVVersion);
                // Server A lists two clients, but only the one at B's address becomes a child; the
                // LocalNode client is not walked.
                EFTSRV child = top.Children.Single();
                Assert.Equal("4.2.5.30", child.EFTSRVVersion);
                Assert.Equal("LOCAL", child.Routes.Single().RouteName);
                Assert.Equal("LINE1", child.Lines.Single().LineName);
                Assert.Empty(child.Lines[0].IpLineHostIDList);
                Assert.Equal("SRVB-UNIQUE-0001", child.UniqueKey);
                Assert.Empty(child.Children);
            }
            finally
            {
                a.Stop();
                b.Stop();
            }
        }

        [Fact]
        public void AServerThatListsItsParentAmongItsClientsIsNotWalkedAgain()
        {
            string seed = Path.GetTempFileName();
            // B's seed gets an extra client at A's address, so the walk could reach A again
            // through B.
            File.WriteAllLines(seed, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seeds", "serverB.txt"))
                .Concat(new[] { "client|SRVA0001|CONNECTED|127.0.0.1|40|39" }));
            int port = EftSrvLinkTests.FreePort();
            EftSrvStub a = EftSrvLinkTests.StartStub("serverA.txt", IPAddress.Parse("127.0.0.1"), port);
            EftSrvStub b = EftSrvLinkTests.StartStub(seed, IPAddress.Parse("127.0.0.2"), port);
            try
            {
                // Runs on a task with a 20-second limit, so a walk that loops between A and B
                // fails instead of hanging.
                System.Threading.Tasks.Task<EFTSRV> walk = System.Threading.Tasks.Task.Run(() => new EFTSRVHierarchy().BuildEFTSRVHierarchy("127.0.0.1", port));
                Assert.True(walk.Wait(20000));
                EFTSRV child = walk.Result.Children.Single();
                // The appended client is B's second, at index 1, after its seed client.
                Assert.Equal("127.0.0.1", child.Clients[1].ClientAddress);
                // A is not visited again as a child of B.
                Assert.Empty(child.Children);
            }
            finally
            {
                a.Stop();
                b.Stop();
                File.Delete(seed);
            }
        }
    }
}
