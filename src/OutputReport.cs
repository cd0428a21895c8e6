/*
 * Builds the hourly Output report from stored per-hour summaries, with times shown in the binder's
 * time zone. GetData fills a fresh table for a half-open UTC range. UpdateTable refreshes the
 * long-lived GetTable in place with every hour from 30 days before the newest one. The zone comes
 * from the first binder information document, or "GMT Standard Time" when there is none. Both
 * paths end in FillTable, which overwrites, appends and trims rows so the table matches the query.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports
{
    class OutputReport : ISmartReport
    {
        private SmartDataStore _dataStore;

        public OutputReport(SmartDataStore dataStore)
        {
            _dataStore = dataStore;


            ReportName = "Output";
            // Date and Time receive the same local hour start and differ only in the third
            // argument, "d" versus "HH:mm"; FillTable writes columns by these indexes.
            ColumnDefinitions = new List<ColumnDefinition>()
            {
                new ColumnDefinition("Date","System.DateTime", "d",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Time","System.DateTime", "HH:mm",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Running Minutes","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Booklets Delivered","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Booklets Rejected","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Sheets Delivered","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Sheets Rejected","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Efficiency","System.Int32", "D",DataGridViewAutoSizeColumnMode.Fill),
            };

            //Create table
            GetTable = CreateTable();

        }

        /// <summary>
        /// Empty table with one column per definition, in definition order.
        /// </summary>
        private DataTable CreateTable()
        {
            var t = new DataTable(ReportName);
            foreach (var definition in ColumnDefinitions)
            {
                t.Columns.Add(definition.DisplayName, definition.ValueType);
            }

            return t;
        }

        public DataTable GetTable { get; }
        public List<ColumnDefinition> ColumnDefinitions { get; }
        public string ReportName { get; }

        public DataTable GetData(DateTime startUTC, DateTime endUTC)
        {
            DataTable table = CreateTable();

            //Get the TimeZone for the current binder
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");

            // An hour starting exactly at endUTC is excluded, so adjacent ranges don't repeat an
            // hour.
            var summariesByHour = _dataStore.OutputSummary.All<OutputSummary>()
                                .Where(doc => doc.HourFrom >= startUTC && doc.HourFrom < endUTC)
                                .OrderBy(doc => doc.HourFrom);  //Put's it in ascending order by date

            FillTable(table, tzi, startUTC, summariesByHour);

            return table;
        }

        public void UpdateTable()
        {
            //Get the TimeZone for the current binder
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");

            // Column 0 of the last row holds the local hour start, so it is converted back to UTC;
            // an empty table uses a fixed early date instead.
            DateTime lastProcessed = TimeZoneInfo.ConvertTimeToUtc(
                                    (GetTable.Rows.Count > 0) ? (DateTime)GetTable.Rows[GetTable.Rows.Count - 1][0]
                                     : new DateTime(2005, 1, 1), tzi);

            OutputSummary lastSummary = _dataStore.OutputSummary
                                .All<OutputSummary>()
                                .OrderByDescending(doc => doc.HourFrom)
                                .FirstOrDefault();

            //This is the oldest record we need to stil process.

            DateTime limit = new DateTime(2005, 1, 1);

            if (lastSummary != null)
            {
                // If the newest hour starts at some time T, every hour from T minus 30 days on is
                // re-read and earlier rows drop off.
                limit = lastSummary.HourFrom.Subtract(new TimeSpan(30, 0, 0, 0)); //Subtract 30 days from that date
            }

            var summariesByHour = _dataStore.OutputSummary
                                .All<OutputSummary>()
                                .Where(doc => doc.HourFrom >= limit)
                                .OrderBy(doc => doc.HourFrom);  //Put's it in ascending order by date


            // Rows are rewritten from index 0, and rows beyond the query's count are removed.
            FillTable(GetTable, tzi, lastProcessed, summariesByHour);

        }

        private void FillTable(DataTable table, TimeZoneInfo tzi, DateTime startDateUtc, IOrderedQueryable<OutputSummary> summariesByHour)
        {
            //summariesByHour is already ordered by date and has been limited to the last 30 days (for the update situation) or restricted by a date range

            //The table here is either a new one with no rows, or an existing one.


            int row = 0;           
            foreach (var summary in summariesByHour)
            {
                DataRow r;
                // Appends only when the index runs past the existing rows; otherwise the row at
                // that index is reused.
                if (row+1 > table.Rows.Count)
                {
                    //need one more, so add one on the end
                    r = table.NewRow();
                    table.Rows.Add(r);
                }
                else
                {
                    r = table.Rows[row];
                }                               
                    
                row++;
                r[0] = TimeZoneInfo.ConvertTimeFromUtc(summary.HourFrom, tzi);
                r[1] = TimeZoneInfo.ConvertTimeFromUtc(summary.HourFrom, tzi);
                // TotalMinutes is a double while the column is Int32, so the value is converted on
                // assignment.
                r[2] = summary.RunningMinutes.TotalMinutes;
                r[3] = summary.BookletsDelivered;
                r[4] = summary.BookletsRejected;
                r[5] = summary.SheetsDelivered;
                r[6] = summary.SheetsRejected;
                // An hour with no sheets gets DBNull rather than a division by zero.
                if (summary.SheetsDelivered + summary.SheetsRejected > 0)
                {
                    // Integer division: 30 delivered and 20 rejected give 3000 / 50 = 60, and any
                    // fraction is dropped.
                    r[7] = 100 * summary.SheetsDelivered / (summary.SheetsDelivered + summary.SheetsRejected);
                }
                else
                    r[7] = DBNull.Value;
                
            }
            // Rows beyond the query's count are removed from the end.
            while (table.Rows.Count > row)
                table.Rows.RemoveAt(row);


        }
    }
}
