using System;
using System.Text;

namespace SmartReports
{
    /// <summary>
    /// Sheet passage data from a sheet line, completed by AddS1 from the matching S1 line.
    /// </summary>
    class SheetRecord : DatabaseRecord
    {
        //SB122,45.9  	Time[0]
        //,2,           Period or seems to be lrc??[1]
        //ibis,         IDNum[2]
        //OK,           LORAD Status Code [3]- not sure yet
        //1020,         Total Length[4]
        //1,            Sheets In Booklet[5]
        //2,            Starter[6]
        //2,            Length B2[7]
        //2,            Length B3[8]
        //2,            Length B4[9]
        //2,            Quantity Folds[10]
        //L,            Signature Error[11]
        //82, SB/LORAD Errors[12]
        //108,          Encoder[13]
        //34

        //      Time - baseDate - which is midnight
        //      IDNum
        //      Sheet No
        //      Sheet Total
        //      Total Length - mm
        //      Length B1 - mm
        //      Total Folds

        //      Encoder  (+B0 mm)

        //      LengthS1
        //      B1toS1 - mm
        //      NextEncoder
        //      Flags

        //(From sS1 Record);
        //,            Sig - what is S1?
        //0,  lrc      s1[0]
        //402,         Length S1[1]
        //616,         Length Sig[2]
        //SigStart- S1iNum[3]
        //0)flags[4]





        public string IBISId { get; set; }
        public int LengthB1 { get;  set; }
        /// <summary>
        /// Read from the sheet line; 0 when missing.
        /// </summary>
        public long Encoder { get; set; }
        /// <summary>
        /// Set by AddS1, as are B1toB11 and Flags.
        /// </summary>
        public int LengthB11 { get;  set; }
        public int B1toB11 { get;  set; }



        //This isn't used by the report, but might be useful - could extend the Sheets table to have an extra column of code that hovers?
        public string Code { get; set; }
        public int Sheet { get; set; }
        public int Total { get; set; }
        public int Flags { get; set; }

        

    }
}
