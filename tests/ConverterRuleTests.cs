/*
 * Checks the converter's rules by feeding small XML snippets through the shape, fill and XML
 * helpers and comparing what comes back. Node parses a snippet and hands its root element to the
 * readers under test. The tests cover the shape transform matrix, shape outlines and their bounds,
 * fill parsing and its failures, Office value conventions, and which slides the converter keeps.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Xml;
using BeldeTia.PowerConverter.PptXmlConverter;
using Rendalio.SwfSource.Tags.Shapes;
using Xunit;
using Matrix = Rendalio.SwfSource.Matrix;
using ShapeUtility = BeldeTia.PowerConverter.PptXmlConverter.ShapeUtility;

namespace Tests
{
	/// <summary>
	/// The rules the conversion rests on: shape geometry, fills, the XML readers and slide
	/// filtering.
	/// </summary>
	public class ConverterRuleTests
	{
		/// <summary>
		/// Returns the root element of the parsed snippet; a malformed snippet makes LoadXml throw
		/// before any test code runs.
		/// </summary>
		internal static XmlNode Node(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		[Fact]
		public void ShapeMatrixTranslatesTurnsAndFlips()
		{
			Assert.Equal(new Point(100, 50), ShapeUtility.GetShapeMatrix(100, 50, 1, 1, 0, false, false).Translation);
			// At 90 degrees the cosine terms drop to zero and the sine terms appear in Rotation
			// with opposite signs.
			Matrix m = ShapeUtility.GetShapeMatrix(0, 0, 1, 1, 90, false, false);
			Assert.Equal(0, m.Scale.X, 2);
			Assert.Equal(1, m.Rotation.X, 2);
			Assert.Equal(-1, m.Rotation.Y, 2);

			// Flipping both axes negates both scale factors, so 2 and 3 become -2 and -3.
			m = ShapeUtility.GetShapeMatrix(0, 0, 2, 3, 0, true, true);
			Assert.Equal(new PointF(-2, -3), m.Scale);
			// 3 times 1.5 is 4.5, and 4.5 plus 10 lands at 14; y stays 0 plus 10.
			Assert.Equal(new Point(14, 10), ShapeUtility.ApplyMatrix(new Point(3, 0), new Matrix { Scale = new PointF(1.5f, 1), Translation = new Point(10, 10) }));
		}

		/// <summary>
		/// Record counts differ by shape kind: the oval is drawn with curves and the rectangle with
		/// straight edges.
		/// </summary>
		[Theory]
		[InlineData(9, 9)]   // an oval: a move and eight curves
		[InlineData(1, 5)]   // a rectangle: a move and four edges
		public void ShapeOutlinesCloseAroundTheCentre(int autoShapeType, int records)
		{
			// RGB 255 holds red in its low byte, the same byte order that ColorFromRgb reverses
			// below.
			ShapeInfo shape = ShapeInfo.GetShapeInfo(Node("<Shape Name='s' Type='1' AutoShapeType='" + autoShapeType + "' Left='10' Top='20' Width='100' Height='60'>"
				+ "<Fill Type='1' Visible='-1' Transparency='0.25'><ForeColor Type='1' RGB='255' /></Fill></Shape>"));
			Assert.Equal(192, shape.FillInfo.Transparency);
			Assert.Equal(Color.FromArgb(255, 0, 0), shape.FillInfo.ForeColor.Color);

			Rendalio.SwfSource.Tags.ICharacter[] characters;
			Rectangle[] bounds;
			// Outlines are centred on the origin, so Left and Top do not appear in the bounds.
			shape.GetShapes(null, out characters, out bounds);
			DefineShape3 define = (DefineShape3)characters[0];
			Assert.Equal(records, define.Shape.Records.Count);
			// Sizes are scaled twentyfold and centred, so 100 by 60 gives -1000, -600, 2000, 1200.
			Assert.Equal(new Rectangle(-1000, -600, 2000, 1200), bounds[0]);
			Rectangle outline = define.Shape.GetBounds();
			// Curve control points may stand a little outside the box.
			Assert.InRange(outline.Width, 1980, 2020);
			Assert.InRange(outline.Height, 1180, 1220);
			Assert.InRange(outline.X, -1010, -990);
		}

		[Fact]
		public void ShapesWithoutFillOrLineGiveNoCharacter()
		{
			// The fill is invisible and the empty Line element gives no line, leaving nothing to
			// draw.
			ShapeInfo shape = ShapeInfo.GetShapeInfo(Node("<Shape Name='s' Type='1' Left='0' Top='0' Width='10' Height='10'>"
				+ "<Fill Type='1' Visible='0' Transparency='0'><ForeColor Type='1' RGB='0' /></Fill><Line /></Shape>"));
			Assert.False(shape.LineInfo.HasLine);
			Rendalio.SwfSource.Tags.ICharacter[] characters;
			Rectangle[] bounds;
			shape.GetShapes(null, out characters, out bounds);
			Assert.Empty(characters);
			// A missing node yields no shape rather than an exception.
			Assert.Null(ShapeInfo.GetShapeInfo(null));
		}

		[Fact]
		public void GradientFillsNeedTheirAttributesAndFillsNeedAType()
		{
			ShapeInfo shape = new ShapeInfo();
			shape.SourceNode = Node("<Shape />");
			// GradientStyle 4 reads as DiagonalDown, and a Transparency of 1 becomes an alpha of
			// 0.
			FillInfo fill = FillInfo.GetFillInfo(shape, Node("<Fill Type='3' Visible='-1' Transparency='1' GradientColorType='2' PresetGradientType='1' GradientStyle='4' GradientVariant='1' />"));
			Assert.Equal(MsoGradientStyle.DiagonalDown, ((GradientFillInfo)fill).GradientStyle);
			Assert.Equal(0, fill.Transparency);

			// Without a Type attribute the reader throws a plain Exception carrying this exact
			// message.
			Exception missingType = Assert.Throws<Exception>(() => FillInfo.GetFillInfo(shape, Node("<Fill Visible='-1' />")));
			Assert.Equal("Fill info not found", missingType.Message);
			// A gradient fill lacking its gradient attributes fails while being read.
			Assert.Throws<NullReferenceException>(() => FillInfo.GetFillInfo(shape, Node("<Fill Type='3' Transparency='0' />")));
		}

		[Fact]
		public void XmlValuesFollowOfficeConventions()
		{
			// Office writes true as -1, but the word True is accepted as well.
			Assert.True(PptXmlUtility.ConvertToBoolean("-1"));
			Assert.True(PptXmlUtility.ConvertToBoolean("True"));
			Assert.False(PptXmlUtility.ConvertToBoolean("0"));
			Assert.Equal(Color.FromArgb(0x33, 0x22, 0x11), PptXmlUtility.ColorFromRgb(0x112233));
			// Field keys match regardless of case, and spaces around the equals sign and after the
			// semicolon are ignored.
			Assert.Equal("Nav", PptXmlUtility.ExtractTagField("JPGQuality=60; SpecialSlide = Nav", "specialslide"));
			Assert.Null(PptXmlUtility.ExtractTagField("JPGQuality=60", "Blur"));
			// An absent field gives null unless a default is passed.
			Assert.Equal("", PptXmlUtility.ExtractTagField("JPGQuality=60", "Blur", ""));
		}

		/// <summary>
		/// Hidden slides are kept only when IncludeHiddenSlides is set; closing slides pass, while
		/// navigation and viewer slides are skipped.
		/// </summary>
		[Theory]
		[InlineData(SpecialSlideType.None, false, false, true)]
		[InlineData(SpecialSlideType.None, true, false, false)]
		[InlineData(SpecialSlideType.None, true, true, true)]
		[InlineData(SpecialSlideType.Closing, false, false, true)]
		[InlineData(SpecialSlideType.Navigation, false, true, false)]
		[InlineData(SpecialSlideType.Viewer, false, false, false)]
		public void SlidesAreFilteredByHiddenFlagAndSpecialRole(SpecialSlideType type, bool hidden, bool includeHidden, bool processed)
		{
			PptXmlConverter converter = new PptXmlConverter();
			converter.ConversionOptions.IncludeHiddenSlides = includeHidden;
			SlideInfo slide = new SlideInfo();
			slide.SpecialSlideType = type;
			slide.Hidden = hidden;
			// ShouldProcessSlide is a non-public instance method, so it is found by name and
			// invoked through reflection.
			MethodInfo should = typeof(PptXmlConverter).GetMethod("ShouldProcessSlide", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(processed, should.Invoke(converter, new object[] { slide }));
		}
	}
}
