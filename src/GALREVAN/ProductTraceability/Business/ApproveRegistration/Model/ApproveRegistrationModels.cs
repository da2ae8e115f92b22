namespace GALREVAN.ProductTraceability.Business.ApproveRegistration.Model
{
    public class ApproveRegistrationRequestModel
    {
        public Guid ResPartnerId { get; set; }

        /// <summary>Why a registration is declined; carried in the decline e-mail.</summary>
        public string Reason { get; set; }
    }

    public class ApproveRegistrationResponsive
    {
        public Guid ResPartnerId { get; set; }

        public string Status { get; set; }

        public string Email { get; set; }
    }
}
