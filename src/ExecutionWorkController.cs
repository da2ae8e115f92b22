/*
 * Serves execution-work records over HTTP through paged listing, lookup by id, creation, update
 * and deletion, each handed to IExecutionWorkService inside the base class's ExecuteFunction,
 * which gives the lambda the calling user and an optional application id. Every action targets
 * that application id when it is given and the user's own ApplicationId otherwise. Update and
 * delete first read the record under that application and throw ArgumentException("NotFound") when
 * the read returns null, so the save or delete call is made only after the lookup succeeds.
 * Listing switches to a multi-application query when the user carries a list of applications.
 */
using System.Linq;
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
    [Route("v{v:apiVersion}/execution-work")]
    [ApiController]
    public class ExecutionWorkController : ApiControllerBase
    {
        private readonly IExecutionWorkService _executionWorkService;

        public ExecutionWorkController(
            IHttpRequestHelper httpRequestHelper,
            IExecutionWorkService executionWorkService,
            ILogger<ExecutionWorkController> logger)
            : base(httpRequestHelper, logger)
        {
            _executionWorkService = executionWorkService;
        }

        [HttpGet]
        [ProducesResponseType(typeof(ResponseObject<ExecutionWorkListResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] int size = 20, [FromQuery] string bookmark = "", [FromQuery] string filter = "{ }")
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // The filter text is JSON read into ExecutionWorkQueryModel; the default "{ }"
                // yields a model with default property values, and malformed JSON makes
                // Deserialize throw inside the wrapper. Size and bookmark are assigned after
                // deserializing, so they replace any page size or bookmark written in the filter.
                var query = JsonSerializer.Deserialize<ExecutionWorkQueryModel>(filter);
                query.PageSize = size;
                query.BookMark = bookmark;

                // A non-empty ListApps takes precedence, and appId is then not used for the list.
                // Entries that do not parse as Guids are dropped, so a list of one valid Guid
                // string and "x" becomes a one-element list. If none parse, an empty list is still
                // passed to GetAllAppAsync rather than falling back to the single-application
                // query.
                if (user.ListApps != null && user.ListApps.Count > 0)
                {
                    var appIds = user.ListApps
                        .Select(str => (System.Guid.TryParse(str, out var guid)) ? guid as System.Guid? : null)
                        .Where(guid => guid.HasValue)
                        .Select(guid => guid.Value)
                        .ToList();

                    return await _executionWorkService.GetAllAppAsync(appIds, query);
                }

                return await _executionWorkService.GetAllAsync(appId, query);
            });

            return response;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ExecutionWorkResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(System.Guid id)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var result = await _executionWorkService.GetAsync(appId, id);
                return result;
            });

            return response;
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<ExecutionWorkResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] ExecutionWorkModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                // The model goes to the service unchanged, together with the caller's UserId.
                var result = await _executionWorkService.SaveAsync(appId, model, user.UserId);
                return result;
            });

            return response;
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ExecutionWorkResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> UpdateAsync(System.Guid id, [FromBody] ExecutionWorkModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var entity = await _executionWorkService.GetAsync(appId, id);
                if (entity == null)
                {
                    throw new System.ArgumentException("NotFound");
                }

                // The id from the URL overwrites any ExecutionWorkId sent in the body, so the save
                // is keyed to the record that was just found.
                model.ExecutionWorkId = id;

                var result = await _executionWorkService.SaveAsync(appId, model, user.UserId);
                return result;
            });

            return response;
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ExecutionWorkResponseModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeleteAsync(System.Guid id)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var appId = applicationId ?? user.ApplicationId;
                var entity = await _executionWorkService.GetAsync(appId, id);
                if (entity == null)
                {
                    throw new System.ArgumentException("NotFound");
                }

                var result = await _executionWorkService.DeleteAsync(appId, id);
                return result;
            });

            return response;
        }
    }
}
