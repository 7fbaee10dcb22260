/*
 * Builds picture settings for a fill from a PictureFormat node, or returns null when the node
 * names no image file. Sizes fall back in layers. ImageWidth and ImageHeight are used for tiled or
 * WMF-handled shapes; otherwise UnscaledWidth and UnscaledHeight, and failing those the shape
 * bounds. The uncropped and actual sizes fall back to that result. JPEG quality and blur then come
 * from the fill type, a PRESPRO tag on the shape, and the node's own JPGQuality attribute.
 */
using System;
using System.Xml;
using Rendalio.SwfSource;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for ImageInfo.
	/// </summary>
	/// 	
	public class ImageInfo
	{
		public static ImageInfo GetImageInfo(
			ShapeInfo shape,
			FillInfo fill,
			XmlNode pictureFormatNode)
		{
			// A missing or empty ImageFile attribute means there is no picture, and the caller
			// gets null.
			if(pictureFormatNode.Attributes["ImageFile"] != null && pictureFormatNode.Attributes["ImageFile"].Value != "") 
			{
				double cropTop, cropLeft;
				ImageInfo pii = new ImageInfo();			
				pii.Location = pictureFormatNode.Attributes["ImageFile"].Value;
				if(pictureFormatNode.Attributes["Tiled"] != null)
					pii.Tiled = PptXmlUtility.ConvertToBoolean(pictureFormatNode.Attributes["Tiled"].Value);
				// Crop values are ignored for both WMF handling modes. CropLeft is read whenever
				// CropTop exists, so the two must appear together.
				if(pictureFormatNode.Attributes["CropTop"] != null 
					&& shape.HandleAs != ShapeHandling.HandleAsWMFWithClipping 
					&& shape.HandleAs != ShapeHandling.HandleAsWMF) 
				{
					cropTop = Convert.ToDouble(pictureFormatNode.Attributes["CropTop"].Value);
					cropLeft = Convert.ToDouble(pictureFormatNode.Attributes["CropLeft"].Value);
				}
				else
				{
					cropTop = 0;
					cropLeft = 0;
				} 
				double originalWidth = 0;
				double originalHeight = 0;
				if(pii.Tiled || shape.HandleAs == ShapeHandling.HandleAsWMF || shape.HandleAs == ShapeHandling.HandleAsWMFWithClipping)
				{
					originalWidth = Convert.ToDouble(pictureFormatNode.Attributes["ImageWidth"].Value);
					originalHeight = Convert.ToDouble(pictureFormatNode.Attributes["ImageHeight"].Value);
				}
				else if(pictureFormatNode.Attributes["UnscaledHeight"] != null)
				{
					originalHeight = Convert.ToDouble(pictureFormatNode.Attributes["UnscaledHeight"].Value);
					originalWidth = Convert.ToDouble(pictureFormatNode.Attributes["UnscaledWidth"].Value);
				}
				else
				{
					originalHeight = shape.Bounds.Height;
					originalWidth = shape.Bounds.Width;
				}

				double uncroppedWidth, uncroppedHeight;
				if(pictureFormatNode.Attributes["UnCroppedHeight"] != null)
				{
					uncroppedHeight = Convert.ToDouble(pictureFormatNode.Attributes["UnCroppedHeight"].Value);
					uncroppedWidth = Convert.ToDouble(pictureFormatNode.Attributes["UnCroppedWidth"].Value);
				}
				else
				{
					uncroppedWidth = originalWidth;
					uncroppedHeight = originalHeight;
				}
				double actualHeight = 0;
				double actualWidth = 0;
				if(pictureFormatNode.Attributes["ImageHeight"] != null)
				{
					actualHeight = Convert.ToDouble(pictureFormatNode.Attributes["ImageHeight"].Value);
					actualWidth = Convert.ToDouble(pictureFormatNode.Attributes["ImageWidth"].Value);
				}
				else
				{
					actualHeight = originalHeight;
					actualWidth = originalWidth;
				}
				// ClipY is read whenever ClipX is present, and both are truncated to whole
				// numbers; otherwise they stay zero.
				if(pictureFormatNode.Attributes["ClipX"] != null) 
				{
					pii.ClipX = (int)Convert.ToDouble(pictureFormatNode.Attributes["ClipX"].Value);
					pii.ClipY = (int)Convert.ToDouble(pictureFormatNode.Attributes["ClipY"].Value);
				}

				// Quality and blur are chosen only when both actual dimensions are non-zero;
				// otherwise the field defaults, quality 100 and blur 0, remain.
				if (actualWidth != 0 && actualHeight != 0)
				{	
					// Patterned fills get quality 95 and skip the tag lookup; other fills start at
					// 75 and may be overridden below.
					if(fill.FillType == MsoFillType.Patterned)
						pii.JpegQuality = 95;
					else
					{
						pii.JpegQuality = 75;
						// The shape's PRESPRO tag wins. A non-empty JPGQuality field in its Value
						// gives, say, 60, even if the node's JPGQuality attribute says 90; the
						// attribute is used only when the tag field is empty.
						XmlNode tagsNode = shape.SourceNode.SelectSingleNode("Tags/Tag[@Name='PRESPRO']");
						string val = "";
						if(tagsNode != null && tagsNode.Attributes["Value"] != null)
							val = PptXmlUtility.ExtractTagField(tagsNode.Attributes["Value"].Value, "JPGQuality", "");
						if(val.Length > 0)
							pii.JpegQuality = Convert.ToInt32(val);
						else if (pictureFormatNode.Attributes["JPGQuality"] != null)
							pii.JpegQuality = Convert.ToInt32(pictureFormatNode.Attributes["JPGQuality"].Value);
					
						// note - blur MUST be set or it will not be applied
						pii.Blur = 0;
						if(tagsNode != null && tagsNode.Attributes["Value"] != null)
						{
							// A non-empty Blur field from the same tag replaces the zero and is
							// parsed as a float.
							string blur = PptXmlUtility.ExtractTagField(tagsNode.Attributes["Value"].Value,
								"Blur", "");
							if(blur.Length > 0)
								pii.Blur = Convert.ToSingle(blur);
						}
					}
				}
				return pii;
			}
			else 
				return null;
		}
		// quality is used for all conversions of jpegs and pngs, anything over this will increase file size 
		public int JpegQuality = 100;
		public float Blur = 0;
		public Matrix Matrix = new Matrix();
		public string Location;
		public bool Tiled;
		public int ClipX = 0;
		public int ClipY = 0;
	}
}
