/*
 * Maps the traceability records to tables through EF Core and builds the schema when the host
 * starts. The five record models are stored directly as entities, each in a named table keyed on
 * its own id property, and trace codes carry a unique index on Code. DatabaseInitializer calls
 * EnsureCreatedAsync once at start-up. That call creates the database and its tables only when the
 * database does not yet exist and leaves an existing one untouched, so a changed model is not
 * applied to an old database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using GALREVAN.BaseService.Entities;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public class ProductTraceabilityDbContext : DbContext
    {
        public ProductTraceabilityDbContext(DbContextOptions<ProductTraceabilityDbContext> options) : base(options)
        {
        }

        public DbSet<PackagingLotResponseModel> PackagingLots => Set<PackagingLotResponseModel>();

        public DbSet<ExecutionWorkResponseModel> ExecutionWorks => Set<ExecutionWorkResponseModel>();

        public DbSet<InventoryTradeResponseModel> InventoryTrades => Set<InventoryTradeResponseModel>();

        public DbSet<DeliveryOrderResponseModel> DeliveryOrders => Set<DeliveryOrderResponseModel>();

        public DbSet<ShippingRouteResponseModel> ShippingRoutes => Set<ShippingRouteResponseModel>();

        public DbSet<TraceCodeEntity> TraceCodes => Set<TraceCodeEntity>();

        public DbSet<NodeEntity> Nodes => Set<NodeEntity>();

        public DbSet<ResPartnerEntity> ResPartners => Set<ResPartnerEntity>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The keys are named explicitly because EF Core's convention looks for Id or the type
            // name plus Id, and these types have neither. RecordService reads this key from the
            // model to find records and to assign new ids.
            modelBuilder.Entity<PackagingLotResponseModel>().ToTable("PackagingLots").HasKey(x => x.PackagingLotId);
            modelBuilder.Entity<ExecutionWorkResponseModel>().ToTable("ExecutionWorks").HasKey(x => x.ExecutionWorkId);
            modelBuilder.Entity<InventoryTradeResponseModel>().ToTable("InventoryTrades").HasKey(x => x.InventoryTradeId);
            modelBuilder.Entity<DeliveryOrderResponseModel>().ToTable("DeliveryOrders").HasKey(x => x.DeliveryOrderId);
            modelBuilder.Entity<ShippingRouteResponseModel>().ToTable("ShippingRoutes").HasKey(x => x.ShippingRouteId);
            // With this index, saving a trace code whose Code already exists fails in
            // SaveChangesAsync rather than storing a second row.
            modelBuilder.Entity<TraceCodeEntity>().HasIndex(x => x.Code).IsUnique();
        }
    }

    /// <summary>
    /// Creates the schema from the model when the service starts.
    /// </summary>
    public class DatabaseInitializer : IHostedService
    {
        private readonly IServiceProvider _serviceProvider;

        public DatabaseInitializer(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // The context is registered per scope while a hosted service lives as long as the
            // host. A scope is therefore made here and disposed, together with its context, once
            // creation ends.
            using var scope = _serviceProvider.CreateScope();
            await scope.ServiceProvider.GetRequiredService<ProductTraceabilityDbContext>().Database.EnsureCreatedAsync(cancellationToken);
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
