/*
 * Helpers that move shipment data between XML, DataSets and SQL text. Nested XML is flattened into
 * one DataRow by joining element names with underscores. Rows are written back into XML by reading
 * each column name as a slash-separated path that may contain 1-based positions. Parameter lists
 * become column sets or upper-cased field tables, and their values are substituted into the '?'
 * placeholders of a query in Param Id order. Other helpers build status response documents, read
 * URLs, extend WHERE clauses and check files; the only shared state is the static digit regex.
 */
namespace DRAVARIO.EtlUtil
{
    using System;
    using System.Xml;
    using System.Collections;
    using System.Data;
    using System.Text;
    using System.IO;
    using System.Net;
    using System.Data.SqlClient;
    using System.Globalization;

    using System.Text.RegularExpressions;

    public class Utilities
    {
		
		/// <summary>
		/// Matches one or more digits and nothing else, so "" and "-1" fail; compiled once and
		/// shared by all instances.
		/// </summary>
		private static Regex _isNumber = new Regex(@"^\d+$");


		public Utilities()
		{
		}

		/// <summary>
		/// SetXmlFieldValue uses this to tell positional path parts from element names: "2" is
		/// true, "1.5" or "x2" false.
		/// </summary>
		public static bool IsInteger(string theValue) {
			System.Text.RegularExpressions.Match m = _isNumber.Match(theValue);
			return m.Success;
		}
		
		/// <summary>
		/// Adds one new row to the first table, filled from the leaves of xmlElement; the columns
		/// must already exist. The empty starting prefix keeps the root's own name out of column
		/// names.
		/// </summary>
		public void ReadXmlToDataSet(XmlElement xmlElement, ref DataSet dataSet)
        {           
			DataRow shipmentDataRow = dataSet.Tables[0].NewRow();
			string sName = "";
			GetFlatNodeValue(xmlElement, sName, ref shipmentDataRow);
			dataSet.Tables[0].Rows.Add(shipmentDataRow);
        }

		/// <summary>
		/// Downloads the whole response body and decodes it as UTF-8 whatever charset the response
		/// declares.
		/// </summary>
		public string ReadFromURL(string sURL)
		{
			StringBuilder sb = new StringBuilder();
			Byte[] bytes = new Byte[8192];
			
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sURL);		
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				Stream responseStream = response.GetResponseStream();
				string sTemp = null;
				int count = 0;
				// a character's bytes may be split across two reads
				Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
				// Sized for the worst case of one full 8192-byte chunk, so a single GetChars call
				// always fits.
				char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(bytes.Length)];

