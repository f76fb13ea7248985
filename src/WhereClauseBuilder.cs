/*
 * Builds the text of a SQL WHERE clause from per-column criteria and reads values back out of such
 * criteria. Each CriteriaSegment holds one column name and a list of fragments, each an operator
 * plus a formatted value; its ToString joins these fragments with OR inside parentheses. The
 * builder keeps its segments in insertion order and joins them with AND after "WHERE ". The
 * fixed-column helpers add segments for known table columns. GetTerminalList, GetStores and both
 * GetDateRange methods parse values back out of the segments or a clause string. They rely on the
 * exact text produced by AddCriteria, including the "yyMMdd HH:mm:ss" date format.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

namespace DrameNo
{
	public class WhereClauseBuilder
	{
        public enum CriteriaType  // Type names begins with 'Criteria'->'System' for ease of applying nice looking enum in C# coding.
        {
            String = 1,
            Int,
            Date
        };
		/// <summary>
		/// Values start at 1, so a default or unset operator of 0 falls into the throwing default
		/// case of AddOperator.
		/// </summary>
		public enum CriteriaOperator
		{
			EqualTo = 1,
			NotEqualTo,
			LessThan,
			GreaterThan,
			LessThanEqual,
			GreaterThanEqual,
			Contains,
			IsNotNull,					// Unary operators below.
			IsNull
		};
        /// <summary>
        /// Selects which bound checks the range overload of NewWhereClause adds.
        /// </summary>
        public enum ClauseType
        {
            EqualTo = 1,
            LessThanEqual,
            GreaterThanEqual,
            BetweenEqual
        };

		/// <summary>
		/// Holds CriteriaSegment objects, which are combined with AND in the order they were added.
		/// </summary>
		private ArrayList segments;
		private int selectTopNum;
		/// <summary>
		/// A style code passed to segments made by the general NewWhereClause overloads and written
		/// into CONVERT for Date criteria. It is checked as an integer only when such a criterion
		/// is added.
		/// </summary>
		private string dateTimeType;

		/// <summary>
		/// Represents one column's condition. Its criteria are alternatives that ToString combines
		/// with OR.
		/// </summary>
		public class CriteriaSegment
		{
			private string criteriaColumnName;  // Column name on table.
			private CriteriaType criteriaType;
			private ArrayList criteriaList;
			private string dateTimeType;

			public CriteriaSegment( string theColumnName, CriteriaType theType )
			{
				criteriaColumnName = theColumnName;
				criteriaType = theType;
				criteriaList = new ArrayList();
				// Defaults the CONVERT style to "3". GetDateRange looks for exactly this style
				// when parsing dates back.
				dateTimeType = "3";
			}
			public CriteriaSegment( string theColumnName, CriteriaType theType, string dateTimeType )
			{
				criteriaColumnName = theColumnName;
				criteriaType = theType;
				criteriaList = new ArrayList();
				this.dateTimeType = dateTimeType;
			}
			private static string EscapeQuotes( string value )
			{
				// Doubles each single quote so the value stays inside its SQL string literal, for
				// example O'Neil becomes O''Neil.
				return value == null ? value : value.Replace("'", "''");
			}
			private static string CheckInteger( string value )
			{
				long parsed;
				// Parses the value with invariant culture only to validate it. The original
				// string, not the parsed number, is returned and appended to the SQL.
				if (value == null || !long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
				{
					throw new Exception("Illegal integer criteria.");
				}
				return value;
			}
			private void AddOperator (StringBuilder criteria, CriteriaOperator theOperator)
			{
				switch (theOperator)
				{
					case CriteriaOperator.EqualTo:
						criteria.Append(" = ");
						break;
					case CriteriaOperator.NotEqualTo:
						criteria.Append(" <> ");
						break;
					case CriteriaOperator.LessThan:
						criteria.Append(" < ");
						break;
					case CriteriaOperator.GreaterThan:
						criteria.Append(" > ");
						break;
					case CriteriaOperator.LessThanEqual:
						criteria.Append(" <= ");
						break;
					case CriteriaOperator.GreaterThanEqual:
						criteria.Append(" >= ");
						break;
					case CriteriaOperator.Contains:
						criteria.Append(" LIKE ");
						break;
					case CriteriaOperator.IsNull:
						criteria.Append(" IS NULL ");
						break;
					case CriteriaOperator.IsNotNull:
						criteria.Append(" IS NOT NULL ");
						break;
					default:
						throw new Exception("Illegal criteria operator.");
				}
			}
			public void AddCriteria( string theCriteria, CriteriaOperator theOperator )  // Add a criteria to this segment, and then related segment form where clause.
			{
				StringBuilder criteria = new StringBuilder();
			
                // Every fragment starts with its operator, so the column name can be prefixed
                // later in ToString.
                AddOperator (criteria, theOperator);

				// The unary IS NULL and IS NOT NULL operators take no value, so theCriteria is
				// ignored for them.
				if (theOperator != CriteriaOperator.IsNull && theOperator != CriteriaOperator.IsNotNull)
				{
					switch (criteriaType)
					{
						case CriteriaType.String:
							// For LIKE, the value is wrapped in % wildcards, so Contains "ab"
							// becomes " LIKE '%ab%'".
							if (theOperator == CriteriaOperator.Contains)
								criteria.Append("'%" + EscapeQuotes(theCriteria) + "%'");
							else
								criteria.Append("'" + EscapeQuotes(theCriteria) + "'");
							break;
						case CriteriaType.Int:
							criteria.Append(CheckInteger(theCriteria));
							break;
						case CriteriaType.Date:
                            // Produces a fragment such as " >= CONVERT(DATETIME, 'value', 3)". The
                            // style is validated as an integer at this point.
                            criteria.Append("CONVERT(DATETIME, '" + EscapeQuotes(theCriteria) + "', " + CheckInteger(dateTimeType) + ")");
							break;
						default:
							throw new Exception("Illegal criteria type.");
					}
				}
				criteriaList.Add(criteria.ToString());
			}
			public override string ToString()
			{
				// A segment with no criteria cannot be rendered, so every segment added to the
				// builder must have at least one criterion before the builder's ToString runs.
				if (criteriaList.Count == 0)
				{
					throw new Exception("No criteria specified.");
				}

				StringBuilder whereClause = new StringBuilder();
				// Two criteria on column Id give "(Id = 1 OR Id = 2)".
				whereClause.Append( "(" + criteriaColumnName + criteriaList[0] );
				for(int i=1; i<criteriaList.Count; i++)
				{
					whereClause.Append( " OR " + criteriaColumnName + criteriaList[i] );
				}
				whereClause.Append( ")" );

				return whereClause.ToString();
			}
			public string Name 
			{
				get { return criteriaColumnName; }
			}
			public CriteriaType Type
			{
				get { return criteriaType; }
			}
			public ArrayList CriteriaList
			{
				get { return (criteriaList); }
			}

		}//<CriteriaSegment>

		public WhereClauseBuilder()
		{
			segments = new ArrayList();
			selectTopNum = 0;
			this.dateTimeType = "3";
		}
		public void Clear()
		{
			segments.Clear();
		}
		public CriteriaSegment NewWhereClause( string columnName, CriteriaType criteriaType, string theCriteria, CriteriaOperator theOperator )
		{
			// Uses the builder's current DateTimeType. The returned segment can receive more
			// AddCriteria calls, which are ORed with this one.
			CriteriaSegment cs = new CriteriaSegment( columnName, criteriaType, dateTimeType );
			cs.AddCriteria( theCriteria, theOperator );
			this.segments.Add(cs);
			return cs;
		}
		public void NewWhereClause( string columnName, CriteriaType criteriaType, string criteriaLow, string criteriaHigh, ClauseType clauseType )
		{
			CriteriaSegment csLow = new CriteriaSegment( columnName, criteriaType, dateTimeType );
			CriteriaSegment csHigh = new CriteriaSegment( columnName, criteriaType, dateTimeType );

			// An empty high value copies the low value. With EqualTo, low "5" and high ""
			// therefore give (col >= 5) AND (col <= 5). A null high value is not replaced by this
			// check.
			if (criteriaHigh == "")
			{
				criteriaHigh = criteriaLow;
			}

			switch (clauseType)
			{
				// LessThanEqual uses the low value as an upper bound. All other listed types use
				// it as a lower bound, and a value outside the enum adds an empty segment.
				case ClauseType.LessThanEqual:
					csLow.AddCriteria( criteriaLow, CriteriaOperator.LessThanEqual );
					break;
				case ClauseType.EqualTo:
				case ClauseType.GreaterThanEqual:
				case ClauseType.BetweenEqual:
					csLow.AddCriteria( criteriaLow, CriteriaOperator.GreaterThanEqual );
					break;
			}
		
			this.segments.Add(csLow);

			// csHigh is always created but only added for BetweenEqual and EqualTo.
			if (clauseType == ClauseType.BetweenEqual || clauseType == ClauseType.EqualTo )
			{
				csHigh.AddCriteria( criteriaHigh, CriteriaOperator.LessThanEqual );
				this.segments.Add(csHigh);
			}
		}
		public CriteriaSegment NewWhereClause_FileType( string type )
		{
			CriteriaSegment cs = new CriteriaSegment( "[File].Type", CriteriaType.String );
			cs.AddCriteria( type, CriteriaOperator.EqualTo );
			this.segments.Add(cs);
			return cs;		
		}
		public CriteriaSegment NewWhereClause_StoreID( string storeID, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblPOS.StoreID", CriteriaType.Int );
			cs.AddCriteria( storeID, theOperator );
			this.segments.Add(cs);
			return cs;		
		}
		public CriteriaSegment NewWhereClause_TerminalID( string terminalID, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTerminal.TerminalID_PK", CriteriaType.Int );
			cs.AddCriteria( terminalID, theOperator );
			this.segments.Add(cs);
			return cs;		
		}
		public void NewWhereClause_TerminalID_Range( string terminalIDLow, string terminalIDHigh )
		{
			CriteriaSegment csLow = new CriteriaSegment( "TblTerminal.TerminalID_PK", CriteriaType.Int );
			// Both bounds are exclusive: low 10 and high 20 match IDs 11 through 19.
			csLow.AddCriteria( terminalIDLow, CriteriaOperator.GreaterThan );
			segments.Add(csLow);

			CriteriaSegment csHigh = new CriteriaSegment( "TblTerminal.TerminalID_PK", CriteriaType.Int );
			csHigh.AddCriteria( terminalIDHigh, CriteriaOperator.LessThan );
			segments.Add(csHigh);
		}
		public CriteriaSegment NewWhereClause_SettlementDate( string settlementDate, CriteriaOperator theOperator )
		{
            CriteriaSegment cs = new CriteriaSegment("TblTransaction.SettlementDate", CriteriaType.Date);
			// DateTime.Parse reads the input with the current culture. The value is then rewritten
			// as "yyMMdd HH:mm:ss", the format GetDateRange expects when parsing it back.
			cs.AddCriteria( DateTime.Parse(settlementDate).ToString("yyMMdd HH:mm:ss"), theOperator );
			segments.Add(cs);
			return cs;
		}
		public CriteriaSegment NewWhereClause_BankDate( string bankDate, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.BankDateTime", CriteriaType.Date );
			cs.AddCriteria( DateTime.Parse(bankDate).ToString("yyMMdd HH:mm:ss"), theOperator );
			this.segments.Add(cs);
			return cs;
		}
		public void NewWhereClause_ClientDate_Range( string clientDateLow, string clientDateHigh )
		{
			CriteriaSegment csLow = new CriteriaSegment( "TblTransaction.ClientDateTime", CriteriaType.Date );
			csLow.AddCriteria( DateTime.Parse(clientDateLow).ToString("yyMMdd HH:mm:ss"), CriteriaOperator.GreaterThan );
			segments.Add(csLow);

			CriteriaSegment csHigh = new CriteriaSegment( "TblTransaction.ClientDateTime", CriteriaType.Date );
			// Moves the exclusive upper bound one day past the given high time, keeping that time
			// of day.
			csHigh.AddCriteria( DateTime.Parse(clientDateHigh).AddDays(1).ToString("yyMMdd HH:mm:ss"), CriteriaOperator.LessThan );
			segments.Add(csHigh);
		}
        public void NewWhereClause_SettlementDate_Range(string settlementDateLow, string settlementDateHigh)
        {
            CriteriaSegment csLow = new CriteriaSegment("TblTransaction.SettlementDate", CriteriaType.Date);
            // The time is fixed at midnight, so the range runs from the start of the low day up
            // to, but not including, the start of the day after the high day.
            csLow.AddCriteria(DateTime.Parse(settlementDateLow).ToString("yyMMdd 00:00:00"), CriteriaOperator.GreaterThanEqual);
            segments.Add(csLow);

            CriteriaSegment csHigh = new CriteriaSegment("TblTransaction.SettlementDate", CriteriaType.Date);
            csHigh.AddCriteria(DateTime.Parse(settlementDateHigh).AddDays(1).ToString("yyMMdd 00:00:00"),
                CriteriaOperator.LessThan);
            segments.Add(csHigh);
        }
		public void NewWhereClause_BankDate_Range( string bankDateLow, string bankDateHigh )
		{
			CriteriaSegment csLow = new CriteriaSegment( "TblTransaction.BankDateTime", CriteriaType.Date );
			csLow.AddCriteria( DateTime.Parse(bankDateLow).ToString("yyMMdd HH:mm:ss"), CriteriaOperator.GreaterThan );
			segments.Add(csLow);

			CriteriaSegment csHigh = new CriteriaSegment( "TblTransaction.BankDateTime", CriteriaType.Date );
			csHigh.AddCriteria( DateTime.Parse(bankDateHigh).AddDays(1).ToString("yyMMdd HH:mm:ss"), CriteriaOperator.LessThan );
			segments.Add(csHigh);
		}
		public CriteriaSegment NewWhereClause_AccountType( string accountType, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.AccountType", CriteriaType.String );
			cs.AddCriteria( accountType, theOperator );
			this.segments.Add(cs);
			return cs;
		}

		public CriteriaSegment NewWhereClause_TxnType( string txnType, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.TxnType", CriteriaType.String );
			cs.AddCriteria( txnType, theOperator );
			this.segments.Add(cs);
			return cs;
		}

		public CriteriaSegment NewWhereClause_JnlType( string jnlType, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.JnlType", CriteriaType.String );
			cs.AddCriteria( jnlType, theOperator );
			this.segments.Add(cs);
			return cs;
		}
		public CriteriaSegment NewWhereClause_TxnGroup( string txnGroup, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.JnlType", CriteriaType.String );
			cs.AddCriteria( txnGroup, theOperator );
			this.segments.Add(cs);
			return cs;		
		}
		public CriteriaSegment NewWhereClause_ResponseCode( string responseCode, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.ResponseCode", CriteriaType.String );
			cs.AddCriteria( responseCode, theOperator );
			this.segments.Add(cs);
			return cs;
		}
		public CriteriaSegment NewWhereClause_TxnID( string transactionID, CriteriaOperator theOperator )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.TransactionID_PK", CriteriaType.String );
			cs.AddCriteria( transactionID, theOperator );
			this.segments.Add(cs);
			return cs;
		}
		public CriteriaSegment NewWhereClause_Completed( bool completed )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.Completed", CriteriaType.Int );
			cs.AddCriteria( (completed? "1":"0"), CriteriaOperator.EqualTo );
			this.segments.Add(cs);
			return cs;
		}
		public CriteriaSegment NewWhereClause_TxnSuccess( bool success )
		{
			CriteriaSegment cs = new CriteriaSegment( "TblTransaction.Success", CriteriaType.Int );
			cs.AddCriteria( (success? "1":"0"), CriteriaOperator.EqualTo );
			this.segments.Add(cs);
			return cs;
		}
		public override string ToString()
		{
			StringBuilder whereClause = new StringBuilder();
			// Returns an empty string when there are no segments, so callers can append the result
			// without checking.
			if (segments.Count > 0)
			{
				whereClause.Append("WHERE ");
				// Two segments give "WHERE (a = 1) AND (b = 2)".
				whereClause.Append( segments[0].ToString() );
			
				for (int i=1; i<segments.Count; i++)
				{
					whereClause.Append( " AND " + segments[i].ToString() );
				}
			}
			return whereClause.ToString();
		}
		public bool Empty
		{
			get { return (segments.Count == 0); }
		}
		public int SelectTopNum
		{
			get { return selectTopNum; }
			set { selectTopNum = value; }
		}

		public string[] GetTerminalList()
		{
			ArrayList terminalList = new ArrayList();

			foreach (CriteriaSegment cs in segments)
			{
				// Checks that TerminalID_PK appears after the first character of the column name,
				// which matches the table-qualified names used by the helpers.
				if( cs.Type == CriteriaType.Int && cs.Name.IndexOf("TerminalID_PK") > 0 )
				{
					foreach (string criteria in cs.CriteriaList)
					{
						// Drops the first three characters, which for " = 17" leaves "17".
						terminalList.Add(criteria.Remove(0,3));
					}
				}
			}
			return (string[])terminalList.ToArray(typeof(System.String));
		}
		
        public static int GetStoreID(string whereClause)
        {
            // Adds 10, the length of "StoreID = ", and reads up to the next ")", so
            // "(TblPOS.StoreID = 12)" yields 12.
            int s = whereClause.IndexOf("StoreID = ") + 10;
            int e = whereClause.IndexOf(")", s);
            return int.Parse(whereClause.Substring(s, e - s));
        }

		public string[] GetStores()
		{
			ArrayList storeList = new ArrayList();

			foreach (CriteriaSegment cs in segments)
			{
				if( cs.Type == CriteriaType.Int && cs.Name.IndexOf("StoreID") > 0 )
				{
					foreach (string criteria in cs.CriteriaList)
					{
						storeList.Add(criteria.Remove(0,3));
					}
				}
			}
			return (string[])storeList.ToArray(typeof(System.String));
		}

        public static DateTime[] GetDateRange(string whereClause)
        {
			string dateStart = "";
			string dateEnd = "";

			// get start date
			int s = whereClause.IndexOf("CONVERT(DATETIME, '") + 19;
			// Adding 19, the length of the search text, to an IndexOf result of -1 gives 18. A
			// value below 19 therefore means the text was not found. Only CONVERT calls written
			// with style 3 are matched.
			int e = (s < 19) ? -1 : whereClause.IndexOf("', 3)", s);

			if(s < 19 || s > e)
			{
				return null;
			}

			dateStart = whereClause.Substring(s, e - s);

			// get end date
			s = whereClause.IndexOf("CONVERT(DATETIME, '", e) + 19;
			e = whereClause.IndexOf("', 3)", s);

			if(s < 19 || s > e)
			{
				return null;
			}

			dateEnd = whereClause.Substring(s, e - s);

			if(dateEnd.Length > 0 && dateStart.Length > 0)
			{
				DateTime[] dateRange = new DateTime[2];
				// A new DateTimeFormatInfo gives culture-independent parsing of the fixed "yyMMdd
				// HH:mm:ss" text written by the date helpers.
				IFormatProvider format = new DateTimeFormatInfo();
				dateRange.SetValue(DateTime.ParseExact(dateStart,"yyMMdd HH:mm:ss",format), 0);
				dateRange.SetValue(DateTime.ParseExact(dateEnd,"yyMMdd HH:mm:ss",format), 1);
				return dateRange;
			} 
			else
			{
				return null;
			}
		}
        
        public DateTime[] GetDateRange()
        {
            string dateString;
			string dateStart = "";
			string dateEnd = "";
            int s, e;
            foreach (CriteriaSegment cs in segments)
			{
				if( cs.Type == CriteriaType.Date)
				{
                    // Only each Date segment's first criterion is examined.
                    dateString = cs.CriteriaList[0].ToString();
                    s = dateString.IndexOf("CONVERT(DATETIME, '") + 19;
                    e = (s < 19) ? -1 : dateString.IndexOf("', 3)", s);

                    if (s < 19 || s > e)
                    {
                        return null;
                    }

                    // Any fragment containing '<' (<, <= or <>) sets the end date; otherwise one
                    // containing '>' sets the start date. If several segments match, the last one
                    // wins.
                    if (dateString.IndexOf('<') != -1)
                    {
                        dateEnd = dateString.Substring(s, e - s);
                    }
                    else if (dateString.IndexOf('>') != -1)
                    {
                        dateStart = dateString.Substring(s, e - s);
                    }
				}
			}

			// Both a start and an end must be found, or null is returned.
			if(dateStart.Length > 0 && dateEnd.Length > 0)
			{
				DateTime[] dateRange = new DateTime[2];
				IFormatProvider format = new DateTimeFormatInfo();
				dateRange.SetValue(DateTime.ParseExact(dateStart,"yyMMdd HH:mm:ss",format), 0);
				dateRange.SetValue(DateTime.ParseExact(dateEnd,"yyMMdd HH:mm:ss",format), 1);
				return dateRange;
			} 
			return null;			
		}

        public string DateTimeType
        {
            set { dateTimeType = value; }
            get { return dateTimeType; }
        }
    }
}
