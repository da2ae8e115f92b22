/*
 * Delivery order endpoints that resolve the target application as the id supplied to the
 * ExecuteFunction lambda or, when that is null, the current user's ApplicationId, and then pass it
 * to the delivery order service. Listing is bookmark-paged with a JSON filter taken from the query
 * string. The other actions read one order by id, save a new order along with the user's id, and
 * check whether an order code is free.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using GALREVAN.Framework.ApiUtils.Mappers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.ProductTraceability.Business;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    [ApiVersion("1.0")]
    [ApiController]
    [Route("v{v:apiVersion}/delivery-order")]
    public class DeliveryOrderController : ApiControllerBase
    {
        private readonly IDeliveryOrderService _deliveryOrderService;

        public DeliveryOrderController(
            IHttpRequestHelper httpRequestHelper,
            IDeliveryOrderService deliveryOrderService,
            ILogger<DeliveryOrderController> logger) : base(httpRequestHelper, logger)
        {
            _deliveryOrderService = deliveryOrderService;
        }

        [HttpGet]
        [ProducesResponseType(typeof(ResponseObject<DeliveryOrderListResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int size = 20, [FromQuery] string bookmark = "", [FromQuery] string filter = "{ }")
        {
            var result = await ExecuteFunction(async (user, applicationId) =>
            {
                // The filter is a JSON object sent in the query string; System.Text.Json with
                // default options matches property names case-sensitively and throws on malformed
                // JSON. The default "{ }" yields a query with no filter fields set.
                var query = JsonSerializer.Deserialize<DeliveryOrderQueryModel>(filter);
                // Paging values are assigned after deserializing, so size and bookmark always
                // override any PageSize or BookMark in the filter; for example, size=10 with
                // filter {"PageSize":50} pages by 10.
                query.PageSize = size;
                query.BookMark = bookmark;
                return await _deliveryOrderService.GetAllAsync(applicationId ?? user.ApplicationId, query);
            });
            return result;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<DeliveryOrderResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            var result = await ExecuteFunction(async (user, applicationId) => 
                await _deliveryOrderService.GetAsync(applicationId ?? user.ApplicationId, id));
            return result;
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<DeliveryOrderResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] DeliveryOrderModel model)
        {
            var result = await ExecuteFunction(async (user, applicationId) =>
                await _deliveryOrderService.SaveAsync(applicationId ?? user.ApplicationId, model, user.UserId));
            return result;
        }

        [HttpGet("{code}/is-available")]
        [ProducesResponseType(typeof(ResponseObject<bool>), StatusCodes.Status200OK)]
        public async Task<IActionResult> CheckCodeIsAvailable(string code)
        {
            var result = await ExecuteFunction(async (user, applicationId) =>
                await _deliveryOrderService.CheckCodeIsAvailableAsync(applicationId ?? user.ApplicationId, code));
            return result;
        }
    }
}
