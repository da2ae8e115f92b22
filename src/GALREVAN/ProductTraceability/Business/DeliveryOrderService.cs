/*
 * Serves delivery orders through the shared RecordService base, which supplies GetAsync, SaveAsync
 * and CheckCodeIsAvailableAsync. Only the list query is defined here.
 */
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

    public class DeliveryOrderService : RecordService<DeliveryOrderModel, DeliveryOrderResponseModel>, IDeliveryOrderService
    {
        public DeliveryOrderService(ProductTraceabilityDbContext dbContext) : base(dbContext)
        {
        }

        public Task<DeliveryOrderListResponseModel> GetAllAsync(Guid applicationId, DeliveryOrderQueryModel query)
        {
            var text = query.FullTextSearch;
            var lotId = query.PackagingLotId;
            // The search runs within the one given application. Empty text matches every code, and
            // a null PackagingLotId applies no lot filter; otherwise both conditions must hold.
            return GetPageAsync<DeliveryOrderListResponseModel>(new List<Guid> { applicationId }, query,
                x => (string.IsNullOrEmpty(text) || x.Code.Contains(text)) && (lotId == null || x.PackagingLotId == lotId));
        }
    }
}
