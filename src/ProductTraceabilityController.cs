/*
 * Exposes read-only traceability lookups by trace code, QR code and production code, plus one
 * endpoint that produces a QR label PDF. Each action runs inside the inherited ExecuteFunction and
 * delegates to IProductTraceabilityService. All but the QR-code lookup resolve the application id
 * from the supplied value or the user's ApplicationId. The PDF endpoint returns a file result
 * instead of a response model.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.ProductTraceability.Business;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    [ApiVersion("1.0")]
    [Route("v{v:apiVersion}/product-traceability")]
    [ApiController]
    public class ProductTraceabilityController : ApiControllerBase
    {
        private readonly IProductTraceabilityService _productTraceabilityService;

        public ProductTraceabilityController(IHttpRequestHelper httpRequestHelper
            , IProductTraceabilityService productTraceabilityService
            , ILogger<ProductTraceabilityController> logger) : base(httpRequestHelper, logger)
        {
            _productTraceabilityService = productTraceabilityService;
        }

        /// <summary>
        /// Looks up trace data for a trace code within the resolved application.
        /// </summary>
        [HttpGet("trace/{traceCode}")]
        [ProducesResponseType(typeof(ResponseObject<ProductTraceabilityResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> TraceInfo(string traceCode)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                var result = await _productTraceabilityService.TraceInfoAsync(currentApplicationId, traceCode);
                return result;
            });
        }

        [HttpGet("trace-byqrcode/{traceCode}")]
        [ProducesResponseType(typeof(ResponseObject<ProductTraceabilityResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> TraceInfoByCode(string traceCode)
        {
            // The lambda's user and applicationId are ignored here: TraceInfoByCodeAsync gets only
            // the code, so this lookup is not scoped to any application.
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var result = await _productTraceabilityService.TraceInfoByCodeAsync(traceCode);
                return result;
            });
        }

        [HttpGet("production/{code}")]
        [ProducesResponseType(typeof(ResponseObject<ProductTraceabilityResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> TraceInfoByProductionCode(string code)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // Same lookup keyed by a production code, scoped to the resolved application.
                var result = await _productTraceabilityService.TraceInfoByProductionCodeAsync(currentApplicationId, code);
                return result;
            });
        }

        /// <summary>
        /// Has no ProducesResponseType attribute because it answers with a PDF file.
        /// </summary>
        [HttpPost("generate-qr-code")]
        public async Task<IActionResult> GenerateTraceCode([FromBody] TraceCodeQRGenerationRequestModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // The service result is turned into a byte array and sent as application/pdf; the
                // user's UserId is passed along with the request model.
                var result = await _productTraceabilityService.GenerateTraceCodeAsync(currentApplicationId, model, user.UserId);

                // The download name comes from the request: TraceabilityLabelCode "LBL01" gives
                // "LBL01.pdf", and a null code gives ".pdf" because string concatenation treats
                // null as empty.
                var pdfFileName = model.TraceabilityLabelCode + ".pdf";
                return File(result.ToArray(), "application/pdf", pdfFileName);
            });
        }
    }
}
