/*
 * Tag 56 listing assets by ID and name, with a word count first.
 */
using System;

namespace Rendalio.SwfSource.Tags.Control
{
	public class ExportAssets : TagBase
	{
		private AssetCollection _assets = new AssetCollection();

		public ExportAssets(): base(56)
		{}

		public AssetCollection Assets
		{
			get { return _assets; }
		}

		public override uint Length
		{
			get
			{
				// Length is 2 bytes per ID, each name plus a terminator at one byte per character,
				// and 2 for the count, e.g. one asset "logo" gives 2 + 5 + 2 = 9.
				uint len = 2 * (uint)_assets.Count;
				
				foreach(Asset a in _assets)
				{
					len += (uint)a.Name.Length+1;
				}
				
				return len + 2;
			}
		}

		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write((ushort)_assets.Count);
			
			foreach(Asset a in _assets)
			{
				stream.Write(a);
			}
		}
		
		protected override void ReadContent(BitStreamReader stream)
		{
			int num = stream.ReadWord();
			
			for(int i=0; i<num; i++)
			{
				Asset a = new Asset();
				stream.Read(a);
				_assets.Add(a);
			}
		}
	}
}
