/*
 * Exposes versioned HTTP endpoints for shipping routes: a paged list, a single read, create, and a
 * code availability check. Each action runs as a lambda inside the inherited ExecuteFunction,
 * resolves the application id from the supplied value or the user's ApplicationId, and hands it to
 * IShippingRouteService. Unlike the packaging lot list, this list always stays within that one
 * application; there is no per-user application list branch, and no update or delete endpoint.
 */
using System.Text.Json;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using GALREVAN.Framework.Common;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.ProductTraceability.Business;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    [ApiVersion("1.0")]
    [Route("v{v:apiVersion}/shipping-route")]
    [ApiController]
    public class ShippingRouteController : ApiControllerBase
    {
        /// <summary>
        /// Service all actions delegate to; set once in the constructor.
        /// </summary>
        private readonly IShippingRouteService _shippingRouteService;
        public ShippingRouteController(IHttpRequestHelper httpRequestHelper, IShippingRouteService shippingRouteService, ILogger<ShippingRouteController> logger) : base(httpRequestHelper, logger)
        {
            _shippingRouteService = shippingRouteService;
        }

        [HttpGet("")]
        [ProducesResponseType(typeof(ResponseObject<ShippingRouteDatasResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int size = 20, [FromQuery] string bookmark = "", [FromQuery] string filter = "{ }")
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // The filter is JSON read with default System.Text.Json options, so names must
                // match ShippingRouteQueryModel's casing; the default "{ }" yields default values.
                var query = JsonSerializer.Deserialize<ShippingRouteQueryModel>(filter);
                // size and bookmark from the query string replace any paging fields given in the
                // filter, so an empty request asks for 20 items from an empty bookmark.
                query.PageSize = size;
                query.BookMark = bookmark;
                // Only the resolved application is searched, whatever other applications the user
                // may have.
                var result = await _shippingRouteService.GetAllAsync(currentApplicationId, query);

                return result;
            });
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ShippingRouteResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // Reads one route by id within the resolved application; what a missing id yields
                // is left to GetAsync.
                var result = await _shippingRouteService.GetAsync(currentApplicationId, id);
                return result;
            });
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<ShippingRouteResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] ShippingRouteModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // The acting user's UserId is passed with the body model.
                var result = await _shippingRouteService.SaveAsync(currentApplicationId, model, user.UserId);
                return result;
            });
        }

        [HttpGet("{code}/is-available")]
        [ProducesResponseType(typeof(ResponseObject<bool>), StatusCodes.Status200OK)]
        public async Task<IActionResult> CheckCodeIsAvailable(string code)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // Availability of the code is checked within the resolved application only.
                var result = await _shippingRouteService.CheckCodeIsAvailableAsync(currentApplicationId, code);
                return result;
            });
        }
    }
}
