/*
 * Maps stored reprint records and turns them into a four-column grid table, one row per reprint,
 * with its time shown in the site's local zone. GetData builds a new table for a UTC range.
 * UpdateTable refreshes the one table held in GetTable with records from the 30 days before the
 * newest record. Both take the zone from the first SmartBinderInfo document and pass time-ordered
 * records to FillTable, which writes the rows by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace SmartReports {
    class Reprint {
        /// <summary>
        /// A default ObjectId is left out when the document is serialized.
        /// </summary>
        [BsonIgnoreIfDefault]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Read back with UTC kind, so FillTable can convert it from UTC to local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Time { get; set; }

        public String IBISID { get; set; }

        public String JobId { get; set; }

        public String BookletId { get; set; }

        public int IntegrityFlags { get; set; }
    }

    class ReprintReport : ISmartReport {
        private SmartDataStore _dataStore;

        public ReprintReport(SmartDataStore dataStore) {
            _dataStore = dataStore;
            ReportName = "Reprints";

            ColumnDefinitions = new List<ColumnDefinition>() {
                new ColumnDefinition("Date", typeof(DateTime).ToString(), "", DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Job ID", typeof(String).ToString(), "", DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Booklet ID", typeof(String).ToString(), "", DataGridViewAutoSizeColumnMode.Fill),
                new ColumnDefinition("Reason for Reject", typeof(int).ToString(), "D", DataGridViewAutoSizeColumnMode.Fill)
            };

            // Built once and never replaced, since the property is get-only; UpdateTable changes
            // its rows in place.
            this.GetTable = this.CreateTable();
        }

        /// <summary>
        /// Column order follows ColumnDefinitions, and FillTable writes by index 0 to 3, so both
        /// must stay in the same order.
        /// </summary>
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
            // The zone id falls back to GMT Standard Time when no SmartBinderInfo exists or its
            // TimeZone is null; an id the system does not know makes FindSystemTimeZoneById throw.
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");
            // Start is inclusive and end exclusive, so adjoining ranges never repeat a record.
            var reprints = _dataStore.ReprintList.All<Reprint>().Where(doc => doc.Time >= startUTC && doc.Time < endUTC).OrderBy(doc => doc.Time);
            this.FillTable(table, tzi, startUTC, reprints);
            return table;
        }

        public void UpdateTable() {
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(_dataStore.Information.All<SmartBinderInfo>().FirstOrDefault()?.TimeZone ?? "GMT Standard Time");
            DateTime lastTableDate = TimeZoneInfo.ConvertTimeToUtc(this.GetTable.Rows.Count > 0 ? (DateTime)this.GetTable.Rows[this.GetTable.Rows.Count - 1][0] : new DateTime(2005, 1, 1), tzi);
            Reprint lastSummary = _dataStore.ReprintList.All<Reprint>().OrderByDescending(doc => doc.Time).FirstOrDefault();
            DateTime dtLimit = new DateTime(2005, 1, 1);
            if (lastSummary != null) {
                // The window is 30 days before the newest record, not before now: a newest record
                // at noon UTC takes everything from noon 30 days earlier, and with no records the
                // 2005 default keeps every record.
                dtLimit = lastSummary.Time.Subtract(new TimeSpan(30, 0, 0, 0));
            }
            var reprints = _dataStore.ReprintList.All<Reprint>().Where(doc => doc.Time >= dtLimit).OrderBy(doc => doc.Time);
            this.FillTable(this.GetTable, tzi, lastTableDate, reprints);
        }

        private void FillTable(DataTable table, TimeZoneInfo tzi, DateTime startDateUtc, IOrderedQueryable<Reprint> Reprints) {
            int counter = 0;
            foreach (Reprint reprint in Reprints) {
                DataRow row;
                // Rows are overwritten in place by position and only appended when the query
                // returns more records than the table holds; surplus old rows are removed below.
                if (counter + 1 > table.Rows.Count) {
                    row = table.NewRow();
                    table.Rows.Add(row);
                } else {
                    row = table.Rows[counter];
                }
                counter++;

                row[0] = TimeZoneInfo.ConvertTimeFromUtc(reprint.Time, tzi);
                row[1] = reprint.JobId;
                row[2] = reprint.BookletId;
                row[3] = reprint.IntegrityFlags;
            }
            // With five old rows and three records, rows 3 and 4 are removed in turn, each
            // RemoveAt shifting the next row down to index counter.
            while (table.Rows.Count > counter)
                table.Rows.RemoveAt(counter);
        }
    }
}
