// Stand-in for LuaInterface: the Lua state, handing the work to the MoonSharp interpreter.
using System;
using System.Reflection;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    /// <summary>
    /// A Lua function registered from a .NET method.
    /// </summary>
    public class LuaFunction
    {
        public string Name { get; private set; }

        internal LuaFunction(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A Lua state. Errors in a chunk throw, as LuaInterface does.
    /// </summary>
    public class Lua
    {
        private readonly Script _script = new Script();

        public LuaFunction RegisterFunction(string path, object target, MethodBase function)
        {
            _script.Globals[path] = DynValue.NewCallback((context, args) =>
            {
                ParameterInfo[] parameters = function.GetParameters();
                object[] values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    values[i] = args[i].ToObject(parameters[i].ParameterType);
                }
                object result = function.Invoke(function.IsStatic ? null : target, values);
                return DynValue.FromObject(_script, result);
            }, path);
            return new LuaFunction(path);
        }

        public object[] DoString(string chunk)
        {
            DynValue result = _script.DoString(chunk);
            return new object[] { result.ToObject() };
        }
    }
}
