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
}
