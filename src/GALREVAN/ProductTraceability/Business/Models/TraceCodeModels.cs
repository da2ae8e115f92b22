namespace GALREVAN.ProductTraceability.Business.Models
{
    /// <summary>
    /// A stored trace code, printed on a label as a QR code, and the record it is related to.
    /// </summary>
    public class TraceCodeEntity
    {
        public Guid Id { get; set; }

        public string Code { get; set; }

        public string TraceabilityLabelCode { get; set; }

        public Guid ApplicationId { get; set; }

        public Guid? ObjectId { get; set; }

        public string ObjectType { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOnDate { get; set; }
    }

    public class TraceCodeQRGenerationRequestModel
    {
        public string TraceabilityLabelCode { get; set; }

        public int Quantity { get; set; }

        /// <summary>The lot the new codes are related to, if any.</summary>
        public Guid? PackagingLotId { get; set; }
    }

    public class RelationQRCodeModel
    {
        public string QRCode { get; set; }

        public Guid ObjectId { get; set; }

        public string ObjectType { get; set; }
    }

    public class ExportQRCodeModel
    {
        public string TraceabilityLabelCode { get; set; }

        /// <summary>When given, only these codes of the label code.</summary>
        public List<string> Codes { get; set; }
    }

    public class ProductTraceabilityResponseModel
    {
        public string TraceCode { get; set; }

        public string TraceabilityLabelCode { get; set; }

        public PackagingLotResponseModel PackagingLot { get; set; }

        public List<ExecutionWorkResponseModel> ExecutionWorks { get; set; }

        public List<InventoryTradeResponseModel> InventoryTrades { get; set; }

        public List<DeliveryOrderResponseModel> DeliveryOrders { get; set; }

        /// <summary>The routes of the delivery orders.</summary>
        public List<ShippingRouteResponseModel> ShippingRoutes { get; set; }
    }
}
