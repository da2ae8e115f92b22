/*
 * Request, response and query models for the record services. Each kind of record has a Model
 * holding its own fields and a ResponseModel that adds the IApplicationRecord fields. Each also
 * has a QueryModel based on PageQueryModel and a list response based on PageResponseModel. The
 * services pass application ids, a query and a filter to GetPageAsync, and each page hands back
 * the bookmark needed for the next. Records link to a packaging lot through PackagingLotId, and
 * delivery orders also link to a shipping route.
 */
namespace GALREVAN.ProductTraceability.Business.Models
{
    /// <summary>
    /// What every stored record keeps besides its own fields.
    /// </summary>
    public interface IApplicationRecord
    {
        /// <summary>
        /// The services pass application ids to GetPageAsync. ExecutionWorkService can pass
        /// several, so one list can span applications.
        /// </summary>
        Guid ApplicationId { get; set; }

        Guid CreatedByUserId { get; set; }

        DateTime CreatedOnDate { get; set; }
    }

    public abstract class PageQueryModel
    {
        /// <summary>
        /// This value applies when the caller sets no page size.
        /// </summary>
        public int PageSize { get; set; } = 20;

        /// <summary>"" or null asks for the first page; else the bookmark a previous page returned.</summary>
        public string BookMark { get; set; }

        /// <summary>
        /// Empty or null means no text filter in the list services. DeliveryOrderService and
        /// InventoryTradeService match it against Code, and ExecutionWorkService against Name.
        /// </summary>
        public string FullTextSearch { get; set; }
    }

    public class PageResponseModel<T>
    {
        public List<T> Data { get; set; }

        /// <summary>The bookmark of the next page, "" after the last page.</summary>
        public string BookMark { get; set; }
    }

    public class PackagingLotModel
    {
        /// <summary>Empty to create a lot, else the id of the lot to update.</summary>
        public Guid PackagingLotId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string ProductName { get; set; }

        public string ProductionCode { get; set; }

        public double Quantity { get; set; }
    }

    /// <summary>
    /// Inherits the lot's own fields and adds the stored application, author and creation date.
    /// </summary>
    public class PackagingLotResponseModel : PackagingLotModel, IApplicationRecord
    {
        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    public class PackagingLotQueryModel : PageQueryModel
    {
    }

    public class PackagingLotListResponseModel : PageResponseModel<PackagingLotResponseModel>
    {
    }

    public class ExecutionWorkModel
    {
        /// <summary>Empty to create a work, else the id of the work to update.</summary>
        public Guid ExecutionWorkId { get; set; }

        /// <summary>
        /// The lot this work belongs to; ExecutionWorkService can list works by it.
        /// </summary>
        public Guid PackagingLotId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class ExecutionWorkResponseModel : ExecutionWorkModel, IApplicationRecord
    {
        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    public class ExecutionWorkQueryModel : PageQueryModel
    {
        /// <summary>
        /// Null lists works of every lot.
        /// </summary>
        public Guid? PackagingLotId { get; set; }
    }

    public class ExecutionWorkListResponseModel : PageResponseModel<ExecutionWorkResponseModel>
    {
    }

    public class InventoryTradeModel
    {
        public Guid InventoryTradeId { get; set; }

        public string Code { get; set; }

        public Guid PackagingLotId { get; set; }
    }

    public class InventoryTradeResponseModel : InventoryTradeModel, IApplicationRecord
    {
        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    public class InventoryTradeQueryModel : PageQueryModel
    {
        /// <summary>
        /// Null lists trades of every lot.
        /// </summary>
        public Guid? PackagingLotId { get; set; }
    }

    public class InventoryTradeListResponseModel : PageResponseModel<InventoryTradeResponseModel>
    {
    }

    public class DeliveryOrderModel
    {
        public Guid DeliveryOrderId { get; set; }

        public string Code { get; set; }

        public Guid PackagingLotId { get; set; }

        /// <summary>
        /// The route this order ships on.
        /// </summary>
        public Guid ShippingRouteId { get; set; }
    }

    public class DeliveryOrderResponseModel : DeliveryOrderModel, IApplicationRecord
    {
        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    public class DeliveryOrderQueryModel : PageQueryModel
    {
        /// <summary>
        /// Null lists orders of every lot.
        /// </summary>
        public Guid? PackagingLotId { get; set; }
    }

    public class DeliveryOrderListResponseModel : PageResponseModel<DeliveryOrderResponseModel>
    {
    }

    public class ShippingRouteModel
    {
        public Guid ShippingRouteId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }

    public class ShippingRouteResponseModel : ShippingRouteModel, IApplicationRecord
    {
        public Guid ApplicationId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    /// <summary>
    /// Adds no filters of its own, so only paging and FullTextSearch apply.
    /// </summary>
    public class ShippingRouteQueryModel : PageQueryModel
    {
    }

    public class ShippingRouteDatasResponseModel : PageResponseModel<ShippingRouteResponseModel>
    {
    }
}
