using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace SmartReports
{
    /// <summary>
    /// One hour of machine output, keyed by the UTC start of the hour.
    /// </summary>
    class OutputSummary
    {
        [BsonIgnoreIfDefault]  //Don't insert if it's not set - it's not going to be the way it'll work.

        public ObjectId Id { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime HourFrom { get; set; }

        public int FilesGenerated { get; set; }
        /// <summary>
        /// Running time held as a TimeSpan; the report shows its total minutes.
        /// </summary>
        public TimeSpan RunningMinutes { get; set; }
        public int BookletsDelivered { get; set; }
        public int BookletsRejected { get; set; }
        public int SheetsDelivered { get; set; }
        public int SheetsRejected { get; set; }



        /// <summary>
        /// Count of occurrences of one error code within the hour.
        /// </summary>
        public class ErrorInstance
        {
            public int Error { get; set; }
            public int Count { get; set; }
        }

        public List<ErrorInstance> Errors { get; set; }
    }
}
