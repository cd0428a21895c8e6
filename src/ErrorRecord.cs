/*
 * Stored error record whose Major and Minor codes are parsed as hexadecimal.
 */
namespace SmartReports
{
    public class ErrorRecord : DatabaseRecord
    {
        public int Major { get; set; }
        public int Minor { get; set; }
    }
}
