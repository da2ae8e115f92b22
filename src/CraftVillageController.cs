/*
 * Node import and export endpoints that move CSV data between HTTP clients and the craft village
 * import/export service: export a filtered list, import an uploaded file, validate an upload,
 * download a validation report for it, and download a template. Every action runs inside
 * ExecuteFunction, whose lambda gets the current user and an optional application id; when that id
 * is null the user's own ApplicationId is used. File responses set a CSV content type and expose
 * Content-Disposition so that browser clients on other origins can read the download name.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using GALREVAN.FileManagementService.Business;
using GALREVAN.FileManagementService.Models;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Hangfire.Apis;
using GALREVAN.Framework.Logging;
using GALREVAN.ProductTraceability.Business.CraftVillage;
using GALREVAN.ProductTraceability.Business.Models.NodeRequestImport;
using GALREVAN.ProductTraceability.Business.Models.NodeResponseImport;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    /// <summary>
    /// The two route attributes make every action reachable both with and without the api/ prefix,
    /// under the same version segment.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/node")]
    [Route("api/v{api-version:apiVersion}/node")]
    [ApiController]
    public class CraftVillageController : JobBaseController
    {
        private readonly INodeService _nodeService;
        private readonly ICraftVillageImportExportService _craftVillageImportExportService;
        private readonly ILoggingService _loggingService;
        /// <summary>
        /// Held so that actions can read ContentRootPath, which the import and validation-report
        /// service calls receive.
        /// </summary>
        private readonly IHostEnvironment _hostEnvironment;

        public CraftVillageController(INodeService nodeService, IHostEnvironment hostEnvironment, IHttpRequestHelper httpRequestHelper,
        ICraftVillageImportExportService craftVillageImportExportService,
        ILoggingService loggingService, ILogger<JobBaseController> logger)
            : base(hostEnvironment, httpRequestHelper, logger)
        {
            _nodeService = nodeService;
            _hostEnvironment = hostEnvironment;
            _craftVillageImportExportService = craftVillageImportExportService;
            _loggingService = loggingService;
        }


        [HttpPost("export/by-type")]
        public async Task<IActionResult> GetListStatisticalByType(
               Guid applicationId,
               NodeQueryModel queryString)
        {
            var response = await ExecuteFunction(async (user, appId) =>
            {
                // The download name carries no extension, so the client sees exactly this string
                // in Content-Disposition.
                var fileName = "Template_node_Csv";
                // The lambda's appId comes from ExecuteFunction, so the query-bound applicationId
                // of this action never reaches the export.
                var memoryStream = await _craftVillageImportExportService.ExportExcelList(appId ?? user.ApplicationId, queryString);
                Response.ContentType = "text/csv";
                // Without this header, cross-origin JavaScript cannot read Content-Disposition and
                // so cannot see the file name that File sets.
                Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
                // ToArray copies the whole MemoryStream buffer regardless of its Position, so the
                // stream does not need rewinding after the service writes to it.
                return File(memoryStream.ToArray(), "text/csv", fileName);
            });
            return response;
        }

        [HttpPost("import/by-type")]
        [ProducesResponseType(typeof(ResponseList<GALREVAN.FileManagementService.Entities.NodeEntity>), StatusCodes.Status200OK)]
        public async Task<IActionResult> ImportExcel([FromForm] NodeRequestImportExcelModel model)
        {
            var response = await ExecuteFunction(async (actor, appId) =>
            {
                var contentRootPath = _hostEnvironment.ContentRootPath;
                // Import also needs the acting user and the root path; the uploaded file and its
                // Type come from the multipart form.
                var res = await _craftVillageImportExportService.ImportExcel(appId ?? actor.ApplicationId, model.File, contentRootPath, model.Type, actor);
                return res;
            });
            return response;
        }

        [HttpPost("validate-excel")]
        public async Task<IActionResult> ValidateExcel([FromForm] NodeRequestImportExcelModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var result = await _craftVillageImportExportService.GetResultValidate(applicationId ?? user.ApplicationId, model.File, type: model.Type);
                // Both branches yield the service result unchanged, null included, so
                // ExecuteFunction decides how a null validation result is reported.
                if (result != null)
                {
                    return result;
                }

                return null;
            });
            return response;
        }

        [HttpPost("download-validate-excel")]
        public async Task<IActionResult> DownloadValidateExcel([FromForm] NodeRequestImportExcelModel model)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var contentRootPath = _hostEnvironment.ContentRootPath;
                // The report name is the uploaded file's name with a fixed prefix; for example, an
                // upload named nodes.csv comes back as KiemTra_nodes.csv.
                var filename = "KiemTra_" + model.File.FileName;
                var result = await _craftVillageImportExportService.DownloadValidateExcel(applicationId ?? user.ApplicationId, contentRootPath,
                                                                            model.File, model.Type);
                if (result != null)
                {
                    Response.ContentType = "text/csv";
                    Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
                    return File(result.ToArray(), "text/csv", filename);
                }

                // When the service produces no report, null goes back to ExecuteFunction instead
                // of a file result.
                return null;
            });
            return response;
        }

        [HttpPost("download-template-excel/{type}")]
        public async Task<IActionResult> DownloadTemplateExcel(string type)
        {
            var response = await ExecuteFunction(async (user, applicationId) =>
            {
                var fileName = "Template_node_Csv";
                // The template depends on the type path segment and the user, but the returned
                // file name stays the same for every type.
                var result = await _craftVillageImportExportService.DownloadTemplateExcel(applicationId ?? user.ApplicationId, user, type);
                if (result != null)
                {
                    Response.ContentType = "text/csv";
                    Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
                    return File(result.ToArray(), "text/csv", fileName);
                }

                return null;
            });
            return response;
        }
    }
}
