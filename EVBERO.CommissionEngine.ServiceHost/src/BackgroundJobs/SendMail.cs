// Mail notices of the host. RecurringJobTriggered tells, by SMTP, that the daily recurring job was
// registered at start. Settings (environment): SmtpHost, SmtpPort, NotificationMailFrom, NotificationMailTo.
using System.Net.Mail;

namespace CommissionPortal.Services.BackgroundJobs
{
    public static class SendMail
    {
        public static async Task RecurringJobTriggered()
        {
            using var client = new SmtpClient(Environment.GetEnvironmentVariable("SmtpHost"), int.Parse(Environment.GetEnvironmentVariable("SmtpPort") ?? "25"));
            using var message = new MailMessage(Environment.GetEnvironmentVariable("NotificationMailFrom"), Environment.GetEnvironmentVariable("NotificationMailTo"))
            {
                Subject = "Commission Engine: recurring job DailyCommissionPrepare registered",
                Body = $"The recurring job DailyCommissionPrepare was registered on {System.Environment.MachineName} at {DateTime.Now:yyyy-MM-dd HH:mm:ss}."
            };
            await client.SendMailAsync(message);
        }
    }
}
