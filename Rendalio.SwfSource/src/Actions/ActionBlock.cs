/*
 * Holds an ordered list of action records with no header of its own. Write emits each record in
 * turn, and Length adds every record's content length to its one- or three-byte header.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	public class ActionBlock : IActionContainer, IBitStreamWriteable
	{
		private ActionRecordCollection _actions = new ActionRecordCollection();

		public ActionBlock()
		{
		}

		public ActionRecordCollection Actions
		{
			get { return _actions; }
		}

		public void Write(BitStreamWriter writer)
		{
			foreach(ActionRecord ar in _actions) writer.Write(ar);
		}

		public ushort Length
		{
			get
			{
				ushort len = 0;
				foreach(ActionRecord ar in _actions)
				{
					len += ar.Length;
					len += ActionRecord.GetHeaderLength(ar.Code);
				}
				return len;
			}
		}
	}
}
