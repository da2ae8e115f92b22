using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business.ApproveRegistration.Model;

namespace GALREVAN.ProductTraceability.Business.ApproveRegistration
{
    public interface IApproveRegistrationService
    {
        Task<ApproveRegistrationResponsive> ApproveAsync(ApproveRegistrationRequestModel model, RequestUser user);

        Task<ApproveRegistrationResponsive> SendEmailDecine(ApproveRegistrationRequestModel model, RequestUser user);
    }
}
