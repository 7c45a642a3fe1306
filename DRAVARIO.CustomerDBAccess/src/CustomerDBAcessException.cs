/*
 * Message-only exception raised for configuration and script-action failures.
 */
namespace DRAVARIO.CustomerDBAccess
{
    using System;

    internal class CustomerDBAcessException : Exception
    {
        public CustomerDBAcessException(String sMessage) : base(sMessage)
        {
        }
    }
}
