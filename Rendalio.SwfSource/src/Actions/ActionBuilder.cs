/*
 * Wraps an action container. DefineFunction appends a new DefineFunctionActionRecord to the
 * container's Actions at once and returns a FunctionBuilder over it, while the other helpers pass
 * the container to new generator objects.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public class ActionBuilder
	{
		private IActionContainer _ac;

		public ActionBuilder(IActionContainer ac)
		{
			_ac = ac;
		}

		public ByteCodeGenerator GetByteCodeGenerator()
		{
			return new ByteCodeGenerator(_ac);
		}

		public FunctionBuilder DefineFunction(string name, params string[] parameterNames)
		{
			DefineFunctionActionRecord	ar = new DefineFunctionActionRecord(name, parameterNames);
			_ac.Actions.Add(ar);

			return new FunctionBuilder(ar);
		}

		public TypeBuilder DefineType(string name, string extends, string[] implements)
		{
			return new TypeBuilder(name, extends, implements, _ac);
		}
	}

	public class FieldBuilder
	{
		public FieldBuilder()
		{
		}
	}
}
