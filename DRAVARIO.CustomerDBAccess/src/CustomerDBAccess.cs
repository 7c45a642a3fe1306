/*
 * Runs customer-database actions written as JScript files through an MSScriptControl script host.
 * The DBAccess constructor reads two folder paths from DRAVARIO.config in the Windows folder and
 * loads CustDBAccessConfig.xml through CustDBConfig. It then exposes one Client to scripts as
 * "easyship" and a Debug object that forwards script messages to DebugEvent. Each public action
 * calls ExecuteAction, which fills the shared Client, adds the named script file to the same
 * control, and returns the response the script left in Client or a fallback status document from
 * GenerateResponseMessageBase. Concurrent calls on one instance would overwrite each other's
 * request and response fields.
 */
namespace DRAVARIO.CustomerDBAccess
{
    using System;
    using MSScriptControl;
    using System.Xml;
    using DRAVARIO.CustomerDBAccessInt;
    using System.IO;

    /// <summary>
    /// Loads an XML configuration file once, at construction, and answers XPath lookups against its
    /// root element.
    /// </summary>
    public class CustDBConfig
    {
        private XmlDocument           xmlDoc;
        private String                sFileName;

        /// <summary>
        /// Any load failure, whether the file is missing or the XML is malformed, surfaces as the
        /// same "not found" exception.
        /// </summary>
        public CustDBConfig(string sConfigFileName)
        {
            sFileName = sConfigFileName;
            xmlDoc = new XmlDocument();

            try
            {
                xmlDoc.Load(sConfigFileName);
            }
            catch
            {
                String sMessage = "Configuration file was not found.";
                CustomerDBAcessException e = new CustomerDBAcessException(sMessage);
                throw e;
            }
        }

        /// <summary>
        /// The XPath is evaluated relative to the document element, so "a/b" finds root/a/b; the
        /// result is the concatenated text of the matched node and its descendants.
        /// </summary>
        public string GetItem(string sXPath)
        {
            string   sValue     = null;
            XmlElement root     = xmlDoc.DocumentElement;

            try
            {
                // When nothing matches, node is null and the InnerText access throws; the catch
                // turns that, or an invalid XPath, into an exception naming the configuration
                // file.
                XmlNode node = root.SelectSingleNode(sXPath);
                sValue = node.InnerText;
            }
            catch
            {
                CustomerDBAcessException e = new CustomerDBAcessException("The requested item was not found in " + sFileName + " configuration file.");
                throw e;
            }

            return sValue;
        }
    }

    /// <summary>
    /// Each instance owns one script control and one Client, and every action run reuses both.
    /// </summary>
    public class DBAccess : DBAccessInt
    {
        /// <summary>
        /// Code added through AddCode accumulates in this control, so functions defined by one
        /// action file stay defined when later files are added.
        /// </summary>
        private ScriptControlClass  m_oScriptControl;
        private CustDBConfig		m_oConfig;
        /// <summary>
        /// Folder holding the action script files, read from DbConnect/ActionsPath.
        /// </summary>
        private string              m_sActionsPath;
        private Client              m_oClient;
        /// <summary>
        /// Raised with whatever a script passes to Debug.Write or Debug.WriteLine.
        /// </summary>
        public event DRAVARIO.CustomerDBAccessInt.DebugMsgHandler DebugEvent;

        /// <summary>
        /// GetEtlPath can throw before anything is created; with UtilitiesPath "C:\Util" the
        /// configuration file becomes "C:\Util\CustDBAccessConfig.xml". The language is set before
        /// objects are added or code is run.
        /// </summary>
        public DBAccess()
        {
            string sConfigFile = GetEtlPath("UtilitiesPath") + "\\CustDBAccessConfig.xml";

            m_oConfig = new CustDBConfig(sConfigFile);
            m_sActionsPath = GetEtlPath("ActionsPath");

            m_oScriptControl = new ScriptControlClass();
            m_oScriptControl.Language = "JScript";

            m_oClient = new Client();
            m_oClient.ConfigFile = sConfigFile;

            // Passing true adds Client's members as script globals, so scripts can use xmlRequest
            // directly as well as easyship.xmlRequest; Debug is added with false and must be
            // called as Debug.WriteLine(...).
            m_oScriptControl.AddObject("easyship", m_oClient, true);
            m_oScriptControl.AddObject("Debug", new Debug(this), false);
        }

        /// <summary>
        /// Reads the whole file; a missing or unreadable file throws the reader's own exception,
        /// which ExecuteAction does not wrap because the read happens before its try block.
        /// </summary>
        private string ReadScriptFile(string sFileName)
        {
            string sCode = null;
            using (StreamReader oReader = new StreamReader(sFileName))
            {
                sCode = oReader.ReadToEnd();
            }
            return sCode;
        }

