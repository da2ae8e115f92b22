/*
 * Exposes two POST endpoints under gtin-code, one producing a check digit and one validating a
 * code, each passing the request body and the resolved application id to IGTINCodeService inside
 * the base class's ExecuteFunction. The controller does no computation of its own; the model
 * returned by the service is what the wrapper turns into the response.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    [ApiVersion("1.0")]
    [Route("v{v:apiVersion}/gtin-code")]
    [ApiController]
    public class GTINCodeController : ApiControllerBase
    {
        private readonly IGTINCodeService _gtinCodeService;

        public GTINCodeController(
            IHttpRequestHelper httpRequestHelper,
            IGTINCodeService gtinCodeService,
            ILogger<GTINCodeController> logger)
            : base(httpRequestHelper, logger)
        {
            _gtinCodeService = gtinCodeService;
        }

        [HttpPost("generate-check-digit")]
        [ProducesResponseType(typeof(ResponseObject<CheckDigitGenerationResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GenerateCheckDigit([FromBody] CheckDigitGenerationRequestModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                // The application id given to the wrapper wins; when it is null the caller's own
                // ApplicationId is used instead, as in both actions here.
                var appId = applicationId ?? user.ApplicationId;
                var result = await _gtinCodeService.GenerateCheckDigitAsync(appId, model);
                return result;
            });

            return response;
        }

        /// <summary>
        /// Validation follows the same flow as check-digit generation; only the service method and
        /// the request and response models differ.
        /// </summary>
        [HttpPost("validate")]
        [ProducesResponseType(typeof(ResponseObject<GTINCodeValidationResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Validate([FromBody] GTINCodeValidationRequestModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var result = await _gtinCodeService.ValidateAsync(appId, model);
                return result;
            });

            return response;
        }
    }
}
