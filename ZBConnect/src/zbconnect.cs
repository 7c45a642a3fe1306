/*
 * Starts three helper programs from one reused Process object: a read utility, an XSD viewer and
 * then, after a fixed pause, the SciTE editor with the configuration files opened. Bootstrap.Main
 * creates a JScript engine scope and pushes a ToolLauncher onto it around the LaunchTools call.
 * The static fields record the process, each start error, the file arrays and the current loop
 * index. A failed start shows a message box but does not stop the later launches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
public class ToolLauncher: GlobalScope{
public static Object proc, ReadError, XsdError, files, read, WritebackFiles, WritebackVoidFiles, lists, SqlFiles, CurrentFile, SciteError;
internal static Regex BackslashPattern;
public ToolLauncher(GlobalScope Globals): base(Globals, Globals.engine){ }
public Object LaunchTools(){
// The regex is built once, on first use. The C# literal is the regex \\, which matches a single
// backslash.
if(BackslashPattern == null){
BackslashPattern = new Regex("\\\\");
}
// Each Start uses whatever FileName was set just before it.
Process process = new System.Diagnostics.Process();
proc = process;
process.EnableRaisingEvents = false;
process.StartInfo.FileName = "utilities\\zbconnect.hta";
try{
process.Start();
}
catch(Exception Ex){
ReadError = Ex;
var msg = "Error starting the read utility.\n-\n" + Ex.Message;
System.Windows.Forms.MessageBox.Show(msg, "ZBConnect", MessageBoxButtons.OK, MessageBoxIcon.Error);
}
process.StartInfo.FileName = "utilities\\xsdviewer.hta";
try{
process.Start();
}
catch(Exception Ex){
XsdError = Ex;
var msg = "Error starting the XSD viewer.\n-\n" + Ex.Message;
System.Windows.Forms.MessageBox.Show(msg, "ZBConnect", MessageBoxButtons.OK, MessageBoxIcon.Error);
}
// Blocks for 2500 ms between the two .hta launches and the SciTE launch.
Thread.Sleep(2500);
List<string> fileArgs = new List<string>();
files = fileArgs;
// An exact file name matches zero or one file. A missing directory throws, and nothing here
// catches it.
FileInfo[] readFiles = new System.IO.DirectoryInfo("Config").GetFiles("read.js");
read = readFiles;
FileInfo[] wbFiles = new System.IO.DirectoryInfo("Config").GetFiles("writeback.js");
WritebackFiles = wbFiles;
FileInfo[] wbvFiles = new System.IO.DirectoryInfo("Config").GetFiles("writeback-void.js");
WritebackVoidFiles = wbvFiles;
FileInfo[] listFiles = new System.IO.DirectoryInfo("Config\\Lists").GetFiles("*.txt");
lists = listFiles;
FileInfo[] sqlFiles = new System.IO.DirectoryInfo("Config\\sql").GetFiles("*.txt");
SqlFiles = sqlFiles;
CurrentFile = null;
// Arguments are added in this order: sql, lists, writeback-void, writeback, read. For example, sql
// file a.txt becomes "-open:config\sql\a.txt", quoted.
for(int index = 0; index < sqlFiles.Length; index++){
CurrentFile = index;
fileArgs.Add("\"-open:config\\sql\\" + sqlFiles[index].Name + "\"");
}
CurrentFile = null;
for(int index = 0; index < listFiles.Length; index++){
CurrentFile = index;
fileArgs.Add("\"-open:config\\lists\\" + listFiles[index].Name + "\"");
}
CurrentFile = null;
for(int index = 0; index < wbvFiles.Length; index++){
CurrentFile = index;
fileArgs.Add("\"-open:config\\" + wbvFiles[index].Name + "\"");
}
CurrentFile = null;
for(int index = 0; index < wbFiles.Length; index++){
CurrentFile = index;
fileArgs.Add("\"-open:config\\" + wbFiles[index].Name + "\"");
}
CurrentFile = null;
for(int index = 0; index < readFiles.Length; index++){
CurrentFile = index;
fileArgs.Add("\"-open:config\\" + readFiles[index].Name + "\"");
}
process.StartInfo.FileName = "utilities\\scite.exe";
// Every backslash is doubled, so config\sql\a.txt becomes config\\sql\\a.txt.
process.StartInfo.Arguments = BackslashPattern.Replace(string.Join(" ", fileArgs), "\\\\");
try{
process.Start();
}
catch(Exception Ex){
SciteError = Ex;
var msg = "Error starting SciTE.\n-\n" + Ex.Message;
System.Windows.Forms.MessageBox.Show(msg, "ZBConnect", MessageBoxButtons.OK, MessageBoxIcon.Error);
}
return null;
}}
public class Bootstrap {
public static void Main(string[] args){
GlobalScope Globals = VsaEngine.CreateEngineAndGetGlobalScope(true,
new string[]{
"mscorlib, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
"System.Windows.Forms, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
"System, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"});
ToolLauncher launcher = new ToolLauncher(Globals);
// The launcher stays on the engine's scope stack only while LaunchTools runs.
Globals.engine.PushScriptObject(launcher);
launcher.LaunchTools();
Globals.engine.PopScriptObject();
}}
