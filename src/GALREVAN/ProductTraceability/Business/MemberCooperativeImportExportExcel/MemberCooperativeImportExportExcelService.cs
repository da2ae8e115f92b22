using Microsoft.AspNetCore.Http;
using GALREVAN.BasePartner.ImportExportExcelBusiness.Model;
using GALREVAN.Framework.Business;
using GALREVAN.ResContacts.Models;

namespace GALREVAN.ProductTraceability.Business.MemberCooperativeImportExportExcel
{
    public interface IMemberCooperativeImportExportExcelService
    {
        Task<ResPartnerResponseImportExcelModel> ImportExcel(Guid applicationId, IFormFile file, string rootPath, string type, RequestUser actor);

        Task<MemoryStream> ExportExcelList(Guid applicationId, ResPartnerQueryModel query);
    }
}
