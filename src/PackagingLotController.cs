/*
 * Exposes versioned HTTP endpoints for packaging lots: list, read, create, check code
 * availability, update and delete. Each action runs its work as a lambda passed to the inherited
 * ExecuteFunction, which hands it the calling user and an optional application id, and returns
 * what the lambda returns. The action then calls IPackagingLotService with the resolved
 * application id. Update and delete first read the lot through GetAsync and stop before writing
 * when it is null.
 */
using System.Text.Json;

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
    [Route("v{v:apiVersion}/packaging-lot")]
    [ApiController]
    public class PackagingLotController : ApiControllerBase
    {
        /// <summary>
        /// Business service behind every action, assigned once by the constructor; the request
        /// helper and logger go to ApiControllerBase.
        /// </summary>
        private readonly IPackagingLotService _packagingLotService;
        public PackagingLotController(IHttpRequestHelper httpRequestHelper, IPackagingLotService packagingLotService, ILogger<PackagingLotController> logger) : base(httpRequestHelper, logger)
        {
            _packagingLotService = packagingLotService;
        }

        /// <summary>
        /// Lists lots a page at a time, either for one application or, when the user carries an
        /// application list, across that list.
        /// </summary>
        [HttpGet("")]
        [ProducesResponseType(typeof(ResponseObject<PackagingLotListResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int size = 20, [FromQuery] string bookmark = "", [FromQuery] string filter = "{ }")
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                // The applicationId supplied by the base class wins; otherwise the user's own
                // ApplicationId is used. Every action here resolves it the same way.
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // The filter is JSON read with default System.Text.Json options, so its property
                // names must match PackagingLotQueryModel's casing; the default "{ }" gives a
                // model with default values.
                var query = JsonSerializer.Deserialize<PackagingLotQueryModel>(filter);
                // Paging comes only from size and bookmark, overwriting any PageSize or BookMark
                // inside filter; with no query string the page size is 20 and the bookmark empty.
                query.PageSize = size;
                query.BookMark = bookmark;
                if (user.ListApps != null && user.ListApps.Count > 0)
                {
                    // Strings that are not GUIDs are dropped without error: a valid GUID plus
                    // "abc" yields one id, and only invalid strings yield an empty list that still
                    // goes to GetAllAppAsync, with no fallback to GetAllAsync.
                    var listIds = user.ListApps.Select(str =>
                    {
                        var isGuid = Guid.TryParse(str, out var guid);
                        return isGuid ? guid : (Guid?)null;
                    }).Where(guid => guid.HasValue).Select(guid => guid!.Value)
                    .ToList();

                    return await _packagingLotService.GetAllAppAsync(listIds, query);
                }
                var result = await _packagingLotService.GetAllAsync(currentApplicationId, query);

                return result;
            });
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<PackagingLotResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                var result = await _packagingLotService.GetAsync(currentApplicationId, id);
                return result;
            });
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<PackagingLotResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] PackagingLotModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // The acting user's UserId goes to SaveAsync with the model; UpdateAsync reuses
                // this same call.
                var result = await _packagingLotService.SaveAsync(currentApplicationId, model, user.UserId);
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
                var result = await _packagingLotService.CheckCodeIsAvailableAsync(currentApplicationId, code);
                return result;
            });
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(ResponseObject<PackagingLotResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> UpdateAsync(Guid id, [FromBody] PackagingLotModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // A null result ends the request with ArgumentException "NotFound" before
                // SaveAsync runs; how that becomes a response is left to ExecuteFunction.
                var entity = await _packagingLotService.GetAsync(currentApplicationId, id);
                if (entity is null)
                {
                    throw new ArgumentException("NotFound");
                }
                // The route id overwrites any PackagingLotId sent in the body, so the save targets
                // the lot that was just found.
                model.PackagingLotId = id;
                var result = await _packagingLotService.SaveAsync(currentApplicationId, model, user.UserId);
                return result;
            });
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(ResponseObject<PackagingLotResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeleteAsync(Guid id)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var currentApplicationId = applicationId ?? user.ApplicationId;
                // Same guard as UpdateAsync: DeleteAsync runs only after GetAsync returned a lot
                // for this application.
                var entity = await _packagingLotService.GetAsync(currentApplicationId, id);
                if (entity is null)
                {
                    throw new ArgumentException("NotFound");
                }
                var result = await _packagingLotService.DeleteAsync(currentApplicationId, id);
                return result;
            });
        }
    }
}
