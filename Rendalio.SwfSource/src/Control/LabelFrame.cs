/*
 * Tag 43 holding one frame label string, with its length computed from the label rather than from
 * the written bytes.
 */
namespace Rendalio.SwfSource.Tags.Control
{
	public class LabelFrame : TagBase
	{
		private string _label;
		
		/// <summary>
		/// Initializes a new instance of the LabelFrame class.
		/// </summary>
		public LabelFrame(): base(43)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LabelFrame class.
		/// </summary>
		/// <param name="label">The label to set.</param>
		public LabelFrame(string label): base(43)
		{
			_label = label;
		}

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_label);
		}

		protected override void ReadContent(BitStreamReader stream)
		{
			_label = stream.ReadString();
		}

		public override uint Length
		{
			get
			{
				// Label length plus one for the terminator, at one byte per character, e.g.
				// "intro" gives 6; a null label throws here.
				return (uint)_label.Length+1;
			}
		}
	}
}
