/*
 * Exercises the plain record endpoints: packaging lot create, read, update, delete, paging and
 * code checks, execution works across applications, and three coded record types that share one
 * route shape. Every call goes through DataAsync or ErrorAsync, so success means a 200 with a data
 * field and a business failure means a 400 whose message is tested. Records are kept per
 * application, so a lot or code made by one signed-in client is invisible to another.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    [Collection("api")]
    public class RecordTests
    {
        private readonly ApiFixture _api;

        public RecordTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Posts a lot whose name and production code derive from code, e.g. "L1" gives "Lot L1"
        /// and "P-L1", and returns the response data.
        /// </summary>
        private static Task<JsonElement> CreateLot(HttpClient client, string code) =>
            client.PostJson("/v1/packaging-lot", new { code, name = "Lot " + code, productName = "Tea", productionCode = "P-" + code, quantity = 10 }).DataAsync();

        [Fact]
        public async Task Packaging_lot_is_created_read_updated_and_deleted()
        {
            var client = _api.SignedInClient();
            var id = (await CreateLot(client, "L1")).GetProperty("packagingLotId").GetString();
            Assert.Equal("P-L1", (await client.GetAsync($"/v1/packaging-lot/{id}").DataAsync()).GetProperty("productionCode").GetString());

            // The update body carries only some fields; the id in the response must stay the same.
            var updated = await client.PutAsJsonAsync($"/v1/packaging-lot/{id}", new { code = "L1", name = "Renamed", quantity = 7 }).DataAsync();
            Assert.Equal(id, updated.GetProperty("packagingLotId").GetString());
            Assert.Equal("Renamed", (await client.GetAsync($"/v1/packaging-lot/{id}").DataAsync()).GetProperty("name").GetString());

            await client.DeleteAsync($"/v1/packaging-lot/{id}").DataAsync();
            // Reading a deleted lot is still a 200, with null as its data, not an error.
            Assert.Equal(JsonValueKind.Null, (await client.GetAsync($"/v1/packaging-lot/{id}").DataAsync()).ValueKind);
        }

        [Fact]
        public async Task Update_or_delete_of_a_missing_lot_is_NotFound()
        {
            var client = _api.SignedInClient();
            // A lot created by another application's client counts as missing, just like a random
            // id.
            var otherAppsLot = (await CreateLot(_api.SignedInClient(), "L1")).GetProperty("packagingLotId").GetString();
            foreach (var id in new[] { Guid.NewGuid().ToString(), otherAppsLot })
            {
                Assert.Equal("NotFound", await client.PutAsJsonAsync($"/v1/packaging-lot/{id}", new { code = "X" }).ErrorAsync());
                Assert.Equal("NotFound", await client.DeleteAsync($"/v1/packaging-lot/{id}").ErrorAsync());
            }
        }

        [Fact]
        public async Task Lists_a_page_at_a_time_by_bookmark()
        {
            var client = _api.SignedInClient();
            await CreateLot(client, "L1");
            await CreateLot(client, "L2");
            // The first page of one item returns a bookMark that fetches the next page.
            var first = await client.GetAsync("/v1/packaging-lot?size=1").DataAsync();
            var second = await client.GetAsync("/v1/packaging-lot?size=1&bookmark=" + first.GetProperty("bookMark").GetString()).DataAsync();
            var codes = new[] { first, second }.Select(page => page.GetProperty("data").EnumerateArray().Single().GetProperty("code").GetString());
            // Sorted before comparing, so the test does not depend on which lot comes first.
            Assert.Equal(new[] { "L1", "L2" }, codes.Order());
            // An empty bookMark after the last lot marks the end of the list.
            Assert.Equal("", second.GetProperty("bookMark").GetString());

            // The filter is a JSON object escaped into the query string; FullTextSearch "L2" must
            // match only lot L2.
            var search = await client.GetAsync("/v1/packaging-lot?filter=" + Uri.EscapeDataString("{\"FullTextSearch\":\"L2\"}")).DataAsync();
            Assert.Equal("L2", search.GetProperty("data").EnumerateArray().Single().GetProperty("code").GetString());
        }

        [Fact]
        public async Task Code_is_available_until_a_lot_of_the_app_uses_it()
        {
            var client = _api.SignedInClient();
            await CreateLot(client, "USED");
            Assert.False((await client.GetAsync("/v1/packaging-lot/USED/is-available").DataAsync()).GetBoolean());
            Assert.True((await client.GetAsync("/v1/packaging-lot/NEW/is-available").DataAsync()).GetBoolean());
            // A code used in one application stays available to another.
            Assert.True((await _api.SignedInClient().GetAsync("/v1/packaging-lot/USED/is-available").DataAsync()).GetBoolean());
        }

        [Fact]
        public async Task Execution_works_are_kept_and_listed_across_the_callers_apps()
        {
            var appA = _api.SignedInClient();
            var appB = _api.SignedInClient();
            var lot = (await CreateLot(appA, "L1")).GetProperty("packagingLotId").GetString();
            var work = (await appA.PostJson("/v1/execution-work", new { name = "Harvest", packagingLotId = lot }).DataAsync()).GetProperty("executionWorkId").GetString();
            // A work without a lot, so the lot filter below must leave it out.
            await appA.PostJson("/v1/execution-work", new { name = "Other lot" }).DataAsync();
            await appB.PostJson("/v1/execution-work", new { name = "Dry" }).DataAsync();
            await appA.PutAsJsonAsync($"/v1/execution-work/{work}", new { name = "Picked", packagingLotId = lot }).DataAsync();

            var ofLot = await appA.GetAsync("/v1/execution-work?filter=" + Uri.EscapeDataString($"{{\"PackagingLotId\":\"{lot}\"}}")).DataAsync();
            Assert.Equal("Picked", ofLot.GetProperty("data").EnumerateArray().Single().GetProperty("name").GetString());

            // Reads back each client's random application id from its header to list them in
            // X-User-Apps.
            var apps = new[] { appA, appB }.Select(c => Guid.Parse(c.DefaultRequestHeaders.GetValues("X-User-Application-Id").Single())).ToArray();
            // A caller naming both applications in X-User-Apps sees all three works.
            var both = await _api.SignedInClient(apps).GetAsync("/v1/execution-work").DataAsync();
            Assert.Equal(new[] { "Dry", "Other lot", "Picked" }, both.GetProperty("data").EnumerateArray().Select(w => w.GetProperty("name").GetString()).Order());

            await appA.DeleteAsync($"/v1/execution-work/{work}").DataAsync();
            // A second delete of the same work is a 400 with NotFound.
            Assert.Equal("NotFound", await appA.DeleteAsync($"/v1/execution-work/{work}").ErrorAsync());
        }

        /// <summary>
        /// The three routes share one shape; only the name of the id property differs.
        /// </summary>
        [Theory]
        [InlineData("inventory-trade", "inventoryTradeId")]
        [InlineData("delivery-order", "deliveryOrderId")]
        [InlineData("shipping-route", "shippingRouteId")]
        public async Task Coded_records_are_created_read_listed_and_code_checked(string route, string idName)
        {
            var client = _api.SignedInClient();
            var id = (await client.PostJson($"/v1/{route}", new { code = "C1", name = "N1" }).DataAsync()).GetProperty(idName).GetString();
            Assert.Equal("C1", (await client.GetAsync($"/v1/{route}/{id}").DataAsync()).GetProperty("code").GetString());
            // The list holds just the one record, since the application is new.
            Assert.Equal(id, (await client.GetAsync($"/v1/{route}").DataAsync()).GetProperty("data").EnumerateArray().Single().GetProperty(idName).GetString());
            Assert.False((await client.GetAsync($"/v1/{route}/C1/is-available").DataAsync()).GetBoolean());
            Assert.True((await client.GetAsync($"/v1/{route}/C2/is-available").DataAsync()).GetBoolean());
        }
    }
}
