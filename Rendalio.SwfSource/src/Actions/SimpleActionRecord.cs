/*
 * Actions below code 0x80 are a single code byte with no length or payload, so reading and writing
 * content do nothing and higher codes are refused.
 */
using System;

namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Summary description for SimpleActionRecord.
	/// </summary>
	public class SimpleActionRecord : ActionRecord
	{
		public SimpleActionRecord(ActionCode code) : base(code)
		{
			if((int)code >= 0x80)
				throw new InvalidOperationException("Simple actions are only valid for action codes < 0x80");
		}

		protected override void WriteContent(BitStreamWriter writer)
		{
		}

		protected override void ReadContent(BitStreamReader reader)
		{
		}
	}
}