        /// <summary>
        /// Public so Debug can call it; with no subscribers the message is dropped.
        /// </summary>
        public void ShowDbgMsgEvent(object eventArg)
        {
            if (DebugEvent!=null)
            {
                DebugEvent(this, eventArg);
            }
        }

        /// <summary>
        /// Builds a search request under a ShipmentSwiftShip root with one key element marked
        /// Type="Key", then passes it to the document overload. For ("Shipment", "123") the body is
        /// &lt;CustomerShipmentId Type="Key"&gt;123&lt;/CustomerShipmentId&gt;. An unrecognised
        /// type leaves the root empty, and the request is still sent.
        /// </summary>
        public XmlDocument GetShipment(string sSearchFieldType, string sSearchFieldValue)
        {
            XmlDocument   	xmlDocument = new XmlDocument();
            XmlDeclaration 	xmlDeclaration;

            xmlDeclaration  = xmlDocument.CreateXmlDeclaration("1.0","utf-8",null);
            XmlElement      root = xmlDocument.CreateElement("ShipmentSwiftShip");
                            // DocumentElement is still null here, so InsertBefore appends the
                            // declaration, and the root appended next follows it.
                            xmlDocument.InsertBefore(xmlDeclaration,xmlDocument.DocumentElement);
                            xmlDocument.AppendChild(root);

            switch (sSearchFieldType)
            {
                // A piece key is nested as ShipmentDetails/Pieces/Piece/PieceID, while the other
                // two keys sit directly under the root.
                case "Piece":
                {
                    XmlElement shipmentDetails = xmlDocument.CreateElement("ShipmentDetails");
                    XmlElement pieces = xmlDocument.CreateElement("Pieces");
                    XmlElement piece = xmlDocument.CreateElement("Piece");
                    XmlElement pieceID = xmlDocument.CreateElement("PieceID");
                    pieceID.InnerText = sSearchFieldValue;
                    pieceID.SetAttribute("Type","Key");

                    root.AppendChild(shipmentDetails);
                    shipmentDetails.AppendChild(pieces);
                    pieces.AppendChild(piece);
                    piece.AppendChild(pieceID);
                    break;
                }

                case "Shipment":
                {
                    XmlElement customerShipmentID = xmlDocument.CreateElement("CustomerShipmentId");
                    customerShipmentID.InnerText = sSearchFieldValue;
                    customerShipmentID.SetAttribute("Type","Key");

                    root.AppendChild(customerShipmentID);
                    break;
                }

            case "WaybillNumber":
                {
                    XmlElement awbillNumber = xmlDocument.CreateElement("AirwayBillNumber");
                    awbillNumber.InnerText = sSearchFieldValue;
                    awbillNumber.SetAttribute("Type","Key");

                    root.AppendChild(awbillNumber);
                    break;
                }	
            }

            return GetShipment(xmlDocument);
            
        }

        /// <summary>
        /// Runs no script and returns a fixed capability document with status 0 "OK" and execution
        /// time 0. Shipment allows Get and Update but not Gets or Insert, and every Consignee flag
        /// is false. These elements follow Response, MessageVersion and Status under the namespaced
        /// root.
        /// </summary>
        public XmlDocument GetAvailableCustomerSqlCommand()
        {
			XmlDocument   xmlCommandDocument = GenerateResponseMessageBase("AvailableCustomerSqlCommandResponse", "0", "OK");

			// Procurar a raiz do XML 
			XmlElement root = xmlCommandDocument.DocumentElement;

			XmlElement executionTime = xmlCommandDocument.CreateElement("ExecutionTimeInMillis");
			executionTime.InnerText = "0";

			// Adiciona ao root
			root.AppendChild(executionTime);

			// Criação dos nós XML
			XmlElement shipment = xmlCommandDocument.CreateElement("Shipment");
			root.AppendChild(shipment);

			XmlElement shipmentSelect = xmlCommandDocument.CreateElement("Get");
			shipmentSelect.InnerText = "true";
			shipment.AppendChild(shipmentSelect);

			XmlElement shipmentSelects = xmlCommandDocument.CreateElement("Gets");
			shipmentSelects.InnerText = "false";
			shipment.AppendChild(shipmentSelects);

			XmlElement shipmentInsert = xmlCommandDocument.CreateElement("Insert");
			shipmentInsert.InnerText = "false";
			shipment.AppendChild(shipmentInsert);

			XmlElement shipmentUpdate = xmlCommandDocument.CreateElement("Update");
			shipmentUpdate.InnerText = "true";
			shipment.AppendChild(shipmentUpdate);
		
			XmlElement consignee = xmlCommandDocument.CreateElement("Consignee");
			root.AppendChild(consignee);

			XmlElement consigneeSelect = xmlCommandDocument.CreateElement("Get");
			consigneeSelect.InnerText = "false";
			consignee.AppendChild(consigneeSelect);

			XmlElement consigneeSelects = xmlCommandDocument.CreateElement("Gets");
			consigneeSelects.InnerText = "false";
			consignee.AppendChild(consigneeSelects);

			XmlElement consigneeInsert = xmlCommandDocument.CreateElement("Insert");
			consigneeInsert.InnerText = "false";
			consignee.AppendChild(consigneeInsert);

			XmlElement consigneeUpdate = xmlCommandDocument.CreateElement("Update");
			consigneeUpdate.InnerText = "false";
			consignee.AppendChild(consigneeUpdate);

			return xmlCommandDocument;
        }

