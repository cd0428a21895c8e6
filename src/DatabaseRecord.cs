/*
 * Base for stored log records: a database id plus a timestamp the driver stores in UTC.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace SmartReports
{
    public class DatabaseRecord
    {
        public ObjectId Id { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime Time { get; set; }

    }
}
