using Microsoft.AspNetCore.Http;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.Models;
using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business.Models.NodeResponseImport;

namespace GALREVAN.ProductTraceability.Business.CraftVillage
{
    public interface ICraftVillageImportExportService
    {
        Task<MemoryStream> DownloadTemplateExcel(Guid applicationId, RequestUser user, string type);

        Task<NodeValidateResultModel> GetResultValidate(Guid applicationId, IFormFile file, string type);

        Task<MemoryStream> DownloadValidateExcel(Guid applicationId, string contentRootPath, IFormFile file, string type);

        Task<List<NodeEntity>> ImportExcel(Guid applicationId, IFormFile file, string contentRootPath, string type, RequestUser actor);

        Task<MemoryStream> ExportExcelList(Guid applicationId, NodeQueryModel query);
    }
}
