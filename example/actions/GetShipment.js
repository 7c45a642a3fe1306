// Sample action: answers a FindShipment request with the key that it was given.
var util = new ActiveXObject("DRAVARIO.EtlUtil.Utilities");
var key = xmlRequest.SelectSingleNode("//*[@Type='Key']");
if (key == null)
{
	xmlResponse = util.GenerateErrorResponse("no key");
}
else
{
	var response = util.CreateXmlResponse();
	util.SetXmlFieldValue(response.SelectSingleNode("Shipment"), key.Name, key.InnerText);
	Debug.WriteLine("GetShipment.js: " + key.Name + " = " + key.InnerText);
	xmlResponse = util.GetXmlDocument(response);
}