        /// <summary>
        /// Central path for all script actions. sFunctionName is null for the single-purpose
        /// shipment scripts and names the entry for the consignee actions that share
        /// ImportConsignees.js. The result is an exception carrying the script line for a script
        /// error, an exception carrying the script's own message when it sets bException, a 1650
        /// status document when no response was set, and otherwise the script's document.
        /// </summary>
        private XmlDocument ExecuteAction(XmlDocument xmlDoc, string sJScriptFileName, string	sFunctionName, string sResponseTagName)
        {
            XmlDocument xmlRet=null;
	
			// Reset the shared client before each run so a response or failure from an earlier
			// action cannot be returned again.
			m_oClient.xmlRequest  = xmlDoc;
			m_oClient.xmlResponse = null;
			m_oClient.bException  = false;
			m_oClient.sFunctionName = sFunctionName;
	
			// The path is plain concatenation, so ActionsPath "D:\Actions" with "GetShipment.js"
			// gives "D:\Actions\GetShipment.js".
			string sCode = ReadScriptFile(m_sActionsPath + "\\" + sJScriptFileName);
	
			try
			{
				// AddCode runs the file's top-level statements at once, which is where the action
				// does its work.
				m_oScriptControl.AddCode(sCode);
				// An error raised while the added code ran is caught here, with the script line
				// taken from the control.
				m_oScriptControl.Eval("");
			}
			catch
			{
				// The text comes from the control's Error object rather than from the caught
				// exception.
				string sError = string.Format("Error in [ {0} - Line: {1} ]: {2}\n",sJScriptFileName, m_oScriptControl.Error.Line, m_oScriptControl.Error.Description);
				CustomerDBAcessException e = new CustomerDBAcessException(sError);
				throw e;
			}

			// Scripts report handled failures through this flag instead of throwing.
			if (m_oClient.bException)
			{
				CustomerDBAcessException e = new CustomerDBAcessException(m_oClient.sExceptionMessage);
				throw e;
			}

			xmlRet = m_oClient.xmlResponse;

			if (xmlRet==null)
			{
				// A missing response is returned, not thrown; for GetShipment this is
				// FindShipmentResponse with code 1650.
				return GenerateResponseMessageBase(sResponseTagName, "1650", "DB Connect setting is not correct");
			}

			return xmlRet;
        }

        public XmlDocument GetShipment(XmlDocument	xmlDoc)
        {
			return ExecuteAction(xmlDoc, "GetShipment.js", null, "FindShipmentResponse");
        }

        public XmlDocument UpdateShipment(XmlDocument xmlDoc)
        {
			return ExecuteAction(xmlDoc, "UpdateShipment.js", null, "UpdateShipmentResponse");
        }

        public XmlDocument UpdateDeletedShipment(XmlDocument xmlDoc)
        {
			return ExecuteAction(xmlDoc, "UpdateDeletedShipment.js", null, "UpdateDeletedShipmentResponse");
        }

        /// <summary>
        /// The returned document is discarded, so failures reach the caller only as exceptions.
        /// </summary>
        public void ImportConsignees()
        {
			ExecuteAction(null, "ImportConsignees.js", "ImportConsignees", "ImportConsigneesResponse");
        }

        /// <summary>
        /// ReadConsignee, InsertConsignee and UpdateConsignee load the same script and differ only
        /// in the function name handed to it.
        /// </summary>
        public XmlDocument ReadConsignee(XmlDocument xmlDoc)
        {
			return ExecuteAction(xmlDoc, "ImportConsignees.js", "ReadConsignee", "ReadConsigneeResponse");
        }

        public XmlDocument InsertConsignee(XmlDocument xmlDoc)
        {
			return ExecuteAction(xmlDoc, "ImportConsignees.js", "InsertConsignee", "InsertConsigneeResponse");
        }
        public XmlDocument UpdateConsignee(XmlDocument xmlDoc)
        {
			return ExecuteAction(xmlDoc, "ImportConsignees.js", "UpdateConsignee", "UpdateConsigneeResponse");
        }
            
