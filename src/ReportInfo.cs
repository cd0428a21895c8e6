using MongoDB.Bson;

namespace SmartReports
{
    /// <summary>
    /// Whether job reports are written, and where job and timed reports are saved.
    /// </summary>
    public class ReportInfo
    {
        public ObjectId Id { get; set; }

        public bool JobReportsEnabled { get; set; }

        public string JobReportsLocation { get; set; }

        public string TimedReportsLocation { get; set; }
    }
}
