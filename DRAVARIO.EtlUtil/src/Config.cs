using System;
using System.Xml;
using System.IO;
namespace DRAVARIO.EtlUtil
{
	/// <summary>
	/// Reads settings from an XML file whose folder comes from the UtilitiesPath entry of
	/// DRAVARIO.config in the Windows folder.
	/// </summary>
	public class Config
	{
		private XmlDocument xmlDoc;
		private String m_sFileName;
		public Config()
		{

		}
		public void LoadFromFile()
		{
			// The path is looked up on every load, so a missing DRAVARIO.config or missing
			// UtilitiesPath entry throws EtlException here before any file is read.
			m_sFileName = GetUtilitiesPath() + @"\CustDBAccessConfig.xml";

			xmlDoc = new XmlDocument();
			try
			{
				// Only malformed XML is wrapped in EtlException; a missing file or access error
				// passes through as the original exception.
				xmlDoc.Load(m_sFileName);
			}
			catch (System.Xml.XmlException x)
			{
				String s = String.Format("Problem in {0} configuration file.\n",m_sFileName)+x.Message;
				EtlException ex = new EtlException(s);

				throw ex;
			}
		}

		/// <summary>
		/// LoadFromFile must run first; paths are relative to the document element, and null comes
		/// back when nothing matches.
		/// </summary>
		public XmlElement GetItemNode(string sXPath)
		{
			XmlElement root;

			root = xmlDoc.DocumentElement;

			XmlElement item = (XmlElement) root.SelectSingleNode(sXPath);
			
			return item;
		}


		/// <summary>
		/// A missing node gives an empty string, so callers cannot tell an absent setting from an
		/// empty one.
		/// </summary>
		public String GetItem(string sXPath)
		{
			String	sRetVal = null;
			
			XmlElement root;

			root = xmlDoc.DocumentElement;
			XmlNode item = root.SelectSingleNode(sXPath);
			if (item != null)
			{
				sRetVal = item.InnerText;
			}
			else
			{
				sRetVal = "";
			}		
	
			return sRetVal;
		}

		public XmlNodeList GetSubItems(string sXPath)
		{
			XmlElement root;

			root = xmlDoc.DocumentElement;

			XmlNodeList nl = root.SelectNodes(sXPath);

			return nl;
		}

		public int GetSubItemsCount(XmlNodeList list)
		{
			return list.Count;
		}
		public XmlNode GetSubItemAt(XmlNodeList list,int i)
		{
			return list.Item(i);
		}
		/// <summary>
		/// Same empty-string rule as GetItem, but the path is relative to the given node.
		/// </summary>
		public String GetItemValue(XmlNode item,string sXPath)
		{
			String	sRetVal = null;
			
			XmlNode root = item;

			XmlNode subitem = root.SelectSingleNode(sXPath);
			if (subitem != null)
			{
				sRetVal = subitem.InnerText;
			}
			else
			{

				sRetVal = "";

			}		
	
			return sRetVal;
		}

		/// <summary>
		/// Returns an empty string when the attribute is absent.
		/// </summary>
		public String GetItemAttribValue(XmlElement item,String sAttribName)
		{
			String sRetVal = "";
			if (item.HasAttribute(sAttribName))
			{
				sRetVal = item.GetAttribute(sAttribName);
			}
			return sRetVal;
		}

	
		public String GetUtilitiesPath()
		{
			return GetEtlPath("UtilitiesPath");
		}

		private String GetEtlPath(String sType)
		{
			// Built from the windir environment variable, e.g. C:\Windows gives
			// C:\Windows\DRAVARIO.config.
			string sConfigFile = System.Environment.GetEnvironmentVariable("windir")+"\\DRAVARIO.config";
			
			XmlDocument xmlDRAVARIO = new XmlDocument();

			if (!File.Exists(sConfigFile))
			{ 
				// Construct a new EtlException based on an error message.
				String sErrInfo = "Could not find the \"DB Connect\" path in \""+sConfigFile+"\" file.";
				EtlException Ex = new EtlException(sErrInfo);
				throw Ex;
			}

			xmlDRAVARIO.Load(sConfigFile);
			// The file's root element must be Configuration for this path to match.
			XmlNode nodePath = xmlDRAVARIO.SelectSingleNode("Configuration/DbConnect/"+sType);
			if (nodePath == null)
			{ 
				// Construct a new EtlException based on an error message.
				String sErrInfo = "Could not find the DbConnect/"+sType+" path in \""+sConfigFile+"\" file.";
				EtlException Ex = new EtlException(sErrInfo);
				throw Ex;
			}

			return nodePath.InnerText;
		}
	}
}
