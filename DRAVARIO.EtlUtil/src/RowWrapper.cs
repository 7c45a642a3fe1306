/*
 * Gives a transformation script typed access to one DataRow's columns through TransField objects;
 * SetRow must be called first, and unknown column names throw EtlException. A column's Type
 * extended property carries the field's Attrib in both directions.
 */
using System;
using System.Data;

namespace DRAVARIO.EtlUtil
{
	public class RowWrapper
	{
		private DataRow   oDataRow;
		private string    sScriptFileName;

		public RowWrapper()
		{
			sScriptFileName = "<Unknown>";
			oDataRow = null;
		}
		public void SetScriptFileName(string sFileName)	
		{
			sScriptFileName = sFileName;
		}

		public void SetRow(DataRow row)
		{
			oDataRow = row;
		}
		public Object GetField()
		{
			TransField oField = new TransField();
			return oField;
		}
		public Object GetData(string sFieldName)
		{
			TransField oField = new TransField();
			DataColumn dcCol;

			dcCol = oDataRow.Table.Columns[sFieldName];
			if (dcCol == null)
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

			if (dcCol.ExtendedProperties.Contains("Type"))
				oField.Attrib = dcCol.ExtendedProperties["Type"];
			else
				oField.Attrib = null;

			// Reads the Proposed version, which a DataRow has only while it is being edited, so
			// the script sees values set earlier in the same edit.
			oField.Value = oDataRow[sFieldName,DataRowVersion.Proposed];
			
			return oField;
		}
		public void SetData(string sFieldName,TransField oField)
		{
			DataColumn dcCol;

			dcCol = oDataRow.Table.Columns[sFieldName];
			if (dcCol == null)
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
			// Only Int16, Int64, Double and String columns are accepted; for the numeric ones an
			// empty value stores zero, e.g. "" gives 0 and "42" gives 42 in an Int64 column.
			if (dcCol.DataType == System.Type.GetType("System.Int16"))
			{
				if (oField.Value.ToString() != "")
					oDataRow[sFieldName] = Convert.ToInt16(oField.Value);
				else
					oDataRow[sFieldName] = 0;
			}
			else if (dcCol.DataType == System.Type.GetType("System.Int64"))
			{
				if (oField.Value.ToString() != "")
					oDataRow[sFieldName] = Convert.ToInt64(oField.Value);
				else
					oDataRow[sFieldName] = 0;
			}
			else if (dcCol.DataType == System.Type.GetType("System.Double"))
			{
				if (oField.Value.ToString() != "")
					oDataRow[sFieldName] = Convert.ToDouble(oField.Value);
				else
					oDataRow[sFieldName] = 0.0;
			}
			else if (dcCol.DataType == System.Type.GetType("System.String"))
			{
				// String columns take the value unconverted.
				oDataRow[sFieldName] = oField.Value;
			}
			else
			{
				// Construct a new EtlException based on an error message.
				String sErrInfo;
				sErrInfo = "Error in [" + sScriptFileName + "] "+
					"transformation script: \n";
				sErrInfo += "The field type of " + sFieldName + " " +
					"used in 'SetData' call, is not supported.";
				EtlException ex = new EtlException(sErrInfo);

				throw ex;
			}

			// Extended properties belong to the column, shared by every row of the table, so the
			// first non-null Attrib written sets Type for all later reads and is never
			// overwritten.
			if ((oField.Attrib != null)&&(!dcCol.ExtendedProperties.Contains("Type")))
				dcCol.ExtendedProperties.Add("Type",oField.Attrib);
		}
	}
}
