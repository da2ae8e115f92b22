using Microsoft.AspNetCore.Http;

namespace GALREVAN.ProductTraceability.Business.Models.NodeRequestImport
{
    public class NodeRequestImportExcelModel
    {
        /// <summary>A CSV file in the columns of the type's template.</summary>
        public IFormFile File { get; set; }

        /// <summary>The node type, which names the template, e.g. "craft-village".</summary>
        public string Type { get; set; }
    }
}
