namespace SmartReports
{
    using System;
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;

    /// <summary>
    /// SmartBinder class
    /// </summary>
    public class SmartBinderInfo
    {
        /// <summary>
        /// Identifies the stored document; the replace calls in Smartbinder match on it, so a
        /// single Information document per machine is kept up to date.
        /// </summary>
        public ObjectId Id { get; set; }

        /// <summary>
        /// For an identity starting "NS" this holds the "SB" form, e.g. "NS1234" is stored as
        /// "SB1234".
        /// </summary>
        public string SerialNumber { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The machine's time zone id, such as 'GMT Standard Time'
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// The first time this SmartBinder recorded an online startup.
        /// </summary>
        public DateTime FirstOnline { get; set; }

        /// <summary>
        /// The most recent time this SmartBinder recorded an online startup.
        /// Should be close to current time or last logged time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime LastOnline { get; set; }

        /// <summary>
        /// The latest time that analysis of right shifts has reached for this SmartBinder.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CurrentAnalysisPeriodStartsAt { get; set; }

        public bool RunningAtStartOfPeriod { get; set; }

        [BsonIgnoreIfNull]
        public bool UseProxy { get; set; }

    }
}
