/*
 * Plain data models hold a server's statistics, settings, routes and links, with no I/O or logic
 * beyond copying and comparing. EFTSRVStats is a bag of field-backed properties that carry default
 * values until a caller sets them. EFTSRVRoute and EFTSRVLink can be copy-constructed through
 * CloneFrom, and each judges equality by its name with surrounding spaces trimmed. An EFTSRVLink
 * owns a list of nested EFTSRVLinkLines entries, and cloning rebuilds that list from line names
 * rather than sharing the entry objects.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Drawing;

namespace DrameNo
{
	/// <summary>
	/// Mutable snapshot of rates, counters, connection details and trace and exception-log options.
	/// Each property just reads or writes its field, so a value is whatever the last setter wrote;
	/// nothing is validated or range-checked.
	/// </summary>
	public class EFTSRVStats
	{
		//Needed for the 'Updated:' text
		private DateTime startTime = System.DateTime.Now;//Format in sshot is: '18/07/06  09:55:18'

		/// <summary>
		/// Starts as an empty Version (0.0) until a caller assigns a real one.
		/// </summary>
		private Version eftServerVersion = new Version();
		private string copyrightInfo = "";

		//Required for visual
		private double txnRateCurrent;
		private double txnRateAverage;
		private double txnRatePeak;
		private int numOfClients;
		private int numOfClientsPeak;
		private int totalTxnTx;
		private int totalTxnRx;
		private int discardedTxnOnTx;
		private int discardedTxnOnRx;
		private int numOfTxnQueued;
		private int numOfTxnQueuedMax;

		private int numOfRoutes;
		private int numOfLinks;
		private int numOfLines;

		//Required to display current server status
		private string serverIPAddress = "";
		private string serverIPPort = "";
		private string serverIdent = "";
		private string serverPassword = "";
		private string serverIPAddressCurrent = "";

		//Current option settings
		private bool traceOptionRouting = false;
		private bool traceOptionServer = false;
		private bool traceOptionSocket = false;
		private bool traceOptionInterface = false;
		private bool traceOptionClients = false;
		private bool traceOptionX25 = false;
        private bool traceOptionAppendMode = false;
        private bool traceOptionSaveTraceFiles = false;
        private int traceSizeLimit = 0;
        private string traceFilename = "";

        /// <summary>
        /// Exception-log settings start disabled, with size 0 and an empty name; nothing in this
        /// class acts on them.
        /// </summary>
        private bool exceptionLogEnabled = false;
        private int exceptionLogSize = 0;
        private string exceptionLogName = "";

        //Task Bar Icon status
        private char taskBarIconStatus = '0';

        #region Properties
        
        #region Interchange Data

        public double TxnRateCurrent
        {
            set {this.txnRateCurrent = value;}
            get {return txnRateCurrent;}
        }

        public double TxnRateAverage
        {
            set {this.txnRateAverage = value;}
            get {return txnRateAverage;}
        }

        public double TxnRatePeak
        {
            set {this.txnRatePeak = value;}
            get {return txnRatePeak;}
        }

        public int NumOfClients
        {
            set {this.numOfClients = value;}
            get {return numOfClients;}
        }

        public int NumOfClientsPeak
        {
            set {this.numOfClientsPeak = value;}
            get {return numOfClientsPeak;}
        }

        public int TotalTxnTx
        {
            set {this.totalTxnTx = value;}
            get {return totalTxnTx;}
        }

        public int TotalTxnRx
        {
            set {this.totalTxnRx = value;}
            get {return totalTxnRx;}
        }

        public int DiscardedTxnOnTx
        {
            set {this.discardedTxnOnTx = value;}
            get {return discardedTxnOnTx;}
        }

        public int DiscardedTxnOnRx
        {
            set {this.discardedTxnOnRx = value;}
            get {return discardedTxnOnRx;}
        }

        public int NumOfTxnQueued
        {
            set {numOfTxnQueued = value;}
            get {return numOfTxnQueued;}
        }

        public int NumOfTxnQueuedMax
        {
            set {this.numOfTxnQueuedMax = value;}
            get {return numOfTxnQueuedMax;}
        }

        #endregion

        #region Head Data

        public int NumOfRoutes
        {
            set {this.numOfRoutes = value;}
            get {return numOfRoutes;}
        }

        public int NumOfLinks
        {
            set {this.numOfLinks = value;}
            get {return numOfLinks;}
        }

        public int NumOfLines
        {
            set {this.numOfLines = value;}
            get {return numOfLines;}
        }

        /// <summary>
        /// Defaults to the local time at which this object was built, through the DateTime.Now
        /// field initializer; the setter replaces it.
        /// </summary>
        public DateTime StartTime
        {
            set {this.startTime = value;}
            get {return startTime;}
        }

        /// <summary>
        /// The setter stores any Version reference as given, including null, replacing the 0.0
        /// default.
        /// </summary>
        public Version EftServerVersion
        {
            set { this.eftServerVersion = value; }
            get { return eftServerVersion; }
        }

        public string CopyrightInfo
        {
            set { this.copyrightInfo = value; }
            get { return copyrightInfo; }
        }


        public string ServerIPAddress
        {
            set { this.serverIPAddress = value; }
            get { return serverIPAddress; }
        }

        public string ServerIPPort
        {
            set { this.serverIPPort = value; }
            get { return serverIPPort; }
        }

        public string ServerIdent
        {
            set { this.serverIdent = value; }
            get { return serverIdent; }
        }

        public string ServerPassword
        {
            set { this.serverPassword = value; }
            get { return serverPassword; }
        }

        public string ServerIPAddressCurrent
        {
            set { this.serverIPAddressCurrent = value; }
            get { return serverIPAddressCurrent; }
        }
        
        #endregion

        #region Options

        /// <summary>
        /// A single status character that defaults to '0'; this class does not interpret it.
        /// </summary>
        public char TaskBarIconStatus
        {
            set { taskBarIconStatus = value; }
            get { return taskBarIconStatus; }
        }

        public bool TraceOptionRouting
        {
            set { this.traceOptionRouting = value; }
            get { return traceOptionRouting; }
        }

        public bool TraceOptionServer
        {
            set { this.traceOptionServer = value; }
            get { return traceOptionServer; }
        }

        public bool TraceOptionSocket
        {
            set { this.traceOptionSocket = value; }
            get { return traceOptionSocket; }
        }

        public bool TraceOptionInterface
        {
            set { this.traceOptionInterface = value; }
            get { return traceOptionInterface; }
        }

        public bool TraceOptionClients
        {
            set { this.traceOptionClients = value; }
            get { return traceOptionClients; }
        }

        public bool TraceOptionX25
        {
            set { this.traceOptionX25 = value; }
            get { return traceOptionX25; }
        }

        public bool TraceOptionAppendMode
        {
            set { this.traceOptionAppendMode = value; }
            get { return traceOptionAppendMode; }
        }

        public bool TraceOptionSaveTraceFiles
        {
            set { this.traceOptionSaveTraceFiles = value; }
            get { return traceOptionSaveTraceFiles; }
        }

        public int TraceSizeLimit
        {
            set { this.traceSizeLimit = value; }
            get { return traceSizeLimit; }
        }

        public string TraceFilename
        {
            set { this.traceFilename = value; }
            get { return traceFilename; }
        }

        public bool ExceptionLogEnabled
        {
            set { this.exceptionLogEnabled = value; }
            get { return exceptionLogEnabled; }
        }

        public int ExceptionLogSize
        {
            set { this.exceptionLogSize = value; }
            get { return exceptionLogSize; }
        }

        public string ExceptionLogName
        {
            set { this.exceptionLogName = value; }
            get { return exceptionLogName; }
        }

        #endregion

        #endregion
	}


	/// <summary>
	/// Route record whose identity is its name. The NII defaults to 0 and every string defaults to
	/// empty, so a freshly built route never holds null strings.
	/// </summary>
	public class EFTSRVRoute
	{
		
		//Route details
		private int routeNII = 0;
		private string routeName = "";
		private string routeClientID = "";
		private string routeHostID = "";
		private string routeLinkName = "";
		private string routeSHAOverride = "";

		#region Constructor
		public EFTSRVRoute()
		{
		}

		/// <summary>
		/// Sets only the name; the NII stays 0 and the other strings stay empty.
		/// </summary>
		public EFTSRVRoute(string routeName)
		{
			this.RouteName = routeName;
		}

		/// <summary>
		/// Copy constructor; CloneFrom copies all six values, and since strings are immutable the
		/// copy is independent of the source.
		/// </summary>
		public EFTSRVRoute(EFTSRVRoute route)
		{
			CloneFrom(route);
		}
		#endregion


		#region Properties

		public string RouteName
		{
			set { this.routeName = value; }
			get { return routeName; }
		}
		/// <summary>
		/// Any non-route argument, including null, gives false. Names are compared after trimming
		/// both sides, and the comparison is case-sensitive: "R1 " equals "R1", but "r1" does not
		/// equal "R1".
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is EFTSRVRoute) 
				return this.RouteName.Trim() == ((EFTSRVRoute)obj).RouteName.Trim();
			else
				return false;
		}

		public string RouteClientID
		{
			set { this.routeClientID = value; }
			get { return routeClientID; }
		}

		public string RouteHostID
		{
			set { this.routeHostID = value; }
			get { return routeHostID; }
		}

		public string RouteLinkName
		{
			set { this.routeLinkName = value; }
			get { return routeLinkName; }
		}

		public int RouteNII
		{
			set { this.routeNII = value; }
			get { return routeNII; }
		}

		// overriden SHA route
		public string RouteSHAOverride
		{
			set { this.routeSHAOverride = value; }
			get { return routeSHAOverride; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies all six properties through their setters. A null route argument throws a
		/// NullReferenceException on the first access.
		/// </summary>
		public void CloneFrom(EFTSRVRoute route)
		{
			this.RouteClientID = route.RouteClientID;
			this.RouteHostID = route.RouteHostID;
            this.RouteLinkName = route.RouteLinkName;
            this.RouteName = route.RouteName;
			this.RouteNII = route.RouteNII;
			this.RouteSHAOverride = route.RouteSHAOverride;
		}

		#endregion

	}


	/// <summary>
	/// A link has a success flag, a status and the lines that belong to it. Like routes, links are
	/// compared by their trimmed name.
	/// </summary>
	public class EFTSRVLink
	{
		//Link details
		private bool linkSuccess = false;
		/// <summary>
		/// The setter stores the value exactly as given, so any upper-casing must happen before
		/// assignment.
		/// </summary>
		private string linkName = "";//Upper Case
		/// <summary>
		/// A new link starts in the ERROR status until a status is assigned.
		/// </summary>
		private LinkStatusEnum linkStatus = LinkStatusEnum.ERROR;

		//Frequently traversed
		private List<EFTSRVLinkLines> linkLineList = new List<EFTSRVLinkLines>();
	
	
		#region Constructor
		public EFTSRVLink()
		{
		}

		public EFTSRVLink(string linkName)
		{
			this.LinkName = linkName;
		}

		public EFTSRVLink(EFTSRVLink link)
		{
			CloneFrom(link);
		}
		#endregion

		#region Properties

		public override bool Equals(object obj)
		{
			if (obj is EFTSRVLink) 
				return this.LinkName.Trim() == ((EFTSRVLink)obj).LinkName.Trim();
			else
				return false;
		}

		public bool LinkSuccess
		{
			set { this.linkSuccess = value; }
			get { return linkSuccess; }
		}

		public string LinkName
		{
			set { this.linkName = value; }
			get { return linkName; }
		}

		public LinkStatusEnum LinkStatus
		{
			set { this.linkStatus = value; }
			get { return linkStatus; }
		}

		/// <summary>
		/// The getter returns the live list, so a caller that adds to it changes this link
		/// directly. The setter swaps in the caller's list reference without copying it.
		/// </summary>
		public List<EFTSRVLinkLines> LinkLines
		{
			set { this.linkLineList = value; }
			get { return linkLineList; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the source's private fields directly, which is allowed within the same class. The
		/// line list is rebuilt with a new EFTSRVLinkLines for each source line, so the two links
		/// never share line objects; only LineName is carried over.
		/// </summary>
		public void CloneFrom(EFTSRVLink link)
		{
			this.linkSuccess = link.linkSuccess;
			this.linkName = link.linkName;
			this.linkStatus = link.linkStatus;
			// Clearing keeps the same list instance, so anyone already holding this link's
			// LinkLines reference sees the rebuilt contents.
			this.linkLineList.Clear();
			foreach (EFTSRVLinkLines linkLine in link.linkLineList)
				this.linkLineList.Add(new EFTSRVLinkLines(linkLine.LineName));
		}

		#endregion

		/// <summary>
		/// A single line entry belonging to a link, identified only by its name.
		/// </summary>
		public class EFTSRVLinkLines
		{
			private string lineName = "";//Upper case

			
			#region Constructor
			public EFTSRVLinkLines()
			{
			
			}

			/// <summary>
			/// Assigns the field directly and bypasses the trimming setter, so a name passed here
			/// keeps any surrounding spaces. Equals still matches it, because it trims both sides.
			/// </summary>
			public EFTSRVLinkLines(string lineName)
			{
				this.lineName = lineName;
			}
			#endregion

			#region Properties

			public string LineName
			{
				// Trims on write, so "L1 " is stored as "L1". A null value throws here.
				set { this.lineName = value.Trim(); }
				get { return lineName; }
			}

			/// <summary>
			/// Non-line arguments give false; trimmed names are compared case-sensitively.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is EFTSRVLink.EFTSRVLinkLines) 
					return this.LineName.Trim() == ((EFTSRVLink.EFTSRVLinkLines)obj).LineName.Trim();
				else
					return false;
			}

			#endregion


		}//EFTSRVLinkLines
	}



}
