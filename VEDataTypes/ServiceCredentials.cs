/*
 * Carries a remote service's username, password, certificate and endpoint, plus a test-mode flag.
 * Every property is settable, so an object made with the empty constructor can be filled field by
 * field.
 */
namespace VEDataTypes
{
    public class ServiceCredentials
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Certificate { get; set; }

        public string Endpoint { get; set; }

        public bool IsTest { get; set; }

        public ServiceCredentials(string name, string pass, string cert, string endpoint, bool isTest)
        {
            Username = name;
            Password = pass;
            Certificate = cert;
            Endpoint = endpoint;
            IsTest = isTest;
        }

        public ServiceCredentials()
        {
        }
    }
}
