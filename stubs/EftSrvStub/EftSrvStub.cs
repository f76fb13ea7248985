// Stand-in for an EFTSRV comms server, which can't be had here. It answers every request that
// DrameNo.EftSrvLink sends, from the state in a plain-text seed file (see seeds/), and dials no
// real line or host: AS2805 requests come back as they were sent, as from a loopback host.
// Run: mono EftSrvStub.exe <address> <port> <seed file>; tests start it in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DrameNo;

namespace DrameNo.Stubs
{
    public class EftSrvStub
    {
        // The line properties after name, type and status, in wire order: name and width.
        // Numbers are zero-padded on the left, text space-padded on the right.
        static readonly string[] LineFields =
        {
            "priority:2", "enabled:1", "phone:20", "comport:6", "hangup:1", "quickconnect:1",
            "blinddial:1", "leasedline:1", "nacsignon:1", "audibleconnect:1", "tapi:1", "stopras:1",
            "fillpolls:3", "polladdress:3", "carrierwait:3", "timeout:4", "headertype:1", "nii:4",
            "niifrommsg:1", "posame:12", "hostaddress:12", "hostserveraddress:20", "hostserverport:4",
            "autostart:1", "pvc:1", "svc:1", "x25host:20", "reverse:1", "packetsize:8", "idletimer:1",
            "idletime:4", "cud:40", "dlltranslate:1", "dllname:40", "noneftsrvmode:2", "netid:2",
            "localaddress:30", "autorestart:1", "dialretries:2", "reflect:1", "engmode:1",
            "linespeed:1", "newipport:6"
        };
        static readonly string[] NumericFields =
        {
            "priority", "fillpolls", "polladdress", "carrierwait", "timeout", "nii", "hostserverport",
            "packetsize", "idletime", "noneftsrvmode", "netid", "dialretries", "newipport"
        };
        class Line
        {
            public string Name, Type, Status;
            public Dictionary<string, string> Props = new Dictionary<string, string>();
            public List<string[]> HostIDs = new List<string[]>();
        }

        readonly object state = new object();
        string version = "4.2.5.40", copyright = "", startTime = "";
        double[] rates = new double[3];
        // clients peak, total tx, total rx, discarded tx, discarded rx, queued, queued max
        int[] counters = new int[7];
        // server IP, port, ident, password, current IP, task bar icon
        string[] server = { "", "", "", "", "", "0" };
        // 8 trace flags, trace size, trace file, exception log enabled, name, size
        string[] trace = { "00000000", "0", "", "0", "", "0" };
        List<string[]> routes = new List<string[]>();      // name, client id, host id, NII, SHA, link
        List<string[]> links = new List<string[]>();       // name, status, line names (comma-separated)
        List<Line> lines = new List<Line>();
        List<string[]> clients = new List<string[]>();     // id, status, address, tx, rx
        List<string> exceptions = new List<string>();      // "when,name,type"
        Dictionary<string, string> registry = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> dialled = new Dictionary<string, string>();

        TcpListener listener;
        readonly List<TcpClient> connections = new List<TcpClient>();

        /// <summary>Each reply is written in two parts, a moment apart.</summary>
        public bool SplitReplies;
        /// <summary>How many hello replies the clients have sent.</summary>
        public int HelloReplies;
        /// <summary>How many connections have been accepted.</summary>
        public int Accepted { get { lock (connections) return connections.Count; } }

        public EftSrvStub(string seedFile)
        {
            foreach (string raw in File.ReadAllLines(seedFile))
            {
                if (raw.Trim() == "" || raw.StartsWith("#"))
                    continue;
                string[] f = raw.Split('|');
                string[] rest = f.Skip(1).ToArray();
                switch (f[0])
                {
                    case "version": version = f[1]; break;
                    case "copyright": copyright = f[1]; break;
                    case "start": startTime = f[1]; break;
                    case "rates": rates = rest.Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray(); break;
                    case "counters": counters = rest.Select(int.Parse).ToArray(); break;
                    case "server": server = rest; break;
                    case "trace": trace = rest; break;
                    case "route": routes.Add(rest); break;
                    case "link": links.Add(rest); break;
                    case "client": clients.Add(rest); break;
                    case "exception": exceptions.Add(string.Join(",", rest)); break;
                    case "registry": registry[f[1] + "|" + f[2] + "|" + f[3]] = f[4]; break;
                    case "hostid": FindLine(f[1]).HostIDs.Add(new[] { f[2], f[3] }); break;
                    case "line":
                        Line line = new Line { Name = f[1], Type = f[2], Status = f[3] };
                        foreach (string p in f.Skip(4))
                            line.Props[p.Split('=')[0]] = p.Substring(p.IndexOf('=') + 1);
                        lines.Add(line);
                        break;
                }
            }
        }

