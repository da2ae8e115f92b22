/*
 * Offers Excel import and export of cooperative member partner records, reachable under both the
 * res-partner and api/res-partner route prefixes. Import hands the uploaded form file, its Type
 * and the application's content root path to IMemberCooperativeImportExportExcelService, together
 * with the acting user. Export asks the same service for a workbook built from a partner query and
 * returns it as a file download. Both run inside ExecuteFunction, and the application id falls
 * back to the user's own.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using GALREVAN.BaseContact.Business.ResPartners;
using GALREVAN.BasePartner.ImportExportExcelBusiness.Model;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Hangfire.Apis;
using GALREVAN.ProductTraceability.Business.MemberCooperativeImportExportExcel;
using GALREVAN.ResContacts.Models;
using GALREVAN.ResPartnersImportExport.Apis.Models;
using System.IO;

namespace GALREVAN.ProductTraceability.APIs.Controllers
{
    /// <summary>
    /// Both Route attributes map the same actions, so each endpoint answers at two URLs.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/res-partner")]
    [Route("api/v{api-version:apiVersion}/res-partner")]
    [ApiController]
    public class MemberCooperativeImportExportExcelController : JobBaseController
    {
        private readonly IResPartnerService _resPartnerService;
        private readonly IMemberCooperativeImportExportExcelService _memberCooperativeImportExport;
        /// <summary>
        /// Kept for its ContentRootPath, which the import passes down to the service.
        /// </summary>
        private readonly IHostEnvironment _hostEnvironment;

        public MemberCooperativeImportExportExcelController(
            IResPartnerService resPartnerService,
            IMemberCooperativeImportExportExcelService memberCooperativeImportExport,
            IHostEnvironment hostEnvironment,
            IHttpRequestHelper httpRequestHelper,
            ILogger<MemberCooperativeImportExportExcelController> logger)
            : base(hostEnvironment, httpRequestHelper, logger)
        {
            _resPartnerService = resPartnerService;
            _memberCooperativeImportExport = memberCooperativeImportExport;
            _hostEnvironment = hostEnvironment;
        }

        /// <summary>
        /// Import Excel
        /// </summary>
        [HttpPost("import-member-cooperative")]
        [ProducesResponseType(typeof(ResponseList<ResPartnerEntity>), StatusCodes.Status200OK)]
        public async Task<IActionResult> MemberImportExcel([FromForm] RespartnerExcelImportRequestModel model)
        {
            var response = await ExecuteFunction<ResPartnerResponseImportExcelModel>(async (actor, applicationId) =>
            {
              
                var rootPath = _hostEnvironment.ContentRootPath;
                // The whole actor object is passed, not just its id, and the application id falls
                // back to actor.ApplicationId when the wrapper supplies none.
                var result = await _memberCooperativeImportExport.ImportExcel(applicationId ?? actor.ApplicationId, model.File, rootPath, model.Type, actor);
                return result;
            });

            return response;
        }


        /// <summary>
        ///     Xuất thống kê
        /// </summary>
        [HttpPost("export-member-cooperative")]
        public async Task<IActionResult> GetListStatisticalByType(System.Guid applicationId, ResPartnerQueryModel queryString)
        {
            var response = await ExecuteFunction(async (user, appId) =>
            {
                var fileName = "Thong_tin_thanh-vien.xlsx";
             
                // The export uses the wrapper's application id or, failing that, the user's, and
                // passes the query model through unchanged.
                var file = await _memberCooperativeImportExport.ExportExcelList(appId ?? user.ApplicationId, queryString);
                // Exposing Content-Disposition lets browser code on a cross-origin request read
                // the header that carries the fixed download name.
                Response.Headers.Add("Access-Control-Expose-Headers", "Content-Disposition");
                // The content type marks the bytes as an Excel workbook.
                return File(file.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            });

            return response;
        }
    }
}
