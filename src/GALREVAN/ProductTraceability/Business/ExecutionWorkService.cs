/*
 * Serves execution works through the shared RecordService base, which supplies GetAsync, SaveAsync
 * and DeleteAsync. Listing is defined here for one application or for several.
 */
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IExecutionWorkService
    {
        Task<ExecutionWorkListResponseModel> GetAllAsync(Guid applicationId, ExecutionWorkQueryModel query);

        Task<ExecutionWorkListResponseModel> GetAllAppAsync(List<Guid> applicationIds, ExecutionWorkQueryModel query);

        Task<ExecutionWorkResponseModel> GetAsync(Guid applicationId, Guid id);

        Task<ExecutionWorkResponseModel> SaveAsync(Guid applicationId, ExecutionWorkModel model, Guid userId);

        Task<ExecutionWorkResponseModel> DeleteAsync(Guid applicationId, Guid id);
    }

    public class ExecutionWorkService : RecordService<ExecutionWorkModel, ExecutionWorkResponseModel>, IExecutionWorkService
    {
        public ExecutionWorkService(ProductTraceabilityDbContext dbContext) : base(dbContext)
        {
        }

        public Task<ExecutionWorkListResponseModel> GetAllAsync(Guid applicationId, ExecutionWorkQueryModel query)
        {
            // A single application is wrapped in a list, so both list methods go through the same
            // filter.
            return GetAllAppAsync(new List<Guid> { applicationId }, query);
        }

        public Task<ExecutionWorkListResponseModel> GetAllAppAsync(List<Guid> applicationIds, ExecutionWorkQueryModel query)
        {
            var text = query.FullTextSearch;
            var lotId = query.PackagingLotId;
            // Unlike the other record services, the text is matched against Name rather than Code.
            // Empty text matches every work, and a null PackagingLotId applies no lot filter.
            return GetPageAsync<ExecutionWorkListResponseModel>(applicationIds, query,
                x => (string.IsNullOrEmpty(text) || x.Name.Contains(text)) && (lotId == null || x.PackagingLotId == lotId));
        }
    }
}
