/*
 * Checks the SQL WHERE text built from segments, where each segment is a column, a type and one or
 * more criteria joined by OR. Segments are joined by AND after a leading WHERE. Values are quoted
 * and escaped by type, integers and the date style are validated, and dates are written through
 * CONVERT using the builder's style. Named helpers fill in fixed table columns, and the builder
 * can read terminals, stores and date ranges back, some from its segments and some by parsing the
 * finished text.
 */
using System;
using DrameNo;
using Xunit;
using Op = DrameNo.WhereClauseBuilder.CriteriaOperator;
using Type = DrameNo.WhereClauseBuilder.CriteriaType;

namespace DrameNo.Tests
{
    public class WhereClauseBuilderTests
    {
        [Fact]
        public void BuildsTheWhereClauseFromItsSegments()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            // An empty builder gives an empty string rather than a bare WHERE.
            Assert.Equal("", where.ToString());
            Assert.True(where.Empty);
            where.NewWhereClause("Name", Type.String, "O'Brien", Op.EqualTo).AddCriteria("Sm'th", Op.Contains);
            where.NewWhereClause("Qty", Type.Int, "-5", Op.GreaterThanEqual);
            where.NewWhereClause("Note", Type.String, null, Op.IsNull);
            where.NewWhereClause("Seen", Type.Date, "261213 10:00:00", Op.LessThan);
            // A single quote is doubled, Contains wraps the value in percent signs for LIKE,
            // integers stay unquoted, IsNull ignores the value and dates use the default style 3.
            Assert.Equal("WHERE (Name = 'O''Brien' OR Name LIKE '%Sm''th%') AND (Qty >= -5) AND (Note IS NULL )"
                + " AND (Seen < CONVERT(DATETIME, '261213 10:00:00', 3))", where.ToString());

            where.Clear();
            where.DateTimeType = "103";
            where.NewWhereClause("Seen", Type.Date, "13/12/2026", Op.NotEqualTo);
            // Clear drops every segment, and the date style set afterwards replaces the default.
            Assert.Equal("WHERE (Seen <> CONVERT(DATETIME, '13/12/2026', 103))", where.ToString());
        }

