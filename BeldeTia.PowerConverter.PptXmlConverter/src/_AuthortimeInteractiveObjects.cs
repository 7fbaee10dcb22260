/*
 * Evaluates the value strings of slide animation keyframes against one shape's bounds and the
 * slide or presentation size, and returns numbers scaled by 20. It also splits motion path strings
 * into move, line and curve segments. PropertyEffectPoint holds one keyframe and passes its Value
 * string to PropertyEvaluator.GetValue with the shape it animates. GetValue checks the string
 * against a fixed chain of exact forms, then prefixes, then suffixes, then the visibility
 * keywords, then a plain number. MotionPath.GetPath reads a path string token by token and tracks
 * the pen position, so each curve knows where it starts.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace BeldeTia.PowerConverter.PptXmlConverter
{
    /// <summary>
    /// Stateless evaluator. Every result reads the shape's Bounds, ConversionContext.Current, or
    /// both, so a conversion context has to be current before any call.
    /// </summary>
    public class PropertyEvaluator
    {
        /// <summary>
        /// Parses a plain number or a single fraction. "3" gives 3 and "1/2" gives 0.5. Because the
        /// division is done on doubles, "1/0" gives infinity and throws nothing.
        /// </summary>
        static private double convertToDouble(string s)
        {
            try
            {
                string[] pars = s.Split('/');
                if (pars.Length == 1) return Convert.ToDouble(s);
                else if (pars.Length == 2) return Convert.ToDouble(pars[0]) / Convert.ToDouble(pars[1]);
            }catch{}
            // Reached when the string has three or more '/' pieces, or when a parse inside the try
            // failed, so malformed input quietly gives 0 and not an error.
            return 0;
        }
        /// <summary>
        /// Order matters here, because the first branch that matches wins. For example,
        /// "#ppt_x+0.1" must not be caught by a shorter exact test, and the suffix tests only run
        /// after every prefix test has failed. The worked base case is "#ppt_x" for a shape with
        /// Left 100 and Width 50, which gives (100 + 25) * 20 = 2500, the horizontal centre.
        /// </summary>
        static public double GetValue(AnimatedObject shapeObj, string value)
        {
            // If Source is not a ShapeInfo, shape is null. Then any branch that reads Bounds
            // throws NullReferenceException. Only "visible", "hidden" and plain numbers avoid
            // touching it.
            ShapeInfo shape = shapeObj.Source as ShapeInfo;
            //Special Processing: (2.55*#ppt_x), discard the enclosing ().
            
            if (value.StartsWith("(") && value.EndsWith(")")) value = value.Substring(1, value.Length - 2);

            // Only one leading minus is stripped, and only after the outer parentheses are
            // removed. So "(-#ppt_w)" becomes width * 20 * -1. "-(#ppt_w)" keeps its parentheses
            // and falls through to the numeric parse, which throws. Some branches multiply by neg
            // and others ignore it.
            double neg = 1;
            if (value.StartsWith("-"))
            {
                neg = -1; value = value.Substring(1);
            }
            // The four base tokens are the centre x, width, height and centre y of the shape. Each
            // is accepted with or without the leading '#'.
            if (value == "#ppt_x" || value == "ppt_x")
                return (shape.Bounds.Left + shape.Bounds.Width / 2) * 20 * neg;
            else if (value == "#ppt_w" || value == "ppt_w")
                return shape.Bounds.Width * 20 * neg;
            else if (value == "#ppt_h" || value == "ppt_h")
                return shape.Bounds.Height * 20 * neg;
            else if (value == "#ppt_y" || value == "ppt_y")
                return (shape.Bounds.Top + shape.Bounds.Height / 2) * 20 * neg;
            else if (value == "#ppt_h/3+#ppt_w*0.1")
                return shape.Bounds.Height * 20 / 3 + shape.Bounds.Width * 20 / 10;
            else if (value == "1+#ppt_h/2" || value == "1+ppt_h/2")
                return ConversionContext.Current.ConversionOptions.ActualHeight * 20 + shape.Bounds.Height * 20;
            else if (value == "1+#ppt_w/2" || value == "1+ppt_w/2")
                return ConversionContext.Current.ConversionOptions.ActualWidth * 20 + shape.Bounds.Width * 20;
            else if (value == "0-#ppt_w/2" || value == "0-ppt_w/2")
                return -shape.Bounds.Width * 20; 
            else if (value == "0-#ppt_h/2" || value == "0-ppt_h/2")
                return -shape.Bounds.Height * 20; 
            else if (value == "#ppt_x-#ppt_w/2")
                return shape.Bounds.Left * 20;
            else if (value == "#ppt_y-#ppt_h/2")
                return shape.Bounds.Top * 20;
            else if (value == "#ppt_x+#ppt_w/2")
                return (shape.Bounds.Left + shape.Bounds.Width) * 20;
            else if (value == "#ppt_y+#ppt_h/2")
                return (shape.Bounds.Top + shape.Bounds.Height) * 20;
            else if (value == "(6*min(max(#ppt_w*#ppt_h,.3),1)-7.4)/-.7*#ppt_w")
                return shape.Bounds.Width * 20 * 2;
            else if (value == "1+(6*min(max(#ppt_w*#ppt_h,.3),1)-7.4)/-.7*#ppt_h/2")
                return ConversionContext.Current.Presentation.Height * 20 + (int)(6 * Math.Min(Math.Max(shape.Bounds.Width * 20 * shape.Bounds.Height * 20, ConversionContext.Current.Presentation.Width * 20 * .3), ConversionContext.Current.Presentation.Width * 20) - ConversionContext.Current.Presentation.Width * 20 * 7.4) / (- .7 * ConversionContext.Current.Presentation.Width * 20d) * shape.Bounds.Height * 20d/2; 
            else if (value == "(6*min(max(#ppt_w*#ppt_h,.3),1)-7.4)/-.7*#ppt_h")
                return shape.Bounds.Height * 20 * 2; 
            else if (value == "#ppt_y-(0.354*#ppt_w-0.172*#ppt_h)")
                return (shape.Bounds.Top + shape.Bounds.Height - (0.354 * shape.Bounds.Width - 0.172 * shape.Bounds.Height)) * 20;
            else if (value == "#ppt_y-(0.354*#ppt_w-0.172*#ppt_h)-#ppt_h/2")
                return (shape.Bounds.Top + shape.Bounds.Height - (0.354 * shape.Bounds.Width - 0.172 * shape.Bounds.Height) - shape.Bounds.Height/2) * 20;
            else if (value.StartsWith("#ppt_w+"))
                return (int)(shape.Bounds.Width * 20 + shape.Bounds.Width * Convert.ToDouble(value.Replace("#ppt_w+", "")) * 20);
            else if (value.StartsWith("#ppt_w-"))
                return (int)(shape.Bounds.Width * 20 - shape.Bounds.Width * Convert.ToDouble(value.Replace("#ppt_w-", "")) * 20);
            else if (value.StartsWith("#ppt_h+"))
                return (int)(shape.Bounds.Height * 20 + shape.Bounds.Height * Convert.ToDouble(value.Replace("#ppt_h+", "")) * 20);
            else if (value.StartsWith("#ppt_h-"))
                return (int)(shape.Bounds.Height * 20 - shape.Bounds.Height * Convert.ToDouble(value.Replace("#ppt_h-", "")) * 20);
            else if (value.StartsWith("#ppt_x+"))
            {
                // The part after "#ppt_x+" is a fraction of ActualWidth added to the centre x.
                // With Left 100, Width 50 and ActualWidth 720, "#ppt_x+0.1" gives 2500 + 0.1 * 720
                // * 20 = 3940, cut to an int.
                string pars = value.Replace("#ppt_x+", "");
                if (pars.IndexOf("+") != -1)
                {                    
                    // Two summands such as "0.1+0.2" are added before scaling. Only the first two
                    // '+' pieces are read, so a third piece is ignored.
                    string[] parg1 = pars.Split('+');
                    // The cast to int truncates toward zero, so the offset loses any fractional
                    // part before it is returned as a double.
                    return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 + (Convert.ToDouble(parg1[0]) + Convert.ToDouble(parg1[1])) * ConversionContext.Current.ConversionOptions.ActualWidth * 20);
                }
                else
                    return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 + Convert.ToDouble(pars) * ConversionContext.Current.ConversionOptions.ActualWidth * 20);
            }
            else if (value.StartsWith("#ppt_x-"))
                return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 - Convert.ToDouble(value.Replace("#ppt_x-", "")) * ConversionContext.Current.ConversionOptions.ActualWidth * 20);
            else if (value.StartsWith("ppt_x+"))
            {
                // Same handling as the '#' form above, for strings that come without the leading
                // '#'.
                string pars = value.Replace("ppt_x+", "");
                if (pars.IndexOf("+") != -1)
                {
                    string[] parg1 = pars.Split('+');
                    return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 + (Convert.ToDouble(parg1[0]) + Convert.ToDouble(parg1[1])) * ConversionContext.Current.ConversionOptions.ActualWidth * 20);
                }
                else
                    return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 + Convert.ToDouble(pars) * ConversionContext.Current.ConversionOptions.ActualWidth * 20);
            }
            else if (value.StartsWith("ppt_x-"))
                return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) * 20 - Convert.ToDouble(value.Replace("ppt_x-", "")) * ConversionContext.Current.ConversionOptions.ActualWidth * 20); 
            else if (value.StartsWith("#ppt_x*"))
                    return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) *20* Convert.ToDouble(value.Replace("#ppt_x*", "")))*neg;
            else if (value.StartsWith("#ppt_x/"))
                return (int)((shape.Bounds.Left + shape.Bounds.Width / 2) *20/ Convert.ToDouble(value.Replace("#ppt_x/", ""))) * neg;
            else if (value.StartsWith("#ppt_y+"))
                return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 + Convert.ToDouble(value.Replace("#ppt_y+", "")) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
            else if (value.StartsWith("#ppt_y-"))
            {
                string pars = value.Replace("#ppt_y-", "");
                if (pars.IndexOf("-") != -1)
                {
                    string[] parg1 = pars.Split('-');
                    return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 - (Convert.ToDouble(parg1[0]) + Convert.ToDouble(parg1[1])) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
                }
                else
                    return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 - Convert.ToDouble(pars) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
            }
            else if (value.StartsWith("ppt_y+"))
                return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 + Convert.ToDouble(value.Replace("ppt_y+", "")) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
            else if (value.StartsWith("ppt_y-"))
            {
                // Same split rule as the '#' form. The remainder "a-b" subtracts (a + b) of
                // ActualHeight from the vertical centre.
                string pars = value.Replace("ppt_y-", "");
                if (pars.IndexOf("-") != -1)
                {
                    string[] parg1 = pars.Split('-');
                    return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 - (Convert.ToDouble(parg1[0]) + Convert.ToDouble(parg1[1])) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
                }
                else
                    return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20 - Convert.ToDouble(pars) * ConversionContext.Current.ConversionOptions.ActualHeight * 20);
            }
            else if (value.StartsWith("#ppt_y*"))
                return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20* Convert.ToDouble(value.Replace("#ppt_y*", ""))) * neg;
            else if (value.StartsWith("#ppt_y/"))
                return (int)((shape.Bounds.Top + shape.Bounds.Height / 2) * 20/ Convert.ToDouble(value.Replace("#ppt_y/", ""))) * neg;
            else if (value.StartsWith("#ppt_w*"))
                return (int)(shape.Bounds.Width * 20 * convertToDouble(value.Replace("#ppt_w*", ""))) * neg;
            else if (value.StartsWith("#ppt_w/"))
                return (int)(shape.Bounds.Width * 20/ convertToDouble(value.Replace("#ppt_w/", ""))) * neg;
            else if (value.StartsWith("#ppt_h*"))
                return (int)(shape.Bounds.Height * 20 * convertToDouble(value.Replace("#ppt_h*", ""))) * neg;
            else if (value.StartsWith("#ppt_h/"))
                return (int)(shape.Bounds.Height * 20/ convertToDouble(value.Replace("#ppt_h/", ""))) * neg;
            else if (value.StartsWith("ppt_w*"))
                return (int)(shape.Bounds.Width * 20 * convertToDouble(value.Replace("ppt_w*", ""))) * neg;
            else if (value.StartsWith("ppt_w/"))
                return (int)(shape.Bounds.Width * 20 / convertToDouble(value.Replace("ppt_w/", ""))) * neg;
            else if (value.StartsWith("ppt_w+"))
                return (int)(shape.Bounds.Width * 20 + ConversionContext.Current.Presentation.Width * 20 * convertToDouble(value.Replace("ppt_w+", ""))) * neg;
            else if (value.StartsWith("ppt_h*"))
                return (int)(shape.Bounds.Height * 20 * convertToDouble(value.Replace("ppt_h*", ""))) * neg;
            else if (value.StartsWith("ppt_h/"))
                return (int)(shape.Bounds.Height * 20 / convertToDouble(value.Replace("ppt_h/", ""))) * neg;
            else if (value.StartsWith("ppt_h+"))
                return (int)(shape.Bounds.Height * 20 + ConversionContext.Current.Presentation.Height * 20 * convertToDouble(value.Replace("ppt_h+", "")));
            else if (value.EndsWith("*#ppt_w"))
                return (int)(shape.Bounds.Width * 20 * convertToDouble(value.Replace("*#ppt_w", ""))) * neg;
            else if (value.EndsWith("/#ppt_w"))
                return (int)(shape.Bounds.Width * 20 / convertToDouble(value.Replace("/#ppt_w", ""))) * neg;
            else if (value.EndsWith("*#ppt_h"))
                return (int)(shape.Bounds.Height * 20 * convertToDouble(value.Replace("*#ppt_h", ""))) * neg;
            else if (value.EndsWith("/#ppt_h"))
                return (int)(shape.Bounds.Height * 20 / convertToDouble(value.Replace("/#ppt_h", ""))) * neg;
            else if (value.EndsWith("/ppt_w"))
                return (int)(shape.Bounds.Width * 20 / convertToDouble(value.Replace("/ppt_w", ""))) * neg;
            else if (value.EndsWith("*ppt_w"))
                return (int)(shape.Bounds.Width * 20 * convertToDouble(value.Replace("*ppt_w", ""))) * neg;
            else if (value.EndsWith("*ppt_h"))
                return (int)(shape.Bounds.Height * 20 * convertToDouble(value.Replace("*ppt_h", ""))) * neg;
            else if (value.EndsWith("/ppt_h"))
                return (int)(shape.Bounds.Height * 20 / convertToDouble(value.Replace("/ppt_h", ""))) * neg;
            else if (value == "visible")
                return 255;
            else if (value == "hidden")
                return 0;
            else
            {
                // Last resort: a bare number, parsed with the current culture, with the stripped
                // minus sign applied again. So "-0.5" returns -0.5.
                try
                {
                    return Convert.ToDouble(value) * neg;
                }
                catch
                {
                    // Any parse failure is replaced by a general Exception that carries the
                    // offending string. The original exception type and stack are not kept.
                    throw new Exception("Unrecognized string: " + value);
                }
            }
        }
    }
    /// <summary>
    /// One keyframe of a property animation, read from and written to XML attributes.
    /// </summary>
    public class PropertyEffectPoint
    {
        [XmlAttributeAttribute] public string Formula;
        [XmlAttributeAttribute] public double Time;
        /// <summary>
        /// The formula string that GetRealValue passes to PropertyEvaluator.GetValue. It must be
        /// one of the forms GetValue accepts, or evaluation throws.
        /// </summary>
        [XmlAttributeAttribute] public string Value;

        /// <summary>
        /// Evaluates Value afresh on every call, against the shape's current bounds and the current
        /// conversion context. Nothing is cached.
        /// </summary>
        public double GetRealValue(AnimatedObject shape) { return PropertyEvaluator.GetValue(shape, Value); }
    }

    /// <summary>
    /// One segment of a motion path. PathType decides how many of the V fields are meaningful.
    /// </summary>
    public class MotionPath
    {
        public MotionPathType PathType;
        /// <summary>
        /// For Move and Line, V1 and V2 are the target point. For Curve, V1 and V2 are the start
        /// point copied from the previous segment's end. V3 to V6 are the next four numbers in
        /// order, and V7 and V8 are the end point.
        /// </summary>
        public double V1, V2, V3, V4, V5, V6, V7, V8;

        /// <summary>
        /// A null string yields an empty array and not an exception. Segments come back in the
        /// order their commands appear.
        /// </summary>
        static public MotionPath[] GetPath(string s)
        {
            if (s == null) return new MotionPath[0];
            // Splitting on single spaces leaves empty tokens wherever spaces repeat. The loop
            // below drops those, so that "M  0 0" still has its numbers right after "M".
            string[] a = s.Split(new char[] { ' ' });
            ArrayList l1 = new ArrayList();
            for (int i = 0; i < a.Length; i++)
                if (a[i].Length != 0) l1.Add(a[i]);
            a = (string[])l1.ToArray(typeof(string));
            ArrayList l = new ArrayList();
            // The pen position starts at the origin. A curve that comes before any M or L
            // therefore starts from (0, 0).
            double lastX = 0, lastY = 0;
            // Tokens that are not M, L or C, such as a closing letter or extra numbers, are
            // skipped one at a time. "M 0 0 L 0.25 0" yields Move(0, 0) and then Line(0.25, 0).
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] == "M")
                {
                    MotionPath p = new MotionPath();
                    p.PathType = MotionPathType.Move;
                    // A command without enough following tokens throws IndexOutOfRangeException.
                    // The numbers are parsed with the current culture.
                    p.V1 = Convert.ToDouble(a[i + 1]); p.V2 = Convert.ToDouble(a[i + 2]);
                    l.Add(p);
                    lastX = p.V1; lastY = p.V2;
                    // Skipping two here, plus the loop's own increment, moves past the command
                    // letter and both coordinates.
                    i += 2;
                }
                else if (a[i] == "L")
                {
                    MotionPath p = new MotionPath();
                    p.PathType = MotionPathType.Line;
                    p.V1 = Convert.ToDouble(a[i + 1]); p.V2 = Convert.ToDouble(a[i + 2]);
                    l.Add(p);
                    lastX = p.V1; lastY = p.V2;
                    i += 2;
                }
                else if (a[i] == "C")
                {
                    MotionPath p = new MotionPath();
                    p.PathType = MotionPathType.Curve;
                    // The curve starts wherever the pen was left, taken from the last M, L or C
                    // endpoint.
                    p.V1 = lastX; p.V2 = lastY;
                    p.V3 = Convert.ToDouble(a[i + 1]);
                    p.V4 = Convert.ToDouble(a[i + 2]);
                    p.V5 = Convert.ToDouble(a[i + 3]);
                    p.V6 = Convert.ToDouble(a[i + 4]);
                    p.V7 = Convert.ToDouble(a[i + 5]);
                    p.V8 = Convert.ToDouble(a[i + 6]);
                    l.Add(p);
                    // The pen moves to the curve's last point, so the next curve chains on from
                    // it.
                    lastX = p.V7; lastY = p.V8;
                    // Six coordinates plus the loop increment move past "C" and all its numbers.
                    i += 6;
                }
            }
            return (MotionPath[])l.ToArray(typeof(MotionPath));
        }
    }
}
