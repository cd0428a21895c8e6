/*
 * Holds one report column's header text, value type, display format and autosize mode; the type is
 * resolved from its name, and Type.GetType gives null for a name it cannot resolve.
 */
using System;
using System.Windows.Forms;

namespace SmartReports
{
    public class ColumnDefinition
    {
        public string DisplayName;
        public Type ValueType;
        public string FormatDefinition;
        public DataGridViewAutoSizeColumnMode ColumnAutoSizeMode;

        public ColumnDefinition(string displayName, string valueType, string formatDefinition, DataGridViewAutoSizeColumnMode autoSizeMode)
        {
            DisplayName = displayName;
            ValueType = Type.GetType(valueType);
            FormatDefinition = formatDefinition;
            ColumnAutoSizeMode = autoSizeMode;
        }
    }
}