        public void Start(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (connections)
                foreach (TcpClient c in connections)
                    c.Close();
        }

        public static void Main(string[] args)
        {
            EftSrvStub stub = new EftSrvStub(args[2]);
            stub.Start(IPAddress.Parse(args[0]), int.Parse(args[1]));
            Console.WriteLine("EFTSRV stand-in " + stub.version + " listening on " + args[0] + ":" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (connections)
                        connections.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            string blank = new string(' ', 41);
            try
            {
                Write(stream, '8', blank + version.PadRight(16));
                Write(stream, '6', Pad(server[2], 8).PadRight(41));
                byte[] head = new byte[2];
                while (ReadFully(stream, head, 2))
                {
                    int length = head[0] + head[1] * 256;
                    byte[] rest = new byte[length - 2];
                    if (!ReadFully(stream, rest, rest.Length))
                        break;
                    string frame = DirectEncoding.DIRECT.GetString(head) + DirectEncoding.DIRECT.GetString(rest);
                    string reply;
                    char type = frame[2];
                    lock (state)
                        reply = Handle(type, frame.Substring(15, 16).Trim(), frame.Substring(47));
                    if (reply != null)
                        Write(stream, type == '1' ? '5' : type, frame.Substring(6, 41) + reply);
                }
            }
            catch (Exception)
            {
                // the client went away
            }
            client.Close();
        }

        static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) <= 0)
                    return false;
            return true;
        }

        void Write(NetworkStream stream, char type, string body)
        {
            int length = body.Length + 6;
            ushort crc = Utils.GenCRC(body, body.Length);
            string frame = new string(new[] { (char)(length % 256), (char)(length / 256), type, ' ',
                (char)(crc % 256), (char)(crc / 256) }) + body;
            byte[] bytes = DirectEncoding.DIRECT.GetBytes(frame);
            int first = SplitReplies ? bytes.Length / 2 : bytes.Length;
            stream.Write(bytes, 0, first);
            if (first < bytes.Length)
            {
                stream.Flush();
                Thread.Sleep(300);
                stream.Write(bytes, first, bytes.Length - first);
            }
        }

        // The reply body from offset 47, or null where the request gets no reply.
        string Handle(char type, string host, string payload)
        {
            switch (type)
            {
                case '7':
                    HelloReplies++;
                    return null;
                case '2':
                    return payload;
                case '1':
                    return LinkManagement(host, payload[0]);
                case 'H':
                    return payload[0] + Stats(payload[0], payload.Substring(1));
            }
            return null;
        }

        // Dial and hang up change the state of the host the request names; status reports it.
        string LinkManagement(string host, char command)
        {
            if (!routes.Any(r => r[2].Trim() == host))
                return command == 'S' ? "3C0" + Pad("NO ROUTE", 10) : null;
            if (command != 'S')
            {
                dialled[host] = command == 'C' ? "CONNECTED" : "IDLE";
                return null;
            }
            string status;
            if (!dialled.TryGetValue(host, out status))
                status = "IDLE";
            return status == "CONNECTED" ? "121" + Pad(status, 10) : "480" + Pad(status, 10);
        }

        string Stats(char sub, string req)
        {
            switch (sub)
            {
                case '1': return General();
                case 'j': return General() + Extended();
                case '2': return List(routes, r => Pad(r[0], 20) + Pad(r[1], 8) + Pad(r[2], 4) + Pad(r[5], 20));
                case 'Z': return List(routes, r => Pad(r[0], 20) + Pad(r[1], 8) + Pad(r[2], 8) + Pad(r[3], 3) + Pad(r[4], 16) + Pad(r[5], 20));
                case '3': return List(links, l => Pad(l[0], 20) + Pad(l[1], 20) + Pad(l[2].Split(',')[0], 27));
                case '4': return List(lines, l => Pad(l.Name, 20) + Pad(l.Type, 20) + Prop(l, LineFields[0]) + Pad(l.Status, 20));
                case '0':
                    int offset = int.Parse(req.Substring(3, 4)), count = int.Parse(req.Substring(7, 2));
                    return List(clients.Skip(offset).Take(count).ToList(),
                        c => Pad(c[0], 8) + Pad(c[1], 12) + Pad(c[2], 20) + Num(c[3], 8) + Num(c[4], 8));
                case '5': return LinkProperties(Name(req, 0));
                case '6': return LineProperties(Name(req, 0));
                case 'l':
                    Line ipLine = FindLine(Name(req, 0));
                    if (ipLine == null)
                        return "01";
                    return "00" + Num(ipLine.HostIDs.Count.ToString(), 2)
                        + string.Concat(ipLine.HostIDs.Select(h => Pad(h[0], 8) + Pad(h[1], 20)));
                case '8': return Num(exceptions.Count.ToString(), 2);
                case '7': return Num(exceptions.Count.ToString(), 2) + string.Join(",", exceptions);
                case '@': return Registry(req);
                case '%': return "";
                case 'a':
                    server = new[] { Name(req, 0), req.Substring(20, 6).Trim(), req.Substring(26, 16).Trim(),
                        req.Substring(42, 16).Trim(), server[4], req.Substring(58, 1) };
                    return "00";
                case 'b':
                    rates = new double[3];
                    counters = new int[7];
                    return "00";
                case 'k':
                    trace = new[] { req.Substring(0, 8), req.Substring(8, 9), req.Substring(17, 40).Trim(),
                        req.Substring(57, 1), req.Substring(58, 40).Trim(), req.Substring(98, 9) };
                    return "00";
                case 'c':
                    return Insert(routes, Name(req, 0), new[] { Name(req, 20), req.Substring(48, 8),
                        req.Substring(40, 8), req.Substring(72, 3), req.Substring(56, 16), Name(req, 75) }, r => r[0]);
                case 'e':
                    int lineCount = int.Parse(req.Substring(40, 3));
                    string[] old = links.Find(l => l[0] == Name(req, 0));
                    string names = string.Join(",", Enumerable.Range(0, lineCount).Select(i => Name(req, 43 + i * 20)));
                    return Insert(links, Name(req, 0), new[] { Name(req, 20), old != null ? old[1] : "IDLE", names }, l => l[0]);
                case 'g': return InsertLine(req);
                case 'd': return Delete(routes, Name(req, 0), r => r[0]);
                case 'f': return Delete(links, Name(req, 0), l => l[0]);
                case 'h': return Delete(lines, Name(req, 0), l => l.Name);
                case 'i':
                    Line started = FindLine(Name(req, 0));
                    if (started == null)
                        return "01";
                    started.Status = req.Substring(20, 2) == "01" ? "Connected" : "Idle";
                    return "00";
            }
            return "99";
        }

        string General()
        {
            return Rate(rates[0]) + Rate(rates[1]) + Rate(rates[2])
                + Num(clients.Count.ToString(), 4) + Num(counters[0].ToString(), 4)
                + Num(counters[1].ToString(), 8) + Num(counters[2].ToString(), 8)
                + Num(counters[3].ToString(), 8) + Num(counters[4].ToString(), 8)
                + Num(counters[5].ToString(), 4) + Num(counters[6].ToString(), 4)
                + Num(routes.Count.ToString(), 4) + Num(links.Count.ToString(), 4) + Num(lines.Count.ToString(), 4)
                + Pad(startTime, 20);
        }

        string Extended()
        {
            return Pad(version, 16) + Pad(copyright, 40) + Pad(server[0], 20) + Pad(server[1], 6)
                + Pad(server[2], 16) + Pad(server[3], 16) + Pad(server[4], 20) + Pad(server[5], 1)
                + trace[0] + Num(trace[1], 9) + Pad(trace[2], 40) + trace[3] + Pad(trace[4], 40) + Num(trace[5], 9);
        }

        string LinkProperties(string name)
        {
            string[] link = links.Find(l => l[0] == name);
            if (link == null)
                return "\0" + Pad(name, 20) + Pad("ERROR", 20) + "0000";
            string[] names = link[2] == "" ? new string[0] : link[2].Split(',');
            return "1" + Pad(link[0], 20) + Pad(link[1], 20) + Num(names.Length.ToString(), 4)
                + string.Concat(names.Select(n => Pad(n, 20)));
        }

        string LineProperties(string name)
        {
            Line line = FindLine(name);
            bool found = line != null;
            if (!found)
                line = new Line { Name = name, Type = "UNKNOWN", Status = "Idle" };
            return (found ? "1" : "0") + Pad(line.Name, 20) + Pad(line.Type, 20) + Pad(line.Status, 20)
                + string.Concat(LineFields.Select(f => Prop(line, f)))
                + Num(Value(line, "tx"), 8) + Num(Value(line, "rx"), 8);
        }

        string InsertLine(string req)
        {
            Line old = FindLine(Name(req, 0));
            Line line = new Line { Name = Name(req, 20), Type = Name(req, 40), Status = old != null ? old.Status : "Idle" };
            if (old != null)
                line.HostIDs = old.HostIDs;
            int index = 60;
            foreach (string field in LineFields)
            {
                int width = int.Parse(field.Split(':')[1]);
                line.Props[field.Split(':')[0]] = req.Substring(index, width).Trim();
                index += width;
            }
            return Insert(lines, Name(req, 0), line, l => l.Name);
        }

        string Registry(string req)
        {
            int pathLength = int.Parse(req.Substring(3, 3));
            string path = req.Substring(6, pathLength);
            int index = 6 + pathLength;
            int keyLength = int.Parse(req.Substring(index, 2));
            string key = req.Substring(index + 2, keyLength);
            index += 2 + keyLength;
            string data = req.Substring(index + 3, int.Parse(req.Substring(index, 3)));
            string name = req[2] + "|" + path + "|" + key;
            string value;
            if (req[0] == '1')
                registry[name] = data;
            if (!registry.TryGetValue(name, out value))
                value = "EMPTY";
            return Num(value.Length.ToString(), 4) + value;
        }

        static string Insert<T>(List<T> list, string originalName, T item, Func<T, string> nameOf)
        {
            int index = list.FindIndex(x => nameOf(x) == originalName);
            if (index >= 0)
                list[index] = item;
            else
                list.Add(item);
            return "00";
        }

        static string Delete<T>(List<T> list, string name, Func<T, string> nameOf)
        {
            return list.RemoveAll(x => nameOf(x) == name) > 0 ? "00" : "01";
        }

        static string List<T>(List<T> list, Func<T, string> record)
        {
            return Num(list.Count.ToString(), 4) + string.Concat(list.Select(record));
        }

        Line FindLine(string name)
        {
            return lines.Find(l => l.Name == name);
        }

        // The wire text of one line property, from its "name:width" entry in LineFields.
        static string Prop(Line line, string spec)
        {
            string field = spec.Split(':')[0];
            int width = int.Parse(spec.Split(':')[1]);
            string value = Value(line, field);
            return NumericFields.Contains(field) || width == 1 ? Num(value, width) : Pad(value, width);
        }

        static string Value(Line line, string field)
        {
            string value;
            return line.Props.TryGetValue(field, out value) ? value : "";
        }

        static string Name(string req, int offset)
        {
            return req.Substring(offset, 20).Trim();
        }

        static string Rate(double rate)
        {
            return Pad(rate.ToString("0.00", CultureInfo.InvariantCulture), 8);
        }

        static string Num(string value, int width)
        {
            return value.Trim().PadLeft(width, '0');
        }

        static string Pad(string value, int width)
        {
            return value.PadRight(width).Substring(0, width);
        }
    }
}
