// Stand-in for the maker's smaller GALREVAN.Framework packages: Business (the signed-in caller),
// Hangfire, Cache.Integrations, Logging, LoggingConfiguration, SignalRUtils and Common. Only the
// members this project calls are here; cache, logging and SignalR add nothing of their own.
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.ApiUtils.Utils;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid UserId { get; set; }

        public Guid ApplicationId { get; set; }

        public List<string> ListApps { get; set; }
    }
}

namespace GALREVAN.Framework.Hangfire
{
    public static class HangfireServiceExtensions
    {
        public static IServiceCollection RegisterHangfireComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddHangfire(c => c.UseInMemoryStorage());
            return services;
        }
    }
}

namespace GALREVAN.Framework.Hangfire.Apis
{
    public abstract class JobBaseController : ApiControllerBase
    {
        protected JobBaseController(IHostEnvironment environment, IHttpRequestHelper httpRequestHelper, ILogger logger)
            : base(httpRequestHelper, logger)
        {
        }
    }
}

namespace GALREVAN.Framework.Cache.Integrations
{
    public static class CacheServiceExtensions
    {
        public static IServiceCollection RegisterCacheComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddMemoryCache();
        }
    }
}

namespace GALREVAN.Framework.Logging
{
    public interface ILoggingService
    {
    }

    public class LoggingService : ILoggingService
    {
    }
}

namespace GALREVAN.Framework.Logging.Business
{
    public static class LoggingServiceExtensions
    {
        public static IServiceCollection RegisterLoggingComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddScoped<ILoggingService, LoggingService>();
        }

        public static IApplicationBuilder UseFrameworkLogging(this IApplicationBuilder app, IConfiguration configuration, IHttpContextAccessor contextAccessor)
        {
            return app;
        }
    }
}

namespace GALREVAN.Framework.LoggingConfiguration
{
    public static class LoggingConfigurationExtensions
    {
        /// <summary>
        /// Adds the optional logging settings file beside appsettings.json.
        /// </summary>
        public static IConfigurationBuilder AddLogging(this IConfigurationBuilder builder)
        {
            return builder.AddJsonFile("logging.json", optional: true, reloadOnChange: false);
        }
    }
}

namespace GALREVAN.Framework.SignalRUtils
{
    public interface IBroadcaster<T>
    {
    }

    public static class SignalRServiceExtensions
    {
        public static IServiceCollection RegisterSignalRCommonComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSignalR();
            return services;
        }

        public static IApplicationBuilder UseSignalRCommonConfig(this IApplicationBuilder app)
        {
            return app;
        }
    }
}

namespace GALREVAN.Framework.Common
{
    // Namespace only: the controllers import it.
    internal static class CommonNamespace
    {
    }
}
