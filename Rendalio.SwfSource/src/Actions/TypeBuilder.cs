/*
 * Defines an ActionScript 2 class in an action container, the way compiled classes are laid out:
 * the constructor becomes _global.<name>, an empty function, followed by its Extends and
 * ImplementsOp when given. Each DefineMethod then adds, right away, the assignment of a new
 * function to the class prototype (or to the class itself for a static method), and returns a
 * MethodBuilder to fill that function's body.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public class TypeBuilder
	{
		private string _name;
		private IActionContainer _ac;

		public TypeBuilder(string name, string extends, string[] implements, IActionContainer ac)
		{
			_name = name;
			_ac = ac;

			ByteCodeGenerator gen = new ByteCodeGenerator(ac);

			// _global.name = function() {};
			gen.Emit(ActionCode.Push, PushType.String, "_global");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, name);
			gen.Emit(new DefineFunctionActionRecord("", new string[0]));
			gen.Emit(ActionCode.SetMember);

			if(extends != null)
			{
				// Extends pops the superclass, then the subclass.
				EmitClass(gen);
				gen.Emit(ActionCode.Push, PushType.String, extends);
				gen.Emit(ActionCode.GetVariable);
				gen.Emit(ActionCode.Extends);
			}

			if(implements != null && implements.Length > 0)
			{
				// ImplementsOp pops the class, the interface count, then the interfaces.
				foreach(string iface in implements)
				{
					gen.Emit(ActionCode.Push, PushType.String, iface);
					gen.Emit(ActionCode.GetVariable);
				}
				gen.Emit(ActionCode.Push, PushType.Integer, implements.Length);
				EmitClass(gen);
				gen.Emit(ActionCode.ImplementsOp);
			}
		}

		private void EmitClass(ByteCodeGenerator gen)
		{
			gen.Emit(ActionCode.Push, PushType.String, "_global");
			gen.Emit(ActionCode.GetVariable);
			gen.Emit(ActionCode.Push, PushType.String, _name);
			gen.Emit(ActionCode.GetMember);
		}

		/// <summary>
		/// An instance method goes on the class prototype, any other on the class itself.
		/// </summary>
		public MethodBuilder DefineMethod(string name, string[] parameterNames, bool instanceMethod)
		{
			ByteCodeGenerator gen = new ByteCodeGenerator(_ac);
			EmitClass(gen);
			if(instanceMethod)
			{
				gen.Emit(ActionCode.Push, PushType.String, "prototype");
				gen.Emit(ActionCode.GetMember);
			}
			gen.Emit(ActionCode.Push, PushType.String, name);

			DefineFunctionActionRecord function = new DefineFunctionActionRecord("", parameterNames);
			gen.Emit(function);
			gen.Emit(ActionCode.SetMember);

			return new MethodBuilder(function);
		}
	}

	public class MethodBuilder : FunctionBuilder
	{
		public MethodBuilder(DefineFunctionActionRecord function) : base(function)
		{
		}
	}
}
