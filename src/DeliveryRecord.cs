using System.Collections.Generic;
using System.Linq;

namespace SmartReports
{
    /// <summary>
    /// A delivery read from one of two log layouts.
    /// </summary>
    public class DeliveryRecord : DatabaseRecord
    {

        public string IBISId { get; set; }

        //2d (ibisD)
        //message type (from ibisV?)
        public int Status { get; set; }
        public int Integrity { get; set; }
        
        //Added to a delivery in every case Normal, MRAB or DTB
        //in DTB this is the  syncCount value (=total sheets optimised with no DTB sheets)

        public int Sheets { get; set; }

        public string JobID { get; set; }
        
        /// <summary>
        /// Null unless the job layout has book ids from field 8 onward.
        /// </summary>
        public List<string> BookId { get; set; }

    }
}
