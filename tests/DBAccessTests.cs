/*
 * xUnit tests that drive DBAccess through DBAccessInt, using a new windir folder that holds the
 * action scripts each case writes. The helpers build the plug-in with a collector for debug
 * messages, build a minimal ShipmentSwiftShip request keyed by CustomerShipmentId, and read the
 * Status code and message from a response. The cases check the scripts each action runs, how
 * script errors become exceptions, the constructor's configuration failures and the SQL commands
 * that are offered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DRAVARIO.CustomerDBAccess;
using DRAVARIO.CustomerDBAccessInt;
using Xunit;

public class DBAccessTests
{
    /// <summary>
    /// A plug-in whose windir and action scripts lie in a new folder, as the host loads it.
    /// </summary>
    private static DBAccessInt CreateDBAccess(string sScriptFile, string sCode, List<object> messages)
    {
        // The script is written before the plug-in is constructed; the cases later write more
        // scripts into the folder named by windir, which is this same folder.
        string folder = TestFolder.CreateWindir();
        File.WriteAllText(Path.Combine(folder, sScriptFile), sCode);
        DBAccessInt dbAccess = new DBAccess();
        dbAccess.DebugEvent += (sender, message) => messages.Add(message);
        return dbAccess;
    }

    private static XmlDocument Request()
    {
        XmlDocument request = new XmlDocument();
        // The scripts in these tests read the document element name, so the expected status text
        // ends in ShipmentSwiftShip.
        request.LoadXml("<ShipmentSwiftShip><CustomerShipmentId Type=\"Key\">9</CustomerShipmentId></ShipmentSwiftShip>");
        return request;
    }

    private static string Status(XmlDocument response)
    {
        // If the response has no Status/Code or Status/Message, SelectSingleNode gives null and
        // the test fails with a NullReferenceException.
        return response.SelectSingleNode("//Status/Code").InnerText + " " + response.SelectSingleNode("//Status/Message").InnerText;
    }

    [Fact]
    public void GetShipmentByKeyReturnsTheScriptsResponseAndDebugLine()
    {
        string sample = File.ReadAllText(Path.Combine(TestFolder.RepositoryRoot, "example", "actions", "GetShipment.js"));
        List<object> messages = new List<object>();
        DBAccessInt dbAccess = CreateDBAccess("GetShipment.js", sample, messages);

        // The sample script from example/actions is expected to copy the lookup value into
        // AirwayBillNumber and to raise exactly one debug line.
        XmlDocument response = dbAccess.GetShipment("WaybillNumber", "A-17");

        Assert.Equal("ns1:FindShipmentResponse", response.DocumentElement.Name);
        Assert.Equal("A-17", response.SelectSingleNode("//Shipment/AirwayBillNumber").InnerText);
        Assert.Equal(new object[] { "GetShipment.js: AirwayBillNumber = A-17" }, messages);
    }

    [Fact]
    public void EachActionRunsItsScriptWithItsFunctionName()
    {
        // Only ImportConsignees.js is written, yet the three consignee actions are expected to run
        // it too, each with its own name in sFunctionName; when easyship.XmlRequest is empty the
        // script reports 'none'.
        string sCode = "var util = new ActiveXObject('DRAVARIO.EtlUtil.Utilities');\n"
            + "Debug.WriteLine(sFunctionName);\n"
            + "xmlResponse = util.GenerateResponseMessageBase('R', '0', sFunctionName + ' ' + (easyship.XmlRequest ? easyship.XmlRequest.DocumentElement.Name : 'none'));";
        List<object> messages = new List<object>();
        DBAccessInt dbAccess = CreateDBAccess("ImportConsignees.js", sCode, messages);
        string folder = Environment.GetEnvironmentVariable("windir");
        // This script returns the request object itself, so Assert.Same shows that the script's
        // xmlResponse comes back as the same object.
        File.WriteAllText(Path.Combine(folder, "UpdateShipment.js"), "xmlResponse = xmlRequest;");
        // A null xmlResponse is expected to yield an UpdateDeletedShipmentResponse with status
        // 1650.
        File.WriteAllText(Path.Combine(folder, "UpdateDeletedShipment.js"), "xmlResponse = null;");

        Assert.Equal("0 ReadConsignee ShipmentSwiftShip", Status(dbAccess.ReadConsignee(Request())));
        Assert.Equal("0 InsertConsignee ShipmentSwiftShip", Status(dbAccess.InsertConsignee(Request())));
        Assert.Equal("0 UpdateConsignee ShipmentSwiftShip", Status(dbAccess.UpdateConsignee(Request())));
        XmlDocument request = Request();
        Assert.Same(request, dbAccess.UpdateShipment(request));
        Assert.Equal("1650 DB Connect setting is not correct", Status(dbAccess.UpdateDeletedShipment(request)));
        // The second call checks the root element name of that generated response.
        Assert.Equal("ns1:UpdateDeletedShipmentResponse", dbAccess.UpdateDeletedShipment(request).DocumentElement.Name);
        dbAccess.ImportConsignees();
        // Debug.WriteLine in the script raises DebugEvent, so the order of the messages shows the
        // order of the calls and the name each one saw.
        Assert.Equal(new object[] { "ReadConsignee", "InsertConsignee", "UpdateConsignee", "ImportConsignees" }, messages);
    }

    [Fact]
    public void ScriptFailuresBecomeExceptions()
    {
        DBAccessInt dbAccess = CreateDBAccess("UpdateShipment.js", "var a = 1;\nundefinedFunction(a);", new List<object>());
        // Setting bException and sExceptionMessage in a script is expected to make the action
        // throw with that message.
        File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("windir"), "GetShipment.js"), "bException = true; sExceptionMessage = 'no database';");

        Exception scriptError = Assert.ThrowsAny<Exception>(() => dbAccess.UpdateShipment(Request()));
        Assert.StartsWith("Error in [ UpdateShipment.js - Line: 2 ]: ", scriptError.Message);
        Assert.Equal("no database", Assert.ThrowsAny<Exception>(() => dbAccess.GetShipment(Request())).Message);
        // After the failure the script is replaced, and the same plug-in is expected to run the
        // new file and return the request.
        File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("windir"), "UpdateShipment.js"), "xmlResponse = xmlRequest;");
        XmlDocument request = Request();
        Assert.Same(request, dbAccess.UpdateShipment(request));
    }

    [Fact]
    public void MissingConfigurationThrowsFromTheConstructor()
    {
        string folder = TestFolder.CreateWindir();
        // Without CustDBAccessConfig.xml the constructor is expected to throw "Configuration file
        // was not found."
        File.Delete(Path.Combine(folder, "CustDBAccessConfig.xml"));
        Assert.Equal("Configuration file was not found.", Assert.ThrowsAny<Exception>(() => new DBAccess()).Message);
        // A DRAVARIO.config with an empty DbConnect fails earlier, on the missing
        // DbConnect/UtilitiesPath item.
        File.WriteAllText(Path.Combine(folder, "DRAVARIO.config"), "<Configuration><DbConnect /></Configuration>");
        Assert.Contains("DbConnect/UtilitiesPath", Assert.ThrowsAny<Exception>(() => new DBAccess()).Message);
        // With no DRAVARIO.config at all, the DB Connect path cannot be found.
        File.Delete(Path.Combine(folder, "DRAVARIO.config"));
        Assert.Contains("Could not find the \"DB Connect\" path", Assert.ThrowsAny<Exception>(() => new DBAccess()).Message);
    }

    [Fact]
    public void AvailableCommandsAreShipmentGetAndUpdate()
    {
        TestFolder.CreateWindir();
        XmlDocument commands = new DBAccess().GetAvailableCustomerSqlCommand();
        // Selects every element whose text is "true"; exactly two are expected, Get and Update,
        // both under Shipment.
        XmlNodeList offered = commands.SelectNodes("//*[text()='true']");
        Assert.Equal("0 OK", Status(commands));
        Assert.Equal(2, offered.Count);
        Assert.Equal("Shipment/Get Shipment/Update", offered[0].ParentNode.Name + "/" + offered[0].Name + " " + offered[1].ParentNode.Name + "/" + offered[1].Name);
    }
}
