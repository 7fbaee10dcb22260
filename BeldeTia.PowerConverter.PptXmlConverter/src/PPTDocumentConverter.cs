/*
 * Builds SWF shape data for one converted slide shape. GetMatrix and GetRestingPlacement turn
 * Bounds, Rotation and the flip flags into a placement matrix that moves to the shape's centre.
 * GetEdges picks an outline from GetOvalEdges, GetLineEdges or GetRectangleEdges, and each
 * outline is measured in twips from that same centre. GetLineStyle and GetFillStyle derive the
 * stroke and the fill. A picture fill loads the image, sizes it with a fill matrix, writes its
 * bitmap tag to the writer and stores the fill in ConversionContext.Current.MediaCache, so a later
 * shape with the same path and size reuses it. ColorScheme maps scheme indexes to colours.
 */
using System;
using System.Drawing;
using System.IO;
using Matrix = Rendalio.SwfSource.Matrix;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    /// <summary>
    /// Per-shape state that the geometry and style members below read; Bounds, Rotation, the flips,
    /// FillInfo and LineInfo drive everything this class emits.
    /// </summary>
    public class ShapeInfo {
        public System.Drawing.Rectangle OrgBounds;
        /// <summary>
        /// Every matrix, edge and fill computation reads this box, multiplying by 20 for twips;
        /// integer halves of Width and Height locate the centre, so an odd width of 101 gives an
        /// offset of 50.
        /// </summary>
        public Rectangle Bounds = new Rectangle();
        public FillInfo FillInfo = new FillInfo();
        public RelativeTo RegistrationPoint = RelativeTo.Center;
        public SpecialShapeType SpecialShapeType=SpecialShapeType.None;
        public Color ShadowColor;
        public BackgroundInfo BackgroundInfo = new BackgroundInfo();
        public string GroupName;
        public int WordCount;
        public int LetterCount;

        public TextInfo TextInfo = null;
        public bool HasBullet = false;
        public System.Xml.XmlNode SourceNode = null;
        public MediaInfo MediaInfo = null;
        public ActionSettings ActionSettings = null;
        public LineInfo LineInfo = null;
        public string Name = null;
        public MsoShapeType ShapeType;
        public string ActionScriptName = null;
        public ControlType ControlType;
        public MsoAutoShapeType AutoShapeType;
        public PpPlaceholderType PlaceholderType;
        public int AudioIndex;
        public MsoTextOrientation TextOrientation;
        public string AllText = null;
        public ShapeHandling HandleAs;
        /// <summary>
        /// Degrees; GetMatrix converts with PI/180 before taking sine and cosine.
        /// </summary>
        public float Rotation = 0;
        public bool VerticalFlip = false;
        public bool HorizontalFlip = false;
        public bool WasGrouped = false;
        public bool EndOfGroup = false;
        public SlideInfo Slide = null;
        public bool IsBackground = false;
        public bool IsPlaceholder { get { return ShapeType == MsoShapeType.Placeholder; } }

        /// <summary>
        /// Reads one Shape element: its name, kind, box, turn and flips, the PRESPRO tag's special
        /// role, the grouping marks, then its fill, line, text (TextFrame margins, paragraphs and
        /// runs with their fonts), media and action settings through their own readers. A missing
        /// node gives null.
        /// </summary>
        public static ShapeInfo GetShapeInfo(System.Xml.XmlNode shapeNode)
        {
            if (shapeNode == null)
                return null;
            ShapeInfo shape = new ShapeInfo();
            shape.SourceNode = shapeNode;
            shape.Name = Attribute(shapeNode, "Name", "");
            shape.ShapeType = (MsoShapeType)Convert.ToInt32(Attribute(shapeNode, "Type", "1"));
            shape.AutoShapeType = (MsoAutoShapeType)Convert.ToInt32(Attribute(shapeNode, "AutoShapeType", "1"));
            shape.Bounds = new Rectangle((int)Convert.ToDouble(shapeNode.Attributes["Left"].Value), (int)Convert.ToDouble(shapeNode.Attributes["Top"].Value),
                (int)Convert.ToDouble(shapeNode.Attributes["Width"].Value), (int)Convert.ToDouble(shapeNode.Attributes["Height"].Value));
            shape.OrgBounds = shape.Bounds;
            shape.Rotation = Convert.ToSingle(Attribute(shapeNode, "Rotation", "0"));
            shape.HorizontalFlip = PptXmlUtility.ConvertToBoolean(Attribute(shapeNode, "HorizontalFlip", "0"));
            shape.VerticalFlip = PptXmlUtility.ConvertToBoolean(Attribute(shapeNode, "VerticalFlip", "0"));
            shape.WasGrouped = PptXmlUtility.ConvertToBoolean(Attribute(shapeNode, "WasGrouped", "0"));
            shape.EndOfGroup = PptXmlUtility.ConvertToBoolean(Attribute(shapeNode, "EndOfGroup", "0"));

            System.Xml.XmlNode tag = shapeNode.SelectSingleNode("Tags/Tag[@Name='PRESPRO']");
            string special = tag == null ? null : PptXmlUtility.ExtractTagField(tag.Attributes["Value"].Value, "SpecialShape");
            if (special != null)
                shape.SpecialShapeType = (SpecialShapeType)Enum.Parse(typeof(SpecialShapeType), special, true);

            if (shapeNode["Fill"] != null)
                shape.FillInfo = FillInfo.GetFillInfo(shape, shapeNode["Fill"]);
            if (shapeNode["Line"] != null)
                shape.LineInfo = LineInfo.GetLineInfo(shape, shapeNode["Line"]);
            if (shapeNode["MediaFormat"] != null)
                shape.MediaInfo = MediaInfo.GetMediaInfo(shapeNode["MediaFormat"]);
            if (shapeNode["ActionSettings"] != null)
                shape.ActionSettings = new System.Xml.Serialization.XmlSerializer(typeof(ActionSettings)).Deserialize(new System.Xml.XmlNodeReader(shapeNode["ActionSettings"])) as ActionSettings;

            System.Xml.XmlNodeList runNodes = shapeNode.SelectNodes("TextFrame/Paragraph/Run");
            if (runNodes.Count > 0)
            {
                shape.TextInfo = new TextInfo();
                shape.TextInfo.Shape = shape;
                shape.TextInfo.Bounds = shape.Bounds;
                shape.TextInfo.MarginLeft = (int)Convert.ToDouble(Attribute(shapeNode["TextFrame"], "MarginLeft", "0"));
                shape.TextInfo.MarginTop = (int)Convert.ToDouble(Attribute(shapeNode["TextFrame"], "MarginTop", "0"));
                System.Xml.XmlNodeList paragraphNodes = shapeNode.SelectNodes("TextFrame/Paragraph");
                shape.TextInfo.Paragraphs = new ParagraphInfo[paragraphNodes.Count];
                System.Text.StringBuilder allText = new System.Text.StringBuilder();
                for (int p = 0; p < paragraphNodes.Count; p++)
                {
                    ParagraphInfo paragraph = new ParagraphInfo();
                    paragraph.Index = p;
                    paragraph.Bounds = shape.Bounds;
                    System.Xml.XmlNodeList runs = paragraphNodes[p].SelectNodes("Run");
                    TextCollectionInfo line = new TextCollectionInfo();
                    line.Bounds = shape.Bounds;
                    line.TextRuns = new RunInfo[runs.Count];
                    for (int r = 0; r < runs.Count; r++)
                    {
                        RunInfo run = RunInfo.GetRunInfo(runs[r]);
                        run.Text = runs[r].Attributes["Text"].Value;
                        run.Bounds = shape.Bounds;
                        if (runs[r]["Font"] != null)
                            run.FontInfo = FontInfo.GetFontInfo(runs[r]["Font"], false, Color.Black);
                        line.TextRuns[r] = run;
                        allText.Append(run.Text);
                    }
                    paragraph.TextCollections = new TextCollectionInfo[] { line };
                    shape.TextInfo.Paragraphs[p] = paragraph;
                    if (p < paragraphNodes.Count - 1)
                        allText.Append("\r");
                }
                shape.AllText = allText.ToString();
                shape.LetterCount = shape.AllText.Replace("\r", "").Replace(" ", "").Length;
                shape.WordCount = shape.AllText.Split(new char[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
            return shape;
        }

        private static string Attribute(System.Xml.XmlNode node, string name, string defaultValue)
        {
            return node.Attributes[name] == null ? defaultValue : node.Attributes[name].Value;
        }

        /// <summary>
        /// Builds the shape's characters: a DefineShape3 of its outline, fill and stroke (a picture
        /// fill writes its bitmap first), then the pieces of its text, with bounds in twips around
        /// the centre. A picture-filled shape is recorded as prerotated and a hyperlink is recorded
        /// under the outline's ID. A shape with neither fill nor stroke has no outline character.
        /// </summary>
        public void GetShapes(Rendalio.SwfSource.BitStreamWriter writer, out Rendalio.SwfSource.Tags.ICharacter[] shapes, out Rectangle[] shapeBounds)
        {
            System.Collections.ArrayList characters = new System.Collections.ArrayList();
            System.Collections.ArrayList bounds = new System.Collections.ArrayList();
            bool preRotated;
            Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] edges = GetEdges(out preRotated);
            Rendalio.SwfSource.Tags.Shapes.FillStyle fill = GetFillStyle(writer);
            Rendalio.SwfSource.Tags.Shapes.LineStyle line = GetLineStyle(writer);
            if (fill != null || line != null)
            {
                Rendalio.SwfSource.Tags.Shapes.DefineShape3 define = new Rendalio.SwfSource.Tags.Shapes.DefineShape3();
                define.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange start = (Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange)edges[0];
                if (fill != null)
                {
                    define.Shape.FillStyles.Add(fill);
                    start.FillStyle0 = fill;
                    start.ChangeFillStyle0 = true;
                }
                if (line != null)
                {
                    define.Shape.LineStyles.Add(line);
                    start.LineStyle = line;
                    start.ChangeLineStyle = true;
                }
                foreach (Rendalio.SwfSource.Tags.Shapes.ShapeRecord record in edges)
                    define.Shape.Records.Add(record);

                if (preRotated)
                    ConversionContext.Current.PrerotatedShapes[define.CharacterID] = true;
                if (ActionSettings != null && ActionSettings.MouseClick != null && ActionSettings.MouseClick.Hyperlink != null)
                    ConversionContext.Current.Hyperlinks[define.CharacterID] = ActionSettings.MouseClick.Hyperlink;
                characters.Add(define);
                bounds.Add(new Rectangle(-Bounds.Width * 10, -Bounds.Height * 10, Bounds.Width * 20, Bounds.Height * 20));
            }
            if (TextInfo != null)
                AddTextPieces(characters, bounds);

            shapes = (Rendalio.SwfSource.Tags.ICharacter[])characters.ToArray(typeof(Rendalio.SwfSource.Tags.ICharacter));
            shapeBounds = (Rectangle[])bounds.ToArray(typeof(Rectangle));
        }

        /// <summary>
        /// Draws the text as DefineText pieces over the fonts kept in ConversionContext.Current's
        /// FontCache, a line a paragraph from the shape's top left inside its margins. A piece is a
        /// run, or a word or a letter when an effect of the slide's timeline animates this shape's
        /// text by word or by letter. Each piece is recorded in TextGroupMappings with its paragraph
        /// (from 1) and the index of its first word and letter, which the effects delay it by.
        /// </summary>
        private void AddTextPieces(System.Collections.ArrayList characters, System.Collections.ArrayList bounds)
        {
            TextUnitEffect unit = TextUnitEffect.None;
            if (Slide != null && Slide.Timeline != null && Slide.Timeline.MainSequence != null)
                foreach (TimelineEffect effect in Slide.Timeline.MainSequence)
                    if (effect.AppliesTo(this) && effect.EffectInformation.TextUnitEffect != TextUnitEffect.None && unit != TextUnitEffect.ByLetter)
                        unit = effect.EffectInformation.TextUnitEffect;

            int letter = 0, word = -1;
            int y = -Bounds.Height * 10 + TextInfo.MarginTop * 20;
            for (int p = 0; p < TextInfo.Paragraphs.Length; p++)
            {
                int x = -Bounds.Width * 10 + TextInfo.MarginLeft * 20;
                int lineHeight = 0;
                bool inWord = false;
                foreach (TextCollectionInfo collection in TextInfo.Paragraphs[p].TextCollections)
                    foreach (RunInfo run in collection.TextRuns)
                    {
                        FontInfo info = run.FontInfo;
                        int twipHeight = info.Size * 20;
                        lineHeight = Math.Max(lineHeight, twipHeight * 6 / 5);
                        Rendalio.SwfSource.Tags.Fonts.DefineFont2 font = ConversionContext.Current.FontCache[info] as Rendalio.SwfSource.Tags.Fonts.DefineFont2;
                        if (font == null)
                        {
                            font = new Rendalio.SwfSource.Tags.Fonts.DefineFont2();
                            font.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                            font.Name = info.Name;
                            font.Bold = info.Bold;
                            font.Italic = info.Italic;
                            font.Encoding = Rendalio.SwfSource.Tags.Fonts.FontEncoding.Unicode;
                            ConversionContext.Current.FontCache[info] = font;
                        }
                        using (Font nativeFont = new Font(info.Name, 1024, (info.Bold ? FontStyle.Bold : FontStyle.Regular) | (info.Italic ? FontStyle.Italic : FontStyle.Regular)))
                        {
                            double ascent, descent;
                            Rendalio.SwfSource.Tags.Fonts.FontUtility.GetAscentDescent(nativeFont, out ascent, out descent);
                            int baseline = y + (int)(ascent * twipHeight);
                            string text = run.Text;
                            int[] advances = Rendalio.SwfSource.Tags.Fonts.FontUtility.GetAdvanceInfo(nativeFont, text);
                            // Where each character starts, and the word and letter it is in.
                            int[] xs = new int[text.Length + 1];
                            int[] words = new int[text.Length];
                            int[] letters = new int[text.Length];
                            xs[0] = x;
                            for (int i = 0; i < text.Length; i++)
                            {
                                bool space = Char.IsWhiteSpace(text[i]);
                                if (!space && !inWord)
                                    word++;
                                inWord = !space;
                                words[i] = Math.Max(word, 0);
                                letters[i] = letter;
                                if (!space)
                                    letter++;
                                xs[i + 1] = xs[i] + advances[i] * twipHeight / 1024;
                            }
                            x = xs[text.Length];

                            int first = 0;
                            while (first < text.Length)
                            {
                                if (unit != TextUnitEffect.None && Char.IsWhiteSpace(text[first]))
                                {
                                    first++;
                                    continue;
                                }
                                int last = unit == TextUnitEffect.None ? text.Length : first + 1;
                                if (unit == TextUnitEffect.ByWord)
                                    while (last < text.Length && !Char.IsWhiteSpace(text[last]))
                                        last++;
                                if (text.Substring(first, last - first).Trim().Length > 0)
                                    AddTextPiece(characters, bounds, font, nativeFont, info, twipHeight, text.Substring(first, last - first), xs[first], baseline, p + 1, words[first], letters[first]);
                                first = last;
                            }
                        }
                    }
                y += lineHeight;
            }
        }

        private void AddTextPiece(System.Collections.ArrayList characters, System.Collections.ArrayList bounds, Rendalio.SwfSource.Tags.Fonts.DefineFont2 font, Font nativeFont, FontInfo info, int twipHeight, string text, int x, int baseline, int paragraph, int word, int letter)
        {
            Rendalio.SwfSource.Tags.Fonts.DefineText piece = new Rendalio.SwfSource.Tags.Fonts.DefineText();
            piece.CharacterID = (ushort)ConversionContext.Current.GetNextID();
            Rendalio.SwfSource.Tags.Fonts.FontUtility.AddTextRecord(piece, font, twipHeight, text, info.Color, true, nativeFont);
            int width = 0;
            foreach (Rendalio.SwfSource.Tags.Fonts.GlyphEntry entry in piece.Records[0].GlyphEntries)
                width += entry.Advance;
            piece.Bounds = new Rectangle(0, -twipHeight, width, twipHeight * 6 / 5);
            piece.Matrix = new Matrix();
            piece.Matrix.Translation = new Point(x, baseline);

            TextGroupMapping mapping = new TextGroupMapping();
            mapping.Paragraph = paragraph;
            mapping.Word = word;
            mapping.Letter = letter;
            mapping.Bounds = new Rectangle(x, baseline - twipHeight, width, twipHeight * 6 / 5);
            ConversionContext.Current.TextGroupMappings[piece.CharacterID] = mapping;
            characters.Add(piece);
            bounds.Add(mapping.Bounds);
        }

        /// <summary>
        /// Starts from a matrix translated to the centre of Bounds; with rotate false that is all
        /// the caller gets, with no scale, turn or flip.
        /// </summary>
        public Matrix GetMatrix(bool rotate)
        {
            // Example: Left 10, Top 20, Width 100, Height 50 gives a translation of (20*(50+10),
            // 20*(25+20)) = (1200, 900).
            Matrix m = ShapeUtility.GetShapeMatrix(20*(Bounds.Width / 2 + Bounds.Left), 20*(Bounds.Height / 2 + Bounds.Top), 1, 1, 0, false, false); 
            if (!rotate)
            {
                return m;
            }
            m.Scale = new PointF((float)Math.Cos(Rotation * Math.PI / 180), (float)Math.Cos(Rotation * Math.PI / 180));
            // At 30 degrees this gives (0.5, -0.5); at 90 degrees the scale drops to about 0 and
            // the rotation pair becomes (1, -1).
            m.Rotation = new PointF((float)Math.Sin(Rotation * Math.PI / 180), (-(float)(Math.Sin(Rotation * Math.PI / 180))));
            // Lines stay unflipped here, because their direction is already carried by the start
            // and end points in GetLineEdges.
            if (ShapeType != MsoShapeType.Line)
                Mirror(m);
            return m;
            
        }
        /// <summary>
        /// Mirrors a turned matrix on the flipped axes before its turn: each flip negates the scale
        /// and turn terms that its axis feeds. Mirroring twice gives the matrix back.
        /// </summary>
        public void Mirror(Matrix m)
        {
            if (HorizontalFlip)
            {
                m.Scale = new PointF(-m.Scale.X, m.Scale.Y);
                m.Rotation = new PointF(-m.Rotation.X, m.Rotation.Y);
            }
            if (VerticalFlip)
            {
                m.Scale = new PointF(m.Scale.X, -m.Scale.Y);
                m.Rotation = new PointF(m.Rotation.X, -m.Rotation.Y);
            }
        }
        /// <summary>
        /// True when any turn or mirror is set, even if the rotation is exactly zero.
        /// </summary>
        public bool HasRotation { get { return (Rotation != 0 || VerticalFlip) || HorizontalFlip; } }
        /// <summary>
        /// Shapes handled as WMF, with or without clipping, and lines are left out, so they get no
        /// rotation even when HasRotation is true.
        /// </summary>
        public bool NeedsRotation { get { return HasRotation && HandleAs != ShapeHandling.HandleAsWMFWithClipping && HandleAs != ShapeHandling.HandleAsWMF && ShapeType != MsoShapeType.Line; } }

        /// <summary>
        /// Traces an ellipse filling Bounds as one move record followed by eight curved records,
        /// each a control delta followed by an anchor delta; the deltas cancel out, so the path
        /// closes up to integer truncation.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] GetOvalEdges()
        {
            Matrix m = new Matrix();
            m.Scale = new PointF(20,20);

            // x, y and z are fractions of the full width or height; z is 0.8535, and it places the
            // start point near the lower right of the box.
            double x = .1465; // length to go in as a % of radius
            double y = .207; // mid-radius vectors (this numbers could be more accurate)
            double z = 1 - (double)x; // factor that represents non-vector distance, a side-length.
            int width=Bounds.Width;
            int height = Bounds.Height;
            Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] edges = new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[9];
            // The start point is worked out in bounds units and then passed through m (scale 20).
            // Example with a 100 by 100 box: (int)(-50 + 85.35) = 35 in both axes.
            edges[0] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(ShapeUtility.ApplyMatrix(new Point((int)(-Bounds.Width / 2 + z * width), (int)(-Bounds.Height / 2 + z * height)), m));
            // The scaling comes after the start point because that point gets its twips from m,
            // while the curve deltas below are built directly from these twip sizes.
            width *= 20;
            height *= 20;
            // With width and height of 2000 twips, the control delta is (-293, 293) and the anchor
            // delta is (-414, 0). The eight segments take turns at these magnitudes and go round
            // the whole box.
            edges[1] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(-x * width), (int)(x * height)), new Size((int)(-y * width), 0));
            edges[2] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(-y * width), 0), new Size((int)(-x * width), (int)(-x * height)));
            edges[3] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(-x * width), (int)(-x*height)), new Size(0, (int)(-y * height)));
            edges[4] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size(0, (int)(-y * height)), new Size((int)(x * width), (int)(-x * height)));
            edges[5] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(x * width), (int)(-x * height)), new Size((int)(y * width), 0));
            edges[6] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(y * width), 0), new Size((int)(x * width), (int)(x * height)));
            edges[7] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size((int)(x * width), (int)(x * height)), new Size(0, (int)(y * height)));
            edges[8] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordCurved(new Size(0, (int)(y * height)), new Size((int)(-x * width), (int)(x * height)));

            return edges;
        }

        /// <summary>
        /// Returns a move and a straight edge for a solid line, or a series of move and dash pairs
        /// for the two dash styles. All of them run from the top-left corner of Bounds to the
        /// bottom-right corner, measured from the centre.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] GetLineEdges()
        {
            Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] edges2=new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] { };
            Matrix m = new Matrix();
            // Scales by 20 and subtracts the centre in twips, so a bounds point becomes an offset
            // from the shape centre, matching the translation in GetMatrix.
            m.Translation =new Point( - 20 * (Bounds.Left + Bounds.Width / 2), - 20 * (Bounds.Top + Bounds.Height / 2));
            m.Scale = new PointF(20,20);
            Matrix m2 = new Matrix();
            m2.Scale =new PointF(20,20);
            // Dash and gap are in bounds units; each is split along the diagonal into x and y twip
            // components in proportion to Width and Height.
            if (this.LineInfo.DashStyle == MsoLineDashStyle.LongDash)
            {
                int dash = 10;
                int gap = 3;
                // dist is the truncated diagonal and divides all four components, so Bounds needs
                // a non-zero diagonal here.
                int dist = (int)MathUtil.GetLineLength(new Point(0, 0), new Point(Bounds.Width, Bounds.Height));
                // Example: a 300 by 400 box gives dist 500, xDash 120, yDash 160, xGap 36 and yGap
                // 48.
                int xDash = (20 * dash * Bounds.Width) / dist;
                int yDash = (20 * dash * Bounds.Height) / dist;
                int xGap = (20 * gap * Bounds.Width) / dist;
                int yGap = (20 * gap * Bounds.Height) / dist;

                // Two records per dash. With dist 500 and a step of 13 this gives 38 dashes (76
                // records), and the remainder at the end, shorter than one dash plus gap, is left
                // undrawn.
                int numDashes = 2 * (dist / (dash + gap));
                edges2 = new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[numDashes];
                for(int i=0;i<edges2.Length/2;i++)
                {
                    // Dash i starts i steps of dash plus gap from the top-left corner; for the 300
                    // by 400 example it starts at (-3000 + 156*i, -4000 + 208*i).
                    edges2[i * 2] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(new Point((20*(-Bounds.Width/2)+(xGap+xDash)*i),20 * (-Bounds.Height / 2) + (yGap + yDash) * i));
                    edges2[i*2+1] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(new Size(xDash, yDash));
                }
            }
            else if (this.LineInfo.DashStyle == MsoLineDashStyle.Dash)
            {
                // Equal dash and gap of 5. The 300 by 400 example gives components (60, 80) for
                // both and 50 dashes, or 100 records.
                int dash = 5;
                int gap = 5;
                int dist = (int)MathUtil.GetLineLength(new Point(0, 0), new Point(Bounds.Width, Bounds.Height));
                int xDash = (20*dash * Bounds.Width) / dist;
                int yDash = (20*dash * Bounds.Height) / dist;
                int xGap = (20 * gap * Bounds.Width) / dist;
                int yGap = (20 * gap * Bounds.Height) / dist;
                
                int numDashes = 2 * (dist / (dash + gap));
                edges2 = new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[numDashes];
                for (int i = 0; i < edges2.Length / 2; i++)
                {
                    edges2[i * 2] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(new Point((20 * (-Bounds.Width / 2) + (xGap + xDash) * i), (20 * (-Bounds.Height / 2) + (yGap + yDash) * i)));
                    edges2[i * 2 + 1] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(new Size(xDash, yDash));
                }
            }
            else
            {
                // Both end points go through m, so the start is the top-left corner relative to
                // the centre, and the straight edge is the delta to the bottom-right corner.
                Point[] pts=new Point[2];
                pts[0] = ShapeUtility.ApplyMatrix(new Point(Bounds.Left, Bounds.Top), m);
                pts[1] = ShapeUtility.ApplyMatrix(new Point(Bounds.Left + Bounds.Width, Bounds.Top + Bounds.Height), m);
                edges2 = new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] { 
                    new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(ShapeUtility.ApplyMatrix(new Point(Bounds.Left, Bounds.Top), m)),
                    new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(ShapeUtility.GetDelta(pts[0],pts[1]))
                    };
            }
            return edges2;
        }

        /// <summary>
        /// Moves to the top-left corner and adds four straight edges, going right, down, left and
        /// up, back to the start. The translation cancels out of every delta, so only the start
        /// point depends on it.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] GetRectangleEdges()
        {
            Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] EdgeVector = new Rendalio.SwfSource.Tags.Shapes.ShapeRecord[5];
            Matrix M = new Matrix();
            M.Translation = new Point(-20 * (this.Bounds.Left + this.Bounds.Width / 2), -20 * (this.Bounds.Top + this.Bounds.Height / 2));
            M.Scale = new PointF(20, 20);
            // Example: Left 10, Top 10, Width 100, Height 50 puts the centre at (1200, 700) twips,
            // so the move goes to (-1000, -500) and the edges are (2000,0), (0,1000), (-2000,0)
            // and (0,-1000).
            EdgeVector[0] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordChange(ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left, this.Bounds.Top), M));
            Point[] T =
            {
                ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left, this.Bounds.Top), M),
                ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left + this.Bounds.Width, this.Bounds.Top), M),
                ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left + this.Bounds.Width, this.Bounds.Top + this.Bounds.Height), M),
                ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left, this.Bounds.Top + this.Bounds.Height), M),
                ShapeUtility.ApplyMatrix(new Point(this.Bounds.Left, this.Bounds.Top), M)
            };
            EdgeVector[1] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(ShapeUtility.GetDelta(T[0], T[1]));
            EdgeVector[2] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(ShapeUtility.GetDelta(T[1], T[2]));
            EdgeVector[3] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(ShapeUtility.GetDelta(T[2], T[3]));
            EdgeVector[4] = new Rendalio.SwfSource.Tags.Shapes.ShapeRecordStraight(ShapeUtility.GetDelta(T[3], T[4]));
            return EdgeVector;
        }
        
        /// <summary>
        /// Chooses the outline for the shape type. Ovals and plain lines without arrowheads get
        /// their own tracing, as long as there is no picture fill; everything else becomes the
        /// bounding rectangle.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.ShapeRecord[] GetEdges(out bool preRotated)
        {
            // preRotated is true exactly when there is a picture fill, whatever outline is then
            // chosen.
            preRotated = false;
            if (FillInfo.ImageInfo != null)
            {
                preRotated = true;
            }
            if (ShapeType == MsoShapeType.AutoShape)
            {
                // An oval with a picture fill falls through to the rectangle outline.
                if ((AutoShapeType == MsoAutoShapeType.Oval) && (FillInfo.ImageInfo == null)) 
                    return GetOvalEdges();
                if (AutoShapeType == MsoAutoShapeType.Mixed) 
                    GetRectangleEdges();
            }
            else if (ShapeType == MsoShapeType.Line && LineInfo.EndArrowheadStyle == MsoArrowheadStyle.None && LineInfo.BeginArrowheadStyle == MsoArrowheadStyle.None && FillInfo.ImageInfo == null)
                return GetLineEdges();
            // Reached by every other case, including arrowed lines and picture-filled lines or
            // ovals.
            return GetRectangleEdges();
        }

        /// <summary>
        /// Returns null when there is no LineInfo or HasLine is false, so the shape has no stroke;
        /// the weight becomes twips, for example 1.5 gives 30.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.LineStyle GetLineStyle(Rendalio.SwfSource.BitStreamWriter writer)
        {
            if (LineInfo != null && LineInfo.HasLine)
            {
                Rendalio.SwfSource.Tags.Shapes.LineStyle ls = new Rendalio.SwfSource.Tags.Shapes.LineStyle((ushort)(LineInfo.LineWeight * 20d), LineInfo.ForeColor);
                return ls;
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no fill. A picture fill becomes a bitmap fill and may write a
        /// bitmap tag to writer. Any other shape except a line gets a linear gradient from fore to
        /// back colour for a gradient fill, else a solid fore colour, and a line gets null even when
        /// HasFill is set.
        /// </summary>
        private Rendalio.SwfSource.Tags.Shapes.FillStyle GetFillStyle(Rendalio.SwfSource.BitStreamWriter writer)
        {
            if (!FillInfo.HasFill)
                return null;
            if (FillInfo.ImageInfo != null)
            {
                Rendalio.SwfSource.Tags.Shapes.BitmapFillStyle fs = new Rendalio.SwfSource.Tags.Shapes.BitmapFillStyle();
                
                string locString = FillInfo.ImageInfo.Location;
                // A non-empty AssetFolder keeps only the file name from the stored location and
                // looks for it in that folder.
                if (!(ConversionContext.Current.ConversionOptions.AssetFolder == "" || ConversionContext.Current.ConversionOptions.AssetFolder == null))
                    locString = Path.Combine(ConversionContext.Current.ConversionOptions.AssetFolder, Path.GetFileName(locString));
                // Cache key of the path plus the shape size, for example "pic.png___200x100"; the
                // same picture at another size gets its own bitmap.
                string informativeString = locString + "___" + Bounds.Width + "x" + Bounds.Height;
                Image img = Image.FromFile(locString);
                using (img)
                {
                    int minX = 0;
                    int minY = 0;
                    Rectangle rect = new Rectangle(Bounds.Left + minX, Bounds.Top + minY, Bounds.Width - minX, Bounds.Height - minY);
                    // Only an image under two pixels in both directions is rejected; a 1 by 300
                    // strip still goes through.
                    if (img.Width < 2 && img.Height < 2)
                        return null;
                    // An image that is not a Bitmap is redrawn onto a new bitmap at six times the
                    // bounds size, so later steps can use pixel access and the encoders.
                    Bitmap oImage = img as Bitmap;
                    try
                    {
                        if (oImage == null)
                        {
                            oImage = new Bitmap(this.Bounds.Width * 6, this.Bounds.Height * 6);
                            using (Graphics g = Graphics.FromImage(oImage))
                            {
                                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                g.DrawImage(img, 0, 0, oImage.Width, oImage.Height);
                            }
                        }
                        // A factor of -1 always stretches. Otherwise the image stretches when it
                        // is smaller than bounds times the factor in either direction: factor 2
                        // with bounds 200x100 and a 300x300 image gives 400 > 300, so it
                        // stretches.
                        bool StretchImage = 
                            ConversionContext.Current.ConversionOptions.ImageSizeFactor == -1 ? 
                            true : 
                            Bounds.Width * ConversionContext.Current.ConversionOptions.ImageSizeFactor > oImage.Width || 
                            Bounds.Height * ConversionContext.Current.ConversionOptions.ImageSizeFactor > oImage.Height;
                        bool SourceContained = false;
                        // Patterned fills recolour the bitmap in place before the cache lookup, so
                        // this pixel loop runs on every call.
                        if (FillInfo.FillType == MsoFillType.Patterned)
                        {
                            Color backColor = FillInfo.BackColor.GetActualColor(ConversionContext.Current.ColorScheme);
                            Color foreColor = FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme);
                            for (int x = 0; x < oImage.Width; x++)
                            {
                                for (int y = 0; y < oImage.Height; y++)
                                {
                                    // A pixel below 128 in all three channels becomes the scheme
                                    // fore colour; every other pixel becomes the back colour.
                                    if (((oImage.GetPixel(x, y).R < 128) && (oImage.GetPixel(x, y).G < 128)) && (oImage.GetPixel(x, y).B < 128))
                                        oImage.SetPixel(x, y, foreColor);
                                    else
                                        oImage.SetPixel(x, y, backColor);
                                }
                            }
                            float wFac = 20;
                            float hFac = 20; 
                            fs.Matrix = new Matrix();
                            // Scale 20 maps one image pixel to one bounds unit, and the
                            // translation puts the image's top-left at the shape's top-left,
                            // relative to the centre.
                            fs.Matrix.Translation = new Point((-20 * (rect.Width / 2)) + (int)(minX * 20), -20 * (rect.Height / 2) + (int)(minY * 20));
                            fs.Matrix.Scale = new PointF(wFac, hFac);
                            fs.Matrix.Rotation = new PointF();
                        }
                        else if (FillInfo.ImageInfo.Tiled)
                        {
                            // The tile is centred on the shape using the image's own size, at one
                            // pixel per unit, and the fill repeats it.
                            fs.Matrix = new Matrix();
                            fs.Matrix.Translation = new Point((-20 * (oImage.Width / 2)) + (int)(minX * 20), -20 * (oImage.Height / 2) + (int)(minY * 20));
                            fs.Matrix.Scale = new PointF(20, 20);
                            fs.Matrix.Rotation = new PointF();
                        }
                        else if (StretchImage || ConversionContext.Current.MediaCache[informativeString] != null)
                        {
                            // Example: rect 200x100 and a 400x400 image give scale (10, 5) and
                            // translation (-2000, -1000), so the image exactly covers the box.
                            fs.Matrix = new Matrix();
                            fs.Matrix.Translation = new Point((-20 * (rect.Width / 2)) + (int)(minX * 20), -20 * (rect.Height / 2) + (int)(minY * 20));
                            fs.Matrix.Scale = new PointF(20f * rect.Width / oImage.Width, 20f * rect.Height / oImage.Height);
                            fs.Matrix.Rotation = new PointF();
                        }
                        else
                        {
                            // The image is large enough, so it is resampled below to bounds times
                            // the factor, and each pixel is drawn at 20 divided by the factor
                            // twips.
                            SourceContained = true;
                            float wFac = 20;
                            float hFac = 20; 
                            fs.Matrix = new Matrix();
                            fs.Matrix.Translation = new Point((-20 * (rect.Width / 2)) + (int)(minX * 20), -20 * (rect.Height / 2) + (int)(minY * 20));
                            // With factor 2 and bounds 200x100, the resampled 400x200 image at
                            // scale 10 spans 4000 by 2000 twips, which matches the shape.
                            fs.Matrix.Scale = new PointF((wFac/(float)ConversionContext.Current.ConversionOptions.ImageSizeFactor), hFac/(float)ConversionContext.Current.ConversionOptions.ImageSizeFactor);
                            fs.Matrix.Rotation = new PointF();
                        }
                        // On a cache hit, the stored fill object, with the matrix and bitmap it
                        // got the first time, replaces the one just built.
                        if (ConversionContext.Current.MediaCache[informativeString] != null)
                            fs = (Rendalio.SwfSource.Tags.Shapes.BitmapFillStyle)ConversionContext.Current.MediaCache[informativeString];
                        else
                        {
                            // The option picks the lossless tag over JPEG; JpegQuality only
                            // applies to the JPEG path.
                            bool useJpeg = !ConversionContext.Current.ConversionOptions.UseLosslessImages;
                            if (SourceContained && rect.Width > 0 && rect.Height > 0)
                            {
                                // Resampled size is rect times the factor, truncated to whole
                                // pixels.
                                using (Bitmap newImage = new Bitmap((int)(rect.Width * ConversionContext.Current.ConversionOptions.ImageSizeFactor), (int)(rect.Height * ConversionContext.Current.ConversionOptions.ImageSizeFactor)))
                                {
                                    using (Graphics g = Graphics.FromImage(newImage))
                                        g.DrawImage(oImage, 0, 0, (int)(rect.Width * ConversionContext.Current.ConversionOptions.ImageSizeFactor), (int)(rect.Height * ConversionContext.Current.ConversionOptions.ImageSizeFactor));
                                    if (!useJpeg)
                                    {
                                        Rendalio.SwfSource.Tags.Bitmaps.DefineBitsLossless2 lossless = new Rendalio.SwfSource.Tags.Bitmaps.DefineBitsLossless2();
                                        // Each embedded bitmap takes a fresh character ID, and the
                                        // tag is written right away, before the fill that refers
                                        // to it is returned.
                                        lossless.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                                        lossless.Data = Rendalio.SwfSource.Tags.Bitmaps.LosslessBitmapData.FromBitmap(newImage);
                                        fs.Bitmap = lossless;
                                        writer.Write(lossless);
                                    }
                                    else
                                    {
                                        Rendalio.SwfSource.Tags.Bitmaps.DefineBitsJpeg3 jpeg = new Rendalio.SwfSource.Tags.Bitmaps.DefineBitsJpeg3();
                                        jpeg.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                                        jpeg.Data = Rendalio.SwfSource.Tags.Bitmaps.JpegBitmapData.FromBitmap(newImage, ConversionContext.Current.ConversionOptions.JpegQuality);
                                        fs.Bitmap = jpeg;
                                        writer.Write(jpeg);
                                    }
                                }
                            }
                            else if (!useJpeg)
                            {
                                // Here the bitmap is embedded at its own pixel size; the fill
                                // matrix chosen above does the scaling.
                                Rendalio.SwfSource.Tags.Bitmaps.DefineBitsLossless2 lossless = new Rendalio.SwfSource.Tags.Bitmaps.DefineBitsLossless2();
                                lossless.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                                lossless.Data = Rendalio.SwfSource.Tags.Bitmaps.LosslessBitmapData.FromBitmap(oImage);
                                fs.Bitmap = lossless;
                                writer.Write(lossless);
                            }
                            else
                            {
                                Rendalio.SwfSource.Tags.Bitmaps.DefineBitsJpeg3 jpeg = new Rendalio.SwfSource.Tags.Bitmaps.DefineBitsJpeg3();
                                jpeg.CharacterID = (ushort)ConversionContext.Current.GetNextID();
                                jpeg.Data = Rendalio.SwfSource.Tags.Bitmaps.JpegBitmapData.FromBitmap(oImage, ConversionContext.Current.ConversionOptions.JpegQuality);
                                fs.Bitmap = jpeg;
                                writer.Write(jpeg);
                            }
                            // Stored only after the tag is written, so every later hit reuses a
                            // bitmap that has already been emitted.
                            ConversionContext.Current.MediaCache[informativeString] = fs;
                        }
                    }
                    finally
                    {
                        // Releases the bitmap used for encoding; when the loaded image was already
                        // a Bitmap, this is the same object the using block also disposes.
                        if (oImage != null)
                            oImage.Dispose();
                    }
                }
                // On a cache hit, this sets the type on the shared cached object.
                fs.Type = FillInfo.ImageInfo.Tiled ? Rendalio.SwfSource.Tags.Shapes.BitmapFillType.RepeatingBitmap : Rendalio.SwfSource.Tags.Shapes.BitmapFillType.ClippedBitmap;
                return fs;
            }
            else if (this.ShapeType != MsoShapeType.Line)
            {
                // The fore colour is resolved against the current colour scheme.
                if (FillInfo is GradientFillInfo)
                {
                    Rendalio.SwfSource.Tags.Shapes.GradientFillStyle gs = new Rendalio.SwfSource.Tags.Shapes.GradientFillStyle(Rendalio.SwfSource.Tags.Shapes.GradientType.Linear);
                    gs.GradientRecords.Add(new Rendalio.SwfSource.Tags.Shapes.GradientRecord(0, FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme)));
                    gs.GradientRecords.Add(new Rendalio.SwfSource.Tags.Shapes.GradientRecord(255, FillInfo.BackColor.GetActualColor(ConversionContext.Current.ColorScheme)));
                    gs.Matrix = ((GradientFillInfo)FillInfo).GetMatrix(this);
                    return gs;
                }
                Color color = FillInfo.ForeColor.GetActualColor(ConversionContext.Current.ColorScheme);
                return new Rendalio.SwfSource.Tags.Shapes.SolidFillStyle(color);
            }
            else
                return null;
        }

        /// <summary>
        /// Same as the two-argument form with initiallyVisible false.
        /// </summary>
        public Rendalio.SwfSource.Tags.Display.PlaceObject2 GetRestingPlacement(bool rotate)
        {
            return this.GetRestingPlacement(rotate, false);
        }

        /// <summary>
        /// Builds the placement from GetMatrix and then negates the scale axes for the flip flags,
        /// unless GetMatrix already applied them (rotate true for a shape that is not a line).
        /// </summary>
        public Rendalio.SwfSource.Tags.Display.PlaceObject2 GetRestingPlacement(bool rotate, bool initiallyVisible)
        {
            Rendalio.SwfSource.Tags.Display.PlaceObject2 po = new Rendalio.SwfSource.Tags.Display.PlaceObject2();
            if (!this.IsBackground && !initiallyVisible)
            {
                // Non-background shapes that are not initially visible are placed with an alpha
                // multiplier of 0 and colour multipliers of 256, which is 1.0 in the 8.8
                // fixed-point format, so colours stay the same but the shape is fully transparent.
                po.ColorTransform = new Rendalio.SwfSource.ColorTransformWithAlpha();
                po.ColorTransform.Add = Rendalio.SwfSource.TransformColor.Empty;
                po.ColorTransform.Multiply = Rendalio.SwfSource.TransformColor.FromArgb(0, 256, 256, 256);
            }
            po.Matrix = GetMatrix(rotate);
            if (HorizontalFlip && (!rotate || ShapeType == MsoShapeType.Line))
                po.Matrix.Scale = new PointF(-po.Matrix.Scale.X, po.Matrix.Scale.Y);
            if (VerticalFlip && (!rotate || ShapeType == MsoShapeType.Line))
                po.Matrix.Scale = new PointF(po.Matrix.Scale.X, -po.Matrix.Scale.Y);
            return po;
        }
    }

    /// <summary>
    /// Sixteen colour slots addressed by scheme index; a slot never set reads as default(Color).
    /// </summary>
    public class ColorScheme
    {
        /// <summary>
        /// The slot is the enum's numeric value, so values above 15 throw IndexOutOfRangeException.
        /// </summary>
        public Color this[PpColorSchemeIndex i]
        {
            get { return _colors[Convert.ToInt32(i)]; }
            set { _colors[Convert.ToInt32(i)] = value; }
        }
        private Color[] _colors = new Color[16];
    }
}
