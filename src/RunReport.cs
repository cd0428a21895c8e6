/*
 * Builds a run-time table with one row per local calendar day and 24 hour columns holding the
 * running minutes of hourly OutputSummary records. GetData returns a new table for a UTC range.
 * UpdateTable refreshes the table held in GetTable with summaries from the 30 days before the
 * newest one. Both pass records ordered by HourFrom to FillTable, which groups them into days and
 * writes the rows by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports {
    class RunReport : ISmartReport {
        private SmartDataStore _dataStore;

        public RunReport(SmartDataStore dataStore) {
            _dataStore = dataStore;
            ReportName = "Run Times";

            ColumnDefinitions = new List<ColumnDefinition>() {
                new ColumnDefinition("Date", typeof(DateTime).ToString(), "d", DataGridViewAutoSizeColumnMode.AllCells)
            };

            // Headers run from 00:00 to 23:00, so the column for local hour h sits at index h + 1
            // after Date; i = 7 gives 07:00 at index 8.
            for (int i = 0; i < 24; i++) {
                ColumnDefinitions.Add(new ColumnDefinition(i.ToString("00") + ":00", typeof(Int32).ToString(), "D", DataGridViewAutoSizeColumnMode.ColumnHeader));
            }

            // Kept as one instance for the object's life; UpdateTable rewrites its rows instead of
            // replacing it.
            this.GetTable = this.CreateTable();
        }

        private DataTable CreateTable() {
            DataTable table = new DataTable(this.ReportName);
            foreach (var coldef in this.ColumnDefinitions) {
                table.Columns.Add(coldef.DisplayName, coldef.ValueType);
            }
            return table;
        }

        public DataTable GetTable {
            get;
        }

        public List<ColumnDefinition> ColumnDefinitions {
            get;
        }

        public string ReportName {
            get;
        }

        public DataTable GetData(DateTime startUTC, DateTime endUTC) {
            DataTable table = this.CreateTable();
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");
            // The range is inclusive at its start and exclusive at its end on HourFrom, while
            // grouping later uses local dates, so a local day cut by the range edges yields a
            // partly filled row.
            var summariesByHour = _dataStore.OutputSummary.All<OutputSummary>().Where(doc => doc.HourFrom >= startUTC && doc.HourFrom < endUTC).OrderBy(doc => doc.HourFrom);
            this.FillTable(table, tzi, startUTC, summariesByHour);
            return table;
        }

        public void UpdateTable() {
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");
            // The last row's Date is the start of a local day, turned back to UTC; an empty table
            // uses the 2005 default.
            DateTime lastTableDate = TimeZoneInfo.ConvertTimeToUtc(this.GetTable.Rows.Count > 0 ? (DateTime)this.GetTable.Rows[this.GetTable.Rows.Count - 1][0] : new DateTime(2005, 1, 1), tzi);
            OutputSummary lastSummary = _dataStore.OutputSummary.All<OutputSummary>().OrderByDescending(doc => doc.HourFrom).FirstOrDefault();
            DateTime dtLimit = new DateTime(2005, 1, 1);
            if (lastSummary != null) {
                // Thirty days back from the newest HourFrom; with no summaries the 2005 default
                // keeps all of them.
                dtLimit = lastSummary.HourFrom.Subtract(new TimeSpan(30, 0, 0, 0));
            }
            var summariesByHour = _dataStore.OutputSummary.All<OutputSummary>().Where(doc => doc.HourFrom >= dtLimit).OrderBy(doc => doc.HourFrom);
            this.FillTable(this.GetTable, tzi, lastTableDate, summariesByHour);
        }

        private void FillTable(DataTable table, TimeZoneInfo tzi, DateTime startDateUtc, IEnumerable<OutputSummary> summariesByHour) {
            // Records are grouped by the local calendar day of each hour.
            var groupedSummaries = summariesByHour.GroupBy(doc => TimeZoneInfo.ConvertTimeFromUtc(doc.HourFrom, tzi).Date);

            int counter = 0;

            foreach (var summaries in groupedSummaries) {
                DataRow row;
                if (counter + 1 > table.Rows.Count) {
                    row = table.NewRow();
                    table.Rows.Add(row);
                } else {
                    row = table.Rows[counter];
                }
                // A reused row is written afresh: its Date, and hours with no summary left empty.
                row.ItemArray = Enumerable.Repeat<object>(DBNull.Value, table.Columns.Count).ToArray();
                row[0] = summaries.Key;
                foreach (var summary in summaries) {
                    // Because HourFrom is ordered, a second summary in the same local hour
                    // overwrites the first; a summary starting at local 14:00 writes column 15,
                    // headed 14:00.
                    row[TimeZoneInfo.ConvertTimeFromUtc(summary.HourFrom, tzi).Hour + 1] = summary.RunningMinutes.TotalMinutes;
                }
                counter++;
            }
            // Days past the last group are dropped, so a table that held more days shrinks to the
            // new count.
            while (table.Rows.Count > counter)
                table.Rows.RemoveAt(counter);
        }
    }
}
