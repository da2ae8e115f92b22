/*
 * Imports and exports cooperative members of one application as xlsx. ImportExcel reads each sheet
 * row into a dictionary keyed by the header texts. It skips blank rows and reports rows that lack
 * a Code or a Name. It then saves the rest as new partners in a single call. ExportExcelList
 * filters an application's members and writes the chosen fields as columns. Imported members start
 * as "Pending", and ApproveRegistrationService later sets them to "Approved" or "Declined".
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using MiniExcelLibs;
using GALREVAN.BasePartner.ImportExportExcelBusiness.Model;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.ResContacts.Models;

namespace GALREVAN.ProductTraceability.Business.MemberCooperativeImportExportExcel
{
    public interface IMemberCooperativeImportExportExcelService
    {
        Task<ResPartnerResponseImportExcelModel> ImportExcel(Guid applicationId, IFormFile file, string rootPath, string type, RequestUser actor);

        Task<MemoryStream> ExportExcelList(Guid applicationId, ResPartnerQueryModel query);
    }

    /// <summary>
    /// Members of the cooperative are exchanged as xlsx with the columns Code, Name, Phone, Email
    /// and Address; imported members wait for their registration to be approved.
    /// </summary>
    public class MemberCooperativeImportExportExcelService : IMemberCooperativeImportExportExcelService
    {
        private readonly ProductTraceabilityDbContext _dbContext;

        public MemberCooperativeImportExportExcelService(ProductTraceabilityDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<ResPartnerResponseImportExcelModel> ImportExcel(Guid applicationId, IFormFile file, string rootPath, string type, RequestUser actor)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            // useHeaderRow makes the first sheet row supply the keys. Header names must match
            // exactly, since the dictionary uses the default comparer. Values are trimmed, and
            // null cells become "".
            var rows = stream.Query(useHeaderRow: true, excelType: ExcelType.XLSX)
                .Cast<IDictionary<string, object>>()
                .Select(row => row.ToDictionary(cell => cell.Key, cell => cell.Value?.ToString()?.Trim() ?? ""))
                .ToList();
            var result = new ResPartnerResponseImportExcelModel();
            for (var i = 0; i < rows.Count; i++)
            {
                // A column missing from the header reads as "".
                string Value(string column) => rows[i].GetValueOrDefault(column, "");
                // A blank row is neither counted nor reported.
                if (rows[i].Values.All(value => value == ""))
                {
                    continue;
                }
                result.TotalRows++;
                var missing = new[] { "Code", "Name" }.Where(column => Value(column) == "").ToList();
                if (missing.Count > 0)
                {
                    // Row 1 is the header.
                    result.Errors.Add(new ResPartnerImportErrorModel { RowNumber = i + 2, Reason = string.Join(" and ", missing) + " required" });
                    continue;
                }
                // Phone, Email and Address may be empty. ApproveRegistrationService refuses to
                // send to a member whose Email is blank.
                result.Data.Add(new ResPartnerEntity
                {
                    Id = Guid.NewGuid(),
                    Code = Value("Code"),
                    Name = Value("Name"),
                    Phone = Value("Phone"),
                    Email = Value("Email"),
                    Address = Value("Address"),
                    Type = type,
                    Status = "Pending",
                    ApplicationId = applicationId,
                    CreatedByUserId = actor.UserId,
                    CreatedOnDate = DateTime.UtcNow
                });
            }
            // Rows with errors are left out, and the rest are saved together; errors do not stop
            // the save.
            _dbContext.ResPartners.AddRange(result.Data);
            await _dbContext.SaveChangesAsync();
            return result;
        }

        public async Task<MemoryStream> ExportExcelList(Guid applicationId, ResPartnerQueryModel query)
        {
            var text = query.FullTextSearch;
            // Empty Type, Status or search text leaves that condition out. The search text may
            // appear in either Code or Name.
            var members = await _dbContext.ResPartners
                .Where(x => x.ApplicationId == applicationId
                    && (string.IsNullOrEmpty(query.Type) || x.Type == query.Type)
                    && (string.IsNullOrEmpty(query.Status) || x.Status == query.Status)
                    && (string.IsNullOrEmpty(text) || x.Code.Contains(text) || x.Name.Contains(text)))
                .OrderBy(x => x.CreatedOnDate)
                .Select(x => new { x.Code, x.Name, x.Phone, x.Email, x.Address, x.Status })
                .ToListAsync();
            var stream = new MemoryStream();
            await stream.SaveAsAsync(members, excelType: ExcelType.XLSX);
            return stream;
        }
    }
}
