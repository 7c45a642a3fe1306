/*
 * Holds the state shared between DBAccess and its JScript actions: DBAccess sets the request and
 * function name before each run, then reads the response and failure fields.
 */
namespace DRAVARIO.CustomerDBAccess
{
    using System.Xml;

    public class Client
    {
        public string               ConfigFile;
        public XmlDocument          xmlRequest;
        public XmlDocument          xmlResponse;
        public bool                 bException          = false;
        public string               sFunctionName;
        public string               sExceptionMessage;

        public Client()
        {
        }
    }
}
