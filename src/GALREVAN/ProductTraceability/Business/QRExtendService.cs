/*
 * Links stored trace codes to objects and exports or counts a chosen set of them. Export and count
 * share Query, so for the same request the count gives the number of labels the export would draw.
 */
using Microsoft.EntityFrameworkCore;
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

    public class QRExtendService : IQRExtendService
    {
        private readonly ProductTraceabilityDbContext _dbContext;

        public QRExtendService(ProductTraceabilityDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<RelationQRCodeModel> RelateObjectToQRCode(Guid applicationId, RelationQRCodeModel model, RequestUser user)
        {
            var traceCode = await _dbContext.TraceCodes.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == model.QRCode)
                ?? throw new ArgumentException("NotFound");
            // Any earlier link is overwritten, including the lot set when the code was generated.
            // The object itself is not looked up.
            traceCode.ObjectId = model.ObjectId;
            traceCode.ObjectType = model.ObjectType;
            await _dbContext.SaveChangesAsync();
            // The result is the request model as sent, not a copy read back from the row.
            return model;
        }

        public async Task<MemoryStream> ExportFileQRCodesExtend(Guid applicationId, ExportQRCodeModel model)
        {
            // Labels run from the oldest code to the newest. A request that matches no code ends
            // in the NotFound thrown by DrawPdf.
            return QRCodeLabels.DrawPdf(await Query(applicationId, model).OrderBy(x => x.CreatedOnDate).Select(x => x.Code).ToListAsync());
        }

        public Task<int> GetCountQRCodes(Guid applicationId, ExportQRCodeModel model)
        {
            return Query(applicationId, model).CountAsync();
        }

        // The codes of the app under the label code, only those listed when a list is given.
        private IQueryable<TraceCodeEntity> Query(Guid applicationId, ExportQRCodeModel model)
        {
            var query = _dbContext.TraceCodes.Where(x => x.ApplicationId == applicationId && x.TraceabilityLabelCode == model.TraceabilityLabelCode);
            // A listed code from another application or another label code simply matches nothing.
            // A null or empty list keeps every code under that label.
            return model.Codes is { Count: > 0 } ? query.Where(x => model.Codes.Contains(x.Code)) : query;
        }
    }
}
