using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IDeliveryOrderService
    {
        Task<DeliveryOrderListResponseModel> GetAllAsync(Guid applicationId, DeliveryOrderQueryModel query);

        Task<DeliveryOrderResponseModel> GetAsync(Guid applicationId, Guid id);

        Task<DeliveryOrderResponseModel> SaveAsync(Guid applicationId, DeliveryOrderModel model, Guid userId);

        Task<bool> CheckCodeIsAvailableAsync(Guid applicationId, string code);
    }
}
