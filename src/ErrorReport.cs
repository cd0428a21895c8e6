/*
 * Builds an hourly table of machine error counts for display: a Date and a Time column, then one
 * integer column per known error code. The constructor defines the columns from the errorMessages
 * list and creates the cached table. GetData builds a fresh table for a UTC range, while
 * UpdateTable refills the cached one with summaries from the 30 days before the newest one. Both
 * read hourly OutputSummary documents, show each hour in the binder's stored time zone, and pass
 * them to FillTable, which places each count by its code's position in the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports
{
    internal class ErrorReport : ISmartReport
    {
        /// <summary>
        /// The order of this list fixes the column order: the code at index i is shown in column i
        /// + 2, after Date and Time. For example, 80 sits at index 2, so its counts go to column 4.
        /// </summary>
        List<ErrorMessage> errorMessages = new List<ErrorMessage>
         {
             new ErrorMessage(72, "Vacuum Pump Overload"),
             new ErrorMessage(76, "Chip conveyor overload"),
             new ErrorMessage(80, "Sheet Jam: Infeed entry"),
             new ErrorMessage(84, "Sheet jam: Scoring unit"),
             new ErrorMessage(86, "Double Sheet"),
             new ErrorMessage(87, "Too many misfeeds"),
             new ErrorMessage(88, "Error in sheet sequence"),
             new ErrorMessage(89, "Error in sheet code"),
             new ErrorMessage(90, "Too many sheets in book"),
             new ErrorMessage(91, "Sheet jam: Alignment table"),
             new ErrorMessage(98, "Sheet jam: Collator"),
             new ErrorMessage(116, "Book Jam: Pusher"),
             new ErrorMessage(117, "Book jam: Stitcher heads"),
             new ErrorMessage(128, "Book jam: transfer"),
             new ErrorMessage(130, "Book JAM: Upper Nip"),
             new ErrorMessage(131, "Book jam: Lower Nip"),
             new ErrorMessage(134, "Book jam: delivery"),
             new ErrorMessage(136, "Bad book on delivery"),
             new ErrorMessage(138, "Chip chute blocked"),
             new ErrorMessage(144, "Double cover"),
             new ErrorMessage(151, "Cover jam"),
             new ErrorMessage(153, "Inserter 1 Autoloader is empty"),
             new ErrorMessage(165, "Too many missing covers"),
             new ErrorMessage(166, "Incorrect cover"),
             new ErrorMessage(167, "Not reading cover codes"),
             new ErrorMessage(168, "Not reading sheet codes"),
             new ErrorMessage(169, "No Glue on Sheets"),
             new ErrorMessage(170, "No Glue on Covers"),
             new ErrorMessage(171, "Sheet Codes do not match"),
             new ErrorMessage(172, "Cover did not Feed"),
             new ErrorMessage(173, "Sheet does not match Cover"),
             new ErrorMessage(174, "Too many Skewed Sheets"),
             new ErrorMessage(192, "Sheet Glue Nozzle Blocked"),
             new ErrorMessage(193, "Cover Glue Nozzle Blocked"),
             new ErrorMessage(208, "Insert 1: Too many mis-feeds"),
             new ErrorMessage(209, "Insert 1: Double"),
             new ErrorMessage(210, "Insert 1: Jam"),
             new ErrorMessage(211, "Insert 1: Cannot read code"),
             new ErrorMessage(212, "Insert 1: Does not match sheet"),
             new ErrorMessage(216, "Insert 2: Too many misfeeds"),
             new ErrorMessage(217, "Insert 2: Double"),
             new ErrorMessage(218, "Insert 2: Jam"),
             new ErrorMessage(219, "Insert 2: Cannot read code"),
             new ErrorMessage(220, "Insert 2: Does not match sheet"),
             new ErrorMessage(224, "Post Device Stopped"),
             new ErrorMessage(225, "Check Device Stopped"),
             new ErrorMessage(227, "Cannot Read Pack Numbers")

         };

        public ErrorReport(SmartDataStore dataStore)
        {
            _dataStore = dataStore;
            ReportName = "Errors";
            ColumnDefinitions = new List<ColumnDefinition>() {
                new ColumnDefinition("Date", "System.DateTime", "d", DataGridViewAutoSizeColumnMode.AllCells),
                new ColumnDefinition("Time", "System.DateTime", "HH:mm", DataGridViewAutoSizeColumnMode.ColumnHeader)
            }; // each others autosized based on their title

            foreach (ErrorMessage error in errorMessages)
            {
                // The header shows the code as two hex digits before its text, so 72 appears as
                // "48 Vacuum Pump Overload " with a trailing space; FillTable matches by the
                // numeric Number, not by this text.
                ColumnDefinitions.Add(new ColumnDefinition(string.Format("{0:X2} {1} ", error.Number, error.ErrorText),
                    "System.Int32", "D", DataGridViewAutoSizeColumnMode.ColumnHeader));
            }

            // Built after every column is defined, so the cached table has all error columns.
            GetTable = CreateTable();
        }

        private DataTable CreateTable()
        {
            // Columns follow ColumnDefinitions order, which FillTable relies on for its index
            // positions.
            DataTable table = new DataTable(ReportName);
            foreach (ColumnDefinition column in ColumnDefinitions)
            {
                table.Columns.Add(column.DisplayName, column.ValueType);
            }
            return table;
        }

        public DataTable GetTable { get; }

        public List<ColumnDefinition> ColumnDefinitions { get; }

        public string ReportName { get; }

        SmartDataStore _dataStore;

        public DataTable GetData(DateTime startUTC, DateTime endUTC)
        {
            DataTable table = CreateTable();
            // Uses the first SmartBinderInfo's time zone; when none is stored or its TimeZone is
            // null, the fallback id is used, and an unknown id makes FindSystemTimeZoneById throw.
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");

            // Half-open range: hours from startUTC up to but not including endUTC.
            var summariesByHour = _dataStore.OutputSummary.All<OutputSummary>().Where(doc => doc.HourFrom >= startUTC && doc.HourFrom < endUTC).OrderBy(doc => doc.HourFrom);
            FillTable(table, tzi, startUTC, summariesByHour);
            return table;
        }

        /// <summary>
        /// Refills the cached GetTable in place, so the same DataTable instance is kept.
        /// </summary>
        public void UpdateTable()
        {
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");
            DateTime startDateUtc;
            if (GetTable.Rows.Count > 0)
            {
                startDateUtc = TimeZoneInfo.ConvertTimeToUtc((DateTime)GetTable.Rows[GetTable.Rows.Count - 1][0], tzi);
            }
            else
            {
                startDateUtc = TimeZoneInfo.ConvertTimeToUtc(new DateTime(2005, 01, 01), tzi);
            }

            OutputSummary lastSummary = _dataStore.OutputSummary.All<OutputSummary>().OrderByDescending(doc => doc.HourFrom).FirstOrDefault();
            DateTime limit = new DateTime(2005, 01, 01);
            if (lastSummary != null)
            {
                // The window ends at the newest summary: a newest HourFrom of 12:00 takes
                // summaries from 12:00 thirty days earlier onward; with no summaries, the fixed
                // early limit takes all of them.
                limit = lastSummary.HourFrom.Subtract(new TimeSpan(30, 0, 0, 0));
            }

            var summariesByHour = _dataStore.OutputSummary.All<OutputSummary>().Where(doc => doc.HourFrom >= limit).OrderBy(doc => doc.HourFrom);
            FillTable(GetTable, tzi, startDateUtc, summariesByHour);
        }

        /// <summary>
        /// Rows are matched by position: the nth summary fills the nth existing row, all of it, a new
        /// row is appended once the existing rows run out, and rows left over are removed. Both
        /// Date and Time hold the local hour;
        /// their formats display the date and the time separately.
        /// </summary>
        private void FillTable(DataTable table, TimeZoneInfo tzi, DateTime startDateUtc, IOrderedQueryable<OutputSummary> summariesByHour)
        {
            int rowIndex = 0;
            foreach (OutputSummary summary in summariesByHour)
            {
                DataRow row;
                // No row exists at this position yet, so one is appended.
                if (rowIndex + 1 > table.Rows.Count)
                {
                    row = table.NewRow();
                    table.Rows.Add(row);
                }
                else
                {
                    row = table.Rows[rowIndex];
                }
                rowIndex++;
                // Every cell is reset to DBNull first, so a reused row keeps no count from an
                // earlier fill, and codes with no count stay empty rather than 0.
                row.ItemArray = Enumerable.Repeat<object>(DBNull.Value, table.Columns.Count).ToArray();
                row[0] = TimeZoneInfo.ConvertTimeFromUtc(summary.HourFrom, tzi);
                row[1] = TimeZoneInfo.ConvertTimeFromUtc(summary.HourFrom, tzi);

                if (summary.Errors != null)
                {
                    foreach (OutputSummary.ErrorInstance error in summary.Errors)
                    {
                        // Codes missing from errorMessages give index -1 and are skipped.
                        int columnIndex = errorMessages.FindIndex(doc => doc.Number == error.Error);
                        if (columnIndex >= 0)
                        {
                            row[columnIndex + 2] = error.Count;
                        }
                    }
                }
            }
            while (table.Rows.Count > rowIndex)
                table.Rows.RemoveAt(rowIndex);
        }
    }

    /// <summary>
    /// Pairs an error code with its text; Number is matched against the Error value of each
    /// OutputSummary error.
    /// </summary>
    class ErrorMessage
    {
        internal int Number;
        internal string ErrorText;

        public ErrorMessage(int number, string text)
        {
            Number = number;
            ErrorText = text;
        }
    }
}
