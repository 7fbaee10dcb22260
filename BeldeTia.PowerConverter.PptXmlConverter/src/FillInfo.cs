/*
 * Reads a shape's fill from XML into FillInfo, or into GradientFillInfo for gradients. Colours are
 * modelled as either literal RGB or a scheme index that GetActualColor resolves later. GetFillInfo
 * requires a Type attribute, attaches picture settings from the shape's PictureFormat element (a
 * found picture switches the fill on), and turns transparency into a 0 to 256 opacity value.
 * MixColor blends three colours along a 0 to 1 degree. GradientFillInfo derives a gradient matrix
 * from the shape bounds and a rotation chosen by gradient style.
 */
using System;
using System.Xml;
using System.Drawing;
using Rendalio.SwfSource;



namespace BeldeTia.PowerConverter.PptXmlConverter
{
	/// <summary>
	/// Summary description for FillInfo.
	/// </summary>
	public class PpColor
	{
		public MsoColorType ColorType;
		public Color Color;
		public PpColorSchemeIndex SchemeColor;
		/// <summary>
		/// Scheme colours are looked up in the given scheme; for any other type the stored Color is
		/// returned and the scheme is not used.
		/// </summary>
		public Color GetActualColor(ColorScheme scheme)
		{
			if(ColorType == MsoColorType.Scheme)
			{
				return scheme[SchemeColor];
			}
			else
			{
				return Color;
			}
		}
		/// <summary>
		/// SchemeColor is read only for scheme colours and RGB only otherwise, so the unused field
		/// keeps its default.
		/// </summary>
		public static PpColor GetPpColor(XmlNode node)
		{
			PpColor c = new PpColor();
			c.ColorType = (MsoColorType)Convert.ToInt32(node.Attributes["Type"].Value);
			if(c.ColorType == MsoColorType.Scheme)
				c.SchemeColor = (PpColorSchemeIndex)Convert.ToInt32(node.Attributes["SchemeColor"].Value);
			else
				c.Color = PptXmlUtility.ColorFromRgb(Convert.ToInt32(node.Attributes["RGB"].Value));
			return c;

		}
		/// <summary>
		/// y is the colour at degree 0.5, degree 0 gives x and degree 1 gives z. For example,
		/// degree 0.75 with red values y 0 and z 200 gives adjustedDegree 0.5 and red 100. Degrees
		/// outside 0 to 1 can push a component outside 0 to 255, and Color.FromArgb then throws.
		/// </summary>
		public static Color MixColor(Color x, Color y, Color z, float degree) 
		{
			
			Color dominantColor;
			float adjustedDegree;
			if(degree >= .5f)
			{
				dominantColor = z;
				adjustedDegree = (degree - .5f) / .5f;
			} 
			else
			{
				dominantColor = x;
				adjustedDegree = (.5f - degree) / .5f;
			}
			return Color.FromArgb(
				y.A + (int)(adjustedDegree * (dominantColor.A - y.A)), 
				y.R + (int)(adjustedDegree * (dominantColor.R - y.R)), 
				y.G + (int)(adjustedDegree * (dominantColor.G - y.G)), 
				y.B + (int)(adjustedDegree * (dominantColor.B - y.B)));
		}
	}
	public class FillInfo
	{
		public static FillInfo GetFillInfo(ShapeInfo shape, XmlNode fillNode)
		{
			MsoFillType fillType = MsoFillType.Solid;
			FillInfo f;
			// A missing Type attribute throws instead of defaulting to solid.
			if(fillNode.Attributes["Type"] != null)
				fillType = (MsoFillType)Convert.ToInt32(fillNode.Attributes["Type"].Value);
			else
				throw(new Exception("Fill info not found"));
			switch(fillType)
			{
				case MsoFillType.Gradient:
					GradientFillInfo gf = new GradientFillInfo();
					// Gradient fills require all four gradient attributes to be present and
					// integer.
					gf.GradientColorType = (MsoGradientColorType)Convert.ToInt32(fillNode.Attributes["GradientColorType"].Value);
					gf.PresetGradientType = (MsoPresetGradientType)Convert.ToInt32(fillNode.Attributes["PresetGradientType"].Value);
					gf.GradientStyle = (MsoGradientStyle)Convert.ToInt32(fillNode.Attributes["GradientStyle"].Value);
					gf.GradientVariant = Convert.ToInt32(fillNode.Attributes["GradientVariant"].Value);
					f = gf;
					break;

				
				case MsoFillType.Patterned:
					f = new FillInfo();
					break;
				default:
					f = new FillInfo();
					break;
			}
			f.Shape = shape;	
			// HasFill stays false when Visible is absent, unless a picture is found below.
			if(fillNode.Attributes["Visible"] != null)
				f.HasFill = fillNode.Attributes["Visible"].Value != "0";
			XmlNode pictureFormat = shape.SourceNode["PictureFormat"];
			if(pictureFormat != null)
			{
				// Only the exact lowercase "true" marks the fill as tiled here; ImageInfo reads
				// its own Tiled flag through PptXmlUtility.ConvertToBoolean.
				if(pictureFormat.Attributes["Tiled"] != null &&	pictureFormat.Attributes["Tiled"].Value == "true")
					f.Tiled = true;
				f.ImageInfo = ImageInfo.GetImageInfo(shape, f, pictureFormat);
				if(f.ImageInfo != null)
					f.HasFill = true;
			}
			f.FillType = fillType; 
			// The Transparency attribute is required: 0 gives 256, 1 gives 0, and 0.25 gives 192.
			f.Transparency = (int)(256 * (1 - Convert.ToSingle(fillNode.Attributes["Transparency"].Value)));
			if(fillNode["BackColor"] != null)
				f.BackColor = PpColor.GetPpColor(fillNode["BackColor"]);
			if(fillNode["ForeColor"] != null)
				f.ForeColor = PpColor.GetPpColor(fillNode["ForeColor"]);
			
			return f;
		}
		public ImageInfo ImageInfo;
		public bool HasFill = false;
		public bool HasImage = false;
		public MsoFillType FillType;
		public bool Tiled = false;
		public PpColor BackColor = new PpColor();
		public PpColor ForeColor = new PpColor();
		public int Transparency = 255;
		public ShapeInfo Shape;
	}

