/*
 * Pairs a character ID with a name for ExportAssets and ImportAssets; Write and Read both put the
 * ID word first and the string second, so the two must keep this order.
 */
namespace Rendalio.SwfSource.Tags.Control
{
	public class Asset: Rendalio.SwfSource.IBitStreamWriteable, Rendalio.SwfSource.IBitStreamReadable
	{
		private string _name;
		private ushort _id;
		
		public Asset()
		{
		}
		
		public Asset(string name, ushort id)
		{
			_name = name;
			_id = id;
		}
		
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public ushort CharacterID
		{
			get { return _id; }
			set { _id = value; }
		}
		
		#region IBitStreamWriteable Members

		public void Write(Rendalio.SwfSource.BitStreamWriter writer)
		{
			writer.Write(_id);
			writer.Write(_name);
		}

		#endregion
		
		#region IBitStreamReadable Members

		public void Read(Rendalio.SwfSource.BitStreamReader stream)
		{
			_id = stream.ReadWord();
			_name = stream.ReadString();
		}

		#endregion
		
	}
}
