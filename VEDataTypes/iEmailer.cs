/*
 * Sends an EmailMessage; what displayMessage does is left to each implementation.
 */
namespace VEDataTypes
{
    public interface iEmailer
    {
        void SendEmail(EmailMessage msg, bool displayMessage);
    }
}