        [Fact]
        public void RefusesBadIntegersAndEmptySegments()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            // Integer values must parse as integers, and so must the date style; all three
            // failures here give the same message.
            Assert.Equal("Illegal integer criteria.", Assert.Throws<Exception>(() => where.NewWhereClause("Qty", Type.Int, "1; DROP TABLE x", Op.EqualTo)).Message);
            Assert.Equal("Illegal integer criteria.", Assert.Throws<Exception>(() => where.NewWhereClause_StoreID("", Op.EqualTo)).Message);
            where.DateTimeType = "3) OR (1=1";
            Assert.Equal("Illegal integer criteria.", Assert.Throws<Exception>(() => where.NewWhereClause("Seen", Type.Date, "x", Op.EqualTo)).Message);
            // An operator value outside the enum is refused.
            Assert.Equal("Illegal criteria operator.", Assert.Throws<Exception>(() => where.NewWhereClause("Qty", Type.Int, "1", (Op)99)).Message);
            // A segment with no criteria throws only when it is turned into text.
            Assert.Equal("No criteria specified.", Assert.Throws<Exception>(() => new WhereClauseBuilder.CriteriaSegment("Qty", Type.Int).ToString()).Message);
        }

        [Fact]
        public void RangesBecomeALowAndAHighSegment()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            where.NewWhereClause("Qty", Type.Int, "1", "9", WhereClauseBuilder.ClauseType.BetweenEqual);
            where.NewWhereClause("Id", Type.Int, "4", "", WhereClauseBuilder.ClauseType.EqualTo);
            where.NewWhereClause("Max", Type.Int, "8", "", WhereClauseBuilder.ClauseType.LessThanEqual);
            where.NewWhereClause("Min", Type.Int, "2", "", WhereClauseBuilder.ClauseType.GreaterThanEqual);
            // BetweenEqual gives a >= low and a <= high segment, EqualTo with an empty high uses
            // the low value for both bounds, and each one-sided type gives a single segment.
            Assert.Equal("WHERE (Qty >= 1) AND (Qty <= 9) AND (Id >= 4) AND (Id <= 4) AND (Max <= 8) AND (Min >= 2)", where.ToString());
        }

        [Fact]
        public void NamedClausesUseTheirColumns()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            where.NewWhereClause_FileType("CSV");
            where.NewWhereClause_AccountType("CHQ", Op.EqualTo);
            where.NewWhereClause_TxnType("P", Op.EqualTo);
            where.NewWhereClause_JnlType("J", Op.EqualTo);
            where.NewWhereClause_TxnGroup("G", Op.EqualTo);
            where.NewWhereClause_ResponseCode("00", Op.EqualTo);
            where.NewWhereClause_TxnID("T1", Op.EqualTo);
            where.NewWhereClause_Completed(true);
            where.NewWhereClause_TxnSuccess(false);
            where.NewWhereClause_SettlementDate("2026-12-13 00:30:00", Op.EqualTo);
            where.NewWhereClause_BankDate("2026-12-13 15:45:10", Op.GreaterThan);
            // Each named helper writes its own table column, booleans become 1 and 0, and
            // year-month-day dates are rewritten as two-digit year, month and day with no
            // separators.
            Assert.Equal("WHERE ([File].Type = 'CSV') AND (TblTransaction.AccountType = 'CHQ') AND (TblTransaction.TxnType = 'P')"
                + " AND (TblTransaction.JnlType = 'J') AND (TblTransaction.JnlType = 'G') AND (TblTransaction.ResponseCode = '00')"
                + " AND (TblTransaction.TransactionID_PK = 'T1') AND (TblTransaction.Completed = 1) AND (TblTransaction.Success = 0)"
                + " AND (TblTransaction.SettlementDate = CONVERT(DATETIME, '261213 00:30:00', 3))"
                + " AND (TblTransaction.BankDateTime > CONVERT(DATETIME, '261213 15:45:10', 3))", where.ToString());
        }

        [Fact]
        public void TerminalsAndStoresAreReadBackFromTheirClauses()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            where.NewWhereClause_TerminalID("5", Op.EqualTo);
            where.NewWhereClause_TerminalID_Range("10", "20");
            where.NewWhereClause_StoreID("12", Op.EqualTo);
            // The terminal list holds single ids and both ends of a range in the order they were
            // added, and store ids are read from their own clauses.
            Assert.Equal(new[] { "5", "10", "20" }, where.GetTerminalList());
            Assert.Equal(new[] { "12" }, where.GetStores());
            Assert.Contains("(TblTerminal.TerminalID_PK > 10) AND (TblTerminal.TerminalID_PK < 20)", where.ToString());
            // GetStoreID parses the id back out of the finished clause text.
            Assert.Equal(12, WhereClauseBuilder.GetStoreID(where.ToString()));
        }

        [Fact]
        public void DateRangesAreReadBackFromTheClauseAndFromTheSegments()
        {
            WhereClauseBuilder where = new WhereClauseBuilder();
            where.NewWhereClause_BankDate_Range("2026-12-01 15:00:00", "2026-12-05 15:00:00");
            // Both bank-date bounds are strict, and the end is moved forward one day before it is
            // written.
            Assert.Equal("WHERE (TblTransaction.BankDateTime > CONVERT(DATETIME, '261201 15:00:00', 3))"
                + " AND (TblTransaction.BankDateTime < CONVERT(DATETIME, '261206 15:00:00', 3))", where.ToString());
            // The static reader parses both CONVERT dates back out of the text, and the instance
            // reader gets the same pair from its segments.
            DateTime[] fromText = WhereClauseBuilder.GetDateRange(where.ToString());
            Assert.Equal(new[] { new DateTime(2026, 12, 1, 15, 0, 0), new DateTime(2026, 12, 6, 15, 0, 0) }, fromText);
            Assert.Equal(fromText, where.GetDateRange());
            where.NewWhereClause("PostedAt", Type.Date, null, Op.IsNull);
            // Adding another date segment makes the segment reader return null.
            Assert.Null(where.GetDateRange());
            Assert.Null(WhereClauseBuilder.GetDateRange(new WhereClauseBuilder().ToString()));
            // With no clause, or with only one bound, the text reader returns null as well.
            Assert.Null(WhereClauseBuilder.GetDateRange("WHERE (TblTransaction.BankDateTime > CONVERT(DATETIME, '261201 09:00:00', 3))"));

            where.Clear();
            where.NewWhereClause_SettlementDate_Range("2026-12-01", "2026-12-02");
            // The settlement range makes the start inclusive, and its end also moves forward one
            // day.
            Assert.Contains("(TblTransaction.SettlementDate >= CONVERT(DATETIME, '261201 00:00:00', 3)) AND (TblTransaction.SettlementDate < CONVERT(DATETIME, '261203 00:00:00', 3))", where.ToString());
            where.Clear();
            where.NewWhereClause_ClientDate_Range("2026-12-01", "2026-12-02");
            Assert.Contains("(TblTransaction.ClientDateTime > CONVERT(DATETIME, '261201 00:00:00', 3)) AND (TblTransaction.ClientDateTime < CONVERT(DATETIME, '261203 00:00:00', 3))", where.ToString());
            // The client range is strict at both ends and reads back as midnight of the start day
            // and of the day after the end.
            Assert.Equal(new[] { new DateTime(2026, 12, 1), new DateTime(2026, 12, 3) }, where.GetDateRange());
            where.Clear();
            where.NewWhereClause_StoreID("1", Op.EqualTo);
            // A builder whose only clause is a store id has no date range.
            Assert.Null(where.GetDateRange());
        }
    }
}
