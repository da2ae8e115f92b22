/*
 * Exposes two POST endpoints that take the same registration request body and pass it, with the
 * user supplied by ExecuteFunction, to the registration service. One approves the registration and
 * the other calls SendEmailDecline. Neither endpoint uses the application id given to its lambda,
 * and each returns whatever ExecuteFunction builds from the service result.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.ProductTraceability.Business.ApproveRegistration;
using GALREVAN.ProductTraceability.Business.ApproveRegistration.Model;
using System.Threading.Tasks;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    [ApiVersion("1.0")]
    [ApiController]
    [Route("v{v:apiVersion}/approve-registration")]
    public class ApproveRegistrationController : ApiControllerBase
    {
        /// <summary>
        /// The one injected service that both actions delegate all their work to; the controller
        /// holds no other state of its own.
        /// </summary>
        private readonly IApproveRegistrationService _approveRegistrationService;

        public ApproveRegistrationController(IHttpRequestHelper httpRequestHelper,
            IApproveRegistrationService approveRegistrationService,
            ILogger<ApproveRegistrationController> logger) : base(httpRequestHelper, logger)
        {
            _approveRegistrationService = approveRegistrationService;
        }

        [HttpPost("approve")]
        [ProducesResponseType(typeof(ResponseObject<ApproveRegistrationResponsive>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ApproveAsync(
            [FromBody] ApproveRegistrationRequestModel model)
        {
            var result = await ExecuteFunction(async (user, applicationId) =>
            {
                // Only the request model and the current user reach the service; approval is not
                // tied to the optional application id.
                var res = await _approveRegistrationService.ApproveAsync(model, user);

                return res;
            });
            return result;
        }

        [HttpPost("decline")]
        [ProducesResponseType(typeof(ResponseObject<ApproveRegistrationResponsive>), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeclineAsync(
           [FromBody] ApproveRegistrationRequestModel model)
        {
            var result = await ExecuteFunction(async (user, applicationId) =>
            {
                // Decline binds the same request model as approve, so the body shape a client
                // sends is identical for both routes.
                var res = await _approveRegistrationService.SendEmailDecline(model, user);

                return res;
            });
            return result;
        }
    }
}
