/*
 * Appends log text to a file, opening, writing and closing it on every call; SetLogFileName sets
 * the path and must come first.
 */
using System;
using System.IO;

namespace DRAVARIO.EtlUtil
{
	public class Debug
	{
		StreamWriter sw;  
		string sFileName;
		bool bEnable;

		public Debug()
		{
			bEnable = true;
		}
		public void SetLogFileName(string sFileName)
		{
			FileInfo f = new FileInfo (sFileName);
			// A log over 100000 bytes is copied to name.archive, replacing any earlier archive,
			// then deleted, so logging restarts in an empty file.
			if (f.Exists && f.Length > 100000)
			{
				// create archive
				f.CopyTo (sFileName+".archive", true);
				f.Delete (); // delete the logfile
			}

			this.sFileName = sFileName;
			sw =  File.AppendText(sFileName);
			sw.AutoFlush = true;
			sw.Close();
		}

		/// <summary>
		/// Error writes ignore Enable, which only silences Write and WriteLine.
		/// </summary>
		public void WriteError(string str)
		{
			_write(str);
		}

		public void Write(string str)
		{
			if (bEnable)
			_write(str);
		}


		public void WriteLine(string str)
		{
			if (bEnable)
			_writeLine(str);
		}

		public void WriteErrorLine(string str)
		{
			_writeLine("ERROR: "+str);
		}

		private void _write(string str)
		{
			sw =  File.AppendText(sFileName);
			sw.Write(str);
			sw.Close();
		}
		private void _writeLine(string str)
		{
			sw =  File.AppendText(sFileName);
			sw.Write("["+DateTime.Now+" - "+DateTime.Now.Millisecond+"] ");
			sw.WriteLine(str);
			sw.Close();
		}

		public bool Enable
		{
			set
			{
				bEnable = value ;
			}
		}

	}
}
