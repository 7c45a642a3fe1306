/*
 * Thin wrappers over the System.Xml DOM for creating documents, elements and text nodes, selecting
 * nodes by XPath, reading and setting text and attributes, and moving or importing nodes. Each
 * method delegates to a single DOM call, except CreatePath, which splits a slash path with
 * Utilities.Parse and walks or builds one element per part below the document element.
 */
using System.Xml;
using System.Data.SqlClient;


namespace DRAVARIO.EtlUtil
{
	public class Xml
	{
		public Xml()
		{
		}

		public string test()
		{
			return "this is a test from XML class";
		}

		/// <summary>
		/// The result holds only the XML declaration; the caller must append a root element.
		/// </summary>
		public XmlDocument CreateXmlDocument()
		{
			XmlDocument xmlDoc = new XmlDocument();		
			XmlDeclaration xmlDeclare = xmlDoc.CreateXmlDeclaration("1.0","utf-8",null);
			xmlDoc.InsertBefore(xmlDeclare,xmlDoc.DocumentElement);

			return xmlDoc;
		}

		public XmlElement CreateElement(XmlDocument xmlDoc, string sName)
		{
			return xmlDoc.CreateElement(sName);
		}

		public XmlNode GetRootNode(XmlDocument xmlDoc)
		{
			XmlNode xmlNode = xmlDoc.DocumentElement;
			return xmlNode;
		}

		public XmlNode AddChild(XmlNode xmlParent, string sChildName)
		{
			// xmlParent must be a node inside a document; a document's own OwnerDocument is null.
			XmlNode xmlChild = xmlParent.OwnerDocument.CreateElement(sChildName);;
			xmlParent.AppendChild(xmlChild);	

			return xmlChild;
		}

		/// <summary>
		/// Only the first match is removed, and it must be a direct child of xmlParentNode, or
		/// XmlNode.RemoveChild throws.
		/// </summary>
		public void RemoveChild(XmlNode xmlParentNode, string sChildXPath)
		{
			XmlNode xmlChild = xmlParentNode.SelectSingleNode(sChildXPath);
			if (xmlChild != null)
			{
				xmlParentNode.RemoveChild(xmlChild);
			}
		}

		public void AppendChild(XmlNode xmlParent, XmlNode xmlChild)
		{
			xmlParent.AppendChild(xmlChild);
		}

		public void InsertBefore(XmlNode xmlParent, XmlNode xmlNewNode, XmlNode xmlRefNode)
		{
				xmlParent.InsertBefore(xmlNewNode, xmlRefNode);
		}

		public void InsertAfter(XmlNode xmlParent, XmlNode xmlNewNode, XmlNode xmlRefNode)
		{
			xmlParent.InsertAfter(xmlNewNode, xmlRefNode);
		}

		// retrieves a node based on XPath 
		public XmlNode SelectSingleNode(XmlNode xmlParentNode, string sXPath)
		{
			return xmlParentNode.SelectSingleNode(sXPath);
		}

		public XmlNodeList SelectNodes(XmlNode xmlParentNode, string sXPath)
		{
			return xmlParentNode.SelectNodes(sXPath);
		}

		public XmlText CreateTextNode(XmlDocument xmlDoc, string sValue)
		{	
			XmlText xmlText = xmlDoc.CreateTextNode(sValue);
			
			return xmlText;
		}

		public string GetNodeInnerText(XmlNode xmlNode)
		{
			return xmlNode.InnerText;
		}

		public string GetNodeName(XmlNode xmlNode)
		{
			return xmlNode.Name;
		}

		public string GetNodeInnerXml(XmlNode xmlNode)
		{
			return xmlNode.InnerXml;
		}

		public void SetNodeInnerText(XmlNode xmlNode, string sValue)
		{
			xmlNode.InnerText = sValue;
		}

		public void SetNodeAttribute(XmlElement xmlElement, string sAttribName, string sAttribValue)
		{
			xmlElement.SetAttribute(sAttribName, sAttribValue);
		}

		public int GetNodeChildrenCount(XmlNode xmlParent)
		{
			return xmlParent.ChildNodes.Count;
		}

		public XmlNode GetNodeChild(XmlNode xmlParent, int iIndex)
		{
			return xmlParent.ChildNodes[iIndex];
		}

		/* Import node from one document to another*/
		public XmlNode ImportNode(XmlDocument xmlTargetDoc, XmlNode foreignNode)
		{
			// Deep copy owned by the target document but not yet attached; the caller must append
			// it.
			return xmlTargetDoc.ImportNode(foreignNode, true);
		}

		/* Creates a complete path of nodes with provided Xpath */
		public XmlNode CreatePath(XmlDocument xmlDoc, string sXPath)
		{
			// Requires an existing document element; the root itself is not part of the path. For
			// "A/B", the first existing A child is reused or a new one is created, then the same
			// is done for B under it, and the B node is returned.
			Utilities utility = new Utilities();
			XmlNode newNode = null;
			string[] parsedPath = utility.Parse(sXPath, '/');
			int iCount = parsedPath.Length;
			XmlNode sourceNode = xmlDoc.DocumentElement;

			for (int i = 0; i < iCount; i++)
			{
				string sElementName = parsedPath[i];
				newNode = SelectSingleNode(sourceNode, "child::" + sElementName);
				if (newNode == null)
				{
					newNode = xmlDoc.CreateElement(sElementName);
					sourceNode.AppendChild(newNode);
				}
				sourceNode = newNode;
			}
			return newNode;
		}
	}
}
