/*
 * Timed record holding a Run value of 1 or 0, and a StopId.
 */
namespace SmartReports
{
    public class RunRecord : DatabaseRecord
    {
        public int Run { get; set; }
        public MongoDB.Bson.ObjectId StopId { get; set; }
    }
}
