/*
 * Exposes QR code operations: linking an object to a QR code, exporting a set of QR codes as a
 * PDF, and counting the codes for the same selection. Each action runs inside the inherited
 * ExecuteFunction, resolves the application id from the supplied value or the caller's
 * ApplicationId, and delegates to IQRExtendService.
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
    [Route("v{v:apiVersion}/qrcode-extend")]
    [ApiController]
    public class QRExtendController : ApiControllerBase
    {
        private readonly IQRExtendService _qRExtendService;

        public QRExtendController(IHttpRequestHelper httpRequestHelper, IQRExtendService qRExtendService, ILogger<QRExtendController> logger) : base(httpRequestHelper, logger)
        {
            _qRExtendService  = qRExtendService;
        }

        [HttpPut("relations")]
        [ProducesResponseType(typeof(ResponseObject<RelationQRCodeModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> RelateObjectToQRCode([FromBody] RelationQRCodeModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // Unlike the other actions, this passes the whole user object to the service
                // rather than only its UserId.
                var result = await _qRExtendService.RelateObjectToQRCode(currentApplicationId, model, user);
                return result;
            });
        }

        [HttpPost("export-pdf")]
        [ProducesResponseType(typeof(ResponseObject<FileResult>), StatusCodes.Status200OK)]
        public async Task<IActionResult> CreateMultipleQRByCodes([FromBody] ExportQRCodeModel model)
        {
            return await ExecuteFunction(async (actor, applicationId) => 
            {
                var currentApplicationId = applicationId ?? actor.ApplicationId;
                var data = await _qRExtendService.ExportFileQRCodesExtend(currentApplicationId, model);
                // The CORS expose header lets cross-origin browser scripts read
                // Content-Disposition, which carries the generated file name.
                Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
                // A new GUID per call gives each export its own name, such as "qr-codes-" followed
                // by the GUID and ".pdf".
                var pdfFileName = $"qr-codes-{Guid.NewGuid()}" + ".pdf";
                return File(data.ToArray(), "application/pdf", pdfFileName);
            });
        }

        [HttpPost("count")]
        [ProducesResponseType(typeof(ResponseObject<int>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetCountQRCodes([FromBody] ExportQRCodeModel model)
        {
            return await ExecuteFunction(async (actor, applicationId) =>
            {
                var currentApplicationId = applicationId ?? actor.ApplicationId;
                // Takes the same ExportQRCodeModel as export-pdf and returns the service's count
                // for it.
                var result = await _qRExtendService.GetCountQRCodes(currentApplicationId, model);
                return result;
            });
        }
    }
}
