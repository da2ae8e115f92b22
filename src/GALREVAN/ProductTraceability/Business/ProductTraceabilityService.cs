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
}
