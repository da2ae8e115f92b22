/*
 * Drives member import, export and registration approval through the HTTP API of the shared test
 * server. Import builds a three-row spreadsheet in memory with MiniExcel and posts it as a
 * multipart form. The saved member ids it returns feed the approve and decline calls, whose mails
 * are then read back from the fixture's pickup folder. Each test signs in as a new user and
 * application, so exports list only that test's rows.
 */
using System.Net.Http.Json;
using System.Text.Json;
using MiniExcelLibs;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    /// <summary>
    /// The "api" collection hands every test class one shared ApiFixture, so all classes share one
    /// server, one database and one mail folder.
    /// </summary>
    [Collection("api")]
    public class MemberTests
    {
        private readonly ApiFixture _api;

        public MemberTests(ApiFixture api)
        {
            _api = api;
        }

        // Three rows, the second without a Name; e-mail addresses are unique to the test run.
        private static async Task<JsonElement> Import(HttpClient client, string tag)
        {
            var rows = new[] { ("M1", "An"), ("M2", ""), ("M3", "Binh") }.Select(m => new Dictionary<string, object>
            {
                ["Code"] = m.Item1, ["Name"] = m.Item2, ["Phone"] = "0901", ["Email"] = $"{m.Item1}.{tag}@example.com", ["Address"] = "Hue, VN"
            });
            var xlsx = new MemoryStream();
            // SaveAs writes the dictionaries as rows under a header taken from their keys; the
            // stream's bytes become the File part of the form.
            xlsx.SaveAs(rows);
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(xlsx.ToArray()), "File", "members.xlsx" },
                { new StringContent("member-cooperative"), "Type" }
            };
            return await client.PostAsync("/v1/res-partner/import-member-cooperative", form).DataAsync();
        }

        /// <summary>
        /// Finds the one pickup mail addressed to the given address and joins quoted-printable soft
        /// line breaks ("=" at a line end), so a phrase split across lines still matches. Single
        /// fails if no mail or more than one matches; the per-run tag in each address keeps it to
        /// one.
        /// </summary>
        private string Mail(string to) => Directory.GetFiles(Path.Combine(_api.Folder, "mail"))
            .Select(File.ReadAllText).Single(mail => mail.Contains("To: " + to)).Replace("=\r\n", "");

        [Fact]
        public async Task Import_saves_pending_members_and_reports_rows_left_out_which_export_lists()
        {
            var client = _api.SignedInClient();
            var result = await Import(client, Guid.NewGuid().ToString("N"));
            Assert.Equal(3, result.GetProperty("totalRows").GetInt32());
            Assert.Equal(new[] { "Pending", "Pending" }, result.GetProperty("data").EnumerateArray().Select(m => m.GetProperty("status").GetString()));
            var error = result.GetProperty("errors").EnumerateArray().Single();
            // The row without a Name is the second data row and is expected as row 3, so the first
            // data row counts as row 2.
            Assert.Equal(3, error.GetProperty("rowNumber").GetInt32());
            Assert.Contains("Name", error.GetProperty("reason").GetString());

            var export = await client.PostAsJsonAsync("/api/v1/res-partner/export-member-cooperative", new { type = "member-cooperative" });
            var exported = (await export.Content.ReadAsStreamAsync()).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
            // Export returns only the saved members, M1 and M3, in import order.
            Assert.Equal(new[] { "M1", "M3" }, exported.Select(row => row["Code"]));
            Assert.Equal("Hue, VN", exported[0]["Address"]);
        }

        [Fact]
        public async Task Approve_and_decline_set_the_status_and_mail_the_member()
        {
            var client = _api.SignedInClient();
            var tag = Guid.NewGuid().ToString("N");
            // Holds the ids of the two saved members, so members[0] is M1 and members[1] is M3,
            // since M2 was left out.
            var members = (await Import(client, tag)).GetProperty("data").EnumerateArray().Select(m => m.GetProperty("id").GetString()).ToList();

            var approved = await client.PostJson("/v1/approve-registration/approve", new { resPartnerId = members[0] }).DataAsync();
            Assert.Equal("Approved", approved.GetProperty("status").GetString());
            Assert.Contains("approved", Mail($"M1.{tag}@example.com"));

            var declined = await client.PostJson("/v1/approve-registration/decline", new { resPartnerId = members[1], reason = "Outside the village" }).DataAsync();
            Assert.Equal("Declined", declined.GetProperty("status").GetString());
            Assert.Contains("Reason: Outside the village", Mail($"M3.{tag}@example.com"));

            // The status filter narrows the export to the one declined member.
            var export = await client.PostAsJsonAsync("/v1/res-partner/export-member-cooperative", new { type = "member-cooperative", status = "Declined" });
            Assert.Equal("M3", (await export.Content.ReadAsStreamAsync()).Query(useHeaderRow: true).Cast<IDictionary<string, object>>().Single()["Code"]);
        }

        [Fact]
        public async Task Approving_or_declining_an_unknown_member_is_NotFound()
        {
            var client = _api.SignedInClient();
            // An unknown id gives a 400 whose message is "NotFound", not a 404.
            Assert.Equal("NotFound", await client.PostJson("/v1/approve-registration/approve", new { resPartnerId = Guid.NewGuid() }).ErrorAsync());
            Assert.Equal("NotFound", await client.PostJson("/v1/approve-registration/decline", new { resPartnerId = Guid.NewGuid() }).ErrorAsync());
        }
    }
}
