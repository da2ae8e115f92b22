/*
 * Tests trace code generation and lookup. Codes generated under a label come back as a PDF, so
 * their values are read straight from the database and then counted, exported and traced. The
 * trace test builds a lot with works, a trade, a route and an order through the API. It links one
 * code at generation and another afterwards through relations, and expects every lookup to return
 * the same lot graph.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.ProductTraceability.Business;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    [Collection("api")]
    public class TraceCodeTests
    {
        private readonly ApiFixture _api;

        public TraceCodeTests(ApiFixture api)
        {
            _api = api;
        }

        private async Task<List<string>> StoredCodes(string label)
        {
            // Resolves the DbContext from a new scope, disposed when the method returns, to read
            // codes outside any request.
            using var scope = _api.Factory.Services.CreateScope();
            return await scope.ServiceProvider.GetRequiredService<ProductTraceabilityDbContext>().TraceCodes
                .Where(x => x.TraceabilityLabelCode == label).Select(x => x.Code).ToListAsync();
        }

        /// <summary>
        /// Accepts only a response typed application/pdf whose body starts with the %PDF signature.
        /// </summary>
        private static async Task<byte[]> Pdf(Task<HttpResponseMessage> request)
        {
            var response = await request;
            Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
            var bytes = await response.Content.ReadAsByteArrayAsync();
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            return bytes;
        }

        [Fact]
        public async Task Generated_codes_are_stored_counted_and_exported()
        {
            var client = _api.SignedInClient();
            var label = "LBL-" + Guid.NewGuid();
            // The PDF's file name must be the label followed by ".pdf".
            var response = await client.PostJson("/v1/product-traceability/generate-qr-code", new { traceabilityLabelCode = label, quantity = 3 });
            Assert.Equal(label + ".pdf", response.Content.Headers.ContentDisposition?.FileName);
            await Pdf(Task.FromResult(response));
            var codes = await StoredCodes(label);
            // Three codes were asked for, and all three must differ.
            Assert.Equal(3, codes.Distinct().Count());

            Assert.Equal(3, (await client.PostJson("/v1/qrcode-extend/count", new { traceabilityLabelCode = label }).DataAsync()).GetInt32());
            // Passing codes limits the count to the listed codes under the label.
            Assert.Equal(1, (await client.PostJson("/v1/qrcode-extend/count", new { traceabilityLabelCode = label, codes = codes.Take(1) }).DataAsync()).GetInt32());
            // Another application sees none of this label's codes.
            Assert.Equal(0, (await _api.SignedInClient().PostJson("/v1/qrcode-extend/count", new { traceabilityLabelCode = label }).DataAsync()).GetInt32());
            await Pdf(client.PostJson("/v1/qrcode-extend/export-pdf", new { traceabilityLabelCode = label }));
        }

        [Fact]
        public async Task Codes_trace_to_the_lot_with_its_works_trades_and_orders()
        {
            var client = _api.SignedInClient();
            var lot = (await client.PostJson("/v1/packaging-lot", new { code = "L1", productionCode = "PROD-1" }).DataAsync()).GetProperty("packagingLotId").GetString();
            await client.PostJson("/v1/execution-work", new { name = "Harvest", packagingLotId = lot }).DataAsync();
            await client.PostJson("/v1/execution-work", new { name = "Dry", packagingLotId = lot }).DataAsync();
            await client.PostJson("/v1/inventory-trade", new { code = "T1", packagingLotId = lot }).DataAsync();
            var route = (await client.PostJson("/v1/shipping-route", new { code = "R1" }).DataAsync()).GetProperty("shippingRouteId").GetString();
            await client.PostJson("/v1/delivery-order", new { code = "D1", packagingLotId = lot, shippingRouteId = route }).DataAsync();
            var label = "LBL-" + Guid.NewGuid();
            // Passing packagingLotId ties the generated code to the lot when it is created.
            await Pdf(client.PostJson("/v1/product-traceability/generate-qr-code", new { traceabilityLabelCode = label, quantity = 1, packagingLotId = lot }));
            var generated = (await StoredCodes(label)).Single();
            await Pdf(client.PostJson("/v1/product-traceability/generate-qr-code", new { traceabilityLabelCode = label + "-unrelated", quantity = 1 }));
            var related = (await StoredCodes(label + "-unrelated")).Single();
            // The unrelated code is linked to the lot afterwards through relations, with
            // PackagingLot as its object type.
            await client.PutAsJsonAsync("/v1/qrcode-extend/relations", new { qrCode = related, objectId = lot, objectType = "PackagingLot" }).DataAsync();

            // Three lookups must each return the same lot, its works in creation order, the trade,
            // the order and the route. They look up the generated code, the later-linked code
            // through a client with no user headers, and the lot's production code.
            foreach (var trace in new[]
            {
                await client.GetAsync($"/v1/product-traceability/trace/{generated}").DataAsync(),
                await _api.Factory.CreateClient().GetAsync($"/v1/product-traceability/trace-byqrcode/{related}").DataAsync(),
                await client.GetAsync("/v1/product-traceability/production/PROD-1").DataAsync()
            })
            {
                Assert.Equal(lot, trace.GetProperty("packagingLot").GetProperty("packagingLotId").GetString());
                Assert.Equal(new[] { "Harvest", "Dry" }, trace.GetProperty("executionWorks").EnumerateArray().Select(w => w.GetProperty("name").GetString()));
                Assert.Equal("T1", trace.GetProperty("inventoryTrades").EnumerateArray().Single().GetProperty("code").GetString());
                Assert.Equal("D1", trace.GetProperty("deliveryOrders").EnumerateArray().Single().GetProperty("code").GetString());
                // Only the delivery order names the route, so the route reaches the trace through
                // that order.
                Assert.Equal("R1", trace.GetProperty("shippingRoutes").EnumerateArray().Single().GetProperty("code").GetString());
            }
        }

        [Fact]
        public async Task Unknown_codes_and_bad_quantities_are_error_responses()
        {
            var client = _api.SignedInClient();
            // Each lookup route answers an unknown code with a 400 whose message is NotFound.
            Assert.Equal("NotFound", await client.GetAsync("/v1/product-traceability/trace/NO-SUCH-CODE").ErrorAsync());
            Assert.Equal("NotFound", await client.GetAsync("/v1/product-traceability/trace-byqrcode/NO-SUCH-CODE").ErrorAsync());
            Assert.Equal("NotFound", await client.GetAsync("/v1/product-traceability/production/NO-SUCH-CODE").ErrorAsync());
            Assert.Equal("NotFound", await client.PutAsJsonAsync("/v1/qrcode-extend/relations", new { qrCode = "NO-SUCH-CODE", objectId = Guid.NewGuid() }).ErrorAsync());
            // A quantity of zero must be rejected with a 400; its message is not checked.
            await client.PostJson("/v1/product-traceability/generate-qr-code", new { traceabilityLabelCode = "L", quantity = 0 }).ErrorAsync();
        }
    }
}
