// Stand-in for the maker's sibling modules that this service is built with: BaseService,
// BaseCategory, BaseContact, FileManagementService, PIM, PIMBase, TraceabilityBaseService,
// ResContacts, ResPartnersImportExport and BasePartner. Only the entities, models and
// registrations that this project's controllers and Startup use are here; the services and
// broadcasters they register hold no logic of their own.
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.SignalRUtils;

namespace GALREVAN.BaseService.Entities
{
    public class BaseCategoryEntity
    {
        public Guid Id { get; set; }
    }

    public class ResPartnerEntity
    {
        public Guid Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }

        public string Type { get; set; }

        public string Status { get; set; }

        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }
}

namespace GALREVAN.BaseService.Business
{
    public static class BaseServiceExtensions
    {
        public static IServiceCollection RegisterBaseServiceComponents(this IServiceCollection services, IConfiguration configuration) => services;
    }
}

namespace GALREVAN.BaseCategory.Business
{
    public static class BaseCategoryExtensions
    {
        public static IServiceCollection RegisterBaseCategoryComponents(this IServiceCollection services, IConfiguration configuration) => services;
    }
}

namespace GALREVAN.TraceabilityBaseService.BaseCategories.Apis.SignalRHubs
{
    public class BaseCategoryBroadcaster : IBroadcaster<BaseCategoryEntity>
    {
    }
}

namespace GALREVAN.BaseContact.Business
{
    public static class BaseContactExtensions
    {
        public static IServiceCollection RegisterBaseContactComponents(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddScoped<ResPartners.IResPartnerService, ResPartners.ResPartnerService>();
        }
    }
}

namespace GALREVAN.BaseContact.Business.ResPartners
{
    public interface IResPartnerService
    {
    }

    public class ResPartnerService : IResPartnerService
    {
    }
}

namespace GALREVAN.BaseContact.Business.ResPartners.SignalRHubs
{
    public class ResPartnerBroadcaster : IBroadcaster<ResPartnerEntity>
    {
    }
}

namespace GALREVAN.ResContacts.Models
{
    public class ResPartnerQueryModel
    {
        public string Type { get; set; }

        public string Status { get; set; }

        public string FullTextSearch { get; set; }
    }
}

namespace GALREVAN.ResPartnersImportExport.Apis.Models
{
    public class RespartnerExcelImportRequestModel
    {
        public IFormFile File { get; set; }

        public string Type { get; set; }
    }
}

namespace GALREVAN.BasePartner.ImportExportExcelBusiness.Model
{
    public class ResPartnerResponseImportExcelModel
    {
        public int TotalRows { get; set; }

        public List<ResPartnerEntity> Data { get; set; } = new();

        public List<ResPartnerImportErrorModel> Errors { get; set; } = new();
    }

    public class ResPartnerImportErrorModel
    {
        public int RowNumber { get; set; }

        public string Reason { get; set; }
    }
}

namespace GALREVAN.FileManagementService.Entities
{
    public class NodeEntity
    {
        public Guid Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }
}

namespace GALREVAN.FileManagementService.Models
{
    public class NodeQueryModel
    {
        public string Type { get; set; }

        public string FullTextSearch { get; set; }
    }
}

namespace GALREVAN.FileManagementService.Business
{
    public interface INodeService
    {
    }

    public interface INodeRepository
    {
    }

    public interface IFolderRepository
    {
    }

    public class NodeService : INodeService
    {
    }

    public class NodeRepository : INodeRepository, IFolderRepository
    {
    }

    public class DirectQueryNodeRepository : INodeRepository, IFolderRepository
    {
    }

    public static class FileManagementExtensions
    {
        public static IServiceCollection RegisterFileManagementComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<INodeService, NodeService>();
            services.AddScoped<INodeRepository, NodeRepository>();
            services.AddScoped<IFolderRepository, NodeRepository>();
            return services;
        }
    }
}

namespace GALREVAN.FileManagementService.BaseApis
{
    public interface IUserConnectionManager
    {
    }

    public class UserConnectionManager : IUserConnectionManager
    {
    }

    public interface INodeChangedBoastcaster
    {
    }

    public class NodeChangedBoastcaster : INodeChangedBoastcaster
    {
    }
}

namespace GALREVAN.PIM.Business
{
    public static class PIMExtensions
    {
        public static IServiceCollection RegisterPIMServiceComponents(this IServiceCollection services, IConfiguration configuration) => services;
    }
}

namespace GALREVAN.PIMBase.Business
{
    public static class PIMBaseExtensions
    {
        public static IServiceCollection RegisterPIMBaseServiceComponents(this IServiceCollection services, IConfiguration configuration) => services;
    }
}
