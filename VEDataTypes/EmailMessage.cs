/*
 * Holds one email's sender, recipient, subject and body, filled either by the four-argument
 * constructor or by setting the properties.
 */
using System.Linq;

namespace VEDataTypes
{
    public class EmailMessage
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public EmailMessage() { }

        public EmailMessage(string from, string to, string subject, string body)
        {
            From = from;
            To = to;
            Subject = subject;
            Body = body;
        }
    }
}
