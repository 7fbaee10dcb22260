using System;
#if FULL
#else
#endif
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = Rendalio.SwfSource.Matrix;
using System.Drawing.Imaging;
//-----------namespaces from rendalio  libs--------//
using Rendalio.SwfSource;
using Rendalio.SwfSource.Tags;
using Rendalio.SwfSource.Tags.Actions;
using Rendalio.SwfSource.Tags.Display;
using Rendalio.SwfSource.Tags.Movie;
using Rendalio.SwfSource.Tags.Control;
//--------------------------//
#if CSCompiler
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Checksums;
#else
#endif
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	#region Interface
    public partial class PptXmlConverter : IPptXmlConverter
	{
		#region Events
		#region Event Triggers
		
        private void AnimateSlide(object sender, AnimateEventArgs e)
        {
            DefineSprite spr = e.Parameters as DefineSprite;

            if (e.Target == null)
            {
                if (e.Type == AnimateType.Stop)
                {
                    DoAction action = new DoAction();
                    action.Actions.Add(new SimpleActionRecord(ActionCode.Stop));

                    spr.Tags.Add(action);
                }
                else if (e.Type == AnimateType.Label)
                {
                    LabelFrame lf = new LabelFrame();
                    lf.Label = e.ExtraData as String;
                    spr.Tags.Add(lf);
                }
                else if (e.Type == AnimateType.Action)
                {
                    spr.Tags.Add(e.ExtraData as DoAction);
                }
                else
                {
                    spr.Tags.Add(new ShowFrame());
                }
            }
            else if (e.Target is AnimatedObject)
            {
                AnimatedObject o = e.Target as AnimatedObject;

                ShapeInfo shape = o.Source as ShapeInfo;
                if (e.Type == AnimateType.Move || e.Type == AnimateType.Show)
                {
                    PlaceObject2 po = new PlaceObject2();
                    po.Depth = o.Depth;
                    po.HasCharacterID = true;
                    po.CharacterID = o.ID;
                    if (ConversionContext.Current.InstanceNames[o.ID] != null)
                        po.Name = ConversionContext.Current.InstanceNames[o.ID].ToString();
                    foreach (ClipActionRecord c in e.ClipActions)
                    {
                        po.ClipActions.Add(c);
                    }

                    
                    if (o.ClipDepth != -1)
                    {
                        po.ClipDepth = (ushort)o.ClipDepth;
                        po.HasClipDepth = true;
                    }

                    po.Move = (e.Type == AnimateType.Move);

                    if (o.Ratio != -1)
                    {
                        po.Ratio = (ushort)o.Ratio;
                        po.HasRatio = true;
                    }

                    //Check if manual alpha was set, or if it was left to be set by us
                    if (o.Alpha != -1 && o.IsDirty("Alpha") || o.ColorR != -1 || o.ColorB != -1 || o.ColorG != -1 || o.IsDirty("ColorR") || o.IsDirty("ColorG") || o.IsDirty("ColorB") || o.IsDirty("Brightness") || o.IsDirty("Visibility"))
                    {
                        ColorTransformWithAlpha cx = new ColorTransformWithAlpha();
                        cx.Multiply = new Rendalio.SwfSource.TransformColor();
                        if (o.Visibility == 0)
                            cx.Multiply = Rendalio.SwfSource.TransformColor.FromArgb(0, 255, 255, 255);
                        else
                        {
                            if (o.Source != null && ((ShapeInfo)o.Source).FillInfo != null && ConversionContext.Current.TextGroupMappings[o.ID] == null)
                                if (ConversionContext.Current.TextGroupMappings[o.ID] == null)
                                    cx.Multiply = Rendalio.SwfSource.TransformColor.FromArgb(o.Alpha != -1 ? Math.Min(255, o.Alpha * ((ShapeInfo)o.Source).FillInfo.Transparency / 255) : 255, o.Brightness, o.Brightness, o.Brightness);
                                else
                                    cx.Multiply = Rendalio.SwfSource.TransformColor.FromArgb((o.Alpha != -1 ? Math.Min(255, o.Alpha * 255) : 255), 255, 255, 255);
                            else
                                cx.Multiply = Rendalio.SwfSource.TransformColor.FromArgb((o.Alpha != -1 ? Math.Min(255, o.Alpha) : 255), 255, 255, 255);

                            if (o.ColorR != -1 || o.ColorB != -1 || o.ColorG != -1)
                            {
                               cx.Multiply = Rendalio.SwfSource.TransformColor.FromArgb(cx.Multiply.A, 0, 0, 0);

                                cx.Add = Rendalio.SwfSource.TransformColor.FromArgb(0, o.ColorR, o.ColorG, o.ColorB);
                            }
                        }
                        po.ColorTransform = cx;
                    }

                    double sx = 1d;
                    if (o.Width != -1 && !o.IsDirty("ScaleX"))
                        sx = (double)o.Width / (shape.Bounds.Width * 20);
                    else
                    {
                        if (o.IsDirty("ScaleX"))
                            o.Width = -1;

                        sx = o.ScaleX;
                    }

                    double sy = 1d;
                    if (o.Height != -1 && !o.IsDirty("ScaleY"))
                        sy = (double)o.Height / (shape.Bounds.Height * 20);
                    else
                    {
                        if (o.IsDirty("ScaleY"))
                            o.Height = -1;

                        sy = o.ScaleY;
                    }
                    if (sx == 0)
                        sx = 0.0001;
                    if (sy == 0)
                        sy = 0.0001;

                    if (double.IsNaN(sy))
                        sy = 1d;
                    if (double.IsNaN(sx))
                        sx = 1d;
                    po.Matrix = new Matrix();
                    po.Matrix.Scale = new PointF((float)sx, (float)sy);

                    int rotation = o.Rotation;

                    Matrix auxMatrix = new Matrix();
                    auxMatrix.Scale = new PointF((float)Math.Cos(rotation * Math.PI / 180), (float)Math.Cos(rotation * Math.PI / 180));
                    auxMatrix.Rotation = new PointF((float)Math.Sin(rotation * Math.PI / 180), (float)-Math.Sin(rotation * Math.PI / 180));

                    po.Matrix = ShapeUtility.MultiplyMatricies(auxMatrix, po.Matrix);

                    Point p = new Point(o.X, o.Y);

                    //Get Center of it

                    int w2 = o.Bounds.Left + o.Bounds.Width / 2;
                    int h2 = o.Bounds.Top + o.Bounds.Height / 2;

                    Point pp = new Point((int)(h2 * po.Matrix.Rotation.Y - (w2 - w2 * po.Matrix.Scale.X)), (int)(w2 * po.Matrix.Rotation.X - (h2 - h2 * po.Matrix.Scale.Y)));

                    po.Matrix = new Matrix();
                    po.Matrix.Scale = new PointF((float)sx, (float)sy); 
                    if (shape != null)
                    {
                        rotation = (int)shape.Rotation;
                        rotation = (int)(shape.Rotation + o.Rotation);
                    }
                    else
                        rotation = o.Rotation;

                    auxMatrix = new Matrix();
                    auxMatrix.Scale = new PointF((float)Math.Cos(rotation * Math.PI / 180), (float)Math.Cos(rotation * Math.PI / 180));
                    auxMatrix.Rotation = new PointF((float)Math.Sin(rotation * Math.PI / 180), (float)-Math.Sin(rotation * Math.PI / 180));

                    po.Matrix = ShapeUtility.MultiplyMatricies(auxMatrix, po.Matrix);

                    po.Matrix.Translation = new Point(p.X - pp.X, p.Y - pp.Y);

                    po.Matrix.Rotation = new PointF((float)(po.Matrix.Rotation.X + o.ShearY), (float)(po.Matrix.Rotation.Y + o.ShearX));

                    if (o.Visibility == 0)
                        po.Matrix.Translation = new Point(30000, 30000);

                    if (shape != null && ConversionContext.Current.TextGroupMappings[o.ID] == null)
                    {
                        if (shape.HorizontalFlip)
                            po.Matrix.Scale = new PointF(po.Matrix.Scale.X * -1, po.Matrix.Scale.Y);
                        if (shape.VerticalFlip)
                            po.Matrix.Scale = new PointF(po.Matrix.Scale.X, po.Matrix.Scale.Y * -1);
                    }
                    if (o.Placed && !o.IsDirty("Visibility") && !o.IsDirty("Height") && !o.IsDirty("Width") && !o.IsDirty("X") && !o.IsDirty("Y") && !o.IsDirty("ScaleX") && !o.IsDirty("ScaleY") && !o.IsDirty("Rotation") && e.Type == AnimateType.Move && o.ShearX ==0 && o.ShearY ==0)
                        po.Matrix = null;
                    if (!o.Placed)
                        o.Placed = true;

                    if (!po.Move)
                        po.Name = o.Name;
                    if (po.Matrix != null || po.ColorTransform != null || po.HasRatio)
                        spr.Tags.Add(po);
                }
                else
                {
                    //Remove
                    AnimatedObject obj = e.Target as AnimatedObject;
                    RemoveObject ro = new RemoveObject();
                    ro.Depth = obj.Depth;
                    ro.CharacterID = obj.ID;
                    spr.Tags.Add(ro);
                }
            }
        }
        
		#endregion
		#endregion
	}
	#endregion
}
