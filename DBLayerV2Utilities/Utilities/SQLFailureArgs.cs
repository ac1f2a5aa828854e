/*
 * Event data carrying a SQL failure's text description, supplied through the constructor.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DBLayerV2Utilities.Utilities
{
    public class SQLFailureArgs
    {
        public string FailureDescription { get; set; }

        public SQLFailureArgs(string desc)
        {
            FailureDescription = desc;
        }
    }
}
