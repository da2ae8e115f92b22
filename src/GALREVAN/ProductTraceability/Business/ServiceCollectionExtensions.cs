/*
 * Registers this module with the host. It adds the context over the SQLite connection string named
 * ProductTraceability, the start-up database initializer, and every service as scoped, so within
 * one request scope the services share one context instance. The Email configuration section is
 * bound to the registration approval's EmailSettings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.ProductTraceability.Business
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterProductTraceabilityServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddDbContext<ProductTraceabilityDbContext>(options => options.UseSqlite(configuration.GetConnectionString("ProductTraceability")));
            // The initializer is a hosted service, so the host starts it rather than other code
            // resolving it.
            services.AddHostedService<DatabaseInitializer>();
            services.AddScoped<IGTINCodeService, GTINCodeService>();
            services.AddScoped<IPackagingLotService, PackagingLotService>();
            services.AddScoped<IExecutionWorkService, ExecutionWorkService>();
            services.AddScoped<IInventoryTradeService, InventoryTradeService>();
            services.AddScoped<IDeliveryOrderService, DeliveryOrderService>();
            services.AddScoped<IShippingRouteService, ShippingRouteService>();
            services.AddScoped<IProductTraceabilityService, ProductTraceabilityService>();
            services.AddScoped<IQRExtendService, QRExtendService>();
            services.AddScoped<CraftVillage.ICraftVillageImportExportService, CraftVillage.CraftVillageImportExportService>();
            services.AddScoped<MemberCooperativeImportExportExcel.IMemberCooperativeImportExportExcelService, MemberCooperativeImportExportExcel.MemberCooperativeImportExportExcelService>();
            services.Configure<ApproveRegistration.EmailSettings>(configuration.GetSection("Email"));
            services.AddScoped<ApproveRegistration.IApproveRegistrationService, ApproveRegistration.ApproveRegistrationService>();
            return services;
        }
    }
}
