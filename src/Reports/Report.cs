/*
 * Holds one scheduled report's settings (name, on/off state, time of day, weekdays and hour span);
 * ToString shows the name.
 */
using Microsoft.Win32.TaskScheduler;
using System;

namespace SmartReports.Reports
{
    public class Report
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public TimeSpan Time { get; set; }
        public DaysOfTheWeek Days { get; set; }
        public int Hours { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
