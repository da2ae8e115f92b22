namespace GALREVAN.ProductTraceability.Business.Models
{
    public class CheckDigitGenerationRequestModel
    {
        /// <summary>The GTIN digits without the check digit.</summary>
        public string Code { get; set; }
    }

    public class CheckDigitGenerationResponseModel
    {
        public string Code { get; set; }

        public int CheckDigit { get; set; }

        public string GTINCode { get; set; }
    }

    public class GTINCodeValidationRequestModel
    {
        public string GTINCode { get; set; }
    }

    public class GTINCodeValidationResponseModel
    {
        public string GTINCode { get; set; }

        public bool IsValid { get; set; }

        /// <summary>Why the code is invalid; empty when it is valid.</summary>
        public string Message { get; set; }
    }
}
