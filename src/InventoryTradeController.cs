/*
 * Exposes inventory-trade records over HTTP for paged listing, lookup by id, creation and a
 * code-availability check, each routed through the base class's ExecuteFunction to
 * IInventoryTradeService. Every action resolves the application as the id passed to the wrapper,
 * or as the caller's ApplicationId when that is null. The listing always stays within that single
 * application, and no update or delete endpoint is offered.
 */
using System.Text.Json;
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
    [Route("v{v:apiVersion}/inventory-trade")]
    [ApiController]
    public class InventoryTradeController : ApiControllerBase
    {
        private readonly IInventoryTradeService _inventoryTradeService;

        public InventoryTradeController(
            IHttpRequestHelper httpRequestHelper,
            IInventoryTradeService inventoryTradeService,
            ILogger<InventoryTradeController> logger)
            : base(httpRequestHelper, logger)
        {
            _inventoryTradeService = inventoryTradeService;
        }

        [HttpGet]
        [ProducesResponseType(typeof(ResponseObject<InventoryTradeListResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int size = 20, [FromQuery] string bookmark = "", [FromQuery] string filter = "{ }")
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // The filter query string holds JSON for InventoryTradeQueryModel; the default "{
                // }" gives default values. Size and bookmark are set afterwards, so they override
                // any paging fields inside the filter, and malformed JSON makes Deserialize throw
                // inside the wrapper.
                var query = JsonSerializer.Deserialize<InventoryTradeQueryModel>(filter);
                query.PageSize = size;
                query.BookMark = bookmark;

                var result = await _inventoryTradeService.GetAllAsync(appId, query);
                return result;
            });

            return response;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<InventoryTradeResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(System.Guid id)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // No null check is made here; whatever the service returns for an unknown id is
                // passed straight to the wrapper.
                var result = await _inventoryTradeService.GetAsync(appId, id);
                return result;
            });

            return response;
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<InventoryTradeResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] InventoryTradeModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // The caller's UserId is passed along with the model, which goes to the service as
                // received.
                var result = await _inventoryTradeService.SaveAsync(appId, model, user.UserId);
                return result;
            });

            return response;
        }

        /// <summary>
        /// The code comes from the route segment as a plain string, and the service's bool answer
        /// is returned inside the response wrapper.
        /// </summary>
        [HttpGet("{code}/is-available")]
        [ProducesResponseType(typeof(ResponseObject<bool>), StatusCodes.Status200OK)]
        public async Task<IActionResult> CheckCodeIsAvailable(string code)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var result = await _inventoryTradeService.CheckCodeIsAvailableAsync(appId, code);
                return result;
            });

            return response;
        }
    }
}
