/*
 * Builds the configuration and wires the dependency injection container and the HTTP pipeline for
 * the traceability API host. The constructor layers the configuration sources. ConfigureServices
 * registers framework, business, Hangfire, SignalR and file-management services, and an IsBetaMode
 * switch replaces the node and folder repositories. Configure orders the middleware so that
 * authentication runs before Hangfire, SignalR and routing, and authorization sits between routing
 * and endpoint mapping.
 */
using System;
using System.Linq;
using System.Reflection;
using Hangfire;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseContact.Business;
using GALREVAN.BaseService.Business;
using GALREVAN.FileManagementService.Business;
using GALREVAN.Framework.ApiUtils;
using GALREVAN.Framework.ApiUtils.Middlewares;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.Framework.Hangfire;
using GALREVAN.Framework.Logging.Business;
using GALREVAN.Framework.LoggingConfiguration;
using GALREVAN.Framework.SignalRUtils;
using GALREVAN.PIM.Business;
using GALREVAN.PIMBase.Business;
using GALREVAN.ProductTraceability.Business;
using GALREVAN.TraceabilityBaseService.BaseCategories.Apis.SignalRHubs;

namespace GALREVAN.ProductTraceability.APIs
{
    using BaseContactBusiness = GALREVAN.BaseContact.Business;

    public class Startup
    {
        public Startup(IWebHostEnvironment env)
        {
            // Sources added later override earlier ones for the same key, so environment variables
            // win over the default and logging sources, and in development user secrets win over
            // both.
            var configBuilder = StartupHelpers.CreateDefaultConfigurationBuilder(env)
                .AddLogging()
                .AddEnvironmentVariables();

            if (env.IsDevelopment())
            {
                configBuilder.AddUserSecrets<Startup>();
            }
            Configuration = configBuilder.Build();
            // In development the full configuration, with each key's value and its source
            // provider, is printed to the console at startup.
            if (env.IsDevelopment() && Configuration is IConfigurationRoot root)
                Console.WriteLine(root.GetDebugView());
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddEndpointsApiExplorer();
            services.AddSwaggerGen(c =>
            {
                // When two actions map to the same HTTP method and path, Swagger generation keeps
                // the first description instead of throwing.
                c.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
            });

            services.RegisterCacheComponents(Configuration);
            services.RegisterCommonServiceComponents(Configuration);
            services.RegisterApiVersioningComponents();
            services.RegisterSwaggerServiceComponents(Configuration, Assembly.GetExecutingAssembly().GetName().Name + ".xml");
            services.AddHttpContextAccessor();
            services.AddLogging();
            // Register business services
            services.RegisterProductTraceabilityServiceComponents(Configuration);
            services.RegisterPIMServiceComponents(Configuration);
            services.RegisterPIMBaseServiceComponents(Configuration);
            services.RegisterHangfireComponents(Configuration);
            services.RegisterBaseCategoryComponents(Configuration);
            services.RegisterBaseContactComponents(Configuration);
            services.RegisterBaseServiceComponents(Configuration);
            services.AddTransient<IBroadcaster<GALREVAN.BaseService.Entities.BaseCategoryEntity>, BaseCategoryBroadcaster>();
            services.AddTransient<IBroadcaster<GALREVAN.BaseService.Entities.ResPartnerEntity>, BaseContactBusiness.ResPartners.SignalRHubs.ResPartnerBroadcaster>();
            services.RegisterFileManagementComponents(Configuration);
            services.AddScoped<GALREVAN.FileManagementService.BaseApis.IUserConnectionManager, GALREVAN.FileManagementService.BaseApis.UserConnectionManager>();
            services.AddScoped<GALREVAN.FileManagementService.BaseApis.INodeChangedBoastcaster, GALREVAN.FileManagementService.BaseApis.NodeChangedBoastcaster>();
            // A missing or non-boolean IsBetaMode value makes TryParse yield false, so the default
            // repository registrations stay in effect.
            bool.TryParse(Configuration["IsBetaMode"], out var isBetaMode);
            Console.WriteLine($"IsBetaMode: {isBetaMode}");
            if (isBetaMode)
            {
                // These registrations come after RegisterFileManagementComponents, so with the
                // default container the last registration wins when a single INodeRepository or
                // IFolderRepository is resolved. Each interface gets its own scoped
                // DirectQueryNodeRepository instance.
                services.AddScoped<GALREVAN.FileManagementService.Business.INodeRepository, GALREVAN.FileManagementService.Business.DirectQueryNodeRepository>();
                services.AddScoped<GALREVAN.FileManagementService.Business.IFolderRepository, GALREVAN.FileManagementService.Business.DirectQueryNodeRepository>();
            }

            services.RegisterLoggingComponents(Configuration);
            services.RegisterSignalRCommonComponents(Configuration);

            services.RegisterHangfireComponents(Configuration);
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHttpContextAccessor contextAccessor)
        {
            if (env.IsDevelopment())
            {
                // Added first so that it catches exceptions thrown by every later middleware.
                app.UseDeveloperExceptionPage();
            }
            app.UseSwaggerConfig(Configuration);
            app.UseFrameworkLogging(Configuration, contextAccessor);
            app.UseAuthentication();
            app.UseHangfireDashboard();
            app.UseHangfireServer();
            app.UseSignalRCommonConfig();
            app.UseStaticFiles();
            // UseRouting must come before UseAuthorization and UseEndpoints, so that endpoint
            // metadata such as authorize attributes is known when authorization runs.
            app.UseRouting();
            app.UseAuthorization();
            app.UseAuthenticationMiddleware();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
