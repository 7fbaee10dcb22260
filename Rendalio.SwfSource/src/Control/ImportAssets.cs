/*
 * Tag 57: a library string, then a word count of assets and each asset's ID and name. Unlike
 * ExportAssets, the length is left to AutoCalcLength, and Read mirrors Write field for field.
 */
using System;

namespace Rendalio.SwfSource.Tags.Control
{
	/// <summary>
	/// Imports other movie assets.
	/// </summary>
	public class ImportAssets : TagBase
	{
		private string _libraryUrl;
		private Rendalio.SwfSource.Tags.Control.AssetCollection _assets = new AssetCollection();
		
		/// <summary>
		/// Initializes a new instance of the ImportAssets class.
		/// </summary>
		public ImportAssets(): base(57)
		{
			this.AutoCalcLength = true;
		}

		/// <summary>
		/// Provides a strongly typed collection of Asset objects.
		/// </summary>
		public AssetCollection Assets
		{
			get { return _assets; }
		}
		
		/// <summary>
		/// Gets or set the url of the library to import.
		/// </summary>
		public string LibraryUrl
		{
			get { return _libraryUrl; }
			set { _libraryUrl = value; }
		}
		
		/// <summary>
		/// Writes the contents of the tag.
		/// </summary>
		/// <param name="stream">The stream to write.</param>
		protected override void WriteContent(BitStreamWriter stream)
		{
			stream.Write(_libraryUrl);
			// The count is a 16-bit word, so a list longer than 65535 assets cannot be described
			// by it.
			stream.Write((ushort)_assets.Count);
			foreach(Asset a in _assets)
			{
				stream.Write(a);
			}
		}
		
		/// <summary>
		/// Reads the contents of the tag.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		protected override void ReadContent(BitStreamReader stream)
		{
			_libraryUrl = stream.ReadString();
			// Read assets are appended, so a reused instance keeps the ones already present.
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
