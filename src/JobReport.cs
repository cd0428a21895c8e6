/*
 * Builds the Jobs report grid from stored per-job summaries, with times shown in the binder's time
 * zone. GetData fills a fresh table for a UTC range. UpdateTable refreshes the long-lived GetTable
 * in place, using every job from 30 days before the newest start onward. Both read the zone from
 * the first binder information document, falling back to "GMT Standard Time". Both end in
 * FillTable, which writes rows in query order and gives efficiency as a whole-number percentage.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SmartReports
{
    /// <summary>
    /// ColumnDefinitions fixes the column order that FillTable writes by index, so the two must
    /// change together.
    /// </summary>
    class JobReport : ISmartReport
    {
        private SmartDataStore _dataStore;

        public JobReport(SmartDataStore dataStore)
        {
            _dataStore = dataStore;

            ReportName = "Jobs";
            ColumnDefinitions = new List<ColumnDefinition>()
            {
                new ColumnDefinition("Job","System.String","",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Start","System.DateTime","",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Finish","System.DateTime","",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Booklets Delivered","System.Int32","D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Booklets Rejected","System.Int32","D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Sheets Delivered","System.Int32","D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Sheets Rejected","System.Int32","D",DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Efficiency","System.Int32","D",DataGridViewAutoSizeColumnMode.Fill),
            };

            //Create table
            GetTable = CreateTable();

        }

        /// <summary>
        /// Makes an empty table with one column per definition, in definition order; the
        /// constructor and each GetData call use it.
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

        /// <summary>
        /// Long-lived table refreshed in place by UpdateTable; GetData returns separate tables and
        /// leaves this one alone.
        /// </summary>
        public DataTable GetTable { get; }
        public List<ColumnDefinition> ColumnDefinitions { get; }
        public string ReportName { get; }

        public DataTable GetData(DateTime startUTC, DateTime endUTC)
        {
            DataTable table = CreateTable();

            //Get the TimeZone for the current binder
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");

            // The range is half-open, so a job starting exactly at endUTC belongs to the next
            // range.
            var summariesByJob = _dataStore.JobSummary.All<JobSummary>()
                                .Where(doc => doc.Start >= startUTC && doc.Start < endUTC)
                                .OrderBy(doc => doc.Start);  //Put's it in ascending order by start

            FillTable(table, tzi, startUTC,summariesByJob);

            return table;
        }

        public void UpdateTable()
        {
            //Get the TimeZone for the current binder
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");

            // Start column of the last row, turned back from the binder's local time into UTC, or
            // a fixed early date for an empty table.
            DateTime lastProcessed = TimeZoneInfo.ConvertTimeToUtc(
                                    (GetTable.Rows.Count > 0) ? (DateTime)GetTable.Rows[GetTable.Rows.Count - 1][1]
                                     : new DateTime(2005, 1, 1), tzi);

            JobSummary lastSummary = _dataStore.JobSummary
                                .All<JobSummary>()
                                .OrderByDescending(doc => doc.Start)
                                .FirstOrDefault();

            //This is the oldest record we need to stil process.

            DateTime limit = new DateTime(2005, 1, 1);

            if (lastSummary != null)
            {
                // Jobs starting more than 30 days before the newest job are not re-read, so their
                // rows fall off the table on refresh.
                limit = lastSummary.Start.Subtract(new TimeSpan(30, 0, 0, 0)); //Subtract 30 days from that date
            }

            var summariesByJob = _dataStore.JobSummary
                                .All<JobSummary>()
                                .Where(doc => doc.Start >= limit)
                                .OrderBy(doc => doc.Start);  //Put's it in ascending order by start


            // Rows are rewritten from index 0, and rows beyond the query's count are removed.
            FillTable(GetTable, tzi, lastProcessed , summariesByJob);

        }

        /// <summary>
        /// Overwrites existing rows in order, appends new ones when the query runs past the
        /// table's end and removes those left over.
        /// </summary>
        private void FillTable(DataTable table, TimeZoneInfo tzi, DateTime startDateUtc,IOrderedQueryable<JobSummary> summariesByJob)
        {

            
            int row = 0;           
            foreach (var summary in summariesByJob)
            {
                DataRow r;
                // row+1 > Count means no row exists at this index yet, so one is appended;
                // otherwise the existing row is overwritten.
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
                r[0] = summary.JobID;
                // Start and Finish are stored in UTC and shown in the binder's zone.
                r[1] = TimeZoneInfo.ConvertTimeFromUtc(summary.Start, tzi);
                r[2] = TimeZoneInfo.ConvertTimeFromUtc(summary.Finish, tzi);
                r[3] = summary.BookletsDelivered;
                r[4] = summary.BookletsRejected;
                r[5] = summary.SheetsDelivered;
                r[6] = summary.SheetsRejected;
                // With no sheets at all the cell is set to DBNull instead of dividing by zero.
                if (summary.SheetsDelivered + summary.SheetsRejected > 0)
                {
                    // Integer maths truncates: 199 delivered and 1 rejected give 19900 / 200 = 99,
                    // so 100 appears only when nothing is rejected.
                    r[7] = 100 * summary.SheetsDelivered / (summary.SheetsDelivered + summary.SheetsRejected);
                }
                else
                    r[7] = DBNull.Value;
                
            }
            // Rows past the last summary are left from an earlier, longer result and are removed;
            // an empty query clears the table.
            while (table.Rows.Count > row)
                table.Rows.RemoveAt(row);


        }
    }
}
