/*
 * Gives a transformation script access to a Hashtable of TransField objects keyed by upper-cased
 * field names, set through SetFieldCollection before any GetData or SetData; unknown names throw
 * EtlException.
 */
using System;
using System.Collections;

namespace DRAVARIO.EtlUtil
{
	public class FieldColWrapper
	{
		private Hashtable oHashTable;
		private string    sScriptFileName;

		public FieldColWrapper()
		{
			sScriptFileName = "<Unknown>";
			oHashTable = null;	
		}

		public void SetScriptFileName(string sFileName)	
		{
			sScriptFileName = sFileName;
		}
		public void SetFieldCollection(Hashtable htFieldCol)
		{
			oHashTable = htFieldCol;
		}

		public Object GetField()
		{
			TransField oField;
			oField = new TransField();
			return oField;
		}

		public Object GetData(string sFieldName)
		{
			// Lookups upper-case the name, so orderId finds the key ORDERID; keys stored in any
			// other case are never found.
			string sKey = sFieldName.ToUpper();
			TransField oField;
			oField = (TransField)oHashTable[sKey];
			if (oField == null)
			{
				// Construct a new EtlException based on an error message.
				String sErrInfo;
				sErrInfo = "Error in [" + sScriptFileName + "] "+
					"transformation script: \n";
				sErrInfo += "The field name " + sFieldName + " " +
					"used in 'GetData' call, doesn't exist.";
				EtlException ex = new EtlException(sErrInfo);

				throw ex;
			}
			// The stored TransField itself is returned, so changing its Value changes the
			// collection's entry.
			return oField;
		}
		public void SetData(string sFieldName, TransField oField)
		{
			string sKey = sFieldName.ToUpper();
			// Only existing keys are replaced; the collection cannot gain fields here.
			if (oHashTable.ContainsKey(sKey))
			{
				oHashTable[sKey] = oField;
			}
			else
			{
				// Construct a new EtlException based on an error message.
				String sErrInfo;
				sErrInfo = "Error in [" + sScriptFileName + "] "+
					"transformation script: \n";
				sErrInfo += "The field name " + sFieldName + " " +
					"used in 'SetData' call, doesn't exist.";
				EtlException ex = new EtlException(sErrInfo);

				throw ex;
			}
		}
	}
}
