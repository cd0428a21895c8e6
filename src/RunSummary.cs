/*
 * Describes one stored run: UTC start, optional finish and duration, an error code, and sheet and
 * book counts. A default Id is left out on serialization.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace SmartReports {
    class RunSummary {
        [BsonIgnoreIfDefault]
        public ObjectId Id { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Start { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? Finish { get; set; }

        public System.Nullable<double> Duration { get; set; }

        public int Error { get; set; }

        public int Sheets { get; set; }

        public int Books { get; set; }
    }
}
