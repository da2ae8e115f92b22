/*
 * Checks the node spreadsheet endpoints with CSV uploads: template download, row validation with a
 * downloadable report, import and export. The shared Nodes text holds one valid row, one without a
 * Name, one that repeats an earlier Code and a second valid row, so the expected row numbers 2 to
 * 5 and their outcomes follow from it.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    [Collection("api")]
    public class NodeTests
    {
        /// <summary>
        /// The first row's address is quoted because it contains a comma; export must keep that
        /// quoting.
        /// </summary>
        private const string Nodes = "Code,Name,Address,Description\nCV1,Bat Trang,\"12 Main St, Gia Lam\",Pottery\nCV2,,Hanoi,No name\nCV1,Dup,Hanoi,Repeat\nCV3,Van Phuc,Ha Dong,Silk\n";
        private readonly ApiFixture _api;

        public NodeTests(ApiFixture api)
        {
            _api = api;
        }

        private static MultipartFormDataContent Upload(string csv, string type = "craft-village") => new()
        {
            { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "File", "nodes.csv" },
            { new StringContent(type), "Type" }
        };

        /// <summary>
        /// Maps each row number that has errors to its messages joined by "; " and drops rows
        /// without errors; ToDictionary throws if a row number repeats.
        /// </summary>
        private static Dictionary<int, string> ErrorsByRow(JsonElement result) => result.GetProperty("rows").EnumerateArray()
            .Where(r => r.GetProperty("errors").GetArrayLength() > 0)
            .ToDictionary(r => r.GetProperty("rowNumber").GetInt32(), r => string.Join("; ", r.GetProperty("errors").EnumerateArray()));

        [Fact]
        public async Task Template_of_a_type_is_its_header_row_and_an_unknown_type_is_an_error()
        {
            var client = _api.SignedInClient();
            Assert.Equal("Code,Name,Address,Description", (await (await client.PostAsync("/v1/node/download-template-excel/craft-village", null)).Content.ReadAsStringAsync()).Trim());
            Assert.Contains("no-such-type", await client.PostAsync("/api/v1/node/download-template-excel/no-such-type", null).ErrorAsync());
        }

        [Fact]
        public async Task Validation_reports_missing_names_and_repeated_codes_by_row()
        {
            var client = _api.SignedInClient();
            var result = await client.PostAsync("/v1/node/validate-excel", Upload(Nodes)).DataAsync();
            Assert.Equal(4, result.GetProperty("totalRows").GetInt32());
            var errors = ErrorsByRow(result);
            // Row 3 lacks a Name and row 4 repeats CV1 from row 2; the first CV1 is not flagged.
            Assert.Equal(new[] { 3, 4 }, errors.Keys.Order());
            Assert.Contains("Name", errors[3]);
            Assert.Contains("CV1", errors[4]);

            var report = await client.PostAsync("/v1/node/download-validate-excel", Upload(Nodes));
            Assert.Equal("KiemTra_nodes.csv", report.Content.Headers.ContentDisposition?.FileName);
            // Strips a leading byte order mark, if any, before splitting; trimming each line
            // removes a trailing carriage return.
            var lines = (await report.Content.ReadAsStringAsync()).Trim('\uFEFF').Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Code,Name,Address,Description,Result", lines[0].Trim());
            Assert.EndsWith(",OK", lines[1].Trim());
            Assert.Contains("Name is required", lines[2]);
        }

        [Fact]
        public async Task Import_saves_the_valid_rows_which_export_returns_and_a_second_import_finds_used()
        {
            var client = _api.SignedInClient();
            var saved = await client.PostAsync("/v1/node/import/by-type", Upload(Nodes)).DataAsync();
            // Only CV1 and CV3 are saved; the repeated CV1 and the nameless row are left out.
            Assert.Equal(new[] { "CV1", "CV3" }, saved.EnumerateArray().Select(n => n.GetProperty("code").GetString()));

            var again = ErrorsByRow(await client.PostAsync("/v1/node/validate-excel", Upload(Nodes)).DataAsync());
            // Validating the same file again flags rows 2 and 5, because their codes now exist for
            // this application.
            Assert.Contains("already used", again[2]);
            Assert.Contains("already used", again[5]);

            var export = await (await client.PostAsJsonAsync("/v1/node/export/by-type", new { type = "craft-village" })).Content.ReadAsStringAsync();
            var lines = export.Trim('\uFEFF').Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
            // A header line plus the two saved rows; the new application per test keeps other
            // tests' nodes out.
            Assert.Equal(3, lines.Count);
            Assert.Contains("\"12 Main St, Gia Lam\"", lines[1]);
        }

        [Fact]
        public async Task Import_with_a_header_unlike_the_template_is_an_error()
        {
            var message = await _api.SignedInClient().PostAsync("/v1/node/import/by-type", Upload("Kode,Name\nX,Y\n")).ErrorAsync();
            Assert.Contains("header", message);
        }
    }
}
