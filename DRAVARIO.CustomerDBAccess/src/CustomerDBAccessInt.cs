/*
 * Declares what the host program calls on the customer database access plug-in: shipment and
 * consignee actions that take and return XML documents, and an event for debug messages.
 */
namespace DRAVARIO.CustomerDBAccessInt
{
    using System;
    using System.Xml;

    public delegate void DebugMsgHandler(object sender, Object eventArg);

    /// <summary>
    /// What the host program calls on the customer database access plug-in.
    /// </summary>
    public interface DBAccessInt
    {
        /// <summary>
        /// The host and the tests attach a handler before calling any action, so messages raised
        /// during that call reach them.
        /// </summary>
        event DebugMsgHandler DebugEvent;

        XmlDocument GetShipment(string sSearchFieldType, string sSearchFieldValue);
        XmlDocument GetShipment(XmlDocument xmlDoc);
        XmlDocument UpdateShipment(XmlDocument xmlDoc);
        XmlDocument UpdateDeletedShipment(XmlDocument xmlDoc);
        void ImportConsignees();
        XmlDocument ReadConsignee(XmlDocument xmlDoc);
        XmlDocument InsertConsignee(XmlDocument xmlDoc);
        XmlDocument UpdateConsignee(XmlDocument xmlDoc);
        XmlDocument GetAvailableCustomerSqlCommand();
    }
}
