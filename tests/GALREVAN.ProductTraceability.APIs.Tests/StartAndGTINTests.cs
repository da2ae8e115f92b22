/*
 * Checks that the server starts with Swagger describing every controller, and tests the GTIN
 * endpoints that compute and validate a check digit.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    [Collection("api")]
    public class StartAndGTINTests
    {
        private readonly ApiFixture _api;

        public StartAndGTINTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task Swagger_lists_the_routes_of_every_controller()
        {
            // A client without user headers, so the Swagger document and page are fetched
            // unsigned.
            var client = _api.Factory.CreateClient();
            var document = await client.GetFromJsonAsync<JsonElement>("/swagger/v1/swagger.json");
            var paths = document.GetProperty("paths").EnumerateObject().Select(p => p.Name).ToList();
            foreach (var route in new[] { "approve-registration", "node", "delivery-order", "execution-work", "gtin-code", "inventory-trade",
                "res-partner", "packaging-lot", "product-traceability", "qrcode-extend", "shipping-route" })
            {
                // A route counts as present when it is a path segment in the middle or at the end
                // of some path.
                Assert.Contains(paths, p => p.Contains("/" + route + "/") || p.EndsWith("/" + route));
            }
            Assert.Contains("swagger-ui", await client.GetStringAsync("/swagger/index.html"));
        }

        [Fact]
        public async Task Generates_the_check_digit()
        {
            var data = await _api.SignedInClient().PostJson("/v1/gtin-code/generate-check-digit", new { code = "629104150021" }).DataAsync();
            // The expected 3 is the GS1 mod-10 digit: weighting the digits 3,1,3,… from the right
            // gives a sum of 57, and 10 − 7 = 3.
            Assert.Equal(3, data.GetProperty("checkDigit").GetInt32());
            Assert.Equal("6291041500213", data.GetProperty("gtinCode").GetString());
        }

        /// <summary>
        /// Cases: the right check digit, a wrong one, only 12 digits, and a letter among 13
        /// characters.
        /// </summary>
        [Theory]
        [InlineData("6291041500213", true)]
        [InlineData("6291041500214", false)]
        [InlineData("629104150021", false)]
        [InlineData("62910415002a3", false)]
        public async Task Validates_length_digits_and_check_digit(string code, bool isValid)
        {
            var data = await _api.SignedInClient().PostJson("/v1.0/gtin-code/validate", new { gtinCode = code }).DataAsync();
            Assert.Equal(isValid, data.GetProperty("isValid").GetBoolean());
            // A valid code has an empty message, and each invalid one must explain why.
            Assert.Equal(isValid, string.IsNullOrEmpty(data.GetProperty("message").GetString()));
        }

        [Fact]
        public async Task Check_digit_of_a_non_GTIN_body_is_an_error_response()
        {
            // A body with letters and too few digits is a 400 with a non-empty message.
            var message = await _api.SignedInClient().PostJson("/v1/gtin-code/generate-check-digit", new { code = "12ab" }).ErrorAsync();
            Assert.False(string.IsNullOrEmpty(message));
        }
    }
}
