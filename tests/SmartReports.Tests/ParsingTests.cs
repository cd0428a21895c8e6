/*
 * Unit tests of parsing that need no database. LogFileRecord is built from header fields, and
 * IBISLogRecord from a line split on ';' together with its file. The tests then check the
 * conversions to sheet, delivery and run records, timestamp handling, reading under a
 * comma-decimal culture, and LineReader's line splitting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace SmartReports.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// The header is a version, "SB", a month-first date and a time. With the UTC zone, local
        /// and UTC record times are the same.
        /// </summary>
        static LogFileRecord File(string version) =>
            new LogFileRecord(new[] { version, "SB", "12-01-2026", "08:00:00" }, "log3.txt", TimeZoneInfo.Utc);

        static IBISLogRecord Line(LogFileRecord file, string line) => new IBISLogRecord(line.Split(';'), file);

        [Fact]
        public void FormatAndFileNumberComeFromVersionAndName()
        {
            // Format is chosen from the version string, and 3.5.2 also maps to V5.
            Assert.Equal(LogFileRecord.RecordFormat.V5, File("3.5.2").Format);
            Assert.Equal(LogFileRecord.RecordFormat.V6, File("6.6.0").Format);
            Assert.Equal(LogFileRecord.RecordFormat.V7, File("7.1.2").Format);
            Assert.Equal(12, LogFileRecord.GetLogFileNumber("log12.txt"));
            // A name with no digits after "log" gives file number 0 instead of failing.
            Assert.Equal(0, LogFileRecord.GetLogFileNumber("logx.txt"));
        }

        [Fact]
        public void V6SheetFieldsSitTwoFurtherRight()
        {
            // In the V6 layout, encoder and LengthB1 are at fields 10 and 11. The V7 lines in
            // CollectionTests have them at 8 and 9.
            var v6 = Line(File("6.6.0"), "10.0;S;id;OK;1;2;0;0;x;x;500;210").ConvertToSheetRecord();
            Assert.Equal((500L, 210), (v6.Encoder, v6.LengthB1));
        }

        [Fact]
        public void ShortDeliveryLayout()
        {
            // In the short D layout, status 3327 and integrity 4 come first, then the id, then the
            // sheet count.
            var d = Line(File("7.1.2"), "10.0;D;3327;4;0;id;2").ConvertToDeliveryRecord();
            Assert.Equal(("id", 3327, 4, 2), (d.IBISId, d.Status, d.Integrity, d.Sheets));
        }

        [Fact]
        public void RunRecordsForOlderFormats()
        {
            var v5 = File("5.5.0");
            Assert.Equal(1, Line(v5, "10.0;F;IN;3;4").ConvertToRunRecord().Run);
            Assert.Equal(0, Line(v5, "10.0;FIN;IN;5;6").ConvertToRunRecord().Run);
            // An older-format F line without the IN field gives no run record.
            Assert.Null(Line(v5, "10.0;F;3;4;6").ConvertToRunRecord());
        }

        [Fact]
        public void RecordTimesRollOverMidnightOrAreAbsolute()
        {
            var file = File("7.1.2");
            var late = Line(file, "86000.0;S");
            file.PreviousRecord = late;
            // early is built after PreviousRecord is set to late. Its stamp, 10 s, is below late's
            // 86000 s, so it falls on the next day and the file's AddDays becomes 1.
            var early = Line(file, "10.0;S");
            Assert.Equal(new DateTime(2026, 12, 1, 23, 53, 20), late.RecordTimeUtc);
            Assert.Equal(new DateTime(2026, 12, 2, 0, 0, 10), early.RecordTimeUtc);

            // A stamp far larger than a day is read as seconds since the Unix epoch, with its
            // milliseconds kept. It leaves AddDays at 1.
            var absolute = Line(file, "1471464823.901;S");
            Assert.Equal(new DateTime(2016, 8, 17, 20, 13, 43, 901), absolute.RecordTimeUtc);
            Assert.Equal(1, file.AddDays);
        }

        [Fact]
        public void LinesReadAlikeUnderACommaCultureOrWithOneField()
        {
            var saved = CultureInfo.CurrentCulture;
            // German formatting uses a comma for decimals, so a culture-dependent parse would
            // misread 29400.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(29400.5, Line(File("7.1.2"), "29400.5;S").RecordTimeStamp);
                // IsHeader is private, so it is reached by reflection. A line of two fields is
                // enough to be taken as a header.
                var isHeader = typeof(DataCollector).GetMethod("IsHeader", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True((bool)isHeader.Invoke(new DataCollector("", null), new object[] { new[] { "7.1.2", "SB" } }));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
            // A line of one field gives an empty Identifier rather than throwing.
            Assert.Equal("", Line(File("7.1.2"), "x").Identifier);
        }

        [Fact]
        public void LineReaderDropsAnUnterminatedLastLine()
        {
            using (var reader = new LineReader())
            {
                var lines = reader.GetAllLines(Encoding.ASCII.GetBytes("a;1\r\nb;2\r\nc;3")).ToList();
                Assert.Equal(new[] { "a;1", "b;2" }, lines);
                // A lone CR or a lone LF also ends a line, and the unterminated "d;4" is dropped.
                Assert.Equal(new[] { "a;1", "b;2", "c;3" }, reader.GetAllLines(Encoding.ASCII.GetBytes("a;1\rb;2\nc;3\r\nd;4")));
            }
        }
    }
}
