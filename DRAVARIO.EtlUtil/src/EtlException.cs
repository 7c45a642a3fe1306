/*
 * Exception Config and the wrappers throw for configuration and script errors.
 */
using System;

namespace DRAVARIO.EtlUtil
{
	internal class EtlException : Exception
	{
		public EtlException(string sMessage):base(sMessage)
		{
			
		}
	}
}
