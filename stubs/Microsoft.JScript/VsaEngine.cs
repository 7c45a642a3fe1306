// Stand-in for the JScript .NET runtime (Microsoft.JScript), which Mono does not ship: only the
// engine, its scope stack and the global scope that the ZBConnect launcher calls.
using System.Collections.Generic;

namespace Microsoft.JScript
{
    /// <summary>
    /// An object that the engine's scope stack holds.
    /// </summary>
    public abstract class ScriptObject
    {
    }

    public class GlobalScope : ScriptObject
    {
        public GlobalScope parent;
        public Vsa.VsaEngine engine;

        public GlobalScope(GlobalScope parent, Vsa.VsaEngine engine)
        {
            this.parent = parent;
            this.engine = engine;
        }
    }
}

namespace Microsoft.JScript.Vsa
{
    public class VsaEngine
    {
        private readonly Stack<ScriptObject> scopes = new Stack<ScriptObject>();

        /// <summary>
        /// Makes an engine whose scope stack starts with its global scope; the assemblies are
        /// already loaded by the program, so the names are not used.
        /// </summary>
        public static GlobalScope CreateEngineAndGetGlobalScope(bool fast, string[] assemblyNames)
        {
            VsaEngine engine = new VsaEngine();
            GlobalScope scope = new GlobalScope(null, engine);
            engine.PushScriptObject(scope);
            return scope;
        }

        public void PushScriptObject(ScriptObject obj)
        {
            scopes.Push(obj);
        }

        public ScriptObject PopScriptObject()
        {
            return scopes.Pop();
        }
    }
}
