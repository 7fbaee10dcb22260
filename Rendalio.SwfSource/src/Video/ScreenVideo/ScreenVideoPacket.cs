/*
 * Builds, writes and reads screen video frames that split an image into a grid of blocks.
 * FromBitmap cuts the current bitmap into blocks of (BlockSize + 1) * 16 pixels and stores each
 * block as BGR bytes. A block whose pixels all match the previous bitmap is left empty. A null
 * previous bitmap makes a key frame with every block filled. Write emits a frame byte, the block
 * and image sizes in 4-bit and 12-bit fields, then each ImageBlock. Read reverses this and works
 * out the block count from the sizes.
 */
using System;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Rendalio.SwfSource.Tags.Video.ScreenVideo
{
	/// <summary>
	/// Summary description for ScreenVideoPacket.
	/// </summary>
	public class ScreenVideoPacket : VideoPacket
	{
		public ScreenVideoPacket()
		{
		}

		public static ScreenVideoPacket FromBitmap(Bitmap previous, Bitmap current, BlockSize blockWidth, BlockSize blockHeight)
		{
            // Pixels can only be compared between bitmaps of the same size, so a previous bitmap
            // must match the current one.
            if (previous != null)
            {
                if (current.Width != previous.Width || current.Height != previous.Height)
                    throw new Exception("Width and height must match");
            }

			ScreenVideoPacket packet = new ScreenVideoPacket();

			packet._blockHeight = blockHeight;
			packet._blockWidth = blockWidth;
			packet._imageHeight = (ushort)current.Height;
			packet._imageWidth = (ushort)current.Width;
			packet._keyFrame = previous == null;
			
			// Blocks go in rows from the bottom left, and so do the pixels in a block; j and y
			// count rows from the bottom of the image.
			for(int j=0; j < packet._imageHeight; j += (((int)blockHeight +1) * 16))
			{
				// The last row and column of blocks are clipped to the image; with 64-pixel blocks
				// and a width of 100, the blocks cover columns 0 to 63 and 64 to 99.
				int top = Math.Min(j + (((int)blockHeight + 1) * 16), current.Height);

				for (int i=0; i < packet._imageWidth; i += (((int)blockWidth + 1) * 16))
				{
					int right = Math.Min(i + (((int)blockWidth + 1) * 16), current.Width);

					ImageBlock block = new ImageBlock();
					block.Data = new byte[(top - j) * (right - i) * 3];

					int index = 0;
					bool changed = false;

                    if (previous == null) changed = true;

					for(int y = j; y < top; y++)
						for(int x = i; x < right; x++)
						{
							// y counts from the bottom, so with a height of 100 the row y = 0 is
							// bitmap row 99.
							Color c = current.GetPixel(x, current.Height - 1 - y);

							block.Data[index] = c.B;
							block.Data[index+1] = c.G;
							block.Data[index+2] = c.R;

							if (previous != null)
							{
								Color c2 = previous.GetPixel(x, current.Height - 1 - y);

								if (c2 != c) changed = true;
							}
							
							index += 3;
						}
					
					// A block with no changed pixel is stored empty, and ImageBlock writes it as
					// size zero.
					if (!changed) block.Data = new byte[0];
					
					packet.ImageBlocks.Add(block);
				}
			}
			return packet;
		}

		private bool _keyFrame;
		public bool KeyFrame
		{
			set { _keyFrame = value; }
			get { return _keyFrame; }
		}

		private BlockSize _blockWidth;
		public BlockSize BlockWidth
		{
			set { _blockWidth = value; }
			get { return _blockWidth; }
		}

		private ushort _imageWidth;
		public ushort ImageWidth
		{
			set { _imageWidth = value; }
			get { return _imageWidth; }
		}

		private BlockSize _blockHeight;
		public BlockSize BlockHeight
		{
			set { _blockHeight = value; }
			get { return _blockHeight; }
		}

		private ushort _imageHeight;
		public ushort ImageHeight
		{
			set { _imageHeight = value; }
			get { return _imageHeight; }
		}

		private ImageBlockCollection _imageBlocks = new ImageBlockCollection();
		public ImageBlockCollection ImageBlocks
		{
			set { _imageBlocks = value; }
			get { return _imageBlocks; }
		}

		public override void Write(BitStreamWriter writer)
		{
			// Read treats only 0x13 as a key frame, so any other first byte reads back as a
			// non-key frame.
			writer.Write((byte)(_keyFrame ? 0x13 : 0x23));

			// Block sizes take 4 bits and image sizes 12 bits, so an image width or height must
			// fit in 12 bits (at most 4095).
			writer.WriteBits((byte)_blockWidth, 4);
			writer.WriteBits(_imageWidth, 12);
			writer.WriteBits((byte)_blockHeight, 4);
			writer.WriteBits(_imageHeight, 12);

			foreach(ImageBlock block in _imageBlocks)
				writer.Write(block);
		}

		public override void Read(BitStreamReader reader)
		{
			_keyFrame = (reader.ReadByte() == 0x13);
			_blockWidth = (BlockSize)reader.ReadBits(4);
			_imageWidth = (ushort)reader.ReadBits(12);
			_blockHeight = (BlockSize)reader.ReadBits(4);
			_imageHeight = (ushort)reader.ReadBits(12);
			reader.Align();

            
            int blockWidthSize = ((int)_blockWidth + 1) * 16;
			int blockHeightSize = ((int)_blockHeight + 1) * 16;

            // Rounds up so that a partial last block counts: width 100 with 64-pixel blocks gives
            // 1 + 1 = 2 columns.
            int width = ((_imageWidth / blockWidthSize) + (_imageWidth % blockWidthSize == 0 ? 0 : 1));
            int height = ((_imageHeight / blockHeightSize) + (_imageHeight % blockHeightSize == 0 ? 0 : 1));
            int numBlocks = width * height;
            
            // Reads one block for each grid cell, in the same row order that Write emits them.
            for (int i = 0; i < numBlocks; i++)
			{
				ImageBlock block = new ImageBlock();
				reader.Read(block);
				_imageBlocks.Add(block);
			}            
		}
	}

	/// <summary>
	/// Typed list of ImageBlock, kept in the order the blocks are written and read.
	/// </summary>
	public class ImageBlockCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Add an Item
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public int Add(ImageBlock style)
		{
			return List.Add(style);
		}
		/// <summary>
		/// Insert an Item
		/// </summary>
		/// <param name="i"></param>
		/// <param name="value"></param>
		public void Insert(int i, ImageBlock value)
		{
			List.Insert(i, value);
		}
		/// <summary>
		/// Remove an Item
		/// </summary>
		/// <param name="value"></param>
		public void Remove(ImageBlock value)
		{
			List.Remove(value);
		}
		/// <summary>
		/// Indexer
		/// </summary>
		public ImageBlock this[int i]
		{
			get{ return (ImageBlock)List[i]; }
			set{ List[i] = value; }
		}
		public int IndexOf(ImageBlock s)
		{
			return List.IndexOf(s);
		}
	}
}
