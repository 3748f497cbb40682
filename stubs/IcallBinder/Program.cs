// Build step of the stand-in engine (not part of the game): the runtime refuses InternalCall methods outside its own
// core library, so this gives each InternalCall extern of type T a body that calls the static method of the same name
// on the stand-in class TNative (instance members take the object first, constructors bind to "ctor"), as the real
// engine binds its native calls. Externs with no TNative method are left alone. Running it twice changes nothing.
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

static class Program
{
	static int Main(string[] args)
	{
		string path = args[0];
		bool symbols = System.IO.File.Exists(System.IO.Path.ChangeExtension(path, ".pdb"));
		var module = ModuleDefinition.ReadModule(path, new ReaderParameters { InMemory = true, ReadSymbols = symbols });
		int bound = 0;
		foreach (var type in module.GetTypes().ToList())
		{
			var native = module.GetType(type.Namespace, type.Name + "Native");
			if (native == null)
				continue;
			foreach (var method in type.Methods.Where(m => m.IsInternalCall))
			{
				var target = FindNative(native, type, method);
				if (target == null)
					continue;
				method.IsInternalCall = false;
				method.IsIL = true;
				method.IsManaged = true;
				method.Body = new MethodBody(method);
				var il = method.Body.GetILProcessor();
				if (method.IsConstructor)
				{
					var baseCtor = type.BaseType.Resolve().Methods.First(m => m.IsConstructor && !m.IsStatic && !m.HasParameters);
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Call, module.ImportReference(baseCtor));
				}
				int count = method.Parameters.Count + (method.HasThis ? 1 : 0);
				for (int i = 0; i < count; i++)
					il.Emit(OpCodes.Ldarg, i);
				il.Emit(OpCodes.Call, target);
				il.Emit(OpCodes.Ret);
				bound++;
			}
		}
		module.Write(path, new WriterParameters { WriteSymbols = symbols });
		Console.WriteLine("IcallBinder: " + bound + " InternalCall methods bound in " + path);
		return 0;
	}

	static MethodDefinition FindNative(TypeDefinition native, TypeDefinition type, MethodDefinition method)
	{
		string name = method.IsConstructor ? "ctor" : method.Name;
		var wanted = method.Parameters.Select(p => p.ParameterType.FullName).ToList();
		if (method.HasThis)
			wanted.Insert(0, type.FullName);
		return native.Methods.FirstOrDefault(m => m.IsStatic && m.Name == name
			&& m.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(wanted));
	}
}
