// Stand-in for the maker's GALREVAN.Framework.ApiUtils package (start-up helpers, API
// versioning, Swagger, the controller base class, response envelopes and the sign-in
// middleware). Only the members this project calls are here.
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;

namespace GALREVAN.Framework.ApiUtils
{
    public static class StartupHelpers
    {
        public static IConfigurationBuilder CreateDefaultConfigurationBuilder(IWebHostEnvironment env)
        {
            return new ConfigurationBuilder()
                .SetBasePath(env.ContentRootPath)
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false)
                .AddJsonFile($"appsettings.{env.EnvironmentName}.json", optional: true, reloadOnChange: false);
        }

        public static IServiceCollection RegisterCommonServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddControllers();
            services.AddAuthentication();
            services.AddAuthorization();
            services.AddSingleton<IHttpRequestHelper, HttpRequestHelper>();
            return services;
        }

        public static IServiceCollection RegisterApiVersioningComponents(this IServiceCollection services)
        {
            services.AddApiVersioning(options =>
            {
                options.DefaultApiVersion = new ApiVersion(1, 0);
                options.AssumeDefaultVersionWhenUnspecified = true;
            }).AddMvc();
            return services;
        }

        public static IServiceCollection RegisterSwaggerServiceComponents(this IServiceCollection services, IConfiguration configuration, string xmlFile)
        {
            services.ConfigureSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = Assembly.GetEntryAssembly()?.GetName().Name, Version = "v1" });
                var xmlPath = Path.Combine(AppContext.BaseDirectory, xmlFile);
                if (File.Exists(xmlPath))
                {
                    c.IncludeXmlComments(xmlPath);
                }
            });
            return services;
        }

        public static IApplicationBuilder UseSwaggerConfig(this IApplicationBuilder app, IConfiguration configuration)
        {
            app.UseSwagger();
            app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "v1"));
            return app;
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Middlewares
{
    public static class AuthenticationMiddlewareExtensions
    {
        public const string RequestUserKey = "RequestUser";

        /// <summary>
        /// Sign-in stand-in: the caller comes from the X-User-Id, X-User-Application-Id and
        /// X-User-Apps (comma-separated) headers; without them the caller is anonymous.
        /// </summary>
        public static IApplicationBuilder UseAuthenticationMiddleware(this IApplicationBuilder app)
        {
            return app.Use(async (context, next) =>
            {
                var headers = context.Request.Headers;
                Guid.TryParse(headers["X-User-Id"], out var userId);
                Guid.TryParse(headers["X-User-Application-Id"], out var applicationId);
                context.Items[RequestUserKey] = new RequestUser
                {
                    UserId = userId,
                    ApplicationId = applicationId,
                    ListApps = headers["X-User-Apps"].ToString()
                        .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList()
                };
                await next();
            });
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public interface IHttpRequestHelper
    {
        RequestUser GetRequestUser(HttpContext context);

        Guid? GetApplicationId(HttpContext context);
    }

    public class HttpRequestHelper : IHttpRequestHelper
    {
        public RequestUser GetRequestUser(HttpContext context)
        {
            return context.Items[Middlewares.AuthenticationMiddlewareExtensions.RequestUserKey] as RequestUser
                ?? new RequestUser { ListApps = new List<string>() };
        }

        public Guid? GetApplicationId(HttpContext context)
        {
            return Guid.TryParse(context.Request.Headers["X-Application-Id"], out var id) ? id : null;
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Responses
{
    public class ResponseObject<T>
    {
        public ResponseObject(T data, string message = "Success", int code = StatusCodes.Status200OK)
        {
            Data = data;
            Message = message;
            Code = code;
        }

        public int Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }

    public class ResponseList<T> : ResponseObject<List<T>>
    {
        public ResponseList(List<T> data) : base(data)
        {
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Controllers
{
    public abstract class ApiControllerBase : ControllerBase
    {
        private readonly IHttpRequestHelper _httpRequestHelper;
        protected readonly ILogger _logger;

        protected ApiControllerBase(IHttpRequestHelper httpRequestHelper, ILogger logger)
        {
            _httpRequestHelper = httpRequestHelper;
            _logger = logger;
        }

        /// <summary>
        /// Runs the function with the caller and the explicit application id; a file or other
        /// action result is returned as it is, anything else is wrapped in a ResponseObject.
        /// </summary>
        protected async Task<IActionResult> ExecuteFunction<T>(Func<RequestUser, Guid?, Task<T>> func)
        {
            try
            {
                var result = await func(_httpRequestHelper.GetRequestUser(HttpContext), _httpRequestHelper.GetApplicationId(HttpContext));
                if (result is IActionResult actionResult)
                {
                    return actionResult;
                }
                return Ok(new ResponseObject<T>(result));
            }
            catch (ArgumentException ex)
            {
                _logger.LogWarning(ex, "Bad request");
                return BadRequest(new ResponseObject<T>(default, ex.Message, StatusCodes.Status400BadRequest));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Request failed");
                return StatusCode(StatusCodes.Status500InternalServerError,
                    new ResponseObject<T>(default, ex.Message, StatusCodes.Status500InternalServerError));
            }
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Mappers
{
    // Namespace only: the controllers import it.
    internal static class MappersNamespace
    {
    }
}
