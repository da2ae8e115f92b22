/*
 * Shipping routes take get, save and the code check from RecordService. The interface offers no
 * delete, although the base method is public on the class. Listing covers a single application and
 * keeps the routes whose Code or Name contains the search text, or all routes when the text is
 * null or empty.
 */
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

    public class ShippingRouteService : RecordService<ShippingRouteModel, ShippingRouteResponseModel>, IShippingRouteService
    {
        public ShippingRouteService(ProductTraceabilityDbContext dbContext) : base(dbContext)
        {
        }

        public Task<ShippingRouteDatasResponseModel> GetAllAsync(Guid applicationId, ShippingRouteQueryModel query)
        {
            var text = query.FullTextSearch;
            return GetPageAsync<ShippingRouteDatasResponseModel>(new List<Guid> { applicationId }, query,
                x => string.IsNullOrEmpty(text) || x.Code.Contains(text) || x.Name.Contains(text));
        }
    }
}
