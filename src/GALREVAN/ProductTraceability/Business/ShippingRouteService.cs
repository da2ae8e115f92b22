using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IShippingRouteService
    {
        Task<ShippingRouteDatasResponseModel> GetAllAsync(Guid applicationId, ShippingRouteQueryModel query);

        Task<ShippingRouteResponseModel> GetAsync(Guid applicationId, Guid id);

        Task<ShippingRouteResponseModel> SaveAsync(Guid applicationId, ShippingRouteModel model, Guid userId);

        Task<bool> CheckCodeIsAvailableAsync(Guid applicationId, string code);
    }
}
