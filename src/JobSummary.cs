using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace SmartReports
{
    /// <summary>
    /// Totals for one job between its UTC start and finish.
    /// </summary>
    class JobSummary
    {
        [BsonIgnoreIfDefault]  //Don't insert if it's not set - it's not going to be the way it'll work.

        public ObjectId Id { get; set; }

        public string JobID { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime Start { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime Finish { get; set; }

        public int BookletsDelivered { get; set; }
        public int BookletsRejected { get; set; }
        public int SheetsDelivered { get; set; }
        public int SheetsRejected { get; set; }

    }
}
