/*
 * Serves inventory trades through the shared RecordService base, which supplies GetAsync,
 * SaveAsync and CheckCodeIsAvailableAsync. Only the list query is defined here.
 */
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IInventoryTradeService
    {
        Task<InventoryTradeListResponseModel> GetAllAsync(Guid applicationId, InventoryTradeQueryModel query);

        Task<InventoryTradeResponseModel> GetAsync(Guid applicationId, Guid id);

        Task<InventoryTradeResponseModel> SaveAsync(Guid applicationId, InventoryTradeModel model, Guid userId);

        Task<bool> CheckCodeIsAvailableAsync(Guid applicationId, string code);
    }

    public class InventoryTradeService : RecordService<InventoryTradeModel, InventoryTradeResponseModel>, IInventoryTradeService
    {
        public InventoryTradeService(ProductTraceabilityDbContext dbContext) : base(dbContext)
        {
        }

        public Task<InventoryTradeListResponseModel> GetAllAsync(Guid applicationId, InventoryTradeQueryModel query)
        {
            var text = query.FullTextSearch;
            var lotId = query.PackagingLotId;
            // The search runs within the one given application. Empty text matches every code, and
            // a null PackagingLotId applies no lot filter; otherwise both conditions must hold.
            return GetPageAsync<InventoryTradeListResponseModel>(new List<Guid> { applicationId }, query,
                x => (string.IsNullOrEmpty(text) || x.Code.Contains(text)) && (lotId == null || x.PackagingLotId == lotId));
        }
    }
}
