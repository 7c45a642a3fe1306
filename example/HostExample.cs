/*
 * Command-line driver for the plug-in: it creates a DBAccess through DBAccessInt, prints its debug
 * messages, sends the first argument to one interface method and prints the returned XML. Actions
 * that take a request read it from the XML file named by the second argument. Any exception prints
 * its message to standard error and returns exit code 1.
 */
using System;
using System.Xml;
using DRAVARIO.CustomerDBAccess;
using DRAVARIO.CustomerDBAccessInt;

/// <summary>
/// The host program's part: loads the plug-in through DBAccessInt, runs the action named on the
/// command line and prints the response XML.
/// </summary>
public class HostExample
{
    public static int Main(string[] args)
    {
        try
        {
            DBAccessInt dbAccess = new DBAccess();
            // The handler is attached before the action runs, so messages raised during the call
            // are printed with a "Debug: " prefix.
            dbAccess.DebugEvent += (sender, message) => Console.WriteLine("Debug: " + message);
            XmlDocument response = RunAction(dbAccess, args);
            if (response != null)
                Console.WriteLine(response.OuterXml);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }

    private static XmlDocument RunAction(DBAccessInt dbAccess, string[] args)
    {
        string sAction = args.Length > 0 ? args[0] : "";
        // The field-and-value lookup needs exactly three arguments; GetShipment with two arguments
        // falls through to the request-file form below.
        if (sAction == "GetShipment" && args.Length == 3)
            return dbAccess.GetShipment(args[1], args[2]);
        if (sAction == "ImportConsignees")
        {
            dbAccess.ImportConsignees();
            // ImportConsignees has no result, so null tells Main to print no XML.
            return null;
        }
        if (sAction == "GetAvailableCustomerSqlCommand")
            return dbAccess.GetAvailableCustomerSqlCommand();

        Func<XmlDocument, XmlDocument> requestAction = null;
        switch (sAction)
        {
            case "GetShipment": requestAction = dbAccess.GetShipment; break;
            case "UpdateShipment": requestAction = dbAccess.UpdateShipment; break;
            case "UpdateDeletedShipment": requestAction = dbAccess.UpdateDeletedShipment; break;
            case "ReadConsignee": requestAction = dbAccess.ReadConsignee; break;
            case "InsertConsignee": requestAction = dbAccess.InsertConsignee; break;
            case "UpdateConsignee": requestAction = dbAccess.UpdateConsignee; break;
        }
        // An unknown action, or a known one with the wrong argument count, leaves this false and
        // reaches the usage exception.
        if (requestAction != null && args.Length == 2)
        {
            XmlDocument request = new XmlDocument();
            request.Load(args[1]);
            return requestAction(request);
        }
        throw new ArgumentException("Usage: HostExample.exe GetShipment <Piece|Shipment|WaybillNumber> <value> | <action> <request.xml> | ImportConsignees | GetAvailableCustomerSqlCommand");
    }
}