	public class GradientFillInfo : FillInfo
	{
		public MsoGradientColorType GradientColorType; 
		public MsoPresetGradientType PresetGradientType; 
		public MsoGradientStyle GradientStyle;
		public int GradientVariant;

		/// <summary>
		/// Divides each bound in twips by 32768 to form the scale step, then chains the style
		/// rotation after it, so scaling comes before rotation.
		/// </summary>
		public Matrix GetMatrix(ShapeInfo shape)
		{
			// the idea is to have the gradient appear as if the fill were the same size as the shape
			Matrix m = new Matrix();
			Matrix r = ShapeUtility.GetShapeMatrix(0, 0, 1 , 1, Rotation, false, false);
			Matrix s = ShapeUtility.GetShapeMatrix(0, 0, shape.Bounds.Width * 20 / 32768F, shape.Bounds.Height * 20 / 32768F, 0, false, false);
			m = ShapeUtility.MultiplyMatricies(m, s);
			m = ShapeUtility.MultiplyMatricies(m, r);
			return m;
		}
		/// <summary>
		/// Horizontal and any unlisted style give 270.
		/// </summary>
		public int Rotation
		{
			get { 
				switch(GradientStyle) {
					case MsoGradientStyle.Horizontal:
						return 270;
					case MsoGradientStyle.DiagonalDown:
						return 125;
					case MsoGradientStyle.DiagonalUp:
						return 215;
					default:
						return 270;
				}
			}
		}
	}
}
