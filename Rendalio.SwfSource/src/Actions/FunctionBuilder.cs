/*
 * Gives the body of a function-definition record to a ByteCodeGenerator.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public class FunctionBuilder
	{
		private DefineFunctionActionRecord _function;

		public FunctionBuilder(DefineFunctionActionRecord function)
		{
			_function = function;
		}

		public ByteCodeGenerator GetByteCodeGenerator()
		{
			return new ByteCodeGenerator(_function);
		}
	}
}
