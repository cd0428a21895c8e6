using MongoDB.Bson;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using static SmartReports.LogFileRecord;

namespace SmartReports
{
    /// <summary>
    /// Represents a message within the log file.
    /// 1471464823.9010000 - 11/08/2016 08:00:23.901,SB122	1,N,,1,OK,	1,	2, 2, 2, 2, 1, U , B1 ,  1153,  1262
    /// </summary>
    public class IBISLogRecord
    {
        private LogFileRecord _currentFile;

        /// <summary>
        /// A non-numeric first field blanks the identifier, so the line matches no record type; it
        /// also leaves the time unset.
        /// </summary>
        public IBISLogRecord(string[] elements, LogFileRecord currentFile)
        {
            _elements = elements;

            //IBIS logging has different records which are comma separated..           

            //Convert to a numnber if possible
            if (double.TryParse(elements[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                RecordTimeStamp = value;
                // Relative timestamps move the file's day counter, so lines must be built in file
                // order.
                RecordTimeUtc = FindRecordTime(RecordTimeStamp, currentFile);
            }
            else
            {
                if (_elements.Length < 2)
                    _elements = new[] { elements[0], "" };
                _elements[1] = "";
            }
            _currentFile = currentFile;
        }

        private readonly string[] _elements;

        public double RecordTimeStamp { get; set; }
        public DateTime RecordTimeUtc { get; set; }

        public string Identifier { get { return _elements[1]; } }

        public string[] SplitRecord { get { return _elements; } }

        public int AddDays { get; set; }

        internal SheetRecord ConvertToSheetRecord()
        {
            int offset = 0;
            // V6 lines carry two extra leading fields, shifting encoder and length B1 right by
            // two.
            if (_currentFile.Format == RecordFormat.V6)
            {
                offset = 2; //some fields at the front
            }

            //Some data may not be there
            long.TryParse(SplitRecord[8 + offset], out long encoder);

            return new SheetRecord()
            {
                Time = RecordTimeUtc,
                IBISId = SplitRecord[2],
                Code = SplitRecord[3],
                Sheet = int.Parse(SplitRecord[4]),
                Total = int.Parse(SplitRecord[5]),                
                LengthB1 = int.Parse(SplitRecord[9 + offset]),
                Encoder = encoder,
            };
        }

        public DeliveryRecord ConvertToDeliveryRecord()
        {
            var deliveryRecord = new DeliveryRecord()
            {
                Time = RecordTimeUtc,
            };

            // More than seven fields means the longer delivery layout; otherwise fields sit at the
            // shorter positions.
            if (SplitRecord.GetUpperBound(0) > 6)
            {
                deliveryRecord.Status = int.Parse(SplitRecord[3]);
                deliveryRecord.Integrity = int.Parse(SplitRecord[4]);
                deliveryRecord.IBISId = SplitRecord[2];
                deliveryRecord.Sheets = int.Parse(SplitRecord[7]);
            }
            else
            {
                deliveryRecord.Status = int.Parse(SplitRecord[2]);
                deliveryRecord.Integrity = int.Parse(SplitRecord[3]);
                deliveryRecord.IBISId = SplitRecord[5];
                deliveryRecord.Sheets = int.Parse(SplitRecord[6]);
            }

            return deliveryRecord;

        }

        /// <summary>
        /// Delivery layout with job id at field 7 and book ids from field 8 to the end.
        /// </summary>
        public DeliveryRecord ConvertToDeliveryRecord_0()
        {
            var deliveryRecord = new DeliveryRecord()
            {
                Time = RecordTimeUtc,                
            };
            deliveryRecord.IBISId = SplitRecord[2];
            deliveryRecord.Status = int.Parse(SplitRecord[3]);
            deliveryRecord.Integrity = int.Parse(SplitRecord[4]);
            deliveryRecord.Sheets = int.Parse(SplitRecord[5]);
            deliveryRecord.JobID = SplitRecord[7];
            if (SplitRecord[8].Length > 0)
            {
                deliveryRecord.BookId = SplitRecord.Skip(8).ToList();
            }



            return deliveryRecord;
        }

        /// <summary>
        /// Error codes are written in hexadecimal, so "1A" becomes 26.
        /// </summary>
        internal ErrorRecord ConvertToErrorRecord()
        {
            return new ErrorRecord
            {
                Time = RecordTimeUtc,
                Major = Int32.Parse(SplitRecord[2], NumberStyles.HexNumber),
                Minor = Int32.Parse(SplitRecord[3], NumberStyles.HexNumber),
            };
        }

        /// <summary>
        /// Returns 1 for a start transition, 0 for a stop, or null for any other line.
        /// </summary>
        internal RunRecord ConvertToRunRecord()
        {
            //Getting the record is harder as it can be in even or odd positions


            //this could be 2 fields further to the right if "&"
            int offset = 3;
            
            RunRecord r = null;
            // V7 lines hold the states two fields in; older formats must start with "IN" and hold
            // them three in.
            if (_currentFile.Format == RecordFormat.V7)
            {
                offset = 2;
            }
            else if (SplitRecord[2] != "IN")
            {
                return r;  //Don't send records before V5 format that dont have inspection at the front.
            }

            if (SplitRecord[offset + 1] == "4" && SplitRecord[offset] == "3")
            {
                r = new RunRecord()
                {
                    Time = RecordTimeUtc,
                    Run = 1,
                };
            }
            else if (SplitRecord[offset + 1] == "6" )
            {
                if (SplitRecord[offset] == "4" || SplitRecord[offset] == "5")
                {
                    r = new RunRecord()
                    {
                        Time = RecordTimeUtc,
                        Run = 0,
                    };
                }
            }

            return r;
        }


        /// <summary>
        /// Values above one day are seconds since 1 Jan 1970 UTC; smaller ones are seconds past the
        /// file's local midnight.
        /// </summary>
        internal DateTime FindRecordTime(double recordTimeStamp, LogFileRecord currentFile)
        {
            const double secondsPerDay = 86400d;
            DateTime result;
            
            if (recordTimeStamp > secondsPerDay)
            {
                DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return unixEpoch.AddSeconds(recordTimeStamp);
            }

            
            //It must be relative, so need to add it to the current base date
            //Adjust it to get the right date if we're crossing over midnight
            if (currentFile.PreviousRecord != null)
            {
                // A time smaller than the previous line means midnight was crossed, so the day
                // counter advances.
                if (recordTimeStamp < currentFile.PreviousRecord.RecordTimeStamp)
                {
                    //We need to do this at midnight
                    currentFile.AddDays++;
                }

            }

            result = currentFile.BaseDate;
            result = result.AddDays(currentFile.AddDays);                
            
            //We want to return UTC, so convert it accordingly
            return TimeZoneInfo.ConvertTimeToUtc(result.AddSeconds(recordTimeStamp),currentFile.TimeZone);

        }
    }


    internal static class SheetRecordExtensions
    {
        public static void AddS1(this SheetRecord sheetRecord, IBISLogRecord record)
        {
            sheetRecord.LengthB11 = int.Parse(record.SplitRecord[9]);
            // Distance from B1 to B11: field 3 minus length B11 minus the encoder from the sheet
            // line.
            sheetRecord.B1toB11 = (int)(long.Parse(record.SplitRecord[3]) - sheetRecord.LengthB11 - sheetRecord.Encoder);

            if (record.SplitRecord.Length > 10)
            {
                sheetRecord.Flags = int.Parse(record.SplitRecord[10]);
            }
                
        }
            
    }
}
