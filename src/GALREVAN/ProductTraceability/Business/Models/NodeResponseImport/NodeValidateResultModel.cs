namespace GALREVAN.ProductTraceability.Business.Models.NodeResponseImport
{
    public class NodeValidateResultModel
    {
        /// <summary>The number of data rows, the header row left out.</summary>
        public int TotalRows { get; set; }

        public List<NodeRowResultModel> Rows { get; set; } = new();
    }

    public class NodeRowResultModel
    {
        /// <summary>The row's line in the file; the header is row 1.</summary>
        public int RowNumber { get; set; }

        public List<string> Errors { get; set; } = new();
    }
}
