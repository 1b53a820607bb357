/*
 * Draws XFCircleProgress as a native ProgressBar whose circular drawables are tinted with the
 * element's back and fore colors, then animates progress from Minimun up to Value. The bar is
 * built on first attach. It is rebuilt with a fresh animation whenever ForeColor changes, because
 * the tints are fixed when the drawables are created. OnDraw paints the element's text centered
 * over the bar, shrinking it to fit.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Graphics.Drawable;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;



using Color = Android.Graphics.Color;
using ProgressBar = Android.Widget.ProgressBar;
[assembly: ExportRenderer(typeof(XFCircleProgress), typeof(XFCircleProgressRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class XFCircleProgressRenderer : ViewRenderer<XFCircleProgress, ProgressBar>
    {
        ProgressBar pBar;

        public XFCircleProgressRenderer(Context context) : base(context)
        {
            // Views that are layout groups skip OnDraw by default; this enables it so the centered
            // text is painted.
            SetWillNotDraw(false);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName.Equals("ForeColor") && Element != null)
            {
                pBar = CreateNativeControl();
                SetNativeControl(pBar);
                CreateAnimation();
                
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XFCircleProgress> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                pBar = CreateNativeControl();
                SetNativeControl(pBar);
                CreateAnimation();
            }
        }

        protected override ProgressBar CreateNativeControl()
        {
            Drawable background = DrawableCompat.Wrap(Resources.GetDrawable("CircularProgress_background"));
            Drawable drawable = DrawableCompat.Wrap(Resources.GetDrawable("CircularProgress_drawable"));

            // Mutate gives each wrapped drawable its own state, so tinting here does not recolor
            // other users of the same resource.
            DrawableCompat.SetTint(background.Mutate(), Element.BackColor.ToAndroid());
            DrawableCompat.SetTint(drawable.Mutate(), Element.ForeColor.ToAndroid());

            // The horizontal style makes the bar determinate with the custom progress drawable.
            // The -90 degree rotation turns the circle a quarter turn counter-clockwise to move
            // where progress begins.
            var progressBar = new ProgressBar(Context, null, global::Android.Resource.Attribute.ProgressBarStyleHorizontal)
            {
                Indeterminate = false,
                Max = Element.Maximum,
                ProgressDrawable = drawable,
                Rotation = -90f,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            if ((int)Build.VERSION.SdkInt < 19)
                progressBar.SetBackgroundDrawable(background);
            else
                progressBar.SetBackground(background);
            return progressBar;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            Rect bounds = new Rect();
            TextPaint txtPaint = new TextPaint();
            txtPaint.Color = Element.TextColor.ToAndroid();
            txtPaint.TextSize = (float)Element.TextSize;
            txtPaint.SetTypeface(Typeface.Create("Helvetica", TypefaceStyle.Bold));
            txtPaint.GetTextBounds(Element.Text.ToString(), 0, Element.Text.ToString().Length, bounds);
            // Text may use half the view width minus four margins. For example, a width of 200 and
            // a margin of 5 leave 80, so 160-pixel-wide text at size 24 is scaled by 0.5 to size
            // 12 and measured again.
            if (Width / 2 - (Element.TextMargin * 4) < bounds.Width())
            {
                float scale = (float)(Width / 2 - (Element.TextMargin * 4)) / (float)bounds.Width();
                txtPaint.TextSize = txtPaint.TextSize * scale;
                txtPaint.GetTextBounds(Element.Text.ToString(), 0, Element.Text.ToString().Length, bounds);
            }
            // Subtracting the bounds' center, not half the size, allows for the bounds being
            // measured from the text baseline, so the text's middle lands on the view's middle.
            int x = Width / 2 - bounds.CenterX();
            int y = Height / 2 - bounds.CenterY();
            canvas.DrawText(Element.Text.ToString(), x, y, txtPaint);
        }

        void CreateAnimation()
        {
            ObjectAnimator anim =
            ObjectAnimator.OfInt(pBar, "progress", Element.Minimun, Element.Value);
            // The duration in milliseconds equals Value, so a value of 75 animates over 75 ms. A
            // negative value gives zero, since an animator rejects a negative duration.
            anim.SetDuration(Element.Value < 0 ? 0 : Element.Value);
            anim.SetInterpolator(new global::Android.Views.Animations.DecelerateInterpolator());
            anim.Start();
        }
    }
}
