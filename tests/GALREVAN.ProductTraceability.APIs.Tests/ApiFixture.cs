using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using GALREVAN.ProductTraceability.APIs;

namespace GALREVAN.ProductTraceability.APIs.Tests
{
    /// <summary>
    /// Runs the real Startup on a SQLite file and a mail pickup folder of its own; settings reach
    /// Startup through environment variables, as they would in a deployment.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("traceability-tests").FullName;

        public WebApplicationFactory<Startup> Factory { get; }

        public ApiFixture()
        {
            Environment.SetEnvironmentVariable("ConnectionStrings__ProductTraceability", $"Data Source={Path.Combine(Folder, "test.db")}");
            Environment.SetEnvironmentVariable("Email__PickupDirectory", Path.Combine(Folder, "mail"));
            Factory = new WebApplicationFactory<Startup>();
        }

        /// <summary>
        /// A client signed in as a new user of a new application, so each test sees only its own records.
        /// </summary>
        public HttpClient SignedInClient(params Guid[] userApps)
        {
            var client = Factory.CreateClient();
            client.DefaultRequestHeaders.Add("X-User-Id", Guid.NewGuid().ToString());
            client.DefaultRequestHeaders.Add("X-User-Application-Id", Guid.NewGuid().ToString());
            if (userApps.Length > 0)
            {
                client.DefaultRequestHeaders.Add("X-User-Apps", string.Join(",", userApps));
            }
            return client;
        }

        public void Dispose()
        {
            Factory.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Sends the request and returns the ResponseObject's data, failing on any status but 200.
        /// </summary>
        public static async Task<JsonElement> DataAsync(this Task<HttpResponseMessage> request)
        {
            var response = await request;
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, body);
            return JsonDocument.Parse(body).RootElement.GetProperty("data");
        }

        /// <summary>
        /// Sends the request and returns the error message, failing unless it is a 400.
        /// </summary>
        public static async Task<string> ErrorAsync(this Task<HttpResponseMessage> request)
        {
            var response = await request;
            var body = await response.Content.ReadAsStringAsync();
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, response.StatusCode);
            return JsonDocument.Parse(body).RootElement.GetProperty("message").GetString();
        }

        public static Task<HttpResponseMessage> PostJson(this HttpClient client, string url, object body) => client.PostAsJsonAsync(url, body);
    }
}
