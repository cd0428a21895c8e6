using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using System;
using System.Globalization;

namespace SmartReports
{
    /// <summary>
    /// One log file's header and processing state; also tracks day rollover while its lines are
    /// read.
    /// </summary>
    public class LogFileRecord
    {
        private readonly string _fileName;
        private readonly string[] HeaderContents;
        private IBISLogRecord _previousRecord;
        private DateTime _baseDate;

        public ObjectId Id { get; set; }

        //Which log file we are processing.
        public int LogFile { get; set; }
        [MongoDB.Bson.Serialization.Attributes.BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime FileStarted { get; set; }

        public string SoftwareVersion { get; set; }

        public double TimeToProcess { get; set; }
        public int Lines { get; set; }
        public int Bytes { get; set; }

        [MongoDB.Bson.Serialization.Attributes.BsonDateTimeOptions(Kind = DateTimeKind.Utc)] //Store Dates in UTC
        public DateTime LastRecord { get; set; }

        public DateTime ProcessingStarted { get; set; }

        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        public string FileError { get; set; }

        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        public long FileSize { get; set; }


        // The machine's local date: stored as that date whatever the time zone of this computer,
        // and read back with no kind, as the conversion from the machine's time zone needs.
        [MongoDB.Bson.Serialization.Attributes.BsonDateTimeOptions(DateOnly = true)]
        public DateTime BaseDate
        {
            get { return _baseDate; }
            private set { _baseDate = DateTime.SpecifyKind(value, DateTimeKind.Unspecified); }
        }

        [MongoDB.Bson.Serialization.Attributes.BsonSerializer(typeof(TimeZoneSerializer))]
        public TimeZoneInfo TimeZone { get; private set; }

        /// <summary>
        /// Day offset since BaseDate, kept in memory only and advanced by FindRecordTime.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public int AddDays { get; set; }

        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public IBISLogRecord PreviousRecord
        {
            get { return _previousRecord; }
            // Also records the last line's UTC time; setting null throws.
            set {
                _previousRecord = value;
                LastRecord = value.RecordTimeUtc;
            }
        }

        public enum RecordFormat
        {
            V5,
            V6,
            V7,
        }

        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public RecordFormat Format
        {
            // The second dot-separated part of the version picks the format; anything not starting
            // with 5 or 6 is V7.
            get {
                string[] versionElements = SoftwareVersion.Split('.');

                if (versionElements[1].StartsWith("5"))
                {
                    return RecordFormat.V5;
                }
                if (versionElements[1].StartsWith("6"))
                {
                    return RecordFormat.V6;
                }
                return RecordFormat.V7;

                
            }             
            
        }

        public LogFileRecord()
        {
            //DB Deserialiser needs it to exist

        }

        /// <summary>
        /// Header fields 2 and 3 hold the local start date and time, field 0 the software version.
        /// </summary>
        public LogFileRecord(string[] elements, string fileName, TimeZoneInfo timeZone)
        {
            HeaderContents = elements;
            _fileName = fileName;
            LogFile = GetLogFileNumber(fileName);

            TimeZone = timeZone;

            //The time when the file started is in whatever timezone the binder is set to.
            //SmartReports runs on possibly a different timezone - e.g. it's not this one all the time.
            //So we need to take that into account when we work out the TimeSpan for the file, otherwise
            //the delta will be off the real amount.

            //Convert the base date in the timezone the binder is set to FIRST to UTC (deal with odd DST)
            //Before we move onto THIS TimeZone (not the same as that if they are different)...
            DateTime localTime = DateTime.ParseExact(
    HeaderContents[2] + " " + HeaderContents[3],
     "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            // Midnight local to the binder, which relative timestamps are added to.
            BaseDate = localTime.Date;

            FileStarted = TimeZoneInfo.ConvertTimeToUtc(localTime, TimeZone);
            SoftwareVersion = elements[0];
            ProcessingStarted = DateTime.Now;

        }


        /// <summary>
        /// Takes the text between "log" and a four-character extension: "log12.txt" gives 12;
        /// non-numeric text gives 0.
        /// </summary>
        public static int GetLogFileNumber(string fileName)
        {
            int start = fileName.IndexOf("log") + 3; //Length of word "log"
            int length = fileName.Length - start - 4; //Length of .txt

            
            int.TryParse(fileName.Substring(start, length), out int logFile);

            return logFile;
        }
    }

    /// <summary>
    /// Stores a time zone as { _id: its id } and reads it back as the system's zone of that id.
    /// </summary>
    internal class TimeZoneSerializer : SealedClassSerializerBase<TimeZoneInfo>
    {
        protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, TimeZoneInfo value)
        {
            BsonDocumentSerializer.Instance.Serialize(context, new BsonDocument("_id", value.Id));
        }

        protected override TimeZoneInfo DeserializeValue(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(BsonDocumentSerializer.Instance.Deserialize(context)["_id"].AsString);
        }
    }
}
