using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.ProductTraceability.Business
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterProductTraceabilityServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<IGTINCodeService, GTINCodeService>();
            return services;
        }
    }
}
