/*
 * Lets a transformation script read and write fields of an XML node, passing values in TransField
 * objects. SetDom must be called before GetData or SetData, while the script name and Debug object
 * only feed warning text. Unlike the other wrappers, it logs a warning instead of throwing when a
 * field is missing or null.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace DRAVARIO.EtlUtil
{
	public class DomWrapper
	{
		private XmlNode   oRoot;
		private string    sScriptFileName;
		private Debug     dbgObject;

		public DomWrapper()
		{
			sScriptFileName = "<Unknown>";
			oRoot = null;
			dbgObject = null;
		}
		public void SetScriptFileName(string sFileName)	
		{
			sScriptFileName = sFileName;
		}
		public void SetDebugObject(Debug dbg)
		{
			dbgObject = dbg;
		}

		public void SetDom(XmlNode root)
		{
			oRoot = root;
		}
		public object GetField()
		{
			TransField oField = new TransField();
			return oField;
		}
		private string ToXpath(Match m)	
		{
			string s = m.ToString();
			s = "[" + s.Substring(1)+"]";
			return s;
		}
		/// <summary>
		/// Numeric path steps become XPath positions, e.g. container/item/2/name turns into
		/// container/item[2]/name.
		/// </summary>
		private string ConvertToXpath(string sFieldName)	
		{
			string s = Regex.Replace(sFieldName,@"/\d+",new MatchEvaluator(ToXpath));
			return s;
		}
		public object GetData(string sFieldName)
		{
			string sXmlPath = ConvertToXpath(sFieldName);
			TransField oField = new TransField();


			XmlElement  oNode = (XmlElement)oRoot.SelectSingleNode("child::"+sXmlPath);

			// When the field is not found under the node's children, the lookup is retried
			// anywhere below the document element, then falls back to an empty value with a null
			// Attrib.
			if (oNode == null)
			{
				// One more time with descendants
				// this case probably occur when path start like below
				// SOAP-ENV:Envelope/SOAP-ENV:Body/codatrans/container/....
				//
				XmlElement  oEnvNode = oRoot.OwnerDocument.DocumentElement;
				if (oEnvNode != null)
				{
					oNode = (XmlElement)oEnvNode.SelectSingleNode("descendant::"+sXmlPath);
				}
				if (oNode == null)
				{
					String sErrInfo;
		
					sErrInfo = "Warning: In ["+sScriptFileName+"] transformation script, ";
					sErrInfo += "the field name \"" + sFieldName + "\" used in \"GetData\" call, does not exist.";
					if (dbgObject != null) dbgObject.WriteLine(sErrInfo);

					oField.Attrib = null ;
					oField.Value  = "";
					return oField;
				}
			}
			// The element's Type attribute, if any, travels with the value as Attrib.
			if (oNode.HasAttribute("Type"))
				oField.Attrib = oNode.GetAttribute("Type");
			else
				oField.Attrib = null;

			oField.Value = oNode.InnerText;
			return oField;
		}
		public void SetData(string sFieldName,TransField oField)
		{
			if(oField.Value == null ||
				oField.Value.GetType() == typeof(System.DBNull))
			{
				String sErrInfo;
				sErrInfo = "Warning: In ["+sScriptFileName+"] transformation script, ";
				sErrInfo += "the field \"" + sFieldName + "\" used in \"SetData\" call, has Null value.";

				if (dbgObject != null) dbgObject.WriteLine(sErrInfo);
			}
			else
			{

				// DateTimes are written as yyyy-MM-dd-HH:mm: the sortable format's T becomes a
				// dash and the first 16 characters are kept, dropping seconds. This also replaces
				// Value on the caller's TransField.
				if (oField.Value.GetType() == System.Type.GetType("System.DateTime"))
				{
					DateTime dt = (DateTime) oField.Value;
					System.String  sXmlDateTime = dt.ToString("s");
					sXmlDateTime = sXmlDateTime.Replace('T','-'); // Replace with proper seperation
					oField.Value = sXmlDateTime.Substring(0, 16); // remove seconds
				}
			
				Utilities objUtil = new Utilities();
				objUtil.SetXmlFieldValue((XmlElement)oRoot,sFieldName,oField.Value);
			}
	
		}
	}
}