				do 
				{
					count = responseStream.Read(bytes, 0, bytes.Length);
					if (count != 0)
					{
						// GetChars returns how many chars it wrote, so only that part of the
						// buffer becomes text.
						sTemp = new string(chars, 0, decoder.GetChars(bytes, 0, count, chars, 0));
						sb.Append(sTemp);
					}
				}
				while (count > 0); // any more data to read?
			}
			return sb.ToString();
		}

        /// <summary>
        /// Recursively walks element children, appending each child's name plus "_" to the prefix;
        /// only childless elements write a value. For example,
        /// &lt;Consignee&gt;&lt;Name&gt;Ann&lt;/Name&gt;&lt;/Consignee&gt; under the root lands in
        /// column "Consignee_Name". Text mixed in beside child elements is ignored.
        /// </summary>
        private void GetFlatNodeValue(XmlElement xmlElement, string sName, ref DataRow shipmentDataRow)
        {
			bool hasChildren = false;
			foreach (XmlElement child in xmlElement.SelectNodes("child::*"))
			{
				hasChildren = true;
				GetFlatNodeValue(child, sName + child.Name + "_", ref shipmentDataRow);
			}

			// An empty prefix here means the root itself has no children, so there is no column
			// name to use.
			if (!hasChildren && sName.Length > 0) 
			{
				// Drops the trailing "_" added by the last recursion step.
				sName = sName.Substring(0, sName.Length-1);
				if(shipmentDataRow.Table.Columns.Contains(sName))
				{
					shipmentDataRow[sName] = xmlElement.InnerText;
					if (xmlElement.HasAttribute("Type"))
					{
						// FindSearchKey later looks up columns by this "Type"/"Key" mark to build
						// the search clause.
						shipmentDataRow.Table.Columns[sName].ExtendedProperties.Add("Type", "Key");
					}
				}
				else
				{		
					// With no exact column, repeated leaves go to numbered columns name_1, name_2,
					// and so on. A column counts as taken once it carries "HasValue". Given
					// columns Ref_1 and Ref_2, the first Ref fills Ref_1 and the second fills
					// Ref_2. The marks live on the columns, so they persist for later rows of the
					// same table.
					int iIncrement = 1;
					string strIncrement = "_" + iIncrement;
			
					if(shipmentDataRow.Table.Columns.Contains(sName + strIncrement))
					{
						while(shipmentDataRow.Table.Columns.Contains(sName + strIncrement) && shipmentDataRow.Table.Columns[sName + strIncrement].ExtendedProperties.Contains("HasValue"))
						{
							iIncrement++;
							strIncrement = "_" + iIncrement;
						}

						// a repeat beyond the last numbered column has nowhere to go
						if(shipmentDataRow.Table.Columns.Contains(sName + strIncrement))
						{
							shipmentDataRow[sName + strIncrement] = xmlElement.InnerText;
							shipmentDataRow.Table.Columns[sName + strIncrement].ExtendedProperties.Add("HasValue", "Yes");				
						}
					}
				}
			}
        }

		public void LoadXmlFile(XmlDocument xmlDoc, string sFileName)
		{
			xmlDoc.Load(sFileName);
		}

		public void SaveXmlFile(XmlDocument xmlDoc, string sFileName)
		{
			xmlDoc.Save(sFileName);
		}

		/// <summary>
		/// Uses the first column whose extended property sAttrib equals sValue and builds a clause
		/// from the first row's original value, quoting it only for strings. With qualifier "\"", a
		/// column Id holding 42 gives "Id" = 42, and O'Neil becomes 'O''Neil'. Returns null when no
		/// column matches. The row needs an original version, for example after AcceptChanges.
		/// </summary>
		public string FindSearchKey(DataSet oDataSet,
										string sAttrib, 
										string sValue, 
										string sTextQualifier)
		{
			string sSearchKey = null;
			foreach (DataColumn dc in oDataSet.Tables[0].Columns)
			{
				if (dc.ExtendedProperties.Contains(sAttrib))
				{
					if (dc.ExtendedProperties[sAttrib].ToString() == sValue)
					{
						DataRow dr = oDataSet.Tables[0].Rows[0];
						Object oValue = dr[dc.ColumnName,DataRowVersion.Original];
						// for string type we need to use "'" as the delimiter
						// for others we don't
						string sColName = sTextQualifier + dc.ColumnName + sTextQualifier;
						if (oValue.GetType() == Type.GetType("System.String"))
						{
							sSearchKey = sColName + " = '" + oValue.ToString().Replace("'", "''") + "'";
						}
						else
						{
							sSearchKey = sColName + " = " + oValue;
						}

						break;
					}
				}
				// our assumption is that there is only one primary row
				// or group of rows that can be the search key
			}
			
			return sSearchKey;
		}

		/// <summary>
		/// Puts a &lt;Pieces&gt; element, with a NumberOfPieces count and one &lt;Piece&gt; per
		/// row, as the first child of the first ShipmentDetails element. Each column is mapped
		/// through SetXmlFieldValue. Without ShipmentDetails, the document is left unchanged.
		/// </summary>
		public void WritePiecesXml(DataSet ds, XmlDocument xmlDoc)
		{
			// 1 construct the piece element as a child of <ShipmentDetails/>
			XmlElement xmlPieces, xmlPiece;
			xmlPieces = xmlDoc.CreateElement("Pieces");

			
			// A descendant search from the document node covers the whole document and takes the
			// first match in document order.
			XmlElement xmlDetails = (XmlElement)xmlDoc.SelectSingleNode("descendant::" + "ShipmentDetails");
			if (xmlDetails != null) 
			{
				xmlDetails.InsertBefore(xmlPieces, xmlDetails.FirstChild);

				// 2 add the numberofpieces as the first child of <Pieces/>
				XmlNode numOfPieces = xmlDoc.CreateElement("NumberOfPieces");
				numOfPieces.InnerText = ds.Tables[0].Rows.Count.ToString();
				xmlPieces.AppendChild(numOfPieces);

				// 3 construct the containing <Pieces/> then <Piece/> elements
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					xmlPiece = xmlDoc.CreateElement("Piece");
					xmlPieces.AppendChild(xmlPiece);
					for (int i=0; i < dr.ItemArray.Length; i++)
					{
						string sColName = ds.Tables[0].Columns[i].ColumnName;
						SetXmlFieldValue(xmlPiece, sColName, dr[i, DataRowVersion.Original]);
					}
				}
			}
		}

		/// <summary>
		/// Returns the root element of a fresh status "0"/"OK" response with an empty Shipment
		/// appended after Status; GetXmlDocument reaches its document.
		/// </summary>
		public XmlElement CreateXmlResponse()
		{
			XmlDocument xmlDocDummy = GenerateResponseMessageBase("FindShipmentResponse", "0", "OK");
			XmlElement xmlResponse = xmlDocDummy.DocumentElement;
			XmlElement xmlShipment = xmlDocDummy.CreateElement("Shipment");
			xmlResponse.AppendChild(xmlShipment);		
			return xmlResponse;
		}

		public XmlDocument GetXmlDocument(XmlElement anElement)
		{
			return anElement.OwnerDocument;
		}

		/// <summary>
		/// Only the first row is written; each column name is used as a path below Shipment, with
		/// original values.
		/// </summary>
		public XmlDocument WriteShipmentXml(DataSet ds)
		{
			XmlDocument xmlResponse = GenerateResponseMessageBase("FindShipmentResponse", "0", "OK");
			XmlElement xmlShipmentRoot = xmlResponse.DocumentElement;
			XmlElement xmlShipment = xmlResponse.CreateElement("Shipment");
			xmlShipmentRoot.AppendChild(xmlShipment);			

			DataRow dr = ds.Tables[0].Rows[0];
			for (int i=0; i < dr.ItemArray.Length; i++)
			{
				string sColName = ds.Tables[0].Columns[i].ColumnName;
				SetXmlFieldValue(xmlShipment, sColName, dr[i, DataRowVersion.Original]);
			}
			return xmlResponse;
		}


		/// <summary>
		/// Treats sColName as a path such as "Refs/Ref/2/Code". Each name moves to the first child
		/// with that name, creating it if absent. Each number selects the n-th (1-based) same-named
		/// sibling of the current element and creates missing siblings up to n. Under a parent
		/// holding one Ref, "Ref/2" appends a second Ref and writes there. The value is appended as
		/// a text node, so writing the same path twice leaves both texts.
		/// </summary>
		public bool SetXmlFieldValue(XmlElement rootNode, string sColName, object oValue)
		{
			XmlElement rootElement = rootNode;
			XmlDocument doc = rootNode.OwnerDocument;

			int iIterator=0;
			
			// parse by delimeter '/'
			string[] arrString = Parse(sColName, '/');
			int iArrLength = arrString.Length;

			// A leading number would address siblings of rootNode itself, so such names are
			// rejected with false and nothing is written.
			if(iArrLength == 0 || IsInteger(arrString[0]))
			{
				return false;
			}

			// a numeric part selects (or creates) the n-th sibling
			// with the name of the current element
			while (iIterator < iArrLength)
			{
				string sSubString = arrString[iIterator];
				if (IsInteger(sSubString)) 
				{
					// Values above 32767 overflow Int16 and throw.
					int iNumber = Convert.ToInt16(sSubString);
					XmlNodeList kids = rootElement.ParentNode.SelectNodes("child::"+rootElement.Name);
					if (kids.Count < iNumber)
					{
						XmlElement xmlLastChild = null;
						// Appends same-named siblings until there are iNumber of them; the last
						// one created becomes current.
						for (int iCount = kids.Count; iCount < iNumber; iCount++)
						{
							xmlLastChild = doc.CreateElement(rootElement.Name);
							rootElement.ParentNode.AppendChild(xmlLastChild);
						}
						rootElement = xmlLastChild;
					}
					else
					{
						rootElement = (XmlElement)rootElement.ParentNode.SelectSingleNode("child::"+rootElement.Name + "[position()=" + iNumber + "]");
					}
				}
				else
				{
					XmlElement xmlElement = (XmlElement)rootElement.SelectSingleNode("child::" + sSubString);
					if (xmlElement == null)
					{
						XmlElement xmlNode = doc.CreateElement(sSubString);
						rootElement.AppendChild(xmlNode);		
						rootElement = xmlNode;
					}
					else
					{
						rootElement = xmlElement;
					}
				}

				iIterator++;
			}
		
			XmlText txtNode = doc.CreateTextNode(arrString[iIterator-1]);
			// DBNull still creates the element, but with empty text.
			if (oValue == System.DBNull.Value)
			{
				txtNode.Value = "";
			}
			else
			{
				txtNode.Value = oValue.ToString();
			}
			rootElement.AppendChild(txtNode);
			
			return true;
		}

		/// <summary>
		/// Name parts always reuse the first matching child, except that a trailing number forces a
		/// new element for the last name. Each call with "Ref/1" therefore adds another Ref.
		/// Numbers in other positions are taken as element names, and the trailing number's value
		/// itself is not used.
		/// </summary>
		public void SetXmlFieldValueOld(XmlElement rootNode, string sColName, object oValue)
		{
			XmlElement rootElement = rootNode;
			XmlDocument doc = rootNode.OwnerDocument;

			int iIterator=0;
			bool bLastIsNumber = false;
			
			// parse by delimeter '/'
			string[] arrString = Parse(sColName, '/');
			int iArrLength = arrString.Length;
			// a trailing number forces a new element for the last name
			if (IsInteger(arrString[iArrLength-1]))
			{
				bLastIsNumber = true;
				iArrLength--;
			}
			while (iIterator < iArrLength)
			{
				XmlElement xmlElement = (XmlElement)rootElement.SelectSingleNode("child::" + arrString[iIterator]);
				if ((xmlElement == null) || (bLastIsNumber && ((iArrLength - iIterator) == 1))) 	//fix index
				{
					XmlElement xmlNode = doc.CreateElement(arrString[iIterator++]);
					rootElement.AppendChild(xmlNode);		
					rootElement = xmlNode;
				}
				else
				{
					rootElement = xmlElement;
					iIterator++;
				}
			}
		
			XmlText txtNode = doc.CreateTextNode(arrString[iIterator-1]);
			if (oValue == System.DBNull.Value)
			{
				txtNode.Value = "";
			}
			else
			{
				txtNode.Value = oValue.ToString();
			}
			rootElement.AppendChild(txtNode);
		}


		/// <summary>
		/// Splits on every separator and keeps empty parts, so "a//b/" gives "a", "", "b", "".
		/// Input with no separator gives one part, and the result is never empty.
		/// </summary>
		public string[] Parse(string sColName, char cSeparator)
		{
			ArrayList arrString = new ArrayList();
			int iIndex;
			string sParsed;

			string sTemp = sColName;

			while (true)
			{
				iIndex = sTemp.IndexOf(cSeparator);
				if (iIndex  == -1)
					break;

				sParsed = sTemp.Substring(0, iIndex);
				arrString.Add(sParsed);

				sTemp = sTemp.Substring(iIndex + 1, sTemp.Length - iIndex - 1);
			}
			arrString.Add(sTemp);
			return (string[])arrString.ToArray(typeof(string));
		}

		/// <summary>
		/// sSearchText goes into the message text as given.
		/// </summary>
		public XmlDocument GenerateErrorResponse(string sSearchText)
		{		
			return GenerateResponseMessageBase("FindShipmentResponse", "1790", "shipment with " + sSearchText + " is not found");
		}

		/// <summary>
		/// Builds a document of a declaration and an ns1-prefixed root in the given namespace,
		/// holding Response (ServiceHeader/MessageTime), MessageVersion "2" and Status (Code,
		/// Message), in that order. MessageTime is local time in sortable yyyy-MM-ddTHH:mm:ss form
		/// without a zone.
		/// </summary>
		public XmlDocument GenerateResponseMessageBase(string sResponseType, string sCode, string sMessage)
		{		
			XmlDocument xmlDoc = new XmlDocument();		
			XmlDeclaration xmlDeclare = xmlDoc.CreateXmlDeclaration("1.0","utf-8",null);

			XmlElement ns1 = xmlDoc.CreateElement("ns1", sResponseType, "http://www.dravario.com");
			// The document has no root yet, so a null reference node makes InsertBefore append;
			// the declaration ends up before the root appended next.
			xmlDoc.InsertBefore(xmlDeclare,xmlDoc.DocumentElement);
			xmlDoc.AppendChild(ns1);

			XmlElement xmlResponse = xmlDoc.CreateElement("Response");
			xmlResponse.SetAttribute("xmlns", "");

			XmlElement xmlServiceHeader = xmlDoc.CreateElement("ServiceHeader");
			XmlElement xmlMessageTime = xmlDoc.CreateElement("MessageTime");			
			xmlMessageTime.InnerText = DateTime.Now.ToString("s");
			xmlServiceHeader.AppendChild(xmlMessageTime);	
			xmlResponse.AppendChild(xmlServiceHeader);


			XmlElement xmlMessageVersion = xmlDoc.CreateElement("MessageVersion");
			xmlMessageVersion.SetAttribute("xmlns", "");
			xmlMessageVersion.InnerText = "2";
			XmlElement xmlStatus = xmlDoc.CreateElement("Status");
			xmlStatus.SetAttribute("xmlns", "");

			XmlElement xmlCode = xmlDoc.CreateElement("Code");
			xmlCode.InnerText = sCode;
			XmlElement xmlMessage = xmlDoc.CreateElement("Message");
			xmlMessage.InnerText = sMessage;

			xmlStatus.AppendChild(xmlCode);
			xmlStatus.AppendChild(xmlMessage);

			ns1.AppendChild(xmlResponse);
			ns1.AppendChild(xmlMessageVersion);
			ns1.AppendChild(xmlStatus);

			return xmlDoc;
		}

		/// <summary>
		/// Only the exact text "NonString" maps to Int64; anything else, including a missing
		/// attribute, maps to String.
		/// </summary>
		internal Type GetFieldType(string sType)
		{			
			if (sType == "NonString")
			{
				return Type.GetType("System.Int64");
			}
			else
			{
				return Type.GetType("System.String");
			}
		}

		/// <summary>
		/// Makes one empty table with a column per distinct non-empty Data attribute, typed through
		/// GetFieldType. The first occurrence of a name decides its type.
		/// </summary>
		public DataSet CreateDataSetForUpdate(XmlNodeList parameters)
		{
			//
			// This method is for building "custom" query for updates
			//       
			
			DataSet dataSet = new DataSet();
			DataTable dataTable = new DataTable();

			//construct dummy column in this dataset
			foreach (XmlElement param in parameters)
			{
				string sType = param.GetAttribute("Type");
				string sData = param.GetAttribute("Data");
				if (sData.Length > 0 && !dataTable.Columns.Contains(sData))
				{
					dataTable.Columns.Add(sData, GetFieldType(sType));
				}
			}

			dataSet.Tables.Add(dataTable);    
			return dataSet;
		}

		/// <summary>
		/// Keys are upper-cased Data names with null values. A null marks a field still waiting for
		/// a value: ValidateFieldCollection rejects it, and InsertSqlParameters reads filled
		/// entries as TransField.
		/// </summary>
		public Hashtable CreateFieldCollectionForUpdate(XmlNodeList parameters)
		{
			//
			// This method is used when the input is coming from slicer.
			//

			Hashtable htFieldCol = new Hashtable();

			//construct field name collections in our hashtable.
			foreach (XmlElement param in parameters)
			{
				string sType = param.GetAttribute("Type");
				string sData = param.GetAttribute("Data");
				sData = sData.ToUpper();
				if (sData.Length > 0 && !htFieldCol.ContainsKey(sData))
				{
					htFieldCol.Add(sData,null);
				}
			}
			return htFieldCol;
		}


		/// <summary>
		/// Only the value text is inserted, so any quotes a string needs must already surround the
		/// '?' in sQuery. Values come from the first row's original version, with single quotes
		/// doubled.
		/// </summary>
		public String InsertSqlParametersOld(string sQuery, DataSet shipmentCustDataSet, XmlNodeList parameters)
		{
			XmlElement xmlParameters = (XmlElement)parameters.Item(0);
			int iChildCount = xmlParameters.ChildNodes.Count;

			DataRow shipmentCustDataRow = shipmentCustDataSet.Tables[0].Rows[0];

			int iFromIndex = 0;
			//loop to substite values into query ( '?' ) based on its param type
			for (int ctr=1; ctr<iChildCount+1; ctr++)
			{
				// Params are taken by Id 1, 2, 3 and so on, not by document order, so Id 2 fills
				// the second '?' wherever it appears.
				XmlElement param = (XmlElement)xmlParameters.SelectSingleNode("child::Param[attribute::Id='"+ctr+"']");					
				string sType = param.GetAttribute("Type");
				string sData = param.GetAttribute("Data");
															
				string sValue;
				if (sType == "String")
				{
					object oValue = shipmentCustDataRow[sData, DataRowVersion.Original];
					sValue = (string)oValue;
				}
				else
				{
					sValue = shipmentCustDataRow[sData,DataRowVersion.Original].ToString();
				}
				sValue = sValue.Replace("'", "''");

				iFromIndex = InsertValueToSql(ref sQuery, sValue, iFromIndex);
				if (iFromIndex == -1)
					break;
			}
			return sQuery;
		}

		/// <summary>
		/// Looks values up by upper-cased Data name. For NonString, an empty value becomes NULL,
		/// "12.5" is inserted as is, and "abc" throws EtlException. Other types get their single
		/// quotes doubled. Substitution stops once the query has no '?' left.
		/// </summary>
		public String InsertSqlParameters(string sQuery, Hashtable custFieldCollection, XmlNodeList parameters)
		{
			XmlElement xmlParameters = (XmlElement)parameters.Item(0);
			int iChildCount = xmlParameters.ChildNodes.Count;

			int iFromIndex = 0;
			//loop to substite values into query ( '?' ) based on its param type
			for (int ctr=1; ctr<iChildCount+1; ctr++)
			{
				XmlElement param = (XmlElement)xmlParameters.SelectSingleNode("child::Param[attribute::Id='"+ctr+"']");					
				string sType = param.GetAttribute("Type");
				string sData = param.GetAttribute("Data");
															
				string sValue;
				TransField transField = (TransField)custFieldCollection[sData.ToUpper()];

				sValue = transField.Value.ToString();

				if (sType == "NonString")
				{
					if (sValue == "") 
					{
						sValue = "NULL";
					}
					else if (!IsNumericLiteral(sValue))
					{
						throw new EtlException("Value of field " + sData + " is not a valid number.");
					}
				}
				else
				{
					sValue = sValue.Replace("'", "''");
				}

				iFromIndex = InsertValueToSql(ref sQuery, sValue, iFromIndex);
				if (iFromIndex == -1)
					break;
			}
			return sQuery;
		}

		/// <summary>
		/// Float style with the invariant culture accepts surrounding spaces, a sign, "." and an
		/// exponent: "-1.5e3" passes, while "1,000" fails.
		/// </summary>
		private static bool IsNumericLiteral(string sValue)
		{
			decimal dValue;
			return decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
		}

		/// <summary>
		/// Replaces the first '?' at or after iCurrentIndex and returns the position just past the
		/// inserted value, so a '?' inside a value is never revisited. For "a=? and b=?" with "5",
		/// the result is "a=5 and b=?" and the return is 3. With no '?' left, the query is
		/// unchanged and -1 is returned.
		/// </summary>
		internal int InsertValueToSql(ref string sQuery, string sValue, int iCurrentIndex)
		{
			int iIndex = sQuery.IndexOf('?', iCurrentIndex);
			if (iIndex == -1)
				return -1;
			string sTempQuery = sQuery.Substring(0, iIndex);
			string sTempQuery2 = sQuery.Substring(iIndex + 1, sQuery.Length - iIndex - 1);
			sQuery = sTempQuery + sValue + sTempQuery2;
			return iIndex + sValue.Length + 1;
		}

		/// <summary>
		/// Any case-insensitive occurrence of "WHERE", even inside another word or a literal, makes
		/// the filter join with " and "; otherwise " where " is used. For example, "select * from
		/// T" plus "x = 1" gives "select * from T where x = 1".
		/// </summary>
		public string BuildQueryState(string sSqlStatement, string sWhereFilter)
		{
			string sSqlQuery;
			string sTemp = sSqlStatement.ToUpper();
			int iIndex = sTemp.IndexOf("WHERE");

			if (iIndex > -1)
			{
				sSqlQuery = sSqlStatement + " and " + sWhereFilter;
			}
			else
			{
				sSqlQuery = sSqlStatement + " where " + sWhereFilter;
			}		

			return sSqlQuery;
		}

		/// <summary>
		/// True only for an existing file longer than zero bytes; a directory path gives false.
		/// </summary>
		public bool IsFileValid(string sFilename)
		{		
			FileInfo fileInfo = new FileInfo(sFilename);
			if (fileInfo.Exists && fileInfo.Length > 0)
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Throws on the first entry whose value is still null; an empty table passes.
		/// </summary>
		public void ValidateFieldCollection(Hashtable htFieldCol)
		{
			//
			// Validate fieldcollection for fields that are expected to be transformed
			// and still unaccounted
			//

			foreach (DictionaryEntry de in htFieldCol)
			{
				if (de.Value == null)
				{
					string sMessage = string.Format("Field transformation for this action failed." + "\n" +
						"Please make sure that mappings for this action and its sub-action(s) are built and exported successfully.");
					EtlException etlException = new EtlException(sMessage);

					throw(etlException);
				}
			}
		}

    }
}
