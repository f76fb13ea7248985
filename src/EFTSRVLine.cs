/*
 * Holds the configuration and runtime state of one communication line as private fields behind
 * plain properties, plus a nested record that pairs a host ID with its interface status. Identity
 * rests on the trimmed name alone, because Equals and GetHashCode use nothing else.
 * CompareSettings tells whether two lines share every configuration field, Copy (reached through
 * CloneFrom or the copying constructor) takes over every field and rebuilds the host ID list, and
 * Dump writes the fields into one fixed-order string. A field added to the class has to be added
 * to each of those three methods by hand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace DrameNo
{
    public class EFTSRVLine
    {
        /// <summary>
        /// Pairs one host ID with its interface status. The owning line keeps its own instances,
        /// since both Copy and the IpLineHostIDList setter build new ones rather than sharing the
        /// caller's.
        /// </summary>
        public class IPLineHostID
        {
            private string hostID = "";
            /// <summary>
            /// A new entry starts with an empty host ID and status ERROR until the two-argument
            /// constructor or the setters give real values.
            /// </summary>
            private InterfaceStatusEnum interfaceStatus = InterfaceStatusEnum.ERROR;

            public IPLineHostID()
            {
            }
            public IPLineHostID(string hostID, InterfaceStatusEnum interfaceStatus)
            {
                this.hostID = hostID;
                this.interfaceStatus = interfaceStatus;
            }

            public string HostID
            {
                get
                {
                    return hostID;
                }
                set
                {
                    hostID = value;
                }
            }

            public InterfaceStatusEnum InterfaceStatus
            {
                get
                {
                    return interfaceStatus;
                }
                set
                {
                    interfaceStatus = value;
                }
            }
        }


        /// <summary>
        /// These initial values are what a line made by the parameterless or name-only constructor
        /// keeps until set: disabled, Idle, type UNKNOWN, header INTER_BYTE, empty strings and zero
        /// numbers. No string field starts null, which matters to Dump because PadRight cannot be
        /// called on null.
        /// </summary>
        private bool lineSuccess = false;
        private string lineName = "";
        private LineTypeEnum lineType = LineTypeEnum.UNKNOWN;
        private LineStatusEnum lineStatus = LineStatusEnum.Idle;
        private int linePriority = 0;
        private bool lineEnabled = false;
        private string linePhoneNumber = "";
        private string lineCOMPort = "";
        private bool lineHangupFlag = false;
        private bool lineQuickConnectFlag = false;
        private bool lineBlindDialFlag = false;
        private bool lineLeasedLineFlag = false;
        private bool lineNACSignonFlag = false;
        private bool lineAudibleConnectFlag = false;
        private bool lineTAPIFlag = false;
        private bool lineStopRASFlag = false;
        private int lineFillPollsNumber = 0;
        private int linePollAddress = 0;
        private int lineCarrierWaitInterval = 0;
        private int lineTimeout = 0;
        private LineHeaderTypeEnum lineHeaderType = LineHeaderTypeEnum.INTER_BYTE;
        private int lineNII = 0;
        private bool lineNIIFromMsg = false;
        private string linePOSAME = "";
        private string lineHostAddress = "";
        private string lineHostServerAddress = "";
        private int lineHostServerPort = 0;
        private bool lineAutoStartFlag = false;
        private bool linePVCFlag = false;
        private bool lineSVCFlag = false;
        private string lineX25Host = "";
        private bool lineReverseFlag = false;
        private int linePacketSize = 0;
        private bool lineIdleTimerFlag = false;
        private int lineIdleTime = 0;
        private string lineCUDValue = "";
        /// <summary>
        /// The transmit and receive counts are copied and dumped but left out of CompareSettings,
        /// as are the name, success flag, status and host ID list.
        /// </summary>
        private int lineTxCount = 0;
        private int lineRxCount = 0;
        private bool lineDLLTranslate = false;
        private string lineDLLName = "";
        private int lineNonEFTSRVMode = 0;
        private int lineNetID = 0;        
        private string lineLocalAddress = "";
        /// <summary>
        /// Created by the field initializer, so it exists before any constructor body runs; Copy
        /// and the property setter clear and refill this list but never replace it.
        /// </summary>
        private List<IPLineHostID> ipLineHostIDList = new List<IPLineHostID>();
        private bool lineAutoRestart = false;
        private int lineDialRetries = 0;
        private bool lineReflectMode = false;
        private int lineENGMode = 0;
        private int lineLineSpeed = 0;

        private int lineNewIPPort = 0;

        public EFTSRVLine()
        {
        }

        /// <summary>
        /// Sets only the name; every other field keeps its initial value.
        /// </summary>
        public EFTSRVLine(string lineName)
        {
            this.lineName = lineName;
        }

        /// <summary>
        /// Builds a copy through CloneFrom that shares no mutable state with line; line must not be
        /// null.
        /// </summary>
        public EFTSRVLine(EFTSRVLine line)
        {
            CloneFrom(line);
        }

        /// <summary>
        /// Two lines are equal when their names match after trimming, so "L1 " equals " L1" even if
        /// every other setting differs, and the match is case-sensitive. A null obj or an object of
        /// another type gives false, and a null LineName on either side throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EFTSRVLine))
                return false;

            return this.LineName.Trim() == ((EFTSRVLine)obj).LineName.Trim();
        }

        // Equal lines hash alike, from the trimmed name that Equals compares.
        public override int GetHashCode()
        {
            return this.LineName.Trim().GetHashCode();
        }

        /// <summary>
        /// Returns false at the first configuration field that differs and true when all match, so
        /// lines whose LineTimeout is 30 and 60 stop at that check. The name, success flag, status,
        /// counts and host ID list are not compared, so two differently named lines can still have
        /// the same settings. Strings compare exactly, case included, and a null line throws.
        /// </summary>
        public bool CompareSettings(EFTSRVLine line)
        {
            // The checks follow the same field order as Copy, so the two lists can be checked side
            // by side when a field is added.
            if (this.lineAudibleConnectFlag != line.lineAudibleConnectFlag)
                return false;

            if (this.lineAutoRestart != line.lineAutoRestart)
                return false;

            if (this.lineAutoStartFlag != line.lineAutoStartFlag)
                return false;

            if (this.lineBlindDialFlag != line.lineBlindDialFlag)
                return false;

            if (this.lineCarrierWaitInterval != line.lineCarrierWaitInterval)
                return false;

            if (this.lineCOMPort != line.lineCOMPort)
                return false;

            if (this.lineCUDValue != line.lineCUDValue)
                return false;

            if (this.lineDialRetries != line.lineDialRetries)
                return false;

            if (this.lineDLLName != line.lineDLLName)
                return false;

            if (this.lineDLLTranslate != line.lineDLLTranslate)
                return false;

            if (this.lineEnabled != line.lineEnabled)
                return false;

            if (this.lineENGMode != line.lineENGMode)
                return false;

            if (this.lineFillPollsNumber != line.lineFillPollsNumber)
                return false;

            if (this.lineHangupFlag != line.lineHangupFlag)
                return false;

            if (this.lineHeaderType != line.lineHeaderType)
                return false;

            if (this.lineHostAddress != line.lineHostAddress)
                return false;

            if (this.lineHostServerAddress != line.lineHostServerAddress)
                return false;

            if (this.lineHostServerPort != line.lineHostServerPort)
                return false;

            if (this.lineIdleTime != line.lineIdleTime)
                return false;

            if (this.lineIdleTimerFlag != line.lineIdleTimerFlag)
                return false;

            if (this.lineLeasedLineFlag != line.lineLeasedLineFlag)
                return false;

            if (this.lineLineSpeed != line.lineLineSpeed)
                return false;

            if (this.lineLocalAddress != line.lineLocalAddress)
                return false;

            if (this.lineNACSignonFlag != line.lineNACSignonFlag)
                return false;

            if (this.lineNetID != line.lineNetID)
                return false;

            if (this.lineNewIPPort != line.lineNewIPPort)
                return false;

            if (this.lineNII != line.lineNII)
                return false;
        
            if (this.lineNIIFromMsg != line.lineNIIFromMsg)
                return false;

            if (this.lineNonEFTSRVMode != line.lineNonEFTSRVMode)
                return false;

            if (this.linePacketSize != line.linePacketSize)
                return false;

            if (this.linePhoneNumber != line.linePhoneNumber)
                return false;

            if (this.linePollAddress != line.linePollAddress)
                return false;

            if (this.linePOSAME != line.linePOSAME)
                return false;

            if (this.linePriority != line.linePriority)
                return false;

            if (this.linePVCFlag != line.linePVCFlag)
                return false;

            if (this.lineQuickConnectFlag != line.lineQuickConnectFlag)
                return false;

            if (this.lineReflectMode != line.lineReflectMode)
                return false;

            if (this.lineReverseFlag != line.lineReverseFlag)
                return false;

            if (this.lineStopRASFlag != line.lineStopRASFlag)
                return false;
            
            if (this.lineSVCFlag != line.lineSVCFlag)
                return false;

            if (this.lineTAPIFlag != line.lineTAPIFlag)
                return false;

            if (this.lineTimeout != line.lineTimeout)
                return false;

            if (this.lineType != line.lineType)
                return false;

            if (this.lineX25Host != line.lineX25Host)
                return false;
                                                                                    
            return true;
        }

        /// <summary>
        /// The Update methods in EFTSRV and the copying constructor call this; it only forwards to
        /// Copy.
        /// </summary>
        public void CloneFrom(EFTSRVLine line)        
        {
            this.Copy(line);
        }

		/// <summary>
		/// Copies object values from a passed in object
		/// </summary>
		/// <param name="line">The object to copy from</param>
		public void Copy(EFTSRVLine line)
		{
            // Takes every field from line, including the name, status, success flag and counts
            // that CompareSettings skips; strings and enums need no deeper copy.
            lineAudibleConnectFlag = line.lineAudibleConnectFlag;
            lineAutoRestart = line.lineAutoRestart;
            lineAutoStartFlag = line.lineAutoStartFlag;
            lineBlindDialFlag = line.lineBlindDialFlag;
            lineCarrierWaitInterval = line.lineCarrierWaitInterval;
            lineCOMPort = line.lineCOMPort;
            lineCUDValue = line.lineCUDValue;
            lineDialRetries = line.lineDialRetries;
            lineDLLName = line.lineDLLName;
            lineDLLTranslate = line.lineDLLTranslate;
            lineEnabled = line.lineEnabled;
            lineENGMode = line.lineENGMode;
            lineFillPollsNumber = line.lineFillPollsNumber;
            lineHangupFlag = line.lineHangupFlag;
            lineHeaderType = line.lineHeaderType;
            lineHostAddress = line.lineHostAddress;
            lineHostServerAddress = line.lineHostServerAddress;
            lineHostServerPort = line.lineHostServerPort;
            lineIdleTime = line.lineIdleTime;
            lineIdleTimerFlag = line.lineIdleTimerFlag;
            lineLeasedLineFlag = line.lineLeasedLineFlag;
            lineLineSpeed = line.lineLineSpeed;
            lineLocalAddress = line.lineLocalAddress;
            lineNACSignonFlag = line.lineNACSignonFlag;
            lineName = line.lineName;
            lineNetID = line.lineNetID;
            lineNewIPPort = line.lineNewIPPort;
            lineNII = line.lineNII;
            lineNIIFromMsg = line.lineNIIFromMsg;
            lineNonEFTSRVMode = line.lineNonEFTSRVMode;
            linePacketSize = line.linePacketSize;
            linePhoneNumber = line.linePhoneNumber;
            linePollAddress = line.linePollAddress;
            linePOSAME = line.linePOSAME;
            linePriority = line.linePriority;
            linePVCFlag = line.linePVCFlag;
            lineQuickConnectFlag = line.lineQuickConnectFlag;
            lineReflectMode = line.lineReflectMode;
            lineReverseFlag = line.lineReverseFlag;
            lineStopRASFlag = line.lineStopRASFlag;
            lineRxCount = line.lineRxCount;
            lineStatus = line.lineStatus;
            lineStopRASFlag = line.lineStopRASFlag;
            lineSuccess = line.lineSuccess;
            lineSVCFlag = line.lineSVCFlag; 
            lineTAPIFlag = line.lineTAPIFlag;
            lineTimeout = line.lineTimeout;
            lineTxCount = line.lineTxCount;
            lineType = line.lineType; 
            lineX25Host = line.lineX25Host;
            // The host ID list is rebuilt with new entries rather than sharing line's list or its
            // objects, so later edits to either line's entries leave the other alone.
            ipLineHostIDList.Clear();
            foreach (IPLineHostID hostID in line.IpLineHostIDList)
            {
                ipLineHostIDList.Add(new IPLineHostID(hostID.HostID, hostID.InterfaceStatus));
            }
        }

        /// <summary>
        /// Concatenates the fields in a fixed order with no separators, so a reader must split the
        /// result by position. Most flags become "1" or "0", numbers are zero-padded to minimum
        /// widths and strings are right-padded with spaces. The name and the two enum texts are not
        /// padded, so the offset of every later field moves with their length.
        /// </summary>
        public string Dump()
        {
            StringBuilder sb = new StringBuilder();
            // The success flag leads the string and is followed directly by the unpadded name.
            sb.Append(lineSuccess ? "1" : "0");
            sb.Append(lineName);
            // Both enums are turned into text by their TypeDescriptor converters, with no padding.
            sb.Append(TypeDescriptor.GetConverter(typeof(LineTypeEnum)).ConvertTo(lineType, typeof(string)));
            sb.Append(TypeDescriptor.GetConverter(typeof(LineStatusEnum)).ConvertTo(lineStatus, typeof(string)));
            // Formats such as "00" set only a minimum number of digits: priority 5 gives "05", but
            // 123 gives "123" and -5 gives "-05", which lengthens the string.
            sb.Append(linePriority.ToString("00"));
            sb.Append(lineEnabled ? "1" : "0");
            // PadRight pads to the width but never truncates, so a 25-character phone number fills
            // 25 places and pushes every later field along.
            sb.Append(linePhoneNumber.PadRight(20));
            sb.Append(lineCOMPort.PadRight(6));
            sb.Append(lineHangupFlag ? "1" : "0");
            sb.Append(lineQuickConnectFlag ? "1" : "0");
            sb.Append(lineBlindDialFlag ? "1" : "0");
            sb.Append(lineLeasedLineFlag ? "1" : "0");
            sb.Append(lineNACSignonFlag ? "1" : "0");
            sb.Append(lineAudibleConnectFlag ? "1" : "0");
            sb.Append(lineTAPIFlag ? "1" : "0");
            sb.Append(lineStopRASFlag ? "1" : "0");
            // Fill polls, poll address and carrier wait take three digits each and the timeout
            // four, so a timeout of 30 becomes "0030".
            sb.Append(lineFillPollsNumber.ToString("000"));
            sb.Append(linePollAddress.ToString("000"));
            sb.Append(lineCarrierWaitInterval.ToString("000"));
            sb.Append(lineTimeout.ToString("0000"));
            // The header type is written as its bare integer value with no padding.
            sb.Append(((int)lineHeaderType).ToString());
            sb.Append(lineNII.ToString("000"));
            sb.Append( lineNIIFromMsg ? "1" : "0");
            // The POS and host address strings are 12 wide and the host server address 20 wide.
            sb.Append(linePOSAME.PadRight(12));
            sb.Append(lineHostAddress.PadRight(12));
            sb.Append(lineHostServerAddress.PadRight(20));
            sb.Append( lineHostServerPort.ToString("0000"));
            sb.Append( lineAutoStartFlag ? "1" : "0");
            sb.Append( linePVCFlag ? "1" : "0");
            sb.Append( lineSVCFlag ? "1" : "0");
            sb.Append( lineX25Host.PadRight(20));
            sb.Append( lineReverseFlag ? "1" : "0");
            // The packet size takes eight digits, so 256 becomes "00000256".
            sb.Append( linePacketSize.ToString("00000000"));
            sb.Append( lineIdleTimerFlag ? "1" : "0");
            sb.Append( lineIdleTime.ToString("0000"));
            // The CUD value and the DLL name each fill 40 places.
            sb.Append( lineCUDValue.PadRight(40));
            // This flag and LineReflectMode use bool.ToString, which gives "True" or "False"
            // instead of the "1" or "0" used for the other flags, so their width differs.
            sb.Append( lineDLLTranslate.ToString());
            sb.Append( lineDLLName.PadRight(40));
            sb.Append( lineNonEFTSRVMode.ToString("00"));
            sb.Append( lineNetID.ToString("00"));
            sb.Append( lineLocalAddress.PadRight(30));
            sb.Append( lineAutoRestart ? "1" : "0");
            // From here on the values are read through the properties, which return the same
            // fields.
            sb.Append( LineDialRetries.ToString("00"));
            sb.Append( LineReflectMode.ToString());
            // ENG mode and line speed use the format "0", so they have no fixed width: a speed of
            // 9600 writes all four digits.
            sb.Append( LineENGMode.ToString("0"));
            sb.Append( LineLineSpeed.ToString("0"));
            sb.Append( LineNewIPPort.ToString("000000"));
            // The two counts close the string at eight digits each, so 1234 sent and 56 received
            // end it with "0000123400000056".
            sb.Append( LineTxCount.ToString("00000000") );
		    sb.Append( LineRxCount.ToString("00000000") );
                            
            return sb.ToString();
        }

        public bool LineSuccess
        {
            get
            {
                return lineSuccess;
            }
            set
            {
                lineSuccess = value;
            }
        }

        public string LineName
        {
            get
            {
                return lineName;
            }
            set
            {
                lineName = value;
            }
        }

        public LineTypeEnum LineType
        {
            get
            {
                return lineType;
            }
            set
            {
                lineType = value;
            }
        }

        public LineStatusEnum LineStatus
        {
            get
            {
                return lineStatus;
            }
            set
            {
                lineStatus = value;
            }
        }

        public int LinePriority
        {
            get 
            {
                return linePriority;
            }
            set
            {
                linePriority = value;
            }
        }

        public bool LineEnabled
        {
            get
            {
                return lineEnabled;
            }
            set
            {
                lineEnabled = value;
            }
        }

        public string LinePhoneNumber
        {
            get
            {
                return linePhoneNumber;
            }
            set
            {
                linePhoneNumber = value;
            }
        }

        public string LineCOMPort
        {
            get
            {
                return lineCOMPort;
            }
            set
            {
                lineCOMPort = value;
            }
        }

        public bool LineHangupFlag
        {
            get
            {
                return lineHangupFlag;
            }
            set
            {
                lineHangupFlag = value;
            }
        }

        public bool LineQuickConnectFlag
        {
            get
            {
                return lineQuickConnectFlag;
            }
            set
            {
                lineQuickConnectFlag = value;
            }
        }

        public bool LineBlindDialFlag
        {
            get
            {
                return lineBlindDialFlag;
            }
            set
            {
                lineBlindDialFlag = value;
            }
        }

        public bool LineLeasedLineFlag
        {
            get
            {
                return lineLeasedLineFlag;
            }
            set
            {
                lineLeasedLineFlag = value;
            }
        }

        public bool LineNACSignonFlag
        {
            get
            {
                return lineNACSignonFlag;
            }
            set
            {
                lineNACSignonFlag = value;
            }
        }

        public bool LineAudibleConnectFlag
        {
            get
            {
                return lineAudibleConnectFlag;
            }
            set
            {
                lineAudibleConnectFlag = value;
            }
        }

        public bool LineTAPIFlag
        {
            get
            {
                return lineTAPIFlag;
            }
            set
            {
                lineTAPIFlag = value;
            }
        }

        public bool LineStopRASFlag
        {
            get
            {
                return lineStopRASFlag;
            }
            set
            {
                lineStopRASFlag = value;
            }
        }

        public int LineFillPollsNumber
        {
            get
            {
                return lineFillPollsNumber;
            }
            set
            {
                lineFillPollsNumber = value;
            }
        }

        public int LinePollAddress
        {
            get
            {
                return linePollAddress;
            }
            set
            {
                linePollAddress = value;
            }
        }

        public int LineCarrierWaitInterval
        {
            get
            {
                return lineCarrierWaitInterval;
            }
            set
            {
                lineCarrierWaitInterval = value;
            }
        }

        public int LineTimeout
        {
            get
            {
                return lineTimeout;
            }
            set
            {
                lineTimeout = value;
            }
        }

        public LineHeaderTypeEnum LineHeaderType
        {
            get
            {
                return lineHeaderType;
            }
            set
            {
                lineHeaderType = value;
            }
        }

        public int LineNII
        {
            get
            {
                return lineNII;
            }
            set
            {
                lineNII = value;
            }
        }

        public bool LineNIIFromMsg
        {
            get
            {
                return lineNIIFromMsg;
            }
            set
            {
                lineNIIFromMsg = value;
            }
        }

        public string LinePOSAME
        {
            get
            {
                return linePOSAME;
            }
            set
            {
                linePOSAME = value;
            }
        }

        public string LineHostAddress
        {
            get
            {
                return lineHostAddress;
            }
            set
            {
                lineHostAddress = value;
            }
        }

        public string LineHostServerAddress
        {
            get
            {
                return lineHostServerAddress;
            }
            set
            {
                lineHostServerAddress = value;
            }
        }

        public int LineHostServerPort
        {
            get
            {
                return lineHostServerPort;
            }
            set
            {
                lineHostServerPort = value;
            }
        }

        public bool LineAutoStartFlag
        {
            get
            {
                return lineAutoStartFlag;
            }
            set
            {
                lineAutoStartFlag = value;
            }
        }

        public bool LinePVCFlag
        {
            get
            {
                return linePVCFlag;
            }
            set
            {
                linePVCFlag = value;
            }
        }

        public bool LineSVCFlag
        {
            get
            {
                return lineSVCFlag;
            }
            set
            {
                lineSVCFlag = value;
            }
        }

        public string LineX25Host
        {
            get
            {
                return lineX25Host;
            }
            set
            {
                lineX25Host = value;
            }
        }

        public bool LineReverseFlag
        {
            get
            {
                return lineReverseFlag;
            }
            set
            {
                lineReverseFlag = value;
            }
        }

        public int LinePacketSize
        {
            get
            {
                return linePacketSize;
            }
            set
            {
                linePacketSize = value;
            }
        }

        public bool LineIdleTimerFlag
        {
            get
            {
                return lineIdleTimerFlag;
            }
            set
            {
                lineIdleTimerFlag = value;
            }
        }

        public int LineIdleTime
        {
            get
            {
                return lineIdleTime;
            }
            set
            {
                lineIdleTime = value;
            }
        }

        public string LineCUDValue
        {
            get
            {
                return lineCUDValue;
            }
            set
            {
                lineCUDValue = value;
            }
        }

        public int LineTxCount
        {
            get
            {
                return lineTxCount;
            }
            set
            {
                lineTxCount = value;
            }
        }

        public int LineRxCount
        {
            get
            {
                return lineRxCount;
            }
            set
            {
                lineRxCount = value;
            }
        }

        public bool LineDLLTranslate
        {
            get
            {
                return lineDLLTranslate;
            }
            set
            {
                lineDLLTranslate = value;
            }
        }

        public string LineDLLName
        {
            get
            {
                return lineDLLName;
            }
            set
            {
                lineDLLName = value;
            }
        }

        public int LineNonEFTSRVMode
        {
            get
            {
                return lineNonEFTSRVMode;
            }
            set
            {
                lineNonEFTSRVMode = value;
            }
        }

        public int LineNetID
        {
            get
            {
                return lineNetID;
            }
            set
            {
                lineNetID = value;
            }
        }

        public string LineLocalAddress
        {
            get
            {
                return lineLocalAddress;
            }
            set
            {
                lineLocalAddress = value;
            }
        }

        public bool LineAutoRestart
        {
            get
            {
                return lineAutoRestart;
            }
            set
            {
                lineAutoRestart = value;
            }
        }

        public int LineDialRetries
        {
            get
            {
                return lineDialRetries;
            }
            set
            {
                lineDialRetries = value;
            }
        }

        public bool LineReflectMode
        {
            get
            {
                return lineReflectMode;
            }
            set
            {
                lineReflectMode = value;
            }
        }

        public int LineENGMode
        {
            get
            {
                return lineENGMode;
            }
            set
            {
                lineENGMode = value;
            }
        }

        public int LineLineSpeed
        {
            get
            {
                return lineLineSpeed;
            }
            set
            {
                lineLineSpeed = value;
            }
        }

        public int LineNewIPPort
        {
            get
            {
                return lineNewIPPort;
            }
            set
            {
                lineNewIPPort = value;
            }
        }

        /// <summary>
        /// The getter hands out the live list, so callers can edit the line's entries directly. The
        /// setter copies value's entries into that same list as new objects instead of storing
        /// value, so the caller's list stays separate from the line's; a null value throws.
        /// </summary>
        public List<IPLineHostID> IpLineHostIDList
        {
            get
            {
                return ipLineHostIDList;
            }
            set
            {
                ipLineHostIDList.Clear();
                foreach (IPLineHostID hostID in value)
                {
                    ipLineHostIDList.Add(new IPLineHostID(hostID.HostID, hostID.InterfaceStatus));
                }
            }
        }



    }
}
