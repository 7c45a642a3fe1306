// Stand-in for the interop assembly of the Microsoft Script Control (MSScriptControl), a Windows COM
// control: the members that the plug-in calls, running JScript through the Jint interpreter.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;

namespace MSScriptControl
{
    /// <summary>
    /// The line and text of the last error raised by added code.
    /// </summary>
    public class Error
    {
        public int Line;
        public string Description;
    }

    public class ScriptControlClass
    {
        private readonly Engine engine;

        public string Language { get; set; }
        public Error Error { get; private set; }

        public ScriptControlClass()
        {
            // As through COM: members of .NET objects match without regard to case, and their
            // exceptions reach the script as errors.
            engine = new Engine(options => options
                .SetTypeResolver(new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase })
                .CatchClrExceptions());
            Error = new Error();
            ClrFunction create = new ClrFunction(engine, "ActiveXObject", (self, args) => JsValue.FromObject(engine, CreateObject(args.At(0).ToString())));
            engine.SetValue("ActiveXObject", engine.Invoke(engine.Evaluate("(function (create) { return function ActiveXObject(progId) { return create(progId); }; })"), create));
        }

        /// <summary>
        /// Makes the object a global; with addMembers its public fields read and write as globals
        /// too.
        /// </summary>
        public void AddObject(string name, object obj, bool addMembers = false)
        {
            engine.SetValue(name, obj);
            if (!addMembers)
                return;
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo member = field;
                ClrFunction getter = new ClrFunction(engine, member.Name, (self, args) => JsValue.FromObject(engine, member.GetValue(obj)));
                ClrFunction setter = new ClrFunction(engine, member.Name, (self, args) =>
                {
                    member.SetValue(obj, engine.TypeConverter.Convert(args.At(0).ToObject(), member.FieldType, CultureInfo.InvariantCulture));
                    return JsValue.Undefined;
                });
                engine.Global.DefineOwnProperty(member.Name, new GetSetPropertyDescriptor(getter, setter, true, true));
            }
        }

        /// <summary>
        /// Runs the code in the one engine; an error is kept for Error and thrown, as the control
        /// raises it.
        /// </summary>
        public void AddCode(string code)
        {
            try
            {
                engine.Execute(code);
            }
            catch (JavaScriptException e)
            {
                throw Keep(e.Location.Start.Line, e.Message);
            }
            catch (Exception e)
            {
                throw Keep(0, e.Message);
            }
        }

        public object Eval(string expression)
        {
            return engine.Evaluate(expression).ToObject();
        }

        private COMException Keep(int line, string description)
        {
            Error = new Error { Line = line, Description = description };
            return new COMException(description);
        }

        /// <summary>
        /// new ActiveXObject(name): the .NET class of that full name, from an assembly named by
        /// one of its leading parts, e.g. DRAVARIO.EtlUtil.Utilities from DRAVARIO.EtlUtil.
        /// </summary>
        private object CreateObject(string progId)
        {
            Type type = Type.GetType(progId);
            for (int dot = progId.LastIndexOf('.'); type == null && dot > 0; dot = progId.LastIndexOf('.', dot - 1))
                type = Type.GetType(progId + ", " + progId.Substring(0, dot));
            if (type == null)
                throw new JavaScriptException(engine.Intrinsics.Error, "Automation server can't create object: " + progId);
            return Activator.CreateInstance(type);
        }
    }
}
