using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IQRExtendService
    {
        Task<RelationQRCodeModel> RelateObjectToQRCode(Guid applicationId, RelationQRCodeModel model, RequestUser user);

        Task<MemoryStream> ExportFileQRCodesExtend(Guid applicationId, ExportQRCodeModel model);

        Task<int> GetCountQRCodes(Guid applicationId, ExportQRCodeModel model);
    }
}
