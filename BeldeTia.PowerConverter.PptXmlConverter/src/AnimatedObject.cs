/*
 * Holds the animatable state of one shape as plain properties that Animation writes through
 * reflection by name, so an animation's Property string must match one of these property names
 * exactly. Most setters append the property name to Dirty only when the value actually changes.
 * AnimationEngine clears Dirty on every object at the start of each frame, so once a frame's
 * animations have run, Dirty lists just what changed in that frame.
 */
namespace BeldeTia.PowerConverter.PptXmlConverter
{
	using System;
	using System.Drawing;
	using System.Collections;

	public class AnimatedObject
	{
		public string Name;
		
		public bool Placed
		{
			get { return _placed; }
			set { _placed=value; }
		}
		bool _placed = false;

		/// <summary>
		/// Matches by string, so prop must be spelled the way a setter adds it, such as "X" or
		/// "Alpha"; a name can appear more than once if the value changed twice since the last
		/// clear.
		/// </summary>
		public bool IsDirty(string prop)
		{
			return  Dirty.Contains(prop);
		}

		public int Visibility
		{
			get { return _visibility; }
			set { if ( _visibility != value ) Dirty.Add("Visibility"); _visibility = value; }
		}

		public int Brightness
		{
			get { return _brightness; }
			set { if ( _brightness != value ) Dirty.Add("Brightness"); _brightness = value; }
		}
		
		/// <summary>
		/// ShearX and ShearY, like ID and Source below, never touch Dirty, so IsDirty cannot see
		/// changes to them.
		/// </summary>
		public double ShearX
		{
			get { return _shearX; }
			set { _shearX = value; }
		}
		
		public double ShearY
		{
			get { return _shearY; }
			set { _shearY = value; }
		}
		
		public int ColorR
		{
			get { return _colorR; }
			set { if ( _colorR != value ) Dirty.Add("ColorR"); _colorR = value; }
		}
		
		public int ColorG
		{
			get { return _colorG; }
			set { if ( _colorG != value ) Dirty.Add("ColorG"); _colorG = value; }
		}
		
		public int ColorB
		{
			get { return _colorB; }
			set { if ( _colorB != value ) Dirty.Add("ColorB"); _colorB = value; }
		}
		
		public int Ratio
		{
			get { return _ratio; }
			set { if ( _ratio != value ) Dirty.Add("Ratio"); _ratio = value; }
		}

		public int X
		{
			get { return _x; }
			set { if ( _x != value ) Dirty.Add("X"); _x = value; }
		}
		
		public int Y
		{
			get { return _y; }
			set { if ( _y != value ) Dirty.Add("Y"); _y = value; }
		}
		
		public int Rotation
		{
			get { return _rotation; }
			set { if ( _rotation != value ) Dirty.Add("Rotation"); _rotation = value; }
		}
		
		public double ScaleY
		{
			get { return _scaleY; }
			set { if ( _scaleY != value ) Dirty.Add("ScaleY"); _scaleY = value; }
		}
		
		public int Width
		{
			get { return _width; }
			set { if ( _width != value ) Dirty.Add("Width"); _width = value; }
		}
		
		public int Height
		{
			get { return _height; }
			set { if ( _height != value ) Dirty.Add("Height"); _height = value; }
		}
		
		public double ScaleX
		{
			get { return _scaleX; }
			set { if ( _scaleX != value ) Dirty.Add("ScaleX"); _scaleX = value; }
		}
		
		public ushort Depth
		{
			get { return _depth; }
			set { if ( _depth != value ) Dirty.Add("Depth"); _depth = value; }
		}
		
		public System.Drawing.Rectangle Bounds
		{
			get { return _bounds; }
			// Unlike the other tracked setters, this marks Bounds dirty on every assignment, even
			// when the rectangle is unchanged.
			set { Dirty.Add("Bounds"); _bounds = value; }
		}

		public ushort ID
		{
			get { return _id; }
			set { _id = value; }
		}
		
		public object Source
		{
			get { return _source; }
			set { _source = value; }
		}
		
		int _visibility = 0;
		int _brightness = 255;
		double _shearX = 0.0;
		double _shearY = 0.0;
		/// <summary>
		/// Fields starting at -1 make the first assignment of any non-negative value count as a
		/// change.
		/// </summary>
		int _colorR = -1;
		int _colorG = -1;
		int _colorB = -1;
		public int ClipDepth = -1;
		public ArrayList Dirty = new ArrayList();
		int _ratio = -1;
		double _scaleY = 1.0;
		int _width = -1;
		int _height = -1;
		double _scaleX = 1.0;

		public int Alpha
		{
			get { return _alpha; }
			set { if ( _alpha != value ) Dirty.Add("Alpha"); _alpha = value; }
		}
		int _alpha = -1;
		int _x;
		int _y;
		int _rotation = 0;
		ushort _depth;
		Rectangle _bounds;
		ushort _id;
		object _source;
	}
}
