/*
 * Records the decision on a cooperative member's registration. ApproveAsync and SendEmailDecline
 * each hand a status, a subject and a message to SetStatusAsync. SetStatusAsync loads the member
 * by id, e-mails them, and only then stores the new status. The result carries the member's id,
 * the status and the address that was used. Mail goes over SMTP to the configured host, or is
 * written into a pickup folder when one is configured; EmailSettings holds these options.
 */
using System.Net.Mail;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using GALREVAN.Framework.Business;
using GALREVAN.ProductTraceability.Business.ApproveRegistration.Model;

namespace GALREVAN.ProductTraceability.Business.ApproveRegistration
{
    public interface IApproveRegistrationService
    {
        Task<ApproveRegistrationResponsive> ApproveAsync(ApproveRegistrationRequestModel model, RequestUser user);

        Task<ApproveRegistrationResponsive> SendEmailDecline(ApproveRegistrationRequestModel model, RequestUser user);
    }

    /// <summary>
    /// The "Email" settings. With a PickupDirectory (under the content root when relative) each
    /// message is written there as an .eml file instead of being sent to Host:Port.
    /// </summary>
    public class EmailSettings
    {
        public string From { get; set; }

        public string Host { get; set; }

        /// <summary>
        /// Used when the configuration gives no port.
        /// </summary>
        public int Port { get; set; } = 25;

        public string PickupDirectory { get; set; }
    }

    public class ApproveRegistrationService : IApproveRegistrationService
    {
        private readonly ProductTraceabilityDbContext _dbContext;
        private readonly EmailSettings _emailSettings;
        private readonly IHostEnvironment _hostEnvironment;

        public ApproveRegistrationService(ProductTraceabilityDbContext dbContext, IOptions<EmailSettings> emailSettings, IHostEnvironment hostEnvironment)
        {
            _dbContext = dbContext;
            // The options value is read once, when the service is constructed.
            _emailSettings = emailSettings.Value;
            _hostEnvironment = hostEnvironment;
        }

        public Task<ApproveRegistrationResponsive> ApproveAsync(ApproveRegistrationRequestModel model, RequestUser user)
        {
            // SetStatusAsync puts "Dear {Name}," in front of this text.
            return SetStatusAsync(model.ResPartnerId, "Approved", "Your registration is approved",
                "your registration as a member of the cooperative has been approved.");
        }

        public Task<ApproveRegistrationResponsive> SendEmailDecline(ApproveRegistrationRequestModel model, RequestUser user)
        {
            // A null Reason still produces the "Reason:" line, with nothing after it.
            return SetStatusAsync(model.ResPartnerId, "Declined", "Your registration is declined",
                $"your registration as a member of the cooperative has been declined.\n\nReason: {model.Reason}");
        }

        // The member hears of the decision by e-mail before the new status is saved.
        private async Task<ApproveRegistrationResponsive> SetStatusAsync(Guid resPartnerId, string status, string subject, string text)
        {
            // An unknown id throws ArgumentException("NotFound") before any mail is sent or any
            // change is saved.
            var member = await _dbContext.ResPartners.FindAsync(resPartnerId) ?? throw new ArgumentException("NotFound");
            // A blank address is refused here, so the status stays unchanged.
            if (string.IsNullOrWhiteSpace(member.Email))
            {
                throw new ArgumentException("The member has no e-mail address");
            }
            // Both the message and the client are disposed once the send completes or fails.
            using (var message = new MailMessage(_emailSettings.From, member.Email, subject, $"Dear {member.Name},\n\n{text}"))
            using (var client = new SmtpClient(_emailSettings.Host, _emailSettings.Port))
            {
                if (!string.IsNullOrEmpty(_emailSettings.PickupDirectory))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    // Path.Combine keeps an absolute PickupDirectory as it is, and puts a relative
                    // one under the content root: "mail" with root /app gives /app/mail.
                    // CreateDirectory makes the folder if it is missing, and FullName gives the
                    // absolute path the client needs.
                    client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(_hostEnvironment.ContentRootPath, _emailSettings.PickupDirectory)).FullName;
                }
                // If sending throws, the method stops here and the status is not saved.
                await client.SendMailAsync(message);
            }
            // FindAsync returned a tracked entity, so SaveChangesAsync writes this change without
            // an explicit Update.
            member.Status = status;
            await _dbContext.SaveChangesAsync();
            return new ApproveRegistrationResponsive { ResPartnerId = member.Id, Status = status, Email = member.Email };
        }
    }
}