        /// <summary>
        /// Produces ns1:{sResponseType} holding Response/ServiceHeader/MessageTime, then
        /// MessageVersion "2", then Status with Code and Message. Callers use it both for fixed
        /// replies and for the 1650 fallback.
        /// </summary>
        public XmlDocument GenerateResponseMessageBase(string sResponseType, string sCode, string sMessage)
        {
			XmlDocument   xmlGenerateReturnMessageXML = new XmlDocument();

			XmlDeclaration xmlDeclaration;
			xmlDeclaration = xmlGenerateReturnMessageXML.CreateXmlDeclaration("1.0","utf-8",null);
			XmlElement responseXML = xmlGenerateReturnMessageXML.CreateElement("ns1", sResponseType , "http://www.dravario.com");
			xmlGenerateReturnMessageXML.InsertBefore(xmlDeclaration,xmlGenerateReturnMessageXML.DocumentElement);
			xmlGenerateReturnMessageXML.AppendChild(responseXML);

			XmlElement responseResponse = xmlGenerateReturnMessageXML.CreateElement("Response");
			// Response, MessageVersion and Status each carry an explicit empty xmlns attribute.
			responseResponse.SetAttribute("xmlns","");
			XmlElement responseServiceHeader = xmlGenerateReturnMessageXML.CreateElement("ServiceHeader");
			XmlElement responseMessageTime = xmlGenerateReturnMessageXML.CreateElement("MessageTime");
			// The "s" format gives local time as yyyy-MM-ddTHH:mm:ss, with no zone offset.
			responseMessageTime.InnerText = DateTime.Now.ToString("s");
			responseServiceHeader.AppendChild(responseMessageTime);
			responseResponse.AppendChild(responseServiceHeader);

			XmlElement responseMessageVersion = xmlGenerateReturnMessageXML.CreateElement("MessageVersion");
			responseMessageVersion.SetAttribute("xmlns","");
			responseMessageVersion.InnerText = "2";

			XmlElement responseStatus = xmlGenerateReturnMessageXML.CreateElement("Status");
			responseStatus.SetAttribute("xmlns","");
			XmlElement responseCode = xmlGenerateReturnMessageXML.CreateElement("Code");
			responseCode.InnerText = sCode;
			XmlElement responseMessage = xmlGenerateReturnMessageXML.CreateElement("Message");
			responseMessage.InnerText = sMessage;
			responseStatus.AppendChild(responseCode);
			responseStatus.AppendChild(responseMessage);

			responseXML.AppendChild(responseResponse);
			responseXML.AppendChild(responseMessageVersion);
			responseXML.AppendChild(responseStatus);

            return xmlGenerateReturnMessageXML;
        }

        /// <summary>
        /// Reads Configuration/DbConnect/&lt;sType&gt; from DRAVARIO.config in the Windows folder
        /// and throws if the file or the node is missing.
        /// </summary>
        private string GetEtlPath(string sType)
        {
            string strPath;
            string sServiceFile;
            XmlDocument xmlDoc;
            // If windir is unset, the concatenation yields "\DRAVARIO.config", which resolves
            // against the current drive's root.
            sServiceFile = Environment.GetEnvironmentVariable("windir") + "\\DRAVARIO.config";
            xmlDoc = new XmlDocument();

            if (File.Exists(sServiceFile) == false)
            {
                throw new CustomerDBAcessException("Could not find the \"DB Connect\" path in " + "\"" + sServiceFile + "\"" + " file.");
            }
            xmlDoc.Load(sServiceFile);
            
            XmlNode oNode;

            // The XPath starts from the document node, so the root element must be Configuration;
            // sType "ActionsPath" selects Configuration/DbConnect/ActionsPath.
            oNode = xmlDoc.SelectSingleNode("Configuration/DbConnect/" + sType); 
            if (oNode == null)
            {
                throw new CustomerDBAcessException("Could not find the DbConnect/" + sType + " path" + " in " + "\"" + sServiceFile + "\"" + " file.");
            }
            strPath = oNode.InnerText;
            
            return strPath;
        }
    }
        
    /// <summary>
    /// Exposed to scripts as "Debug". Write and WriteLine behave identically: each forwards the
    /// object unchanged to the owning DBAccess's DebugEvent.
    /// </summary>
    public class Debug
    {
        private DBAccess parent;

        public Debug(DBAccess dba)
        {
            parent = dba;
        }

        public void WriteLine(Object obj)
        {
            parent.ShowDbgMsgEvent(obj);
        }

        public void Write(Object obj)
        {
            parent.ShowDbgMsgEvent(obj);
        }

    }

}
