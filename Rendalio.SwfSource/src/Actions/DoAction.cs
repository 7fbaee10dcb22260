/*
 * Tag 12: a list of actions run when its frame is reached. The actions are written in order and
 * closed by the zero end byte; reading takes them through ActionReader up to that byte. The length
 * is measured by writing the content.
 */
namespace Rendalio.SwfSource.Tags.Actions
{
	/// <summary>
	/// Holds frame actions.
	/// </summary>
	public class DoAction : TagBase, IActionContainer
	{
		private ActionRecordCollection _actions = new ActionRecordCollection();

		public DoAction() : base(12)
		{
			this.AutoCalcLength = true;
		}

		protected DoAction(ushort code) : base(code)
		{
			this.AutoCalcLength = true;
		}

		public ActionRecordCollection Actions
		{
			get { return _actions; }
		}

		public ActionBuilder GetActionBuilder()
		{
			return new ActionBuilder(this);
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			foreach(ActionRecord ar in _actions)
				stream.Write(ar);

			// ActionEndFlag
			stream.Write((byte)0);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			ActionReader reader = new ActionReader();
			reader.ActionRead += new ActionReadEventHandler(this.actionReader_ActionRead);
			reader.Read(stream);
		}

		private void actionReader_ActionRead(object sender, ActionReadEventArgs e)
		{
			_actions.Add(e.Action);
		}
	}
}
