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
}
