/*
 * Generates and checks GTIN check digits. Both public methods trim their input, do their work
 * synchronously and return already completed tasks. They share IsDigits and ComputeCheckDigit, so
 * generation and validation apply the same weighting.
 */
using GALREVAN.ProductTraceability.Business.Models;

namespace GALREVAN.ProductTraceability.Business
{
    public interface IGTINCodeService
    {
        Task<CheckDigitGenerationResponseModel> GenerateCheckDigitAsync(Guid applicationId, CheckDigitGenerationRequestModel model);

        Task<GTINCodeValidationResponseModel> ValidateAsync(Guid applicationId, GTINCodeValidationRequestModel model);
    }

    /// <summary>
    /// GS1 mod-10 check digits for GTIN-8, GTIN-12, GTIN-13 and GTIN-14.
    /// </summary>
    public class GTINCodeService : IGTINCodeService
    {
        /// <summary>
        /// These are the lengths of complete codes, check digit included; generation accepts a body
        /// one digit shorter.
        /// </summary>
        private static readonly int[] GTINLengths = { 8, 12, 13, 14 };

        public Task<CheckDigitGenerationResponseModel> GenerateCheckDigitAsync(Guid applicationId, CheckDigitGenerationRequestModel model)
        {
            var body = model?.Code?.Trim() ?? "";
            // A 12-digit body passes because 13 is in the list, while a 10-digit body throws.
            if (!IsDigits(body) || !GTINLengths.Contains(body.Length + 1))
            {
                throw new ArgumentException("The code must be the 7, 11, 12 or 13 digits of a GTIN without its check digit");
            }
            var checkDigit = ComputeCheckDigit(body);
            return Task.FromResult(new CheckDigitGenerationResponseModel
            {
                Code = body,
                CheckDigit = checkDigit,
                GTINCode = body + checkDigit
            });
        }

        public Task<GTINCodeValidationResponseModel> ValidateAsync(Guid applicationId, GTINCodeValidationRequestModel model)
        {
            var code = model?.GTINCode?.Trim() ?? "";
            var result = new GTINCodeValidationResponseModel { GTINCode = code };
            // The checks run in order, and only the first failure's message is set. IsValid stays
            // false unless all of them pass.
            if (!IsDigits(code))
            {
                result.Message = "The GTIN code must contain digits only";
            }
            else if (!GTINLengths.Contains(code.Length))
            {
                result.Message = "The GTIN code must have 8, 12, 13 or 14 digits";
            }
            else if (ComputeCheckDigit(code[..^1]) != code[^1] - '0')
            {
                result.Message = "The check digit is wrong";
            }
            else
            {
                result.IsValid = true;
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// An empty string is rejected. Only 0–9 count, not other Unicode digits.
        /// </summary>
        private static bool IsDigits(string value) => value.Length > 0 && value.All(char.IsAsciiDigit);

        // Weights 3 and 1 alternate from the rightmost digit of the body.
        private static int ComputeCheckDigit(string body)
        {
            var sum = 0;
            for (var i = 0; i < body.Length; i++)
            {
                // i counts from the right, so the rightmost digit of the body takes weight 3.
                var weight = i % 2 == 0 ? 3 : 1;
                sum += (body[body.Length - 1 - i] - '0') * weight;
            }
            // The body 9638507 gives 7·3+0+5·3+8+3·3+6+9·3 = 86, and (10−6)%10 = 4, so the code is
            // 96385074. The outer % 10 turns a sum ending in 0 into 0 rather than 10.
            return (10 - sum % 10) % 10;
        }
    }
}
