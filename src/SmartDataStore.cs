/*
 * Groups the repositories that the rest of the program reads and writes for one machine. Each
 * repository is a MongoRepository built from the same client and machine serial number, with its
 * own collection name. The store also holds the logger it shares with its callers. When it is
 * built, it asks the database for an ascending index on the Time field of log records.
 */
namespace SmartReports
{
    using SmartReports.Repository;
    using IBIS.Logging;
    using MongoDB.Driver;
    using MongoDB.Bson;


    public class SmartDataStore
    {
        public string SerialNumber;

        /// <summary>
        /// machineSerialNumber goes unchanged to each of the eight repositories and into
        /// SerialNumber. The log is handed on to callers through Log.
        /// </summary>
        public SmartDataStore(IMongoClient connection, string machineSerialNumber, Logger log)
        {
            this.SerialNumber = machineSerialNumber;
            this.Information = new MongoRepository(connection, machineSerialNumber, "Information");
            this.ProcessedLogfiles = new MongoRepository(connection, machineSerialNumber, "ProcessedLogfiles");
            this.LogRecords = new MongoRepository(connection, machineSerialNumber, "LogRecords");
            this.OutputSummary = new MongoRepository(connection, machineSerialNumber, "OutputSummary");
            this.JobSummary = new MongoRepository(connection, machineSerialNumber, "JobSummary");
            this.ReprintList = new MongoRepository(connection, machineSerialNumber, "ReprintList");
            this.RunSummaries = new MongoRepository(connection, machineSerialNumber, "RunSummaries");
            this.ReportSettings = new MongoRepository(connection, machineSerialNumber, "ReportSettings");

            this.Log = log;

            // Ascending index on DatabaseRecord.Time in the LogRecords collection, reached through
            // the concrete MongoRepository's DataBase. The returned task is not awaited, so
            // construction does not wait for the index. Creating an identical index again is a
            // no-op in MongoDB, so building the store again for the same serial adds no second
            // index.
            CreateIndexModel<DatabaseRecord> indexTime = new CreateIndexModel<DatabaseRecord>(
                Builders<DatabaseRecord>.IndexKeys.Ascending(r => r.Time));

            ((MongoRepository)this.LogRecords).DataBase.GetCollection<DatabaseRecord>("LogRecords").Indexes.CreateOneAsync(indexTime);
        }


        public IRepository Information { get; }

        public IRepository ProcessedLogfiles { get; }

        public IRepository LogRecords { get; }

        /// <summary>
        /// Hourly summaries of output types.
        /// </summary>
        public IRepository OutputSummary { get; }

        /// <summary>
        /// Log of jobs received.
        /// </summary>
        public IRepository JobSummary { get; }

        public IRepository ReprintList { get; }

        public IRepository RunSummaries { get; }

        /// <summary>
        /// Contains a ReportInfo record describing what job reports are enabled, and where they are saved.
        /// </summary>
        public IRepository ReportSettings { get; }

        public Logger Log { get; }
    }
}
