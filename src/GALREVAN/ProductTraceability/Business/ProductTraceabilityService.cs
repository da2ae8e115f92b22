/*
 * Creates batches of trace codes with their printable PDF and answers trace lookups by collecting
 * what is recorded against one packaging lot. The three lookups differ only in where they start: a
 * trace code within an application, a trace code in any application, or a lot found by its
 * production code. All of them end in LotInfoAsync. The two trace-code paths pass through
 * TraceCodeInfoAsync, which also copies the code and its label code onto the result. A missing
 * code or lot is raised as an ArgumentException with the message NotFound.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IProductTraceabilityService
    {
        Task<ProductTraceabilityResponseModel> TraceInfoAsync(Guid applicationId, string traceCode);

        Task<ProductTraceabilityResponseModel> TraceInfoByCodeAsync(string traceCode);

        Task<ProductTraceabilityResponseModel> TraceInfoByProductionCodeAsync(Guid applicationId, string productionCode);

        Task<MemoryStream> GenerateTraceCodeAsync(Guid applicationId, TraceCodeQRGenerationRequestModel model, Guid userId);
    }

    public class ProductTraceabilityService : IProductTraceabilityService
    {
        private readonly ProductTraceabilityDbContext _dbContext;

        public ProductTraceabilityService(ProductTraceabilityDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<MemoryStream> GenerateTraceCodeAsync(Guid applicationId, TraceCodeQRGenerationRequestModel model, Guid userId)
        {
            // Zero or a negative quantity is refused before any row is built. Enumerable.Range
            // would otherwise give an empty range for zero or throw for a negative count.
            if (model.Quantity < 1)
            {
                throw new ArgumentException("The quantity must be at least 1");
            }
            // Each code is the first 16 of the 32 hex digits of a new Guid, upper-cased, and is
            // separate from the row's own Id Guid. ObjectType is PackagingLot only when a lot id
            // is given. A code made without one is tied to nothing until RelateObjectToQRCode sets
            // it.
            var traceCodes = Enumerable.Range(0, model.Quantity).Select(_ => new TraceCodeEntity
            {
                Id = Guid.NewGuid(),
                Code = Guid.NewGuid().ToString("N")[..16].ToUpperInvariant(),
                TraceabilityLabelCode = model.TraceabilityLabelCode,
                ApplicationId = applicationId,
                ObjectId = model.PackagingLotId,
                ObjectType = model.PackagingLotId.HasValue ? "PackagingLot" : null,
                CreatedByUserId = userId,
                CreatedOnDate = DateTime.UtcNow
            }).ToList();
            _dbContext.TraceCodes.AddRange(traceCodes);
            // Saving comes before drawing, so a Code that clashes with the unique index throws
            // here and no PDF is made.
            await _dbContext.SaveChangesAsync();
            // Labels follow the order in which the codes were generated.
            return QRCodeLabels.DrawPdf(traceCodes.Select(x => x.Code));
        }

        public async Task<ProductTraceabilityResponseModel> TraceInfoAsync(Guid applicationId, string traceCode)
        {
            return await TraceCodeInfoAsync(await _dbContext.TraceCodes.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Code == traceCode));
        }

        public async Task<ProductTraceabilityResponseModel> TraceInfoByCodeAsync(string traceCode)
        {
            // Unlike TraceInfoAsync, this searches every application. The lot and its records are
            // then read in the application of the code that was found.
            return await TraceCodeInfoAsync(await _dbContext.TraceCodes.FirstOrDefaultAsync(x => x.Code == traceCode));
        }

        public async Task<ProductTraceabilityResponseModel> TraceInfoByProductionCodeAsync(Guid applicationId, string productionCode)
        {
            // This path has no trace code, so TraceCode and TraceabilityLabelCode stay unset in
            // the result.
            var lot = await _dbContext.PackagingLots.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.ProductionCode == productionCode)
                ?? throw new ArgumentException("NotFound");
            return await LotInfoAsync(applicationId, lot);
        }

        private async Task<ProductTraceabilityResponseModel> TraceCodeInfoAsync(TraceCodeEntity traceCode)
        {
            if (traceCode == null)
            {
                throw new ArgumentException("NotFound");
            }
            // ObjectId is matched against PackagingLotId whatever ObjectType says. When nothing
            // matches, lot is null and LotInfoAsync still builds a result.
            var lot = await _dbContext.PackagingLots.FirstOrDefaultAsync(x => x.ApplicationId == traceCode.ApplicationId && x.PackagingLotId == traceCode.ObjectId);
            var result = await LotInfoAsync(traceCode.ApplicationId, lot);
            result.TraceCode = traceCode.Code;
            result.TraceabilityLabelCode = traceCode.TraceabilityLabelCode;
            return result;
        }

        // A code related to no lot has empty lists.
        private async Task<ProductTraceabilityResponseModel> LotInfoAsync(Guid applicationId, PackagingLotResponseModel lot)
        {
            var lotId = lot?.PackagingLotId;
            // Orders are loaded before the result is built because the shipping routes to fetch
            // come from their ShippingRouteId values.
            var orders = await _dbContext.DeliveryOrders.Where(x => x.ApplicationId == applicationId && x.PackagingLotId == lotId).OrderBy(x => x.CreatedOnDate).ToListAsync();
            var routeIds = orders.Select(x => x.ShippingRouteId).ToList();
            return new ProductTraceabilityResponseModel
            {
                PackagingLot = lot,
                ExecutionWorks = await _dbContext.ExecutionWorks.Where(x => x.ApplicationId == applicationId && x.PackagingLotId == lotId).OrderBy(x => x.CreatedOnDate).ToListAsync(),
                InventoryTrades = await _dbContext.InventoryTrades.Where(x => x.ApplicationId == applicationId && x.PackagingLotId == lotId).OrderBy(x => x.CreatedOnDate).ToListAsync(),
                DeliveryOrders = orders,
                ShippingRoutes = await _dbContext.ShippingRoutes.Where(x => x.ApplicationId == applicationId && routeIds.Contains(x.ShippingRouteId)).ToListAsync()
            };
        }
    }
}
