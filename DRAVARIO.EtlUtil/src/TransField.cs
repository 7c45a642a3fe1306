/*
 * Pairs a field value with its optional Type attribute for the wrapper classes.
 */
using System;

namespace DRAVARIO.EtlUtil
{
	public class TransField
	{
		public Object Value;
		public Object Attrib;
		public TransField()
		{
			Value = null;
			Attrib = null;
		}
		private TransField(Object oVal, Object oAtt)
		{
			Value = oVal;
			Attrib = oAtt;
		}

	}
}
