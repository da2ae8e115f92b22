/*
 * Packaging lots get their single-record operations (get, save, delete and the code check) from
 * RecordService, whose public methods satisfy the interface, so only listing is written here.
 * GetAllAsync wraps its one application id in a list and hands off to GetAllAppAsync, which pages
 * over all the listed applications at once.
 */
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IPackagingLotService
    {
        Task<PackagingLotListResponseModel> GetAllAsync(Guid applicationId, PackagingLotQueryModel query);

        Task<PackagingLotListResponseModel> GetAllAppAsync(List<Guid> applicationIds, PackagingLotQueryModel query);

        Task<PackagingLotResponseModel> GetAsync(Guid applicationId, Guid id);

        Task<PackagingLotResponseModel> SaveAsync(Guid applicationId, PackagingLotModel model, Guid userId);

        Task<PackagingLotResponseModel> DeleteAsync(Guid applicationId, Guid id);

        Task<bool> CheckCodeIsAvailableAsync(Guid applicationId, string code);
    }

    public class PackagingLotService : RecordService<PackagingLotModel, PackagingLotResponseModel>, IPackagingLotService
    {
        public PackagingLotService(ProductTraceabilityDbContext dbContext) : base(dbContext)
        {
        }

        public Task<PackagingLotListResponseModel> GetAllAsync(Guid applicationId, PackagingLotQueryModel query)
        {
            return GetAllAppAsync(new List<Guid> { applicationId }, query);
        }

        public Task<PackagingLotListResponseModel> GetAllAppAsync(List<Guid> applicationIds, PackagingLotQueryModel query)
        {
            var text = query.FullTextSearch;
            // A null or empty search text lets every lot through. Otherwise a lot matches when its
            // Code or its Name contains the text. The base class adds the application filter, the
            // newest-first order and the paging.
            return GetPageAsync<PackagingLotListResponseModel>(applicationIds, query,
                x => string.IsNullOrEmpty(text) || x.Code.Contains(text) || x.Name.Contains(text));
        }
    }
}
