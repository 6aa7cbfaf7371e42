// Stand-in for the Crystal Reports runtime (CrystalDecisions.*), which this machine cannot have.
// It holds only the members that Report.cs and ReportViewForm.cs use: a report document that keeps
// the path it loaded, empty table, parameter and sort collections, and a viewer control that draws
// nothing. Nothing is rendered or printed.
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
    public enum SortDirection { AscendingOrder, DescendingOrder }

    public enum ViewerExportFormats { NoFormat = 0, RptFormat = 1 }

    public class ConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public bool IntegratedSecurity { get; set; }
    }

    public class TableLogOnInfo
    {
        public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();
    }

    public class ParameterField
    {
        public string Name { get; set; }
    }

    public class ParameterFields : List<ParameterField> { }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class FieldDefinition
    {
        public string Name { get; set; }
    }

    public class DatabaseFieldDefinition : FieldDefinition { }

    public class DatabaseFieldDefinitions : List<DatabaseFieldDefinition> { }

    public class Table
    {
        public string Name { get; set; }
        public DatabaseFieldDefinitions Fields { get; } = new DatabaseFieldDefinitions();
        public TableLogOnInfo LogOnInfo { get; private set; } = new TableLogOnInfo();

        public void ApplyLogOnInfo(TableLogOnInfo logOnInfo)
        {
            LogOnInfo = logOnInfo;
        }
    }

    public class Tables : List<Table> { }

    public class Database
    {
        public Tables Tables { get; } = new Tables();
    }

    public class SortField
    {
        public FieldDefinition Field { get; set; }
        public SortDirection SortDirection { get; set; }
    }

    public class SortFields : List<SortField> { }

    public class DataDefinition
    {
        public SortFields SortFields { get; } = new SortFields();
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; }
    }

    public class ReportDocument
    {
        public string FileName { get; private set; }
        public Database Database { get; } = new Database();
        public ParameterFields ParameterFields { get; } = new ParameterFields();
        public DataDefinition DataDefinition { get; } = new DataDefinition();
        public PrintOptions PrintOptions { get; } = new PrintOptions();

        /// <summary>
        /// Only records the name: no file is opened, so a missing or invalid path gives no error
        /// here, unlike Crystal Reports, which throws when the report cannot be loaded.
        /// </summary>
        public void Load(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Ignores both arguments, whereas Crystal Reports stores the value and throws for a
        /// parameter the report does not have.
        /// </summary>
        public void SetParameterValue(string name, object value) { }

        public void SetParameterValue(int index, object value) { }

        public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings) { }
    }
}

namespace CrystalDecisions.Windows.Forms
{
    public enum ToolPanelViewType { None }

    public class CrystalReportViewer : UserControl
    {
        public int ActiveViewIndex { get; set; }
        public bool ReuseParameterValuesOnRefresh { get; set; }
        public bool ShowLogo { get; set; }
        public ToolPanelViewType ToolPanelView { get; set; }
        public int AllowedExportFormats { get; set; }
        public object ReportSource { get; set; }
    }
}
