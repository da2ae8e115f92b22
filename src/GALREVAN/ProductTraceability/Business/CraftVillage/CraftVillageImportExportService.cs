/*
 * Moves nodes of one type between CSV files and the database, checking uploads against a template
 * for that type. TemplatePath locates the template, and ReadTemplateAsync reads its first line as
 * the list of columns. ReadCsv turns any CSV stream into trimmed lines and drops blank lines.
 * ValidateAsync is shared by GetResultValidate, DownloadValidateExcel and ImportExcel. It returns
 * the template, the file's lines and the findings for each row, so callers do not read the file
 * again. DownloadValidateExcel and ImportExcel take the content root from the caller, while the
 * other methods take it from the host environment.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using MiniExcelLibs;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.FileManagementService.Models;
using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business.Models.NodeResponseImport;

namespace GALREVAN.ProductTraceability.Business.CraftVillage
{
    public interface ICraftVillageImportExportService
    {
        Task<MemoryStream> DownloadTemplateExcel(Guid applicationId, RequestUser user, string type);

        Task<NodeValidateResultModel> GetResultValidate(Guid applicationId, IFormFile file, string type);

        Task<MemoryStream> DownloadValidateExcel(Guid applicationId, string contentRootPath, IFormFile file, string type);

        Task<List<NodeEntity>> ImportExcel(Guid applicationId, IFormFile file, string contentRootPath, string type, RequestUser actor);

        Task<MemoryStream> ExportExcelList(Guid applicationId, NodeQueryModel query);
    }

    /// <summary>
    /// Nodes of a type are exchanged as CSV in the columns of the type's template,
    /// Templates/{type}.csv under the content root; the columns are NodeEntity properties.
    /// </summary>
    public class CraftVillageImportExportService : ICraftVillageImportExportService
    {
        /// <summary>
        /// This is both the key and the header text of the column that DownloadValidateExcel
        /// appends.
        /// </summary>
        private const string ResultColumn = "Result";
        private readonly ProductTraceabilityDbContext _dbContext;
        private readonly IHostEnvironment _hostEnvironment;

        public CraftVillageImportExportService(ProductTraceabilityDbContext dbContext, IHostEnvironment hostEnvironment)
        {
            _dbContext = dbContext;
            _hostEnvironment = hostEnvironment;
        }

        public async Task<MemoryStream> DownloadTemplateExcel(Guid applicationId, RequestUser user, string type)
        {
            // The template file is returned byte for byte, and an unknown type throws in
            // TemplatePath.
            return new MemoryStream(await File.ReadAllBytesAsync(TemplatePath(_hostEnvironment.ContentRootPath, type)));
        }

        public async Task<NodeValidateResultModel> GetResultValidate(Guid applicationId, IFormFile file, string type)
        {
            return (await ValidateAsync(applicationId, _hostEnvironment.ContentRootPath, file, type)).Result;
        }

        public async Task<MemoryStream> DownloadValidateExcel(Guid applicationId, string contentRootPath, IFormFile file, string type)
        {
            var (_, lines, result) = await ValidateAsync(applicationId, contentRootPath, file, type);
            // ValidateAsync always leaves at least one line, so Max has an element to work on.
            // Lines shorter than the longest get null cells.
            var width = lines.Max(line => line.Count);
            var rows = lines.Select((line, index) =>
            {
                var errors = result.Rows.FirstOrDefault(r => r.RowNumber == index + 1)?.Errors ?? new List<string>();
                // The keys C0, C1, … keep the columns in order. Because printHeader is false, the
                // only header written is the file's own first line.
                var row = Enumerable.Range(0, width).ToDictionary(i => "C" + i, i => (object)line.ElementAtOrDefault(i));
                // Each row gets its errors joined by "; ". A clean header line gets "Result", and
                // a clean data row gets "OK".
                row[ResultColumn] = errors.Count > 0 ? string.Join("; ", errors) : index == 0 ? ResultColumn : "OK";
                return row;
            });
            var stream = new MemoryStream();
            await stream.SaveAsAsync(rows, printHeader: false, excelType: ExcelType.CSV);
            return stream;
        }

        public async Task<List<NodeEntity>> ImportExcel(Guid applicationId, IFormFile file, string contentRootPath, string type, RequestUser actor)
        {
            var (template, lines, result) = await ValidateAsync(applicationId, contentRootPath, file, type);
            // A header that does not match the template aborts the whole import before anything is
            // saved.
            var headerErrors = result.Rows.FirstOrDefault(r => r.RowNumber == 1)?.Errors;
            if (headerErrors != null)
            {
                throw new ArgumentException(string.Join("; ", headerErrors));
            }
            // Data rows with any error are skipped without notice. The header row appears in Rows
            // only when it had errors, and that case has already thrown above.
            var nodes = result.Rows.Where(r => r.Errors.Count == 0).Select(r =>
            {
                var node = new NodeEntity { Id = Guid.NewGuid(), Type = type, ApplicationId = applicationId, CreatedByUserId = actor.UserId, CreatedOnDate = DateTime.UtcNow };
                for (var i = 0; i < template.Count; i++)
                {
                    // Row number 3 reads lines[2]. Template columns with no matching property are
                    // ignored. Each value is a string, so a matched property must accept one.
                    typeof(NodeEntity).GetProperty(template[i])?.SetValue(node, lines[r.RowNumber - 1].ElementAtOrDefault(i));
                }
                return node;
            }).ToList();
            // All accepted rows are saved together in a single SaveChangesAsync.
            _dbContext.Nodes.AddRange(nodes);
            await _dbContext.SaveChangesAsync();
            return nodes;
        }

        public async Task<MemoryStream> ExportExcelList(Guid applicationId, NodeQueryModel query)
        {
            // The export uses the same template columns, so an exported file carries the header
            // that the import expects.
            var template = await ReadTemplateAsync(_hostEnvironment.ContentRootPath, query.Type);
            var text = query.FullTextSearch;
            // An empty search matches every node of the type. Otherwise the text may appear in
            // either Code or Name.
            var nodes = await _dbContext.Nodes
                .Where(x => x.ApplicationId == applicationId && x.Type == query.Type && (string.IsNullOrEmpty(text) || x.Code.Contains(text) || x.Name.Contains(text)))
                .OrderBy(x => x.CreatedOnDate)
                .ToListAsync();
            // A column with no matching property gives an empty cell.
            var rows = nodes.Select(node => template.ToDictionary(column => column, column => typeof(NodeEntity).GetProperty(column)?.GetValue(node)));
            var stream = new MemoryStream();
            // The header line is printed from the dictionary keys, which are the template's
            // columns.
            await stream.SaveAsAsync(rows, excelType: ExcelType.CSV);
            return stream;
        }

        private static string TemplatePath(string contentRootPath, string type)
        {
            // GetFileName keeps only the last path segment: "craft-village" maps to
            // Templates/craft-village.csv, and "a/b" maps to Templates/b.csv. A null type maps to
            // ".csv".
            var path = Path.Combine(contentRootPath, "Templates", Path.GetFileName(type ?? "") + ".csv");
            return File.Exists(path) ? path : throw new ArgumentException($"There is no template for the node type '{type}'");
        }

        private static async Task<List<string>> ReadTemplateAsync(string contentRootPath, string type)
        {
            await using var stream = File.OpenRead(TemplatePath(contentRootPath, type));
            // The template needs at least one non-blank line; otherwise [0] throws.
            return ReadCsv(stream)[0];
        }

        private static List<List<string>> ReadCsv(Stream stream)
        {
            // With useHeaderRow false every line, the header included, comes back as data, with
            // the values in column order. Null cells become "".
            return stream.Query(useHeaderRow: false, excelType: ExcelType.CSV)
                .Select(row => ((IDictionary<string, object>)row).Values.Select(value => value?.ToString()?.Trim() ?? "").ToList())
                .Where(line => line.Any(value => value != ""))
                .ToList();
        }

        /// <summary>
        /// Checks the header against the template and each row for a Code and a Name, and for a
        /// code repeated in the file or already used by a node of the type in the application.
        /// Rows are numbered as lines of the file, the header being row 1.
        /// </summary>
        private async Task<(List<string> Template, List<List<string>> Lines, NodeValidateResultModel Result)> ValidateAsync(
            Guid applicationId, string contentRootPath, IFormFile file, string type)
        {
            var template = await ReadTemplateAsync(contentRootPath, type);
            await using var stream = file.OpenReadStream();
            var lines = ReadCsv(stream);
            // An empty upload gets one empty header line. It then fails the header check and
            // reports TotalRows 0.
            if (lines.Count == 0)
            {
                lines.Add(new List<string>());
            }
            var result = new NodeValidateResultModel { TotalRows = lines.Count - 1 };
            // After trimming, the header must equal the template exactly, including the order and
            // the number of columns.
            if (!lines[0].SequenceEqual(template))
            {
                result.Rows.Add(new NodeRowResultModel { RowNumber = 1, Errors = { "The header must be " + string.Join(",", template) } });
            }
            // Existing codes are loaded in a single query rather than once per row.
            var usedCodes = (await _dbContext.Nodes.Where(x => x.ApplicationId == applicationId && x.Type == type).Select(x => x.Code).ToListAsync()).ToHashSet();
            var fileCodes = new HashSet<string>();
            for (var i = 1; i < lines.Count; i++)
            {
                // If the template lacks the column, IndexOf gives -1 and ElementAtOrDefault gives
                // null. The value is then "", which is reported as required.
                string Value(string column) => lines[i].ElementAtOrDefault(template.IndexOf(column)) ?? "";
                var row = new NodeRowResultModel { RowNumber = i + 1 };
                foreach (var column in new[] { "Code", "Name" }.Where(column => Value(column) == ""))
                {
                    row.Errors.Add(column + " is required");
                }
                var code = Value("Code");
                // For the codes A, A with A unused, row 2 passes and row 3 is reported as
                // repeated. A repeat skips the database check, and an empty code is checked only
                // against the database.
                if (code != "" && !fileCodes.Add(code))
                {
                    row.Errors.Add($"Code {code} is repeated in the file");
                }
                else if (usedCodes.Contains(code))
                {
                    row.Errors.Add($"Code {code} is already used");
                }
                // Every data row is added, including rows without errors, so ImportExcel can
                // select the clean ones.
                result.Rows.Add(row);
            }
            return (template, lines, result);
        }
    }
}
