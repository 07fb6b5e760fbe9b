/*
 * A text span that forces a given Typeface and color onto the paint used to draw and measure its
 * range of text. The typeface's bold and italic flags are also turned into fake bold and a
 * negative skew on the paint, so the paint synthesizes those styles.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class CustomTypeFaceSpan : TypefaceSpan
    {
        private readonly Typeface _newType;
        private readonly Color _color;
        
        public CustomTypeFaceSpan(string family, Typeface type, Color color) : base(family)
        {
            _newType = type;
            _color = color;
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // The base call runs first so the custom color and typeface override what TypefaceSpan
            // sets from the family name.
            base.UpdateDrawState(ds);
            ds.Color = _color;
            applyCustomTypeFace(ds, _newType);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            base.UpdateMeasureState(paint);
            // Measuring applies only the typeface, because color does not change text metrics.
            applyCustomTypeFace(paint, _newType);
        }

        public override int SpanTypeId => base.SpanTypeId;

        static void applyCustomTypeFace(Paint paint, Typeface tf)
        {
            paint.FakeBoldText = tf.IsBold;
            // A skew of -0.25 slants glyphs to imitate italic. A skew of 0 resets any slant left
            // on a reused paint.
            paint.TextSkewX = tf.IsItalic ? -0.25f : 0;
            paint.SetTypeface(tf);
        }
    }
}
