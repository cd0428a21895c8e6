using System;
using System.Collections.Generic;
using System.Data;

namespace SmartReports
{
    /// <summary>
    /// A report shown as a table: GetTable is kept up to date by UpdateTable, GetData builds a
    /// table for a range of UTC times.
    /// </summary>
    interface ISmartReport
    {
        DataTable GetTable { get; }

        List<ColumnDefinition> ColumnDefinitions { get; }

        string ReportName { get; }

        DataTable GetData(DateTime startUTC, DateTime endUTC);

        void UpdateTable();
    }
}
